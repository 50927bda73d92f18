using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Choosing a song: course tree, song lists, library, search, favourites, speed and mode.</summary>
public class ChooseTests
{
    private const string Account = "13800000000";

    [Fact]
    public void TrialLessonListsTheShippedSongsAndStartsTheChosenMode()
    {
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_exper");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 2);
        Assert.Equal(new[] { "Basic Beat", "Rock Beat" }, Rows("CourseWindow/window/grid"));
        Assert.False(Program.Find("grid/Rock Beat").transform.Find("collect").gameObject.activeSelf);
        Pick("Rock Beat", 100);
        Harness.Do("tap ModeBtn/animal");
        Assert.True(Harness.Shown("LoadingWindow"));
        Assert.Equal(EGameMode.AnimalMode, MusicGameManager.Instance.MGMode);
        Assert.Equal(100, GameManager.Instance.chooseSongInfo.songSpeed);
    }

    [Theory]
    [InlineData(0, "TipsWindow")]
    [InlineData(1, "LoadingWindow")]
    public void CourseSongStartsThroughTheStudyRecordOnlyWhenPaid(int coins, string shown)
    {
        Harness.Boot();
        Harness.Login();
        Pay(coins);
        Harness.Do("tap MainWindow/Btn/102");
        Harness.Until(() => Harness.Active("content/10211"));
        Assert.True(Program.Find("LessonWindow/MagBg").activeSelf);
        Harness.Do("tap content/10211");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 2);
        int plays = Store.Plays.Count;
        Pick("Rock Beat", 100);
        Harness.Do("tap ModeBtn/pro");
        Harness.Until(() => Harness.Shown(shown));
        Assert.Equal(coins == 0, Harness.Shown("CourseWindow"));
        Play play = Store.Plays.Skip(plays).SingleOrDefault();
        Assert.Equal(coins != 0, play != null && play.SongId == 202 && play.StudyType == 3 && play.Speed == 100 && play.UpLevelId == 10211);
    }

    [Fact]
    public void CourseTreeHintsAtALockedCourseAndOpensAnOpenOne()
    {
        Harness.Boot();
        Harness.Login();
        Harness.Do("tap MainWindow/Btn/103");
        Harness.Until(() => Harness.Active("content/10312"));
        Assert.True(Program.Find("LessonWindow/FunBg").activeSelf);
        Harness.Do("tap content/10312");
        Assert.True(Harness.Shown("LessonTipWindow"));
        Assert.Equal("funk1", Program.Find("LessonTipWindow/Tip").GetComponent<Image>().sprite.name);
        Harness.Do("tap LessonTipWindow/Btn_Sure");
        Assert.False(Harness.Shown("LessonTipWindow"));
        Harness.Do("tap content/10311");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 2);
        Assert.Equal(new[] { "Disco Beat", "March Beat" }, Rows("CourseWindow/window/grid"));
    }

    [Theory]
    [InlineData(false, "LoginWindow/Btn_exper", "LoginWindow")]
    [InlineData(true, "MainWindow/Btn/102 content/10211", "LessonWindow")]
    [InlineData(true, "MainWindow/Btn/129", "MainWindow")]
    public void CourseWindowBackGoesWhereItCameFrom(bool login, string taps, string back)
    {
        Harness.Boot();
        if (login)
            Harness.Login();
        foreach (string tap in taps.Split(' '))
        {
            Harness.Until(() => Harness.Active(tap));
            Harness.Do("tap " + tap);
        }
        Harness.Until(() => Harness.Shown("CourseWindow"));
        Harness.Do("tap CourseWindow/back");
        Harness.Until(() => Harness.Shown(back));
        Assert.False(Harness.Shown("CourseWindow"));
    }

    [Fact]
    public void ALessonLeftBeforeItsCoursesArriveKeepsThemToItself()
    {
        Harness.Boot();
        Store.Data["courses"]["102"].AsArray().Add(new JsonObject { ["courseId"] = 1022, ["courseState"] = 1, ["courseName"] = "第二册" });
        Store.Data["courses"]["1022"] = new JsonArray(new JsonObject { ["courseId"] = 10221, ["courseState"] = 1, ["courseName"] = "二级课程" });
        Harness.Login();
        Harness.Do("tap MainWindow/Btn/102");
        // The first lesson's courses are asked for as the window opens; the second is chosen before they arrive.
        Harness.Until(() => Harness.Active("BtnToggle/1022"));
        Program.Do("tap BtnToggle/1022");
        Harness.Until(() => Harness.Active("content/10221"));
        LoginHelp.Settle();
        Assert.Equal(new[] { "10221" }, Rows("LessonWindow/BtnWindow/content"));
        Assert.Equal(new[] { 10211, 10212 }, GameManager.Instance.courseInfoDic[1021].Keys.ToArray());
    }

    [Fact]
    public void LibraryListsHotDifficultyAndStyleSongsInEitherOrder()
    {
        Harness.Boot();
        Harness.Login();
        Harness.Do("tap MainWindow/Btn/14");
        string grid = "MagicLibraryWindow/SongWindow/grid";
        Harness.Until(() => Rows(grid).Length == 2);
        Assert.Equal(new[] { "March Beat", "Disco Beat" }, Rows(grid));
        Harness.Do("tap Level/3");
        Harness.Until(() => Rows(grid).SequenceEqual(new[] { "March Beat" }));
        Harness.Do("tap Style/141");
        Harness.Until(() => Rows(grid).SequenceEqual(new[] { "Rock Beat", "March Beat" }));
        Harness.Do("tap BtnStyleChange/Btn_new");
        Harness.Until(() => Rows(grid).SequenceEqual(new[] { "March Beat", "Rock Beat" }));
    }

    [Fact]
    public void KeypadSearchFindsASongThatPlays()
    {
        Harness.Boot();
        Harness.Login();
        Pay(1);
        Harness.Do("tap MainWindow/Btn/14");
        // A song picked in the library first (120 bpm) leaves its tempo behind.
        Harness.Until(() => Rows("MagicLibraryWindow/SongWindow/grid").Contains("March Beat"));
        Harness.Do("tap grid/March Beat");
        Harness.Until(() => UnityMidi.MidiPlayer.GetInstance().Tempo == 120);
        Harness.Do("tap MagicLibraryWindow/Btn_Serach");
        Harness.Do("tap SearchWindow/Text");
        foreach (string key in new[] { "R", "O", "X", "BACK", "C" })
            Harness.Do("tap Num/" + key);
        Assert.Equal("ROC", Harness.Text("SearchWindow/Text/Text"));
        Harness.Do("tap SearchWindow/Search");
        Harness.Until(() => Rows("SearchWindow/Window/grid").Length == 1);
        Assert.Equal("Rock Beat", Rows("SearchWindow/Window/grid")[0]);
        Harness.Do("tap grid/Rock Beat");
        Harness.Do("tap ModeBtn/hand");
        Harness.Until(() => Harness.Shown("LoadingWindow"));
        Assert.Equal(EGameMode.HandMode, MusicGameManager.Instance.MGMode);
        Harness.Until(() => AboutMidi.List_MidiData.Count > 0);
        Assert.Equal(100, AboutMidi.List_MidiData[0].speed);
    }

    [Fact]
    public void ASearchBeforeTheLastOnesReplyShowsOnlyItsOwnSongs()
    {
        Harness.Boot();
        Harness.Login();
        Harness.Do("tap MainWindow/Btn/14");
        Harness.Do("tap MagicLibraryWindow/Btn_Serach");
        Harness.Do("tap SearchWindow/Text");
        lock (Store.Gate)
        {
            foreach (string key in new[] { "R", "O", "C", "SearchWindow/Search", "BACK", "BACK", "BACK", "D", "I", "S", "SearchWindow/Search" })
                Harness.Do("tap " + (key.Contains('/') ? key : "Num/" + key));
        }
        Harness.Until(() => Rows("SearchWindow/Window/grid").Contains("Disco Beat"));
        LoginHelp.Settle();
        Assert.Equal(new[] { "Disco Beat" }, Rows("SearchWindow/Window/grid"));
        Assert.Equal("Rock Beat", GameManager.Instance.searchInfo["ROC"].songInfoList.Single().songName);
    }

    [Theory]
    [InlineData("Level/5", "MagicLibraryWindow/SongWindow", new[] { 10, 20, 21, 21 })]
    [InlineData("Num/P Num/A Num/G Num/E SearchWindow/Search", "SearchWindow/Window", new[] { 20, 21, 21 })]
    public void DraggingToTheEndLoadsTheNextPageUntilTheLast(string taps, string window, int[] rows)
    {
        Harness.Boot();
        for (int i = 1; i <= 21; i++)
            Store.Songs[900 + i] = new JsonObject { ["songId"] = 900 + i, ["songName"] = "Page Beat " + i, ["difficulty"] = 5, ["level"] = 0 };
        Harness.Login();
        Harness.Do("tap MainWindow/Btn/14");
        Harness.Until(() => Rows("MagicLibraryWindow/SongWindow/grid").Length == 2);
        if (window.StartsWith("Search"))
            Harness.Do("tap MagicLibraryWindow/Btn_Serach");
        foreach (string tap in taps.Split(' '))
            Harness.Do("tap " + tap);
        foreach (int count in rows)
        {
            Harness.Until(() => Rows(window + "/grid").Length == count);
            LoginHelp.Settle();
            Assert.Equal(count, Rows(window + "/grid").Distinct().Count());
            Assert.Equal(count, Rows(window + "/grid").Length);
            Program.Find(window + "/bar").GetComponent<Scrollbar>().value = 0;
            // Two drags before the reply: the page is asked for once.
            lock (Store.Gate)
                for (int k = 0; k < 2; k++)
                    ExecuteEvents.Execute(Program.Find(window), new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
        }
    }

    [Fact]
    public void TheCollectionInTheNewStyleLoadsItsNextPage()
    {
        Harness.Boot();
        for (int i = 1; i <= 11; i++)
        {
            Store.Songs[900 + i] = new JsonObject { ["songId"] = 900 + i, ["songName"] = "Page Beat " + i, ["difficulty"] = 5, ["level"] = 0 };
            Store.Users[Account].Collects.Add(900 + i);
        }
        Harness.Login();
        Harness.Do("tap MainWindow/Btn/14");
        Harness.Until(() => Rows("MagicLibraryWindow/SongWindow/grid").Length == 2);
        Harness.Do("tap BtnStyleChange/Btn_new");
        Harness.Until(() => GameManager.Instance.newSongInfo.Count > 0);
        Harness.Do("tap MagicLibraryWindow/Btn_Back");
        Harness.Do("tap MainWindow/Btn/129");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 10);
        Program.Find("CourseWindow/window/bar").GetComponent<Scrollbar>().value = 0;
        ExecuteEvents.Execute(Program.Find("CourseWindow/window"), new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == Store.Users[Account].Collects.Count);
    }

    [Fact]
    public void HeartCollectsASongAndUncollectingDropsItFromTheCollection()
    {
        Harness.Boot();
        Harness.Login();
        Harness.Do("tap MainWindow/Btn/14");
        Harness.Until(() => Harness.Active("grid/March Beat"));
        Harness.Do("tap grid/March Beat/collect");
        Harness.Until(() => Harness.Shown("CollectTipWindow"));
        Assert.Contains(204, Store.Users[Account].Collects);
        Assert.Equal(CollectTip.CollectSuccess, GameManager.Instance.collectTip);
        Assert.Equal("red", Program.Find("grid/March Beat/collect").GetComponent<Image>().sprite.name);
        Harness.Do("tap MagicLibraryWindow/Btn_Back");
        Harness.Do("tap MainWindow/Btn/129");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 1);
        Harness.Frames(60);
        Harness.Do("tap grid/March Beat/collect");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 0);
        Assert.DoesNotContain(204, Store.Users[Account].Collects);
        Assert.True(Program.Find("CourseWindow/window/noWindow").activeSelf);
        Assert.Equal(CollectTip.CancelSuccess, GameManager.Instance.collectTip);
    }

    [Theory]
    [InlineData("one", "add", 1, 91)]
    [InlineData("five", "down", 2, 80)]
    [InlineData("ten", "add", 25, 300)]
    [InlineData("ten", "down", 9, 10)]
    public void SpeedStepsStayWithinTenToThreeHundred(string step, string button, int taps, int speed)
    {
        Harness.Boot();
        // Opened a second time, as after going back: the digits must still show the speed.
        Harness.Do("tap LoginWindow/Btn_exper");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 2);
        Harness.Do("tap CourseWindow/back");
        Harness.Do("tap LoginWindow/Btn_exper");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 2);
        Pick("Basic Beat", 90);
        Harness.Do("tap speed/numBtn/" + step);
        for (int i = 0; i < taps; i++)
            Harness.Do("tap speed/" + button);
        Assert.Equal(speed.ToString("000"), Speed());
        Harness.Do("tap ModeBtn/fruit");
        Assert.True(Harness.Shown("LoadingWindow"));
        Assert.Equal(speed, GameManager.Instance.chooseSongInfo.songSpeed);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PlayModesNeedTheSongsDownloadedMidi(bool midi)
    {
        Harness.Boot();
        if (!midi)
            File.Delete(AliYunDownload.Instance.midiFilePathLocal + "202.mid");
        Harness.Do("tap LoginWindow/Btn_exper");
        Harness.Until(() => Rows("CourseWindow/window/grid").Length == 2);
        Pick("Rock Beat", midi ? 100 : 80);
        foreach (string mode in new[] { "fruit", "pro", "animal", "hand" })
        {
            Assert.Equal(midi, Program.Find("ModeBtn/" + mode).GetComponent<Toggle>().interactable);
            Assert.Equal(!midi, Program.Find("ModeBtn/" + mode).transform.Find("shadow").gameObject.activeSelf);
        }
        Assert.True(Program.Find("ModeBtn/video").GetComponent<Toggle>().interactable);
        Assert.Equal(midi, GameManager.Instance.isBarLine);
        Harness.Do("tap ModeBtn/pro");
        Assert.Equal(midi, Harness.Shown("LoadingWindow"));
    }

    private static string[] Rows(string grid)
    {
        return Program.Find(grid).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
    }

    /// <summary>Taps a song row and waits for the speed read from its .mid.</summary>
    private static void Pick(string row, int tempo)
    {
        Harness.Do("tap grid/" + row);
        Harness.Until(() => Speed() == tempo.ToString("000"));
    }

    /// <summary>The speed's three digit sprites, read back as digits.</summary>
    private static string Speed()
    {
        Sprite[] digits = MusicGameManager.Instance.GameOverNumber;
        return string.Concat(new[] { "hundres", "decade", "theunit" }.Select(d =>
            Array.IndexOf(digits, Program.Find("speed/num/" + d).GetComponent<Image>().sprite)));
    }

    /// <summary>Credits the account (unpaid after a fresh boot) with the given coins.</summary>
    private static void Pay(int coins)
    {
        if (coins > 0)
            Harness.Credit(Account, coins, 0, 0);
    }
}
