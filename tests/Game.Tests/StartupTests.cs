using System.IO;
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void FreshStartDownloadsTheAssetsAndReachesLogin()
    {
        Harness.Boot();
        Assert.True(Harness.Shown("LoginWindow"));
        Assert.True(File.Exists(Harness.Root + "ValdeDorMoFang/Effect/androidhandhit"));
        Assert.NotNull(AnimationManager.GetInstance().GetAnimationByName(AnimationName.Hand_SNARE));
    }

    [Fact]
    public void LoginWithTheKeypadOpensTheMainMenu()
    {
        Harness.Boot();
        Harness.Login();
        Assert.True(Harness.Shown("MainWindow"));
        Assert.False(Harness.Shown("LoginWindow"));
    }
}
