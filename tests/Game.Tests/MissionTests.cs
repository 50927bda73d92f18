using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Helpers shared by the mission and results tests.</summary>
public static class Run
{
    public const string Me = "13800000000";

    /// <summary>Boots on a server whose state is back to its data set, and logs in.</summary>
    public static void Start(int coins = 0, int gameCoins = 0)
    {
        Harness.Boot();
        if (coins + gameCoins > 0)
            Harness.Credit(Me, coins, gameCoins, 0);
        Harness.Login();
    }

    public static User User(string account = Me)
    {
        return Store.Users[account];
    }

    /// <summary>Drags a list to its bottom and lets go, as a finger does.</summary>
    public static void DragToBottom(string list, string scrollbar)
    {
        Harness.Do("slide " + scrollbar + " 0");
        Harness.Do("drag " + list + " -400");
    }

    public static int Rows(string grid)
    {
        return global::Program.Find(grid).transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
    }

    public static string RowText(string grid, int row, string child)
    {
        return global::Program.Find(grid).transform.GetChild(row).Find(child).GetComponent<Text>().text;
    }

    /// <summary>The song's end as the game window reaches it, with this many notes hit.</summary>
    public static void EndSong(Func<int, int> hits)
    {
        string[] games = { "FruitGameWindow", "AnimalGameWindow", "ProGameWindow", "HandGameWindow" };
        Harness.Until(() => games.Any(Harness.Shown) && AboutMidi.List_MidiData.Count > 0);
        BaseUIWindow game = UIManager.GetInstance().GetWindowByName(games.First(Harness.Shown));
        int notes = AboutMidi.List_MidiData.Count;
        AboutMidi.Game_GetScore = hits(notes);
        AboutMidi.GameOve_MissCount = notes - AboutMidi.Game_GetScore;
        AboutMidi.Max_Combo = AboutMidi.Game_GetScore;
        game.GetType().GetMethod("NerverGameOver", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, null);
    }
}

public class MissionTests
{
    private static void OpenHub()
    {
        Harness.Do("tap Btn/ToComfirm");
        Harness.Until(() => Harness.Shown("ConfirmWindow"));
    }

    /// <summary>Opens the next mission's conditions and starts it; gives the song name shown.</summary>
    private static string StartMission()
    {
        OpenHub();
        Harness.Do("tap ConfirmWindow/Btn_begin");
        Harness.Until(() => Harness.Text("ConfirmConditionWindow/bg/Num") != "");
        string song = Harness.Text("ConfirmConditionWindow/bg/SongName");
        Harness.Do("tap ConfirmConditionWindow/bg/start");
        return song;
    }

