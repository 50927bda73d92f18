using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class HomeworkTests
{
    const string Account = "13800000000";

    // Boots (the server back to its data set) with only the given homework songs done.
    static User Fresh(params string[] done)
    {
        Harness.Boot();
        lock (Store.Gate)
        {
            User u = Store.Users[Account];
            u.HomeworkDone.Clear();
            u.HomeworkDone.UnionWith(done);
            return u;
        }
    }

    static Transform Grid(string window)
    {
        return Program.Find(window + "/Window/grid").transform;
    }

    // A window's child, shown or hidden.
    static GameObject Child(string window, string path)
    {
        return Program.Find(window).transform.Find(path).gameObject;
    }

    static string Sprite(string path)
    {
        return Program.Find(path).GetComponent<Image>().sprite.name;
    }

    static void OpenList()
    {
        Harness.Login();
        Harness.Do("tap Btn/Homework");
        Harness.Until(() => Harness.Shown("HomeworkWindow") && Grid("HomeworkWindow").childCount > 0);
    }

    static void OpenSongs(string classNumber)
    {
        OpenList();
        Harness.Do("tap " + classNumber + "/complete");
        Harness.Until(() => Harness.Shown("HomeWorkSongWindow") && Grid("HomeWorkSongWindow").childCount > 0);
    }

    static void DragToBottom(string window)
    {
        Program.Find(window + "/Scrollbar").GetComponent<Scrollbar>().value = 0;
        ExecuteEvents.Execute(Program.Find(window + "/Window"), new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
    }

    // Starts a song from the song list (credited) and waits for its game window.
    static void Start(string song)
    {
        Harness.Credit(Account, 1, 0, 0);
        Harness.Do("tap " + song + "/start");
        Harness.Until(() => Harness.Shown("HomeworkStartWindow"));
        Harness.Do("tap HomeworkStartWindow/Sure");
        Harness.Until(() => new[] { "FruitGameWindow", "ProGameWindow", "AnimalGameWindow" }.Any(Harness.Shown) && AboutMidi.List_MidiData.Count > 0);
    }

    // The song played to its end: the scores the game window hands on when every note is judged.
    static void End(int score, int combo)
    {
        AboutMidi.Game_GetScore = AboutMidi.GameOve_PerfectCount = score;
        AboutMidi.GameOve_MissCount = AboutMidi.List_MidiData.Count - score;
        AboutMidi.Max_Combo = combo;
        GameInterface.GetInstance().GetHomeworkScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo);
        Harness.Until(() => Harness.Shown("HomeworkEndWindow"));
    }

    [Fact]
    public void HomeworkListPagesAndMarksCompletion()
    {
        Fresh("hw-19163-1", "hw-19163-2", "hw-19163-3");
        JsonArray classes = Store.Data["classes"].AsArray(), homework = Store.Data["homework"].AsArray();
        for (int i = 0; i < 10; i++)
        {
            classes.Add(new JsonObject { ["classNumber"] = "3000" + i, ["teacherName"] = "T", ["teacherToken"] = "t" + i, ["members"] = new JsonArray(Account) });
            homework.Add(new JsonObject { ["classNumber"] = "3000" + i, ["completedTime"] = "2099-01-01", ["homeworkDescribe"] = "", ["songs"] = new JsonArray(new JsonObject { ["songId"] = 201, ["songToken"] = "t" + i, ["studyMode"] = 2, ["condition"] = 1, ["conditionNumber"] = 1, ["speed"] = 90 }) });
        }
        OpenList();
        Assert.Equal(10, Grid("HomeworkWindow").childCount);
        DragToBottom("HomeworkWindow");
        Harness.Until(() => Grid("HomeworkWindow").childCount == 12);
        Assert.Equal("yes", Sprite("19163/complete"));
        Assert.Equal("qi", Sprite("19164/complete"));
        Assert.Equal("no", Sprite("30000/complete"));
    }

    [Fact]
    public void ARowFromAnEarlierPageStartsItsOwnSong()
    {
        Fresh();
        for (int i = 1; i <= 20; i++)
        {
            Store.Songs[900 + i] = new JsonObject { ["songId"] = 900 + i, ["songName"] = "Page Beat " + i, ["difficulty"] = 5, ["level"] = 0 };
            Store.Data["homework"][0]["songs"].AsArray().Add(new JsonObject { ["songId"] = 900 + i, ["songToken"] = "pg" + i, ["studyMode"] = 2, ["condition"] = 3, ["conditionNumber"] = 60, ["speed"] = 90 });
        }
        OpenSongs("19163");
        DragToBottom("HomeWorkSongWindow");
        Harness.Until(() => Grid("HomeWorkSongWindow").childCount == 23);
        Harness.Do("tap Basic Beat/start");
        Assert.Equal("Basic Beat", Harness.Text("HomeworkStartWindow/Info/songName"));
    }

    [Fact]
    public void SongListShowsConditionModeAndCompletion()
    {
        Fresh("hw-19163-2");
        OpenSongs("19163");
        Assert.Equal("no1", Sprite("HomeWorkSongWindow/Info/isFinish"));
        Assert.Equal("正确率不低于60%", Harness.Text("Basic Beat/condition"));
        Assert.Equal("水果模式", Harness.Text("Basic Beat/type"));
        Assert.Equal("miss数不超过10", Harness.Text("Rock Beat/condition"));
        Assert.Equal("专业模式", Harness.Text("Rock Beat/type"));
        Assert.Equal("连击数不少于20", Harness.Text("Disco Beat/condition"));
        Assert.Equal("进阶模式", Harness.Text("Disco Beat/type"));
        Assert.Equal("xno", Sprite("Basic Beat/isComplete"));
        Assert.Equal("yyes", Sprite("Rock Beat/isComplete"));
    }

    [Fact]
    public void ExpiredHomeworkRefusesToStartWithItsTip()
    {
        Fresh();
        OpenSongs("19164");
        Assert.Equal("guoqi", Sprite("HomeWorkSongWindow/Info/isFinish"));
        Assert.False(Child("HomeWorkSongWindow", "Tips").activeSelf);
        Harness.Do("tap March Beat/start");
        Assert.True(Child("HomeWorkSongWindow", "Tips").activeSelf);
        Assert.False(Harness.Shown("HomeworkStartWindow"));
        Harness.Frames(110);
        Assert.False(Child("HomeWorkSongWindow", "Tips").activeSelf);
        // Leaving before the tip's two seconds takes it away too.
        Harness.Do("tap March Beat/start");
        Harness.Do("tap HomeWorkSongWindow/Back");
        Harness.Do("tap 19163/complete");
        Harness.Until(() => Harness.Shown("HomeWorkSongWindow"));
        Assert.False(Child("HomeWorkSongWindow", "Tips").activeSelf);
    }

    [Fact]
    public void DetailShowsEachPracticeScoreMissAndCombo()
    {
        Fresh();
        lock (Store.Gate)
        {
            Play p = Store.NewPlay("homework", Account);
            p.SongId = 201;
            p.SongToken = "hw-19163-1";
            p.ClassNumber = "19163";
            p.Score = 14; p.Total = 16; p.Miss = 2; p.Combo = 9; p.Ended = p.Met = true;
        }
        OpenSongs("19163");
        Harness.Do("tap Basic Beat/detail");
        Harness.Until(() => Harness.Shown("HomeworkDetailWindow") && Grid("HomeworkDetailWindow").childCount > 0);
        Transform row = Grid("HomeworkDetailWindow").GetChild(0);
        Assert.Equal(new[] { "1", "李小鼓", "14", "2", "9" }, new[] { "index", "name", "score", "miss", "combo" }.Select(c => row.Find(c).GetComponent<Text>().text));
        Assert.Equal("yyes", row.Find("isComplete").GetComponent<Image>().sprite.name);
    }

    [Theory]
    [InlineData("ten", "add", 25, "300")]
    [InlineData("ten", "less", 10, "010")]
    [InlineData("five", "less", 1, "085")]
    [InlineData("one", "add", 1, "091")]
    public void SpeedStepsStayWithin10To300(string step, string button, int presses, string shown)
    {
        Fresh();
        OpenSongs("19163");
        Harness.Do("tap Basic Beat/start");
        Assert.Equal("090", Harness.Text("SpeedInfo/Speed/content/cont"));
        // The steps are one choice: ten first, then the step.
        Harness.Do("tap SpeedInfo/Number/ten");
        Harness.Do("tap SpeedInfo/Number/" + step);
        for (int i = 0; i < presses; i++)
            Harness.Do("tap SpeedInfo/Speed/" + button);
        Assert.Equal(shown, Harness.Text("SpeedInfo/Speed/content/cont"));
        Assert.Equal(int.Parse(shown), Singleton<GameManager>.Instance.speed);
    }

    [Fact]
    public void StartWindowHidesSpeedWhenAudioIsOnDiskAndCancels()
    {
        Fresh();
        OpenSongs("19163");
        Directory.CreateDirectory(Harness.Root + "ValdeDorMoFang/Ogg");
        File.WriteAllText(Harness.Root + "ValdeDorMoFang/Ogg/201.ogg", "");
        Harness.Do("tap Basic Beat/start");
        Assert.False(Child("HomeworkStartWindow", "SpeedInfo").activeSelf);
        Assert.True(Child("HomeworkStartWindow", "Tip").activeSelf);
        Assert.False(Child("HomeworkStartWindow", "Tips").activeSelf);
        Harness.Do("tap HomeworkStartWindow/Cancle");
        Assert.False(Harness.Shown("HomeworkStartWindow"));
        Harness.Do("tap Rock Beat/start");
        Assert.True(Child("HomeworkStartWindow", "SpeedInfo").activeSelf);
    }

    [Fact]
    public void SureWithoutCoinsTipsLessMoneyAndWithCoinsStartsTheSong()
    {
        Fresh();
        OpenSongs("19163");
        Harness.Do("tap Basic Beat/start");
        Harness.Do("tap HomeworkStartWindow/Sure");
        Harness.Until(() => Harness.Shown("TipsWindow"));
        Assert.Equal("lessMoney", Sprite("TipsWindow/BG/tip"));
        Assert.DoesNotContain(Store.Plays, x => x.Kind == "homework" && x.Account == Account);
        Harness.Do("tap TipsWindow/BG/certain");
        Assert.False(Harness.Shown("TipsWindow"));
        Assert.True(Harness.Shown("HomeworkStartWindow"));
        Harness.Do("tap HomeworkStartWindow/Cancle");
        Start("Basic Beat");
        Assert.True(Harness.Shown("FruitGameWindow"));
        Assert.NotEmpty(Singleton<GameManager>.Instance.songScoreInfo.recordId);
    }

    [Fact]
    public void SongPlayedToItsEndSavesTheScoresAndShowsTheResult()
    {
        Fresh();
        OpenSongs("19163");
        Start("Basic Beat");
        End(0, 0);
        Assert.Equal("tip02", Sprite("HomeworkEndWindow/Tip"));
        Assert.Equal("false", Sprite("HomeworkEndWindow/BG"));
        Assert.False(Child("HomeworkEndWindow", "Continue").activeSelf);
        Harness.Credit(Account, 1, 0, 0);
        Harness.Do("tap HomeworkEndWindow/Again");
        Harness.Until(() => Harness.Shown("FruitGameWindow") && AboutMidi.List_MidiData.Count > 0);
        int total = AboutMidi.List_MidiData.Count;
        End(total - 1, total - 2);
        Play p = Store.Plays.Last(x => x.Kind == "homework" && x.Account == Account);
        Assert.Equal(new[] { total - 1, 1, total - 2, total, 90 }, new[] { p.Score, p.Miss, p.Combo, p.Total, p.Speed });
        Assert.Equal("tip03", Sprite("HomeworkEndWindow/Tip"));
        Assert.Equal("win", Sprite("HomeworkEndWindow/BG"));
        Assert.True(Child("HomeworkEndWindow", "Continue").activeSelf);
        // 15 of 16 notes: level 3, four stars.
        Harness.Until(() => Child("HomeworkEndWindow", "Star/3/Anim/Full").activeSelf);
        Harness.Frames(100);
        Assert.Equal(3, AboutMidi.FruitMode_Level);
        Assert.False(Child("HomeworkEndWindow", "Star/4/Anim/Full").activeSelf);
        Harness.Do("tap HomeworkEndWindow/Exit");
        Harness.Until(() => Harness.Shown("HomeWorkSongWindow") && Grid("HomeWorkSongWindow").childCount > 0);
        Assert.Equal("yyes", Sprite("Basic Beat/isComplete"));
    }

    [Theory]
    [InlineData(new string[0], "Basic Beat", "Rock Beat")]
    [InlineData(new[] { "hw-19163-2" }, "Basic Beat", "Disco Beat")]
    [InlineData(new[] { "hw-19163-1" }, "Disco Beat", "Rock Beat")]
    public void ContinueOpensTheNextUnfinishedSong(string[] done, string played, string next)
    {
        Fresh(done);
        OpenSongs("19163");
        Start(played);
        End(AboutMidi.List_MidiData.Count, AboutMidi.List_MidiData.Count);
        Harness.Do("tap HomeworkEndWindow/Continue");
        Assert.True(Harness.Shown("HomeworkStartWindow"));
        Assert.Equal(next, Harness.Text("HomeworkStartWindow/Info/songName"));
    }

    [Fact]
    public void LastSongDoneFinishesTheHomework()
    {
        Fresh("hw-19163-1", "hw-19163-2");
        OpenSongs("19163");
        Start("Disco Beat");
        End(AboutMidi.List_MidiData.Count, AboutMidi.List_MidiData.Count);
        Assert.Equal("tip01", Sprite("HomeworkEndWindow/Tip"));
        Assert.False(Child("HomeworkEndWindow", "Continue").activeSelf);
        Harness.Do("tap HomeworkEndWindow/Exit");
        Harness.Until(() => Harness.Shown("HomeWorkSongWindow"));
        Harness.Do("tap HomeWorkSongWindow/Back");
        Harness.Until(() => Harness.Shown("HomeworkWindow"));
        Assert.Equal("yes", Sprite("19163/complete"));
    }
}
