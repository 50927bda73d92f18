using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    private static Image Picture(string path)
    {
        return Program.Find(path).GetComponent<Image>();
    }

    [Theory]
    [InlineData(0, null)]
    [InlineData(30, "剩余30天")]
    public void TheMenuShowsTheUserCoinsAndVip(int vipDays, string vip)
    {
        Harness.Boot();
        string user = LoginHelp.NewUser();
        Harness.Credit(user, 5, 3, vipDays);
        Harness.Login(user, "123456");
        Harness.Until(() => GameManager.Instance.userInfo.headPic != null && Picture("Title/Frame/Head").sprite == GameManager.Instance.userInfo.headPic);
        Harness.Frames(30);
        Assert.Equal("新同学", Harness.Text("Title/Frame/Name"));
        Assert.Equal("5", Harness.Text("Title/GoldFrame/Gold"));
        Assert.Equal("3", Harness.Text("Title/CoinFrame/Coin"));
        Assert.Equal(vip, vip == null ? (Harness.Active("MainWindow/Title/Vip") ? "shown" : null) : Harness.Text("Title/Vip/UserTime"));
    }

    [Fact]
    public void TheBadgesComeFromTheServer()
    {
        Harness.Boot();
        string user = LoginHelp.NewUser();
        Harness.Login(user, "123456");
        Harness.Until(() => Harness.Shown("NoticeWindow"));
        Assert.Equal("2", Harness.Text("Title/Btn_Notice/count/num"));
        Harness.Until(() => !Harness.Active("Btn/Homework/new"));

        Harness.Boot();
        Harness.Login();
        LoginHelp.Settle();
        int homework = (int)LoginHelp.Post("androidHomework/unComplete", "token", GameManager.Instance.userInfo.token)["unCompletedCount"];
        Assert.Equal(homework > 0, Harness.Active("Btn/Homework/new"));
    }

    [Fact]
    public void CourseButtonsFollowTheirClassTypes()
    {
        Harness.Boot();
        Harness.Login();
        Assert.False(Harness.Active("Btn/102/lock"));
        Assert.True(Harness.Active("Btn/104/lock"));
        Assert.True(Harness.Active("Btn/105/lock"));
        Harness.Do("tap Btn/104");
        Assert.Equal("funk", Picture("Bounced/Tip/tips").sprite.name);
        Harness.Do("tap Bounced/Tip/sure");
        Harness.Do("tap Btn/105");
        Assert.False(Harness.Active("Title/Bounced"));
        Harness.Do("tap Btn/102");
        Harness.Until(() => Harness.Shown("LessonWindow"));
    }

    [Fact]
    public void ACourseTappedBeforeTheLastOnesReplyOpensWithItsOwnLessons()
    {
        Harness.Boot();
        Harness.Login();
        lock (StandInServer.Store.Gate)
        {
            Harness.Do("tap MainWindow/Btn/102");
            Harness.Do("tap MainWindow/Btn/103");
        }
        Harness.Until(() => Harness.Active("BtnToggle/1031"));
        Assert.Equal(1021, GameManager.Instance.courseInfoDic[102].Keys.Single());
    }

    [Fact]
    public void ACourseUnlockedSinceTheLastLoginOpens()
    {
        Harness.Boot();
        StandInServer.Store.Data["classTypes"][1]["classTypeState"] = 2;
        Harness.Login();
        Harness.Do("tap Btn/103");
        Assert.Equal("funk", Picture("Bounced/Tip/tips").sprite.name);
        Harness.Do("tap Bounced/Tip/sure");
        Harness.Do("tap Title/Btn_Set");
        Harness.Do("tap SetBg/Exit");
        Harness.Until(() => Harness.Shown("LoginWindow"));
        StandInServer.Store.Data["classTypes"][1]["classTypeState"] = 1;
        Harness.Login();
        Harness.Do("tap Btn/103");
        Harness.Until(() => Harness.Shown("LessonWindow"));
    }

    [Theory]
    [InlineData("Sound", "Music/close", "BGM", 2)]
    [InlineData("Sound", "Sound/close", "soundEffect", 2)]
    [InlineData("Cursor", "cursorSet/move", "cursorSet", 2)]
    [InlineData("Module", "ModleSet/module3", "soundModule", 3)]
    public void SettingsAreReadBackOnTheNextStart(string panel, string option, string setting, int value)
    {
        Harness.Boot();
        Harness.Login();
        Harness.Do("tap Title/Btn_Set");
        Harness.Do("tap SetBg/" + panel);
        // One choice of its group: a second tap keeps it on, the others go off.
        Harness.Do("tap " + option);
        Harness.Do("tap " + option);
        Transform picked = Program.Find(option).transform;
        Assert.All(picked.parent.Cast<Transform>(), t => Assert.Equal(t == picked, t.GetComponent<Toggle>().isOn));
        Harness.Boot(root: Harness.Root);
        Assert.Equal(value, typeof(VoiceSetInfo).GetField(setting).GetValue(GameManager.Instance.voiceSetInfo));
        if (setting == "BGM")
            Assert.Equal(SetVoice.close, GameManager.Instance.BGM);
    }

    [Fact]
    public void LogOutReturnsToLoginAndForgetsTheAccount()
    {
        Harness.Boot();
        Harness.Login();
        string token = GameManager.Instance.userInfo.token;
        Harness.Do("tap Title/Btn_Set");
        Harness.Do("tap SetBg/Exit");
        Harness.Until(() => Harness.Shown("LoginWindow"));
        Assert.True(Harness.Active("LoginWindow/Btn_Login"));
        Assert.False(Harness.Active("LoginWindow/AutomaticLogin"));
        Harness.Until(() => (string)LoginHelp.Post("androidHeartBeat/heartBeat", "token", token)["serverInfo"]["state"] == "4");
    }

    [Fact]
    public void NoticesShowBothTabsAndCountDownTheUnread()
    {
        Harness.Boot();
        string user = LoginHelp.NewUser();
        Harness.Login(user, "123456");
        Harness.Until(() => Harness.Active("cont/info") && Harness.Text("cont/info") == "新增课堂模式\n新增闯关与角色");
        Assert.False(Harness.Active("Btn_Update/Update"));
        Assert.Equal("1", Harness.Text("Btn_Active/Active/num"));
        Harness.Do("tap Btn_Control/Btn_Active");
        Assert.False(Program.Find("Btn_Control/Btn_Update").GetComponent<Toggle>().isOn);
        Harness.Until(() => Harness.Active("grid/秋季打卡活动") && GameManager.Instance.activeNoticeDic.ContainsKey(2));
        Assert.Equal(GameManager.Instance.activeNoticeDic[2].Keys.Single(), Picture("cont/infoImg").sprite);
        Assert.False(Harness.Active("Btn_Active/Active"));
        Harness.Do("tap Btn_Control/Btn_Update");
        Harness.Do("tap NoticeWindow/Close");
        Assert.False(Harness.Shown("NoticeWindow"));
        Assert.False(Harness.Active("Btn_Notice/count"));
        // Closing switched both tabs off, so the next open loads its tab again.
        Harness.Do("tap Title/Btn_Notice");
        Harness.Until(() => Harness.Active("cont/info") && Harness.Text("cont/info") == "新增课堂模式\n新增闯关与角色");
    }

    [Fact]
    public void AFailedPosterClosesTheWaitWindow()
    {
        Harness.Boot();
        lock (StandInServer.Store.Gate)
            StandInServer.Store.Data["notices"][1]["poster"] = "img/none.png";
        string user = LoginHelp.NewUser();
        Harness.Login(user, "123456");
        Harness.Until(() => Harness.Active("cont/info") && Harness.Text("cont/info") != "");
        Harness.Do("tap Btn_Control/Btn_Active");
        // The notice's content is in (its badge counted down) and its poster's download fails.
        Harness.Until(() => !Harness.Active("Btn_Active/Active"));
        Harness.Until(() => !Harness.Shown("LoadDataTipWindow"), 5);
    }

    // The data set's VIP states: 李小鼓 not opened (2), credited (1); 王小棒 expired (4).
    [Theory]
    [InlineData("13800000000", "李小鼓", 30, "UserTime")]
    [InlineData("13800000000", "李小鼓", 0, "NotOpen")]
    [InlineData("13900000000", "王小棒", 0, "TimeOut")]
    public void ThePersonalWindowFollowsTheVipState(string account, string name, int vipDays, string panel)
    {
        Harness.Boot();
        StandInServer.Store.Users[account].Activated = true;
        Harness.Credit(account, 0, 0, vipDays);
        Harness.Login(account);
        Harness.Do("tap Title/Frame");
        Harness.Until(() => Harness.Shown("PersonalWindow"));
        Assert.Equal(name, Harness.Text("PersonalWindow/BG/Name"));
        foreach (string p in new[] { "UserTime", "NotOpen", "TimeOut" })
            Assert.Equal(p == panel, Harness.Active("PersonalWindow/" + p));
        Harness.Do("tap " + panel + "/Btn");
        Assert.True(Harness.Active("buy/buytip"));
    }

    [Fact]
    public void TheVipButtonShowsHowToBuy()
    {
        Harness.Boot();
        string user = LoginHelp.NewUser();
        Harness.Credit(user, 0, 0, 30);
        Harness.Login(user, "123456");
        Harness.Do("tap Title/Vip/VipPic");
        Assert.True(Harness.Active("buy/buytip"));
        Assert.False(Harness.Active("buy/notTips"));
        Harness.Do("tap buy/iknow");
        Assert.False(Harness.Shown("VipTipsWindow"));
    }

    // A new account credited 7 VIP days (state 1), and 赵小镲's unusable VIP (state 3).
    [Theory]
    [InlineData(null, 7, "remaintip")]
    [InlineData("13500000000", 0, "limittip")]
    public void AVipReminderStaysAwayOnceDismissed(string account, int vipDays, string tip)
    {
        Harness.Boot();
        string user = account ?? LoginHelp.NewUser();
        Harness.Credit(user, 0, 0, vipDays);
        Harness.Login(user);
        Harness.Frames(30);
        Assert.True(Harness.Active("buy/" + tip));
        Harness.Do("tap buy/notTips");
        Assert.False(Harness.Shown("VipTipsWindow"));
        Harness.Do("tap Title/Btn_Set");
        Harness.Do("tap SetBg/Exit");
        Harness.Until(() => Harness.Shown("LoginWindow"));
        Harness.Login(user);
        Harness.Frames(30);
        Assert.False(Harness.Shown("VipTipsWindow"));
    }
}