    private static void WinMission()
    {
        StartMission();
        Run.EndSong(notes => notes);
        Harness.Until(() => Harness.Active("ConfirmEndWindow/Next"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void HubShowsTheUserAndPagesTheMissionRank(int drags)
    {
        Run.Start();
        for (int i = 0; i < 11; i++)
            Store.AddUser(new JsonObject { ["account"] = "1360000000" + i, ["name"] = "队员" + i, ["organizationId"] = "1" }, "1", true).Cleared.Add(1);
        OpenHub();
        Harness.Until(() => Run.Rows("ConfirmWindow/Window/grid") == 10);
        Assert.Equal("李小鼓", Harness.Text("ConfirmWindow/MyInfos/name"));
        Assert.True(Harness.Active("ConfirmWindow/MyInfos/NoRank"));
        Assert.Equal("王小棒", Run.RowText("ConfirmWindow/Window/grid", 0, "name"));
        // The page's reply held back until every drag is made.
        lock (Store.Gate)
            for (int i = 0; i < drags; i++)
                Run.DragToBottom("ConfirmWindow/Window", "ConfirmWindow/Scrollbar");
        Harness.Until(() => Run.Rows("ConfirmWindow/Window/grid") == 12);
        Assert.Equal("12", Run.RowText("ConfirmWindow/Window/grid", 11, "rank"));
        Run.DragToBottom("ConfirmWindow/Window", "ConfirmWindow/Scrollbar");
        Harness.Frames(30);
        Assert.Equal(12, Run.Rows("ConfirmWindow/Window/grid"));
    }

    [Fact]
    public void RulePageOpensFromTheHubAndGoesBack()
    {
        Run.Start();
        OpenHub();
        Harness.Do("tap ConfirmWindow/rule");
        Assert.True(Harness.Shown("ConfirmRuleWindow"));
        Harness.Do("tap ConfirmRuleWindow/Btn_Back");
        Assert.True(Harness.Shown("ConfirmWindow"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BuyingARoleWithGameCoinsThenUsingIt(bool anotherAskedFirst)
    {
        Run.Start(gameCoins: 30);
        OpenHub();
        Harness.Do("tap ConfirmWindow/role");
        // The role in use is switched on once the last role's picture is in.
        Harness.Until(() => System.IO.File.Exists(AliYunDownload.Instance.RolePicPath + "3w.png"));
        Harness.Frames(10);
        Assert.True(Harness.Active("grid/小鼓手/use"));
        Assert.Equal(3, Run.Rows("ConfirmRoleWindow/Window/grid"));
        Harness.Do("tap grid/孙悟空/exchange");
        Assert.Equal("dui", global::Program.Find("Bunced/bg/content").GetComponent<Image>().sprite.name);
        Harness.Do("tap Bunced/btn_sure");
        Harness.Until(() => GameManager.Instance.userInfo.gameCoin == 0);
        Assert.Contains(2, Run.User().Roles);
        if (anotherAskedFirst)
        {
            Harness.Do("tap grid/猪八戒/exchange");
            Harness.Do("tap Bunced/btn_sure");
        }
        Harness.Do("tap grid/孙悟空");
        Harness.Until(() => Run.User().RoleInUse == 2);
        Assert.False(Harness.Active("grid/小鼓手/use"));
    }

    [Theory]
    [InlineData("孙悟空", "coin")]
    [InlineData("猪八戒", "gold")]
    public void ALockedRoleBeyondTheBalanceIsNotBought(string role, string tip)
    {
        Run.Start();
        OpenHub();
        Harness.Do("tap ConfirmWindow/role");
        Harness.Until(() => Harness.Active("grid/" + role + "/exchange"));
        Harness.Do("tap grid/" + role + "/exchange");
        Assert.Equal(tip, global::Program.Find("Bunced/bg/content").GetComponent<Image>().sprite.name);
        Harness.Do("tap Bunced/btn_sure");
        Harness.Frames(30);
        Assert.False(Harness.Active("ConfirmRoleWindow/Bunced"));
        Assert.True(Harness.Active("grid/" + role + "/exchange"));
        Assert.Single(Run.User().Roles);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(10)]
    public void StartingAMissionPlaysItsSongOrTellsOfTheLowBalance(int coins)
    {
        Run.Start(coins: coins);
        Assert.Equal("Basic Beat", StartMission());
        if (coins == 0)
        {
            Harness.Until(() => Harness.Shown("TipsWindow"));
            Assert.Equal("lessMoney", global::Program.Find("TipsWindow/BG/tip").GetComponent<Image>().sprite.name);
            Assert.DoesNotContain(Store.Plays, p => p.Account == Run.Me && p.Kind == "mission");
            return;
        }
        Harness.Until(() => Harness.Shown("MissionHeadWindow") && Harness.Shown("FruitGameWindow"));
        Assert.Equal("Basic Beat", Harness.Text("MissionHeadWindow/NameMask/SongName"));
        Assert.Equal(coins - 1, Run.User().Coins);
    }

    [Fact]
    public void ForfeitingAMissionVoidsTheRoundAndOffersRestartOrExit()
    {
        Run.Start(coins: 10);
        StartMission();
        Harness.Until(() => Harness.Shown("MissionHeadWindow"));
        Harness.Do("tap MissionHeadWindow/End");
        Harness.Until(() => Harness.Shown("PauseWindow"));
        Assert.False(Harness.Active("PauseWindow/Continue"));
        Assert.True(Store.Plays.Single(p => p.Account == Run.Me && p.Kind == "mission").Ended);
        Harness.Do("tap PauseWindow/Exit");
        Harness.Until(() => Harness.Text("ConfirmConditionWindow/bg/Num") == "1");
        Assert.Empty(Run.User().Cleared);
    }

    [Fact]
    public void WinningAMissionShowsTheResultGiftsAndTheNextMission()
    {
        Run.Start(coins: 10);
        WinMission();
        Assert.True(Harness.Active("ConfirmEndWindow/Win"));
        Assert.Equal(Harness.Text("ConfirmEndWindow/Over/TotleScore"), Harness.Text("ConfirmEndWindow/Over/Score"));
        Assert.Equal("1", Harness.Text("ConfirmEndWindow/Win/self"));
        Harness.Until(() => Harness.Active("ConfirmEndWindow/GiftGetWindow"));
        Assert.Equal(10, GameManager.Instance.userInfo.gameCoin);
        Harness.Do("tap GiftGetWindow/Get");
        Harness.Until(() => Harness.Active("ConfirmEndWindow/GiftWindow"));
        Assert.Equal("10 金币", Harness.Text("GiftWindow/grid/giftEle/Text"));
        Harness.Do("tap GiftWindow/OK");
        Harness.Until(() => !Harness.Active("ConfirmEndWindow/GiftWindow"));
        Harness.Do("tap ConfirmEndWindow/Next");
        Harness.Until(() => Harness.Text("ConfirmConditionWindow/bg/Num") == "2");
        Assert.Equal("鼓棒一副", Harness.Text("bg/Prize/Prize_Text"));
    }

    [Fact]
    public void LosingAMissionOffersOnlyAnotherTry()
    {
        Run.Start(coins: 10);
        StartMission();
        Run.EndSong(notes => 0);
        Harness.Until(() => Harness.Active("ConfirmEndWindow/Again"));
        Assert.True(Harness.Active("ConfirmEndWindow/Lose"));
        Assert.False(Harness.Active("ConfirmEndWindow/Next") || Harness.Active("ConfirmEndWindow/Share"));
        Harness.Do("tap ConfirmEndWindow/Again");
        Harness.Until(() => Harness.Shown("MissionHeadWindow"));
        Assert.Equal(2, Store.Plays.Count(p => p.Account == Run.Me && p.Kind == "mission"));
        Assert.Equal(8, Run.User().Coins);
    }

    [Fact]
    public void PrizesAndRecordsListTheMissionsPlayed()
    {
        Run.Start(coins: 10);
        WinMission();
        Harness.Do("tap ConfirmEndWindow/Next");
        Harness.Until(() => Harness.Text("ConfirmConditionWindow/bg/Num") == "2");
        Harness.Do("tap ConfirmConditionWindow/bg/start");
        Run.EndSong(notes => notes);
        Harness.Until(() => Harness.Active("ConfirmEndWindow/Next"));
        Assert.Equal("鼓棒一副", Harness.Text("ConfirmEndWindow/Win/prize"));
        Harness.Do("tap ConfirmEndWindow/Back");
        Harness.Until(() => Harness.Shown("ConfirmWindow"));
        Harness.Do("tap ConfirmWindow/Prize");
        Harness.Until(() => Run.Rows("ConfirmPrizeWindow/Window/grid") == 1);
        Assert.Equal("鼓棒一副", Harness.Text("PrizeData/name"));
        Harness.Do("tap ConfirmPrizeWindow/Back");
        Harness.Do("tap ConfirmWindow/record");
        Harness.Until(() => Run.Rows("ConfirmRecordWindow/Window/grid") == 2);
        Assert.Equal("Basic Beat", Harness.Text("RecordData/name"));
        Assert.True(Harness.Active("RecordData/pass"));
    }
}
