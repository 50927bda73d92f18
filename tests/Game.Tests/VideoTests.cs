using System;
using System.Linq;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>Video lessons: categories, courses, the videos of a course, the player window, the direct video and the start clip.</summary>
public class VideoTests : IDisposable
{
    const string Account = "13800000000";

    public VideoTests()
    {
        // Clips long enough for the controls' 8 s and for seeking past 10 s.
        VideoPlayer.DefaultLength = 30;
    }

    public void Dispose()
    {
        VideoPlayer.DefaultLength = 10;
    }

    /// <summary>Sets the account's practice coins through the server's credit call.</summary>
    void Coins(int coins)
    {
        Harness.Credit(Account, coins - Store.Users[Account].Coins, 0, 0);
    }

    static VideoPlayer Player
    {
        get { return Harness.Window<VideoWindow>().transform.Find("VideoPlayer").GetComponent<VideoPlayer>(); }
    }

    static GameObject Find(string path)
    {
        return Program.Find(path);
    }

    static bool Active(string windowPath)
    {
        return Harness.Window<VideoWindow>().transform.Find(windowPath).gameObject.activeSelf;
    }

    static bool Tip(string name)
    {
        return Harness.Shown("TipsWindow") && Find("TipsWindow/BG/tip").GetComponent<Image>().sprite.name == name;
    }

    static Play LastPlay()
    {
        lock (Store.Gate)
            return Store.Plays.LastOrDefault(p => p.Account == Account);
    }

    static int PlayCount()
    {
        lock (Store.Gate)
            return Store.Plays.Count;
    }

