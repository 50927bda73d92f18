using System;
using System.IO;
using System.Linq;
using System.Threading;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;
using Xunit;

/// <summary>
/// Playing a song: the four game windows, pause, A-B practice, the results and the judging rules.
/// Song 201 "Basic Beat" (90 bpm, 4 bars): kick (36) and snare (38) alternate every 666.7 ms, 16 notes from 0 ms.
/// </summary>
public class PlayTests
{
    private const string Account = "13800000000";

    [Theory]
    [InlineData("fruit")]
    [InlineData("pro")]
    [InlineData("animal")]
    [InlineData("hand")]
    public void TrialSongIsPlayedInTheModeAndTheResultsShowTheHitsInTime(string mode)
    {
        StartTrial(mode);
        TextWriter console = Console.Error;
        var log = new StringWriter();
        Console.SetError(TextWriter.Synchronized(log));
        string window = Window(mode);
        var notes = AboutMidi.List_MidiData.ToList();
        Assert.Equal(16, notes.Count);
        for (int k = 0; k < notes.Count; k++)
        {
            // Notes 3 and 9 are struck 300 ms early, note 12 700 ms late: out of time, so missed.
            int offset = k == 0 ? 250 : k == 3 || k == 9 ? -300 : k == 12 ? 700 : 100;
            // Hand mode: two notes come from the on-screen pads (2 snare, 3 kick).
            string pad = mode == "hand" && (k == 5 || k == 6) ? "tap RunWay/Pos/Base/" + (notes[k].noteId == 38 ? 2 : 3) : null;
            At(notes[k].time + offset, pad ?? "hit " + notes[k].noteId);
            if (k == 8)
            {
                Assert.Equal("0008", Harness.Text(window + "/Game_Head/Perfect"));
                Assert.Equal("0001", Harness.Text(window + "/Game_Head/Miss"));
                Assert.Equal(9 / 16f, Program.Find(window + "/Game_Head/Slider").GetComponent<Image>().fillAmount);
            }
        }
        Live(() => Harness.Shown("GameOverWindow"));
        Wait(2.2);
        Console.SetError(console);
        // The last note is hit: its coin is made after the guest's GameOverWindow opens.
        Assert.DoesNotContain("[Exception]", log.ToString());
        Assert.Equal("0013", Number("GameOverWindow/Score/Over"));
        Assert.Equal("0003", Number("GameOverWindow/Score/Miss"));
        Assert.Equal("0016", Number("GameOverWindow/Score/Totle"));
        Assert.Equal("0005", Number("GameOverWindow/Score/MaxCombo"));
        Assert.True(Program.Find("GameOverWindow/noRank").activeSelf);
    }

    [Fact]
    public void FruitEndPointsSpinTwoTurnsInSixSeconds()
    {
        StartTrial("fruit");
        Transform end = Program.Find("FruitGameWindow/EndPos/0").transform;
        float before = end.localEulerAngles.z;
        Harness.Frames(50);
        Assert.InRange((before - end.localEulerAngles.z + 360) % 360, 110, 130);
    }

    [Fact]
    public void LoadingFetchesTheChartWhenItIsMissing()
    {
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_exper");
        Harness.Until(() => Harness.Active("grid/Rock Beat"));
        Harness.Do("tap grid/Rock Beat");
        string chart = Harness.Root + "ValdeDorMoFang/Midi/202.mid";
        File.Delete(chart);
        Harness.Do("tap ModeBtn/pro");
        Live(() => AboutMidi.Midi_State == EMidiState.Play);
        Assert.True(File.Exists(chart));
        Assert.Equal(48, AboutMidi.List_MidiData.Count);
        Assert.True(Harness.Shown("ProGameWindow"));
    }

    [Theory]
    [InlineData("Continue")]
    [InlineData("New")]
    [InlineData("Exit")]
    public void PauseStopsTheSongAndItsChoicesGoOn(string choice)
    {
        StartTrial("fruit");
        At(1000, "tap Game_Head/Pause");
        Assert.True(Harness.Shown("PauseWindow"));
        Assert.Equal(EMidiState.Pause, AboutMidi.Midi_State);
        int paused = Now;
        Wait(0.5);
        Assert.Equal(paused, Now);
        Act("tap PauseWindow/" + choice);
        Assert.False(Harness.Shown("PauseWindow"));
        if (choice == "Continue")
        {
            // 3-2-1 on the countdown digits, then the song goes on from where it stopped.
            Assert.Equal("Num_3", Program.Find("FruitGameWindow/Timing").GetComponent<Image>().sprite.name);
            Assert.Equal(EMidiState.Pause, AboutMidi.Midi_State);
            Live(() => AboutMidi.Midi_State == EMidiState.Play, 4);
            Assert.InRange(Now, paused, paused + 200);
        }
        else if (choice == "New")
        {
            Live(() => AboutMidi.Midi_State == EMidiState.Play);
            Assert.True(Harness.Shown("FruitGameWindow"));
            Assert.InRange(Now, 0, 500);
            Assert.Equal(16, AboutMidi.List_MidiData.Count);
        }
        else
        {
            Assert.True(Harness.Shown("CourseWindow"));
            Assert.False(Harness.Shown("FruitGameWindow"));
        }
    }

