using UnityEngine;
using Xunit;

/// <summary>The window framework (UIManager, UIMaskManager) as the windows' own buttons drive it.</summary>
public class WindowTests
{
    private static Transform Of(string window)
    {
        return UIManager.GetInstance().GetWindowByName(window).transform;
    }

    [Fact]
    public void AWindowOpenedFromTheMenuHidesItAndItsBackButtonShowsItAgain()
    {
        Harness.Boot();
        Harness.Login();
        Harness.Do("tap MainWindow/Title/Frame");
        Assert.True(Harness.Shown("PersonalWindow"));
        Assert.False(Harness.Shown("MainWindow"));
        Harness.Do("tap PersonalWindow/Btn_Back");
        Assert.True(Harness.Shown("MainWindow"));
        Assert.False(Harness.Shown("PersonalWindow"));
    }

    [Fact]
    public void ClosingAHideOtherWindowBringsBackTheLoginWithItsBackdropBehindIt()
    {
        Harness.Boot();
        Harness.Do("tap LoginWindow/Btn_exper");
        Assert.True(Harness.Shown("CourseWindow"));
        Assert.False(Harness.Shown("LoginWindow"));
        Assert.False(Harness.Shown("BeginAnimationWindow"));
        Harness.Do("tap CourseWindow/back");
        Harness.Frames(2);
        Assert.False(Harness.Shown("CourseWindow"));
        Assert.True(Harness.Shown("LoginWindow"));
        Assert.True(Harness.Shown("BeginAnimationWindow"));
        // The intro video is the login screen's backdrop: drawn first, under the login controls.
        Assert.True(Of("BeginAnimationWindow").GetSiblingIndex() < Of("LoginWindow").GetSiblingIndex());
    }

    [Fact]
    public void APopUpShowsOverTheMenuOnItsMaskAndTakesTheMaskAwayWhenClosed()
    {
        Harness.Boot();
        Harness.Login();
        Harness.Do("tap MainWindow/Title/GoldFrame");
        Transform tips = Of("TipsWindow");
        Transform mask = null;
        foreach (Transform child in tips.parent)
            if (child.name == "UIMask")
                mask = child;
        Assert.True(Harness.Shown("TipsWindow"));
        Assert.True(Harness.Shown("MainWindow"));
        Assert.Equal("0", Harness.Text("TipsWindow/gold"));
        Assert.True(mask.gameObject.activeSelf);
        Assert.Equal(tips.GetSiblingIndex() - 1, mask.GetSiblingIndex());
        Harness.Do("tap TipsWindow/NoBG/sure");
        Harness.Frames(15);
        Assert.False(Harness.Shown("TipsWindow"));
        Assert.False(mask.gameObject.activeSelf);
        Assert.True(Harness.Shown("MainWindow"));
    }
}