    static void Pointer<T>(GameObject go, ExecuteEvents.EventFunction<T> handler, float x = 0) where T : IEventSystemHandler
    {
        Input.mousePosition = new Vector3(x, 0, 0);
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), handler);
        Harness.Frames(2);
    }

    /// <summary>Logs in with the given coins and opens the video lessons.</summary>
    void ShowCourses(int coins)
    {
        Harness.Boot();
        Coins(coins);
        Harness.Login();
        Harness.Do("tap Btn/Video");
        Harness.Until(() => Harness.Shown("VideoClassWindow") && Find("ClassWindow/Grid").transform.childCount == 3);
    }

    void OpenCourse(string course, int coins = 100)
    {
        ShowCourses(coins);
        Harness.Do("tap ClassWindow/Grid/" + course);
        Harness.Until(() => Harness.Shown("VideoListWindow") && Harness.Window<VideoListWindow>().transform.Find("Window/Grid").childCount > 0);
    }

    static void StartVideo(string video)
    {
        Harness.Do("tap Grid/" + video + "/Btn_start");
        Harness.Until(() => Harness.Shown("VideoWindow") && Player.isPlaying && Player.url.EndsWith("video/" + video + ".mp4"));
    }

    /// <summary>Drags a list to its bottom twice while the server holds its reply back.</summary>
    static void DragToBottomTwice(string list, string scrollbar)
    {
        Find(scrollbar).GetComponent<Scrollbar>().value = 0;
        lock (Store.Gate)
        {
            Pointer(Find(list), ExecuteEvents.endDragHandler);
            Pointer(Find(list), ExecuteEvents.endDragHandler);
        }
    }

    static void SeekWithSlider(float seconds)
    {
        Find("BtnList/videoProcess").GetComponent<Slider>().value = seconds;
        Harness.Do("tap BtnList/videoProcess");
    }

    [Fact]
    public void CategoriesShowLockedOnesAndTheFirstCategorysCoursesWithCovers()
    {
        ShowCourses(0);
        Transform types = Find("TypeWindow/Grid").transform, courses = Find("ClassWindow/Grid").transform;
        Assert.True(types.Find("1").GetComponent<Toggle>().isOn);
        Assert.False(types.Find("2").GetComponent<Toggle>().interactable);
        Assert.True(types.Find("2/lock").gameObject.activeSelf);
        Assert.False(courses.Find("13").GetComponent<Toggle>().interactable);
        Assert.True(courses.Find("13/lock").gameObject.activeSelf);
        Assert.Equal("基本节奏", courses.Find("12/mask/Text").GetComponent<Text>().text);
        Harness.Until(() => VideoClassDownload.GetInstance().classDic.Count == 3 && VideoClassDownload.GetInstance().typeDic.Count == 2);
        Assert.Same(VideoClassDownload.GetInstance().classDic[12], courses.Find("12/Image").GetComponent<Image>().sprite);
        Assert.Same(VideoClassDownload.GetInstance().typeDic[1], types.Find("1").GetComponent<Image>().sprite);

        Harness.Do("tap TypeWindow/Grid/2");
        Harness.Do("tap ClassWindow/Grid/13");
        Assert.True(Harness.Shown("VideoClassWindow"));
        Assert.Equal(3, courses.childCount);
        Harness.Do("tap ClassWindow/Grid/11");
        Harness.Until(() => Harness.Shown("VideoListWindow"));
        Assert.Equal("握棒与坐姿", Harness.Text("VideoListWindow/Text_name"));
    }

    [Fact]
    public void TheFirstOpenCategoryIsChosenAndKeepsItsCoursesWhenLeftEarly()
    {
        Harness.Boot();
        Store.Data["videoTypes"].AsArray().Insert(0, new JsonObject { ["videoTypeId"] = 4, ["videoTypeState"] = 2, ["videoTypeName"] = "暂无", ["cover"] = "img/cover.png" });
        Store.Data["videoTypes"].AsArray().Add(new JsonObject { ["videoTypeId"] = 3, ["videoTypeState"] = 1, ["videoTypeName"] = "乐理", ["cover"] = "img/cover.png" });
        for (int i = 31; i <= 41; i++)
            Store.Data["videoClasses"].AsArray().Add(new JsonObject { ["videoClassId"] = i, ["videoTypeId"] = 3, ["videoClassState"] = 1, ["videoClassName"] = "识谱" + i, ["teacher"] = "张老师", ["cover"] = "img/cover.png" });
        Harness.Login();
        Program.Do("tap Btn/Video");
        Harness.Until(() => Harness.Active("TypeWindow/Grid/3"));
        Assert.True(Find("TypeWindow/Grid/1").GetComponent<Toggle>().isOn);
        // Another category before the first one's courses arrive; then its list dragged to the bottom twice before the next page.
        Program.Do("tap TypeWindow/Grid/3");
        Transform courses = Find("ClassWindow/Grid").transform;
        Harness.Until(() => courses.childCount >= 10);
        DragToBottomTwice("VideoClassWindow/ClassWindow", "ClassWindow/Scrollbar");
        Harness.Until(() => courses.childCount >= 11);
        LoginHelp.Settle();
        Assert.Equal(Enumerable.Range(31, 11).Select(i => "" + i), courses.Cast<Transform>().Select(t => t.name));
        Assert.Equal(3, GameManager.Instance.VideoClassInfo[1].videoClassInfo.Count);
    }

    [Fact]
    public void ACoverThatFailsToLoadIsSkippedAndTheOthersShow()
    {
        Harness.Boot();
        Store.Data["videoTypes"][1]["cover"] = "img/none.png";
        Store.Data["videoClasses"][1]["cover"] = "img/none.png";
        Harness.Login();
        Harness.Do("tap Btn/Video");
        Harness.Until(() => Harness.Shown("VideoClassWindow") && Find("ClassWindow/Grid").transform.childCount == 3);
        Transform types = Find("TypeWindow/Grid").transform, courses = Find("ClassWindow/Grid").transform;
        VideoClassDownload covers = VideoClassDownload.GetInstance();
        Harness.Until(() => covers.classDic.ContainsKey(13) && courses.Find("13/Image").GetComponent<Image>().sprite == covers.classDic[13]
            && covers.typeDic.ContainsKey(1) && types.Find("1").GetComponent<Image>().sprite == covers.typeDic[1]);
        Assert.False(covers.classDic.ContainsKey(12));
        Assert.False(Harness.Shown("LoadDataTipWindow"));
    }

    [Fact]
    public void DraggingTheVideoListToTheBottomLoadsTheNextPage()
    {
        OpenCourse("12");
        Transform grid = Find("VideoListWindow/Window/Grid").transform;
        Assert.Equal(10, grid.childCount);
        // Twice before the reply: the next page is asked for once.
        DragToBottomTwice("VideoListWindow/Window", "VideoListWindow/Scrollbar");
        Harness.Until(() => grid.childCount >= 12);
        LoginHelp.Settle();
        Assert.Equal(12, grid.childCount);
        Assert.Equal("综合练习", Harness.Text("Grid/132/Text_name"));
    }

    [Fact]
    public void ACourseLeftBeforeItsVideosArriveKeepsThemToItself()
    {
        ShowCourses(100);
        lock (Store.Gate)
        {
            Harness.Do("tap ClassWindow/Grid/11");
            Harness.Do("tap VideoListWindow/Btn_back");
            Harness.Do("tap ClassWindow/Grid/12");
        }
        Transform grid = Find("VideoListWindow/Window/Grid").transform;
        Harness.Until(() => grid.childCount >= 10);
        LoginHelp.Settle();
        Assert.Equal(Enumerable.Range(121, 10).Select(i => "" + i), grid.Cast<Transform>().Select(t => t.name));
        Assert.Equal(2, GameManager.Instance.videoInfo[11].videoInfo.Count);
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(100, true)]
    public void StartingAVideoPassesTheFeeCheck(int coins, bool plays)
    {
        OpenCourse("11", coins);
        int before = PlayCount();
        Harness.Do("tap Grid/111/Btn_start");
        Harness.Until(() => Harness.Shown("VideoWindow") || Tip("lessMoney"));
        Assert.Equal(plays, Harness.Shown("VideoWindow"));
        Assert.Equal(plays, PlayCount() > before && LastPlay().SongId == 111 && LastPlay().StudyType == 5);
    }

    [Theory]
    [InlineData(100, true)]
    [InlineData(0, false)]
    public void PauseAndPlayAskForTheFee(int coinsAtPlay, bool plays)
    {
        OpenCourse("11");
        StartVideo("111");
        Harness.Do("tap BtnList/BtnPause");
        Harness.Until(() => !Player.isPlaying && Active("BtnList/BtnPlay"));
        Coins(coinsAtPlay);
        Harness.Do("tap BtnList/BtnPlay");
        Harness.Until(() => Player.isPlaying || Tip("lessMoney"));
        Assert.Equal(plays, Player.isPlaying);
        Assert.Equal(plays, Active("BtnList/BtnPause"));
    }

    [Fact]
    public void ControlsHideAfterEightSecondsAndATapTogglesThem()
    {
        OpenCourse("11");
        StartVideo("111");
        Assert.True(Active("BtnList"));
        Assert.False(Active("BtnList/BigTime"));
        Harness.Frames(420);
        Assert.False(Active("BtnList"));
        Harness.Do("tap VideoWindow/VideoPlayer");
        Assert.True(Active("BtnList"));
        Harness.Do("tap VideoWindow/VideoPlayer");
        Assert.False(Active("BtnList"));
    }

    [Theory]
    [InlineData(50, 15)]
    [InlineData(250, 10)]
    public void SeekingStaysWithinTheLength(int pixels, int seconds)
    {
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_direction");
        Harness.Until(() => Harness.Shown("VideoWindow") && Player.isPlaying);
        Harness.Do("tap BtnList/BtnPause");
        SeekWithSlider(10);
        Assert.Equal(10, Player.time);
        GameObject canvas = Find("VideoWindow/VideoPlayer");
        Pointer(canvas, ExecuteEvents.beginDragHandler, 100);
        Pointer(canvas, ExecuteEvents.dragHandler, 100 + pixels);
        Assert.Equal(seconds, Find("BtnList/videoProcess").GetComponent<Slider>().value);
        Pointer(canvas, ExecuteEvents.endDragHandler, 100 + pixels);
        Assert.Equal(seconds, Player.time);
    }

    [Theory]
    [InlineData("EndPlay")]
    [InlineData("RePlay")]
    [InlineData("ContinuePlay")]
    public void TheEndPageSavesTheRecordAndOffersItsChoices(string button)
    {
        OpenCourse("11");
        StartVideo("111");
        Play record = LastPlay();
        SeekWithSlider(29);
        Harness.Until(() => Active("EndPage"));
        Assert.True(record.Ended);
        Assert.True(Active("EndPage/ContinuePlay"));
        Harness.Do("tap EndPage/" + button);
        if (button == "EndPlay")
        {
            Harness.Until(() => Harness.Shown("VideoListWindow"));
            Assert.False(Harness.Shown("VideoWindow"));
            return;
        }
        string next = button == "RePlay" ? "111" : "112";
        Harness.Until(() => Player.isPlaying && Player.url.EndsWith(next + ".mp4") && !Active("EndPage"));
        Assert.NotSame(record, LastPlay());
        Assert.Equal(int.Parse(next), LastPlay().SongId);
        SeekWithSlider(29);
        Harness.Until(() => Active("EndPage"));
        Assert.Equal(next == "111", Active("EndPage/ContinuePlay"));
    }

    [Fact]
    public void BackSavesTheRecordsEndAndReturnsToTheList()
    {
        OpenCourse("11");
        StartVideo("111");
        Harness.Do("tap BtnList/BtnBack");
        Harness.Until(() => Harness.Shown("VideoListWindow"));
        Assert.False(Harness.Shown("VideoWindow"));
        Assert.True(LastPlay().Ended);
    }

    [Fact]
    public void AGuestWatchesTheDirectVideoOnALoopAndGoesBackToLogin()
    {
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_direction");
        Harness.Until(() => Harness.Shown("VideoWindow") && Player.isPlaying);
        Assert.EndsWith("/ad/direct.mp4", Player.url);
        Harness.Do("tap BtnList/BtnPause");
        Assert.False(Player.isPlaying);
        Harness.Do("tap BtnList/BtnPlay");
        Harness.Frames(1600);
        Assert.True(Player.isPlaying);
        Assert.False(Active("EndPage"));
        Harness.Do("tap VideoWindow/VideoPlayer");
        Harness.Do("tap BtnList/BtnBack");
        Assert.True(Harness.Shown("LoginWindow"));
        Assert.False(Harness.Shown("VideoWindow"));
    }

    [Fact]
    public void TheStartClipPlaysOnTheStartWindow()
    {
        Harness.Boot();
        Transform clip = Harness.Window<BeginAnimationWindow>().transform.Find("StartAni");
        Assert.True(clip.GetComponent<VideoPlayer>().isPlaying);
        Assert.Equal(Application.streamingAssetsPath + "/start.mp4", clip.GetComponent<VideoPlayer>().url);
        Assert.Equal(1f, clip.GetComponent<RawImage>().color.a);
        Assert.NotNull(clip.GetComponent<RawImage>().texture);
    }
}