    [Fact]
    public void SectionPracticeChecksTheBarsLoopsTheSectionAndReportsOnLeaving()
    {
        StartCourse("pro");
        At(1000, "tap Game_Head/ABDan");
        Assert.True(Harness.Shown("ABWindow"));
        Assert.Equal(EMidiState.Pause, AboutMidi.Midi_State);
        Assert.Equal("4", Harness.Text("ABWindow/CanChoose/endBG/end"));
        // Bar 5 of 4 is refused; a start after the end is refused.
        Act("tap ABWindow/Number/5");
        Assert.Equal("", Harness.Text("InputNumber/Start/startNumber"));
        foreach (string tap in new[] { "Number/3", "InputNumber/End", "Number/2", "btn_start" })
            Act("tap ABWindow/" + tap);
        Assert.True(Harness.Shown("ABWindow"));
        foreach (string tap in new[] { "btn_clear", "Number/3", "InputNumber/Start", "btn_clear", "Number/2", "btn_start" })
            Act("tap ABWindow/" + tap);
        Assert.False(Harness.Shown("ABWindow"));
        Assert.Equal("3", Harness.Text("ABShowInfoWindow/TipInfo/tip"));
        Assert.Equal(EMidiState.Play, AboutMidi.Midi_State);
        // Bars 2-3 with 3 s of lead-in before bar 2 (2667 ms): the clock goes back to 0.
        Assert.InRange(Now, 0, 500);
        var section = AboutMidi.List_MidiData.Where(n => n.time >= ResPath.ABStartTime && n.time <= ResPath.ABEndTime).ToList();
        Assert.Equal(8, section.Count);
        Assert.Equal(8, AboutMidi.List_AllProObj.Count);
        int before = AboutMidi.Game_GetScore;
        for (int k = 0; k < section.Count; k++)
            At(section[k].time + (k == 2 ? -300 : 100), "hit " + section[k].noteId);
        Live(() => AboutMidi.ABDan_Miss == 1);
        Assert.Equal(7, AboutMidi.ABDan_Perfect);
        Assert.Equal(5, AboutMidi.Max_Combo);
        Assert.Equal("0007", Harness.Text("ProGameWindow/Game_Head/Perfect"));
        // 1 s after the section's end it starts again, staff redrawn.
        Live(() => AboutMidi.ABDan_Count == 2);
        Assert.InRange(Now, 0, 500);
        Assert.Equal(8, AboutMidi.List_AllProObj.Count);
        Assert.Equal(7, AboutMidi.ABDan_TotleScore);
        At(section[0].time + 100, "hit " + section[0].noteId);
        At(section[1].time + 100, "hit " + section[1].noteId);
        Assert.Equal(before + 9, AboutMidi.Game_GetScore);
        int coins = Store.Users[Account].GameCoins;
        Act("tap Game_Head/ABDan");
        Act("tap ABWindow/btn_end");
        Act("tap Tip/ExitTip/sure");
        Live(() => Harness.Shown("CourseWindow"));
        Assert.Equal(coins + before + 9, Store.Users[Account].GameCoins);
        Assert.False(GameManager.Instance.isAB);
        Assert.False(Harness.Shown("ProGameWindow"));
    }

    [Fact]
    public void LoggedInSongEndsWithTheRecordSavedRanksShownAndBackToTheList()
    {
        StartCourse("fruit");
        // Pausing and going on are both fee checks for a logged-in player.
        At(1000, "tap Game_Head/Pause");
        Live(() => Harness.Shown("PauseWindow"));
        Act("tap PauseWindow/Continue");
        Live(() => AboutMidi.Midi_State == EMidiState.Play, 4);
        foreach (var note in AboutMidi.List_MidiData.Where(n => n.time > Now + 50).ToList())
            At(note.time + 100, "hit " + note.noteId);
        Live(() => Harness.Shown("GameOverWindow"));
        Play play = Store.Plays.Last(p => p.Account == Account);
        Assert.True(play.Ended);
        Assert.Equal(201, play.SongId);
        Assert.Equal(16, play.Total);
        Assert.Equal(AboutMidi.Game_GetScore, play.Score);
        Assert.Equal(16 - play.Score, play.Miss);
        Wait(2.2);
        Assert.Equal(play.Score.ToString("0000"), Number("GameOverWindow/Score/Over"));
        Assert.Equal(play.Score.ToString(), Harness.Text("Rank/Self/All/Score"));
        Assert.Equal("1", Harness.Text("Rank/Self/All/Rank"));
        Assert.Equal("李小鼓", Harness.Text("Rank/Self/Organization/Name"));
        Assert.False(Harness.Active("GameOverWindow/noRank"));
        Act("tap GameOverWindow/back");
        Assert.True(Harness.Shown("CourseWindow"));
        Assert.True(Harness.Active("grid/Basic Beat"));
    }

