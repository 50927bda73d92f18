using System;
using System.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTests
{
    private static void OpenGradeTest()
    {
        Harness.Do("tap Btn/102");
        Harness.Until(() => Harness.Active("content/10212"));
        Harness.Do("tap content/10212");
        Harness.Until(() => Run.Rows("GradeTestWindow/window/grid") == 1);
    }

    /// <summary>Shows a grade's songs: grade i, part 0 (basic skills) or 1 (songs), and waits for the song named.</summary>
    private static void Songs(int grade, int part, string song)
    {
        foreach (string toggle in new[] { "grade/grid/" + grade, "baseAndsong/" + part })
            if (!global::Program.Find(toggle).GetComponent<Toggle>().isOn)
                Harness.Do("tap " + toggle);
        Harness.Until(() => Run.Rows("GradeTestWindow/window/grid") == 1 && Run.RowText("GradeTestWindow/window/grid", 0, "nameMask/name") == song);
    }

    /// <summary>Plays the listed song in fruit mode to its end and goes back to the list.</summary>
    private static void Play(string song, Func<int, int> hits)
    {
        Harness.Do("tap window/grid/" + song);
        Harness.Do("tap ModeBtn/fruit");
        Run.EndSong(hits);
        Harness.Until(() => Harness.Shown("GameOverWindow"));
        Harness.Do("tap GameOverWindow/back");
        Harness.Until(() => Harness.Shown("GradeTestWindow"));
    }

    private static void OpenResults(string button)
    {
        Harness.Do("tap GradeTestWindow/back");
        Harness.Do("tap LessonWindow/Btn_Back");
        Harness.Do("tap Btn/Mark");
        Harness.Do("tap MyResultWindow/" + button);
    }

    [Fact]
    public void GradeTestListsTheSongsOfEachGradeAndPart()
    {
        Run.Start();
        OpenGradeTest();
        Assert.Equal("Basic Beat", Run.RowText("GradeTestWindow/window/grid", 0, "nameMask/name"));
        Assert.False(Harness.Active("grade/grid/0/win") || Harness.Active("grade/grid/1/win"));
        Songs(1, 0, "Disco Beat");
        Songs(1, 1, "March Beat");
        Songs(0, 1, "Rock Beat");
    }

    [Fact]
    public void PassingBothPartsOfAGradeMarksTheSongsAndTheGrade()
    {
        Run.Start(coins: 10);
        OpenGradeTest();
        Play("Basic Beat", notes => notes);
        Assert.True(Harness.Active("window/grid/Basic Beat/pass"));
        Assert.False(Harness.Active("grade/grid/0/win"));
        Songs(0, 1, "Rock Beat");
        Play("Rock Beat", notes => notes);
        Assert.True(Harness.Active("window/grid/Rock Beat/pass"));
        Assert.True(Harness.Active("grade/grid/0/win"));
        Assert.False(Harness.Active("grade/grid/1/win"));
    }

    [Fact]
    public void CertificatesShowByTabAndEnlarge()
    {
        Run.Start(coins: 10);
        OpenGradeTest();
        Songs(0, 1, "Rock Beat");
        Play("Rock Beat", notes => notes);
        OpenResults("Btn_Certificate");
        string number = (string)Run.User().Certificates[0]["certificateNumber"];
        Harness.Until(() => Harness.Active("grid/一级证书"));
        Assert.Equal(number, Harness.Text("ProveImg/number"));
        Harness.Do("tap Prove/Btn_Skill");
        Assert.True(Harness.Active("CertificateWindow/noIpa"));
        Assert.False(Harness.Active("CertificateWindow/ProveImg"));
        Harness.Do("tap Prove/Btn_Pricatice");
        Assert.Equal(number, Harness.Text("ProveImg/number"));
        Assert.Equal("Male", Harness.Text("ProveImg/englishGender"));
        Harness.Do("tap CertificateWindow/Btn_Big");
        Harness.Frames(40);
        Assert.True(Harness.Active("CertificateWindow/Certificate"));
        Assert.Equal(1.7f, global::Program.Find("CertificateWindow/ProveImg").transform.localScale.x, 3);
        Harness.Do("tap CertificateWindow/Certificate");
        Harness.Frames(40);
        Assert.Equal(1f, global::Program.Find("CertificateWindow/ProveImg").transform.localScale.x, 3);
    }

    [Fact]
    public void GradeTestFillsWhenOpenedAgainAfterItsResultsFailed()
    {
        Run.Start();
        Harness.Do("tap Btn/102");
        Harness.Until(() => Harness.Active("content/10212"));
        // The account shown offline (state 4): the results call fails, the exam levels (an open call) come.
        lock (Store.Gate)
            Store.Sessions.Values.Single(s => s.Account == Run.Me).State = "4";
        Harness.Do("tap content/10212");
        Harness.Until(() => GameManager.Instance.examInfo.Count == 1);
        LoginHelp.Settle();
        lock (Store.Gate)
            Store.Sessions.Values.Single(s => s.Account == Run.Me).State = "1";
        Harness.Do("tap GradeTestWindow/back");
        Harness.Do("tap LessonWindow/Btn_Back");
        Harness.Do("tap Btn/102");
        Harness.Until(() => Harness.Active("content/10212"));
        Harness.Do("tap content/10212");
        Harness.Until(() => Harness.Active("GradeTestWindow/window/grid") && Run.Rows("GradeTestWindow/window/grid") == 1);
    }

    [Fact]
    public void EachGradesCertificateHasARow()
    {
        Run.Start();
        // Only the songs part passed in grades 1 and 2: one certificate each.
        lock (Store.Gate)
            foreach (int level in new[] { 9002, 9004 })
                Run.User().Passed.Add(Store.PassKey(level, Store.Level(level)[0]));
        Harness.Do("tap Btn/Mark");
        Harness.Do("tap MyResultWindow/Btn_Certificate");
        Harness.Until(() => Harness.Active("grid/一级证书"));
        Assert.True(Harness.Active("grid/二级证书"));
    }

    [Fact]
    public void ReportCardCountsTheSongsPlayed()
    {
        Run.Start(coins: 10);
        OpenGradeTest();
        Play("Basic Beat", notes => notes);
        OpenResults("Btn_Result");
        Harness.Until(() => Harness.Text("Record/PracticeNum") == "1次");
        Assert.Equal("1首曲目", Harness.Text("Record/SongNum"));
        Assert.Equal("1首", Harness.Text("Record/FullSongNum"));
        Assert.Equal("李小鼓的成绩单", Harness.Text("ResultListWindow/Title/Name"));
    }

    [Fact]
    public void StudyRecordsShowTheSongPlayedAndPageOnDrag()
    {
        Run.Start(coins: 10);
        for (int i = 0; i < 20; i++)
        {
            Play p = Store.NewPlay("study", Run.Me);
            p.SongId = 203;
            p.StudyType = 3;
            p.Start = DateTime.Now.AddDays(-1).AddMinutes(i);
            p.End = p.Start.AddMinutes(2);
            p.Ended = true;
        }
        OpenGradeTest();
        Play("Basic Beat", notes => notes / 2);
        OpenResults("Btn_Record");
        Harness.Until(() => Run.Rows("StudyRecordWindow/Window/0") == 20);
        Assert.Equal("Basic Beat", Run.RowText("StudyRecordWindow/Window/0", 0, "Songname"));
        Assert.Equal("水果模式", Run.RowText("StudyRecordWindow/Window/0", 0, "Studymode"));
        Run.DragToBottom("StudyRecordWindow/Window", "StudyRecordWindow/Scrollbar");
        Harness.Until(() => Run.Rows("StudyRecordWindow/Window/0") == 21);
        Assert.Equal("Disco Beat", Run.RowText("StudyRecordWindow/Window/0", 20, "Songname"));
        Run.DragToBottom("StudyRecordWindow/Window", "StudyRecordWindow/Scrollbar");
        Harness.Frames(30);
        Assert.Equal(21, Run.Rows("StudyRecordWindow/Window/0"));
        Assert.False(Harness.Active("StudyRecordWindow/NoRecord"));
    }
}
