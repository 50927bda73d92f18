using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using LitJson;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityMidi;
using Xunit;

/// <summary>
/// The live class: the player joins the server stand-in's classroom, the teacher's console drives it
/// (Classroom.Command), and messages the console has no command for arrive in the client's envelope.
/// </summary>
public class ClassroomTests : IDisposable
{
    private const string Me = "13800000000";
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();

    public ClassroomTests()
    {
        // The server stand-in reports what it receives on its console.
        Console.SetOut(TextWriter.Synchronized(log));
        Harness.Boot();
        Teacher("endclass");
        // The class server refuses an account that cannot pay (every account starts unpaid).
        Harness.Credit(Me, 1, 0, 0);
        Harness.Login();
    }

    public void Dispose()
    {
        GameNet.GetInstance().DisConnect();
        // The server sees the connection close on its own thread.
        System.Threading.Thread.Sleep(300);
        Teacher("endclass");
        lock (Store.Gate)
        {
            Classroom.Invite = null;
            Classroom.Kicked.Clear();
        }
        Console.SetOut(console);
    }

    private static void Teacher(string command)
    {
        lock (Store.Gate)
            Classroom.Command(command);
    }

    private string Log()
    {
        return log.ToString();
    }

    /// <summary>A server message in the client's envelope, handled on the next frames.</summary>
    private static void Receive(ReceiveMgsEnum type, string payload)
    {
        GameNet.GetInstance().InfoQueue.Enqueue(JsonMapper.ToJson(new SocketInfo { type = (int)type, info = FileTool.EncryptString(payload) }));
        Harness.Frames(3);
    }

    private static List<Transform> Rows(string path)
    {
        return Program.Find(path).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
    }

    private static GameObject Child(string window, string path)
    {
        return UIManager.GetInstance().GetWindowByName(window).transform.Find(path).gameObject;
    }

    private static string Sprite(string window, string path)
    {
        return Child(window, path).GetComponent<Image>().sprite.name;
    }

    private static void OpenList()
    {
        Harness.Do("tap MainWindow/Btn/Class");
        Harness.Until(() => Harness.Shown("JoinClassRoomWindow") && Rows("JoinClassRoomWindow/Window/grid").Count > 0);
    }

    private void Join()
    {
        OpenList();
        Harness.Do("tap 王老师/join");
        Harness.Until(() => Harness.Shown("ClassRoomWindow") && Rows("ClassRoomWindow/Window/grid").Count == 1);
    }

    private void Song(int studyType, string window)
    {
        Teacher("song 201 " + studyType);
        Harness.Until(() => Harness.Shown(window) && Log().Contains(" is ready "));
        Teacher("start");
        Harness.Until(() => AboutMidi.Midi_State == EMidiState.Play);
    }

    /// <summary>Plays the song to its end, hitting every note on time.</summary>
    private static void PlayThrough()
    {
        var hit = new HashSet<DrumMidiData>();
        Harness.Until(() =>
        {
            foreach (DrumMidiData note in AboutMidi.List_MidiData.Where(n => !hit.Contains(n) && MidiPlayer.GetInstance().CurrentTime - n.time > 20))
            {
                hit.Add(note);
                Program.Do("hit " + note.noteId);
            }
            return AboutMidi.isOver_Midi;
        }, 60);
    }