    // Notes 0-6 struck at these offsets (ms; + late): 50 ms early and about 500 ms late are the edges.
    // Perfect: notes 0, 1, 2, 4, 6; the longest run is notes 0-2.
    [Theory]
    [InlineData("fruit")]
    [InlineData("pro")]
    public void HitsCountWithin50MsEarlyAndAbout500MsLateAndAMissEndsTheCombo(string mode)
    {
        StartTrial(mode);
        int[] offsets = { 250, -20, 100, -90, 400, 650, 100 };
        var notes = AboutMidi.List_MidiData.ToList();
        for (int k = 0; k <= 6; k++)
            At(notes[k].time + offsets[k], "hit " + notes[k].noteId);
        Live(() => AboutMidi.Cur_MidiIndex >= 7);
        Assert.Equal(5, AboutMidi.Game_GetScore);
        Assert.Equal(2, AboutMidi.GameOve_MissCount);
        Assert.Equal(3, AboutMidi.Max_Combo);
        if (mode == "fruit")
            Assert.Equal("0001", Number("FruitGameWindow/HitEffects/ComboNum"));
    }

    // Stars are level + 1: ratio <= 0.6 level 0, <= 0.8 level 1, <= 0.9 level 2, < 0.95 level 3, else 4.
    [Theory]
    [InlineData(24, 0)]
    [InlineData(25, 1)]
    [InlineData(33, 2)]
    [InlineData(37, 3)]
    [InlineData(38, 4)]
    public void ResultStarsFollowTheShareOfNotesHit(int score, int level)
    {
        Harness.Boot();
        for (int i = 0; i < 40; i++)
            AboutMidi.List_MidiData.Add(new DrumMidiData(i, i * 500, 38, AudioSynthesis.Midi.MidiEventTypeEnum.NoteOn, 120, 100));
        AboutMidi.Game_GetScore = score;
        GameInterface.GetInstance().OpenGameOverWindow();
        Assert.True(Harness.Shown("GameOverWindow"));
        Assert.Equal(level, AboutMidi.FruitMode_Level);
    }

    private static void StartTrial(string mode)
    {
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_exper");
        Harness.Until(() => Harness.Active("grid/Basic Beat"));
        Harness.Do("tap grid/Basic Beat");
        Harness.Do("tap ModeBtn/" + mode);
        Live(() => AboutMidi.Midi_State == EMidiState.Play);
    }

    private static void StartCourse(string mode)
    {
        Harness.Boot();
        Harness.Login(Account);
        Harness.Credit(Account, 5, 0, 0);
        Harness.Do("tap MainWindow/Btn/102");
        Harness.Until(() => Harness.Active("content/10211"));
        Harness.Do("tap content/10211");
        Harness.Until(() => Harness.Active("grid/Basic Beat"));
        Harness.Do("tap grid/Basic Beat");
        Harness.Do("tap ModeBtn/" + mode);
        Live(() => AboutMidi.Midi_State == EMidiState.Play);
    }

    private static string Window(string mode)
    {
        return char.ToUpper(mode[0]) + mode.Substring(1) + "GameWindow";
    }

    private static int Now
    {
        get { return MidiPlayer.GetInstance().CurrentTime; }
    }

    /// <summary>
    /// Frames on the real clock, as the player runs them: the song's clock is the wall clock, and the
    /// harness's fixed 0.02 s frames would run the falling notes ahead of it.
    /// </summary>
    private static void Live(Func<bool> done, double seconds = 20)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.Now > end)
                throw new TimeoutException("open: " + string.Join(",", Harness.Open()));
            Engine.Frame();
            Thread.Sleep(5);
        }
    }

    private static void Wait(double seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        Live(() => DateTime.Now >= end, seconds + 1);
    }

    /// <summary>A player command, then a few frames for it to land (a hit is taken at the next fixed step).</summary>
    private static void Act(string command)
    {
        Program.Do(command);
        Wait(command.StartsWith("tap") ? 0.25 : 0.05);
    }

    private static void At(double ms, string command)
    {
        Live(() => Now >= ms);
        Act(command);
    }

    /// <summary>A number drawn with digit sprites ("Score_4"), one child a digit.</summary>
    private static string Number(string path)
    {
        return string.Concat(Program.Find(path).transform.Cast<Transform>().Select(d => d.GetComponent<Image>().sprite.name.Last()));
    }
}
