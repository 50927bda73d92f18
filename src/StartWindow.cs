/*
 * Runs the startup screen: it creates the shared managers, applies the saved sound settings and
 * checks the network type, then asks the server for the APK version. When that version differs
 * from Application.version, a release-notes panel waits for its confirm button; otherwise the
 * resource step starts at once. UpdateLoadFile then downloads changed assets through
 * AliYunDownload if needed, and either installs the downloaded APK or loads the asset bundles and
 * opens the login window. Update copies download or bundle-load progress into the bar, driven by
 * the isUpdateAsset and isLoadComplete flags that the other methods set and clear.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;
public class StartWindow : BaseUIWindow
{
    private GameObject displayUpdate;
    private GameObject internetTips;
    private GameObject closeTips;
    private GameObject loadTime;
    private Image process;
    private Text outPut;
    private GameObject newVersion;
    private GameObject btn_sure;
    private GameObject contentWindow;
    private GameObject grid;
    private Scrollbar scrollbar;
    private Text version;
    private Text content;
    private Vector3 startPos;
    private Vector3 endPos;
    /// <summary>
    /// While true, Update shows the download counter and progress. It is set from the remote asset
    /// check and forced on when a new APK is found.
    /// </summary>
    private bool isUpdateAsset;
    /// <summary>
    /// True while asset bundles are loading, so Update shows their progress. LoadAssetBundle's
    /// callback clears it.
    /// </summary>
    private bool isLoadComplete;
    //是否升级Apk
    private bool isUpdateApk;

    /// <summary>
    /// Spaces in the release notes are swapped for U+00A0 so the Text component does not wrap lines
    /// at them.
    /// </summary>
    public static readonly string no_breaking_space = "\u00A0";


    private AliYunDownload aliyun;

    private void Awake()
    {
        // These managers are created on ConnectCAndUnity.root before anything else, because later
        // code reaches them through GetInstance() with no argument.
        GameInterface.GetInstance(ConnectCAndUnity.root);
        AudioManager.GetInstance(ConnectCAndUnity.root);
        MusicGameNet.GetInstance(ConnectCAndUnity.root).InitAddress();
        Singleton<MusicGameManager>.Instance.Init(ConnectCAndUnity.root);
        ConfirmRoleDownload.GetInstance(ConnectCAndUnity.root);
        GetSongManager.GetInstance(ConnectCAndUnity.root);
        SocketUnity.GetInstance(ConnectCAndUnity.root);
       
        CurrentUIType.Scene = EGameScene.Start;
        displayUpdate = transform.Find("displayUpdate").gameObject;
        internetTips = transform.Find("tips").gameObject;
        closeTips = transform.Find("tips/certain").gameObject;
        loadTime = transform.Find("loadTime").gameObject;
        process = transform.Find("Process").GetComponent<Image>();
        outPut = transform.Find("output").GetComponent<Text>();
        newVersion = transform.Find("newVersion").gameObject;
        btn_sure = newVersion.transform.Find("sure").gameObject;
        scrollbar = newVersion.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        version = newVersion.transform.Find("version").GetComponent<Text>();
        content = newVersion.transform.Find("content/grid/contData").GetComponent<Text>();
        grid = newVersion.transform.Find("content/grid").gameObject;
        contentWindow = newVersion.transform.Find("content").gameObject;
        // The scrollbar sits at x 340 when the notes need scrolling and is moved out to x 10000
        // when they fit.
        startPos = new Vector3(340, 0, 0);
        endPos = new Vector3(10000, 0, 0);
        aliyun = AliYunDownload.Instance;
        aliyun.outPut = outPut;
        OpenUIWindow(WindowName.BeginAnimationWindow.ToString());
        OpenUIWindow(WindowName.PauseWindow.ToString());
        UIManager.GetInstance().CloseUIWindows(WindowName.PauseWindow.ToString());
        InitData();
        // The tips dialog, shown when on mobile data, offers only this quit button, so startup
        // goes no further on that connection.
        RegisterButtonClick(closeTips, () => { Application.Quit(); });
        // Confirming the new-version panel runs UpdateLoadFile. GetApkVersion has already set both
        // flags, so the download runs and its callback installs the APK.
        EventTriggerListener.Get(btn_sure).onClick = (GameObject go) => {
            newVersion.Hide();
            UpdateLoadFile();
        };
    }

    void Start()
    {

    }

    //初始化项目数据
    void InitData()
    {
        //删除本地缓存Apk，保存缓存的apk版本与下载地与版本不同
        FileTool.DeleteFile(aliyun.apkPath);
        //加载声音配置文件
        InitVoice();
        //如果有网可用进入，否则就提示网络异常
        if (CheckInternet.Instance.IsInternet())
        {
            //判断是否为2G3G
            if (CheckInternet.Instance.currentType == InternetType.Data)
            {
                internetTips.Show();
                newVersion.Hide();
            }
            else
            {
                internetTips.Hide();
                // Only Wi-Fi or another non-mobile connection reaches the version check, after a
                // 0.2 second delay.
                Invoke("Init", 0.2f);
            }
        }
        else
        {
           // With no network, only the tip is opened and no version check or loading is started.
           GameInterface.GetInstance().OpenTips(TipName.internetExp);
        }
    }

    /// <summary>
    /// Reads the saved sound settings. An empty file or a failed read leaves the text empty, so
    /// both BGM and sound effects fall back to open.
    /// </summary>
    private void InitVoice()
    {
        string voiceSetContent = string.Empty;
        try
        {
            voiceSetContent = FileTool.DecodeLoadFileJson(AliYunDownload.Instance.voiceSetPath);
            if (voiceSetContent != string.Empty)
            {
                GameManager.Instance.voiceSetInfo = JsonMapper.ToObject<VoiceSetInfo>(voiceSetContent);
            }
        }
        catch
        {
            Debug.LogError("声音配置本地文件出错！！！");
        }
        if (voiceSetContent != string.Empty)
        {
            GameManager.Instance.BGM = (SetVoice)GameManager.Instance.voiceSetInfo.BGM;
            GameManager.Instance.SoundEffect = (SetVoice)GameManager.Instance.voiceSetInfo.soundEffect;
        }
        else
        {
            GameManager.Instance.SoundEffect = SetVoice.open;
            GameManager.Instance.BGM = SetVoice.open;
        }
        if (GameManager.Instance.BGM == SetVoice.open)
        {
            AudioManager.GetInstance().ReSetBGMVolume();
        }
        else
        {
            AudioManager.GetInstance().MuteBGMPlayer();
        }
        // The long BGM is started in both cases; the setting only decides whether the volume is
        // reset or the player muted first.
        AudioManager.GetInstance().PlayLongBGM();
    }
    void Init()
    {
        try
        {
            // The APK check is chained inside this callback, so it runs only after ReadNetXmlInfo
            // reports back and isUpdateAsset has been set.
            aliyun.ReadNetXmlInfo(() =>
            {
                isUpdateAsset = aliyun.IsUpdateEffect();
                //检测APK版本
                MusicGameNet.GetInstance().GetAPKVersionInfo(GetApkVersion, ExpApkVersion);
            });
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
       
    }
    //更新资源
    private void UpdateLoadFile()
    {
        // There are four paths: download assets then install the APK, download assets then load
        // bundles, install the APK directly, or load bundles directly. When a new APK is found,
        // isUpdateAsset is forced true, so the download always comes first.
        try
        {
            if (isUpdateAsset)
            {
                displayUpdate.SetActive(true);
                loadTime.SetActive(false);
                aliyun.DownLoadAsset(() =>
                {
                    Debug.LogError("下载资源完成");
                    if (isUpdateApk)
                    {
                        AndroidInterface.GetInstance().InstallApk(aliyun.apkPath);
                    }
                    else
                    {
                        // Clearing isUpdateAsset stops Update from writing download progress, and
                        // isLoadComplete switches it to the bundle-load progress.
                        isUpdateAsset = false;
                        isLoadComplete = true;
                        displayUpdate.SetActive(false);
                        loadTime.SetActive(true);
                        LoadAssetBundle();
                    }
                });
            }
            else
            {
                if (isUpdateApk)
                {
                    AndroidInterface.GetInstance().InstallApk(aliyun.apkPath);
                }
                else
                {
                    isLoadComplete = true;
                    displayUpdate.SetActive(false);
                    loadTime.SetActive(true);
                    LoadAssetBundle();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
      
    }
    //读取关卡数据，切换界面
    void LoadAssetBundle()
    {
        // The completion callback fixes the bar at 1 and clears isLoadComplete so Update no longer
        // overwrites it. It then hides this window and opens LoginWindow.
        ResourceLoadManager.GetInstance().LoadAssetBundleFile(() =>
        {
            Debug.LogError("加载完成！！");
            isLoadComplete = false;
            process.fillAmount = 1;
            Hiding();
            AnimationManager.GetInstance(ConnectCAndUnity.root).InitAllAnimation();
            OpenUIWindow(WindowName.LoginWindow.ToString());
        });
    }
    void ExpApkVersion(JsonData data)
    {
        // A failed version request only enqueues an error result on ConnectCAndUnity's handle;
        // startup does not continue from here.
        ConnectCAndUnity.GetInstance().handle.Enqueue(ResultType.error);
    }
    void GetApkVersion(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Only code "200" together with message "success" goes on; any other reply leaves the
        // screen waiting.
        if(code == "200" && message == "success")
        {
            var apkVersion = data["apkVersion"].ToString();
            JsonData dataContent = data["noticeContent"];
            //更新信息文本
            List<VersionNewContent> versionContent = JsonMapper.ToObject<List<VersionNewContent>>(dataContent.ToJson());
            var currentVer = Application.version;
            // The comparison ignores case and checks for any difference, not only a newer version.
            // For example, server "1.0.3" against installed "1.0.2" shows the panel, and so would
            // "1.0.1".
            if (apkVersion.ToLower() != currentVer.ToLower())
            {
                aliyun.AddDownloadApkInfo();
                isUpdateApk = true;
                isUpdateAsset = true;
               
                newVersion.Show();
                version.text = apkVersion;
                UpdateVersionContent(versionContent);
            }
            else
            {
                isUpdateApk = false;
                // Same version: no panel, and UpdateLoadFile runs with isUpdateAsset as the remote
                // asset check left it.
                UpdateLoadFile();
            }
            Debug.LogError("1111111");
        }
    }
    private void Update()
    {
        if (isUpdateAsset)
        {
            // The counter is written only while CurrentIndex is at most UpdateCount; for example,
            // it stops at "5/5" even if the index passes 5.
            if (aliyun.CurrentIndex <= aliyun.UpdateCount)
            {
                displayUpdate.GetComponent<Text>().text = aliyun.CurrentIndex + "/" + aliyun.UpdateCount;
            }
            process.fillAmount = aliyun.downloadProgress;
        }
        if (isLoadComplete)
        {
            process.fillAmount = ResourceLoadManager.GetInstance().LoadProcess;
        }
    }

    private void UpdateVersionContent(List<VersionNewContent> info)
    {
        string temp = string.Empty;
        for (int i = 0; i < info.Count;i++)
        {
            if (i != info.Count - 1)
            {
                temp += info[i].content + "\n";
            }
            else
            {
                temp += info[i].content;
            }
            temp = temp.Replace(" ", no_breaking_space);
        }    
        content.text = temp;
      
        // Text taller than 375 units gets the visible scrollbar and vertical scrolling; shorter
        // text gets neither.
        if (content.preferredHeight > 375)
        {
            scrollbar.transform.localPosition = startPos;
            contentWindow.GetComponent<ScrollRect>().vertical = true;
        }
        else
        {
            scrollbar.transform.localPosition = endPos;
            contentWindow.GetComponent<ScrollRect>().vertical = false;
        }
    }


    /// <summary>
    /// Applies the same space-to-U+00A0 replacement to whatever content.text holds when called.
    /// </summary>
    public void OnTextChange()
    {
        if (content.text.Contains(" "))
        {
            content.text = content.text.Replace(" ", no_breaking_space);
        }
    }
}