    [Fact]
    public void ClassListPagesOnDragAndRefreshStartsOver()
    {
        JsonArray classes = Store.Data["classes"].AsArray();
        int before = classes.Count;
        lock (Store.Gate)
            for (int i = 0; i < 11; i++)
                classes.Add(new JsonObject { ["classNumber"] = "2000" + i, ["teacherName"] = "T" + i, ["teacherToken"] = "t" + i, ["members"] = new JsonArray(Me) });
        OpenList();
        Harness.Frames(10);
        Assert.Equal(10, Rows("JoinClassRoomWindow/Window/grid").Count);
        GameObject window = Program.Find("JoinClassRoomWindow/Window");
        for (int drag = 0; drag < 2; drag++)
        {
            Program.Find("JoinClassRoomWindow/Scrollbar").GetComponent<Scrollbar>().value = 0;
            ExecuteEvents.Execute(window, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
            Harness.Until(() => Rows("JoinClassRoomWindow/Window/grid").Count == before + 11);
            Harness.Frames(20);
        }
        Assert.Contains("&page=2&", Log());
        Assert.DoesNotContain("&page=3&", Log());
        Harness.Do("tap JoinClassRoomWindow/Refresh");
        Harness.Until(() => Rows("JoinClassRoomWindow/Window/grid").Count == 10);
    }

    [Fact]
    public void JoiningConnectsAndShowsTheRoster()
    {
        Join();
        Assert.Contains("received type 2: {\"token\":\"" + GameManager.Instance.userInfo.token + "\",\"classNumber\":\"19163\"", Log());
        Assert.Equal("19163", Harness.Text("ClassRoomWindow/ClassRoomNumber"));
        Assert.Equal("138****0000", Harness.Text("李小鼓/phone"));
        Assert.Equal(new[] { "1", "1", "0" }, new[] { "AllStudent", "OnStudent", "ConnectStudent" }.Select(n => Harness.Text("ClassRoomWindow/" + n)));
    }

    [Fact]
    public void RosterMasksPhonesAndCountsOnlineAndOffline()
    {
        Join();
        Receive(ReceiveMgsEnum.studentClassState, "[" + string.Join(",", new[] { "a:12:1", "b:1234:2", "c:1234567:1", "d:13812345678:3" }.Select(s => s.Split(':'))
            .Select(s => "{\"classNumber\":\"19163\",\"name\":\"" + s[0] + "\",\"account\":\"" + s[1] + "\",\"state\":" + s[2] + ",\"token\":\"x\"}")) + "]");
        Assert.Equal(new[] { "**", "12**", "1***567", "138****5678" }, new[] { "a", "b", "c", "d" }.Select(n => Harness.Text("grid/" + n + "/phone")));
        Assert.Equal(new[] { "4", "2", "1" }, new[] { "AllStudent", "OnStudent", "ConnectStudent" }.Select(n => Harness.Text("ClassRoomWindow/" + n)));
    }

    [Fact]
    public void JoinRefusedShowsTheKickedOrDisbandedTip()
    {
        lock (Store.Gate)
            Classroom.Kicked.Add(Me);
        OpenList();
        Harness.Do("tap 王老师/join");
        Harness.Until(() => Harness.Shown("OneMoreTipWindow"));
        Assert.Equal("kict", Sprite("OneMoreTipWindow", "bg"));
        Assert.False(Harness.Shown("ClassRoomWindow"));
        Harness.Do("tap OneMoreTipWindow/Know");
        MusicGameNet.GetInstance().EnterOrQuitClassRoom("00000", 1, GameInterface.GetInstance().EnterClassRoom);
        Harness.Until(() => Harness.Shown("OneMoreTipWindow"));
        Assert.Equal("end", Sprite("OneMoreTipWindow", "bg"));
    }

    [Fact]
    public void AnUnpaidStudentIsRefusedWithTheNoCoinTip()
    {
        Harness.Boot();
        Harness.Login();
        OpenList();
        Harness.Do("tap 王老师/join");
        Harness.Until(() => Harness.Shown("OneMoreTipWindow") && Log().Contains(Me + " left"));
        Assert.Equal("noCoin", Sprite("OneMoreTipWindow", "bg"));
        Assert.Contains("refused " + Me, Log());
        Assert.DoesNotContain("students: ", Log());
    }

    [Theory]
    [InlineData(2, "FruitGameWindow")]
    [InlineData(3, "ProGameWindow")]
    [InlineData(4, "AnimalGameWindow")]
    public void TeachersSongLoadsInItsModeStartsPausesAndContinues(int studyType, string window)
    {
        Join();
        Song(studyType, window);
        Assert.True(SocketUnity.GetInstance().isClassSong);
        Harness.Frames(50);
        Teacher("pause");
        Harness.Until(() => Child(window, "PauseBg").activeSelf);
        Assert.Equal(EMidiState.Pause, AboutMidi.Midi_State);
        int at = MidiPlayer.GetInstance().CurrentTime;
        Teacher("continue");
        Harness.Until(() => AboutMidi.Midi_State == EMidiState.Play);
        Assert.False(Child(window, "PauseBg").activeSelf);
        Harness.Frames(20);
        Assert.True(MidiPlayer.GetInstance().CurrentTime > at);
    }

    [Fact]
    public void ScoresUploadEveryTwoSecondsAndAtTheEndThenTheClassRanking()
    {
        Join();
        Song(2, "FruitGameWindow");
        PlayThrough();
        int score = AboutMidi.Game_GetScore;
        Assert.True(score > 10);
        // The last upload comes at the song's end and carries the final score.
        Harness.Until(() => Log().TrimEnd().EndsWith("\"score\":" + score + ",\"type\":2}"));
        string[] uploads = Log().Split('\n').Where(l => l.Contains("received type 1:")).ToArray();
        Assert.True(uploads.Length >= 5);
        Assert.Contains(uploads.Take(uploads.Length - 1), l => !l.Contains("\"score\":0,"));
        Teacher("end 12");
        Harness.Until(() => Harness.Shown("OneMoreEndWindow") && Rows("OneMoreEndWindow/Rank").Count == 2);
        List<Transform> rows = Rows("OneMoreEndWindow/Rank");
        Assert.Equal(new[] { "李小鼓:" + score + ":1", "王老师:12:teacher" }, rows.Select(r => r.Find("name").GetComponent<Text>().text + ":" + r.Find("score").GetComponent<Text>().text + ":" + r.Find("rank").GetComponent<Image>().sprite.name));
    }

    [Fact]
    public void ClassRankingSharesRanksOnTiesAndPutsTheTeacherLast()
    {
        Join();
        Receive(ReceiveMgsEnum.endGame, "[" + string.Join(",", new[] { "a:80:2", "t:50:1", "b:90:2", "c:90:2" }.Select(s => s.Split(':'))
            .Select(s => "{\"classNumber\":\"19163\",\"name\":\"" + s[0] + "\",\"account\":\"\",\"state\":1,\"score\":" + s[1] + ",\"type\":" + s[2] + ",\"token\":\"x\",\"endTime\":\"\"}")) + "]");
        Harness.Until(() => Harness.Shown("OneMoreEndWindow"));
        Assert.Equal(new[] { "b:1", "c:1", "a:2", "t:teacher" }, Rows("OneMoreEndWindow/Rank").Select(r => r.Find("name").GetComponent<Text>().text + ":" + r.Find("rank").GetComponent<Image>().sprite.name));
    }

    [Fact]
    public void SectionPracticeRepeatsTheBarsUntilTheTeacherEndsIt()
    {
        Join();
        Song(3, "ProGameWindow");
        Teacher("ab 2 3");
        Harness.Until(() => Harness.Shown("ABShowInfoWindow"));
        Assert.Equal(new[] { 2, 3 }, new[] { ResPath.ABStart, ResPath.ABEnd });
        Assert.Equal(2, GameManager.Instance.abSongInfo.startNumber);
        Teacher("abend");
        Harness.Until(() => Harness.Shown("ClassRoomWindow"));
        Assert.Equal(new[] { 0, 0 }, new[] { ResPath.ABStart, ResPath.ABEnd });
        Assert.False(GameManager.Instance.isAB);
        Assert.False(Harness.Shown("ProGameWindow"));
    }

    [Fact]
    public void EndOfClassReturnsToTheListAndTheRecordsShowIt()
    {
        Join();
        Song(2, "FruitGameWindow");
        Harness.Until(() => Log().Contains("received type 1:"));
        Teacher("end 7");
        Harness.Until(() => Harness.Shown("OneMoreEndWindow"));
        Teacher("endclass");
        Harness.Until(() => Harness.Shown("OneMoreTipWindow") && Harness.Shown("JoinClassRoomWindow") && Log().Contains(Me + " left"));
        Assert.Equal("end", Sprite("OneMoreTipWindow", "bg"));
        Harness.Do("tap OneMoreTipWindow/Know");
        Assert.False(Harness.Shown("OneMoreTipWindow"));
        Harness.Do("tap JoinClassRoomWindow/Record");
        Harness.Until(() => Harness.Shown("ClassRoomRecordWindow") && Rows("ClassRoomRecordWindow/Window/grid").Count > 0);
        Assert.Equal("19163", Harness.Text("classRecordData/classNumber"));
        Harness.Do("tap classRecordData/detail");
        Harness.Until(() => Harness.Shown("ClassRoomRecordDetailWindow") && Rows("ClassRoomRecordDetailWindow/Window/grid").Count > 0);
        // The newest class comes first.
        Transform row = Rows("ClassRoomRecordDetailWindow/Window/grid").First();
        Assert.Equal("Basic Beat", row.Find("songName").GetComponent<Text>().text);
        Assert.Matches("^\\d\\d:\\d\\d\n至\n\\d\\d:\\d\\d$", row.Find("time").GetComponent<Text>().text);
        Assert.Equal("王老师：7分", row.Find("teacherScore").GetComponent<Text>().text);
        Assert.Equal("李小鼓：0/16分", row.Find("studentScore").GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void LeavingTheClassQuitsAndDisconnects()
    {
        Join();
        Harness.Do("tap ClassRoomWindow/Back");
        Assert.True(Harness.Shown("OneMoreTipWindow"));
        Assert.Equal("exit", Sprite("OneMoreTipWindow", "bg"));
        Harness.Do("tap OneMoreTipWindow/Btn/sure");
        Harness.Until(() => Log().Contains("type=2&") && Log().Contains(Me + " left"));
        Assert.True(Harness.Shown("JoinClassRoomWindow"));
        Assert.False(GameManager.Instance.isOneMore);
    }

    [Fact]
    public void LeavingTheClassFromTheGameStopsTheSong()
    {
        Join();
        Song(4, "AnimalGameWindow");
        Harness.Do("tap Game_Head/Exit");
        Harness.Do("tap ExitTip/sure");
        Harness.Until(() => Harness.Shown("JoinClassRoomWindow"));
        Assert.Equal(EMidiState.Stop, AboutMidi.Midi_State);
    }

    [Fact]
    public void InvitationCanBeDeclinedAndAccepted()
    {
        Teacher("invite");
        Harness.Until(() => Harness.Shown("TipsWindow") && Child("TipsWindow", "ClassTips").activeSelf);
        Assert.Equal("19163", Harness.Text("ClassTips/classNumber"));
        Harness.Do("tap ClassTips/cancel");
        Harness.Until(() => !Harness.Shown("TipsWindow"));
        DateTime polls = DateTime.Now.AddSeconds(3);
        Harness.Until(() => DateTime.Now > polls);
        Assert.False(Harness.Shown("TipsWindow"));
        Teacher("invite");
        Harness.Until(() => Harness.Shown("TipsWindow"));
        Harness.Do("tap ClassTips/certain");
        Harness.Until(() => Harness.Shown("ClassRoomWindow") && Log().Contains("received type 2:"));
    }

    [Theory]
    [InlineData(ReceiveMgsEnum.endGameExp, "", "end", true)]
    [InlineData(ReceiveMgsEnum.endClass, "", "end", true)]
    [InlineData(ReceiveMgsEnum.socketExp, "socketExp", "timeOut", true)]
    [InlineData(ReceiveMgsEnum.socketExp, "lost", "socketExp", false)]
    [InlineData(ReceiveMgsEnum.kickOutClass, "1", "kict", true)]
    public void ClassEndingMessagesShowTheirTip(ReceiveMgsEnum type, string payload, string tip, bool disconnects)
    {
        Join();
        Receive(type, payload);
        Harness.Until(() => Harness.Shown("OneMoreTipWindow"));
        Assert.Equal(tip, Sprite("OneMoreTipWindow", "bg"));
        Assert.True(Child("OneMoreTipWindow", "Know").activeSelf);
        Assert.Equal(type != ReceiveMgsEnum.kickOutClass, Harness.Shown("JoinClassRoomWindow"));
        if (disconnects)
            Harness.Until(() => Log().Contains(Me + " left"));
        Teacher("students");
        Assert.EndsWith("sent type 1 to " + (disconnects ? 0 : 1) + " student(s)", Log().TrimEnd());
    }
}
