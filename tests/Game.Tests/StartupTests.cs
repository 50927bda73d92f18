using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartupTests
{
    /// <summary>Every downloaded file under the asset folder with its last write time.</summary>
    private static SortedDictionary<string, DateTime> Downloads()
    {
        return new SortedDictionary<string, DateTime>(Directory.GetFiles(Harness.Root + "ValdeDorMoFang", "*", SearchOption.AllDirectories)
            .Where(f => !f.EndsWith("version.xml")).ToDictionary(f => f, File.GetLastWriteTimeUtc));
    }

    [Fact]
    public void FreshStartDownloadsTheAssetsAndReachesLogin()
    {
        Harness.Boot();
        Assert.True(Harness.Shown("LoginWindow"));
        Assert.True(File.Exists(Harness.Root + "ValdeDorMoFang/Effect/androidhandhit"));
        Assert.NotNull(AnimationManager.GetInstance().GetAnimationByName(AnimationName.Hand_SNARE));
    }

    [Fact]
    public void ATrackStartedWhileTheLongTrackPlaysIsNotReplacedByTheShortOne()
    {
        Harness.Boot();
        AudioManager.GetInstance().PlayLongBGM();
        AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
        Harness.Frames(5);
        Assert.Equal("MissionBGM", AudioManager.GetInstance()._BGM.clip.name);
    }

    [Fact]
    public void ASecondStartDownloadsNothingAndReachesLogin()
    {
        Harness.Boot();
        var first = Downloads();
        Harness.Boot(root: Harness.Root);
        Assert.True(Harness.Shown("LoginWindow"));
        Assert.Equal(0, AliYunDownload.Instance.UpdateCount);
        Assert.Equal(first, Downloads());
    }

    [Theory]
    [InlineData("missing")]
    [InlineData("outdated")]
    public void AStartFetchesAgainOnlyAFileMissingOrOutdatedHere(string change)
    {
        Harness.Boot();
        string midi = Harness.Root + "ValdeDorMoFang/Midi/202.mid";
        string local = Harness.Root + "ValdeDorMoFang/version.xml";
        if (change == "missing")
            File.Delete(midi);
        else
            File.WriteAllText(local, File.ReadAllText(local).Replace("name=\"midi/202.mid\" version=\"1\"", "name=\"midi/202.mid\" version=\"0\""));
        var before = Downloads();
        Harness.Boot(root: Harness.Root);
        Assert.True(Harness.Shown("LoginWindow"));
        Assert.Equal(1, AliYunDownload.Instance.UpdateCount);
        var after = Downloads();
        Assert.True(File.Exists(midi));
        Assert.Equal(before.Where(f => f.Key != midi), after.Where(f => f.Key != midi));
        Assert.Contains("name=\"midi/202.mid\" version=\"1\"", File.ReadAllText(local));
    }

    [Theory]
    [InlineData("gone/", "700")]
    [InlineData(null, "200")]
    public void AServerErrorOrStallReachesTheVersionRequestsErrorCallback(string path, string code)
    {
        Harness.Boot();
        var stalled = new TcpListener(IPAddress.Loopback, 0);
        stalled.Start();
        string server = path == null ? "http://127.0.0.1:" + ((IPEndPoint)stalled.LocalEndpoint).Port + "/" : "http://127.0.0.1:" + Harness.Port + "/" + path;
        typeof(MusicGameNet).GetField("serverAddress", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, server);
        MusicGameNet.GetInstance().InitAddress();
        string got = null;
        MusicGameNet.GetInstance().GetAPKVersionInfo(data => got = "reply", data => got = data["code"].ToString());
        Harness.Until(() => got != null, 15);
        stalled.Stop();
        Assert.Equal(code, got);
    }

    [Fact]
    public void ANewVersionShowsItsNotesAndSureInstallsTheDownloadedApk()
    {
        Harness.Boot("2.0.0");
        Harness.Until(() => UIManager.GetInstance().GetWindowByName("StartWindow").transform.Find("newVersion").gameObject.activeSelf);
        Assert.Equal("2.0.0", Harness.Text("newVersion/version"));
        string notes = (string)StandInServer.Store.Data["apkNotice"][0]["content"];
        Assert.Equal(notes, Harness.Text("newVersion/content/grid/contData"));
        Harness.Do("tap newVersion/sure");
        string apk = AliYunDownload.Instance.apkPath;
        Harness.Until(() => AndroidJavaObject.Calls.Contains("InstallAPK(" + apk + ")"));
        Assert.True(File.Exists(apk));
        Assert.False(Harness.Shown("LoginWindow"));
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
