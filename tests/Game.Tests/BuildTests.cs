using Xunit;

/// <summary>Rules the screens rest on: the message routes and the chosen-song levels.</summary>
public class BuildTests
{
    [Theory]
    [InlineData(TipName.accountError, null, "ToastBG")]
    [InlineData(TipName.classTips, "8888", "ClassTips")]
    public void ATipIsRoutedToTheTipsWindowWithItsArguments(TipName tip, string classNumber, string panel)
    {
        Harness.Boot();
        // Sent to module TipsWindow as "OpenTip": the tip alone, or the tip with its three strings.
        GameInterface.GetInstance().OpenTips(tip, classNumber, "王老师", "127.0.0.1");
        Assert.True(Harness.Shown("TipsWindow"));
        Assert.True(Program.Find("TipsWindow/" + panel).activeSelf);
        if (classNumber != null)
            Assert.Equal(classNumber, Harness.Text("ClassTips/classNumber"));
    }

    [Theory]
    [InlineData(1, 14, 14, 14, 14, 14, -1)]
    [InlineData(3, 9, 102, 5, 9, 9, -1)]
    [InlineData(4, 7, 102, 5, 6, 7, 201)]
    [InlineData(4, 8, 102, 5, 6, 8, -1)]
    [InlineData(5, 9, 102, 5, 6, 7, 201)]
    public void ChoosingALevelSetsItAndTheLevelsBelowAndDropsTheSongOnlyForAnotherLevel(int index, int id, int classType, int lesson, int course, int level, int song)
    {
        var manager = new GameManager();
        SongInfoLocal chosen = manager.chooseSongInfo;
        chosen.classTypeId = 102;
        chosen.lessonId = 5;
        chosen.courseId = 6;
        chosen.levelId = 7;
        chosen.songId = 201;
        manager.SetChooseSongInfo(index, id);
        Assert.Equal(new[] { classType, lesson, course, level, song }, new[] { chosen.classTypeId, chosen.lessonId, chosen.courseId, chosen.levelId, chosen.songId });
    }
}
