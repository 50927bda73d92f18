/*
 * Loading screen started by the "LoadingNextScene" message, whose arguments are a game mode and a
 * table of actions keyed by progress percent. LoadingNext first downloads updated assets through
 * AliYunDownload when needed, then loads scene index 2 asynchronously with activation held back.
 * Update moves a displayed percent one step per frame toward the real progress, runs any action
 * registered at that percent, and allows activation at 100. LoadScene then opens the game window
 * for the mode. In multiplayer, a 30-second timer abandons the load and returns to the
 * join-classroom window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class LoadingWindow : BaseUIWindow
{
    AsyncOperation async;
    AliYunDownload aliyunTemp;
    /// <summary>
    /// Displayed percent, 0 to 100. It is set to 150 after a failed action so it never reaches 100
    /// again.
    /// </summary>
    int now = 0;
    private Image fill;
    private Text displayUpdate;
    private GameObject loadTime;//底部加载进度，资源更新的时候隐藏
    private bool isNeedUpdate = false;
    /// <summary>
    /// Actions keyed by percent; each runs once, when now reaches its key.
    /// </summary>
    Dictionary<int, LoadingPreacher> mono_dic = new Dictionary<int, LoadingPreacher>();    //进度和要执行的事情

    private GameObject tips; //加载失败提示界面
    private GameObject certainBtn;    //加载失败-确定按钮

    /// <summary>
    /// Seconds left before a multiplayer load counts as timed out; reset to 30 on enable and after
    /// each timeout.
    /// </summary>
    private float sendTime = 30;//30秒更新
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.LoadingWindow, "LoadingNextScene", LoadingNext);
        aliyunTemp = Singleton<AliYunDownload>.Instance;
        fill = transform.Find("Slider/Fill").GetComponent<Image>();
        displayUpdate = transform.Find("displayUpdate").GetComponent<Text>();
        loadTime = transform.Find("loadTime").gameObject;
        tips = transform.Find("TipsBG").gameObject;
        certainBtn = transform.Find("TipsBG/certain").gameObject;
        // 适应mac修改 暂时修改
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            transform.GetComponent<RectTransform>().sizeDelta = new Vector2(2440, 1336);
        }

        RegisterButtonClick(certainBtn, () =>
        {
            // In multiplayer the socket is disconnected before the application quits.
            if (Singleton<GameManager>.Instance.isOneMore)
            {
                SocketUnity.GetInstance().Disconnect();//如果是多人游戏中场景加载超时，断开连接，离开房间
            }
            Application.Quit();
        }, true);

    }
    private void OnEnable()
    {
        tips.Hide();

        transform.SetSiblingIndex(100);
        ConnectCAndUnity.GetInstance().Gaming();
        AudioManager.GetInstance().StopBGM();
        now = 0;
        sendTime = 30f;
    }




    private void OnDisable()
    {
        // 表示已经加载完毕
        Singleton<GameManager>.Instance.isLoading = false;
    }
    private void Update()
    {

        if (isNeedUpdate)
        {
            fill.fillAmount = aliyunTemp.downloadProgress;
            displayUpdate.text = aliyunTemp.CurrentIndex + "/" + aliyunTemp.UpdateCount;
        }
        else
        {
            // Nothing advances until the scene load has started and isSendHeart is set. This
            // return also skips the multiplayer timeout check for that frame.
            if (async == null || !Singleton<GameManager>.Instance.isSendHeart)
            {
                return;
            }
            int target = 0;
            // With activation held back, Unity's progress stops at 0.9, so 0.9 and above map to
            // 100. Example: progress 0.45 gives a target of 45, and now climbs one per frame, so
            // reaching 45 from 0 takes 45 frames.
            if (async.progress < 0.9f)
            {
                target = ((int)(async.progress * 100));
            }
            else
            {
                target = 100;
            }
            if (now < target)
            {
                now++;
            }
            if (now <= 100)
            {
                fill.fillAmount = now / 100f;
            }
            //此处检测当前是否有触发新事件的进度点
            Check_Run_LoadFunction(now);

            if (now == 100)
            {
                //只有当前加载中的进度条为100时，并且目前已经没有触发新动作的条件，才开始激活场景对象进行跳转加载
                async.allowSceneActivation = true;
            }
        }

        // This countdown uses scaled time and also runs during an asset download.
        if (Singleton<GameManager>.Instance.isOneMore)
        {
            sendTime -= Time.deltaTime;
            if (sendTime < 0)
            {
                sendTime = 30f;
                // On timeout, the code notifies the server, closes every window, shows the
                // join-classroom window and the tip, then disconnects.
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.songTimeOut, Singleton<GameManager>.Instance.socketClassInfo);
                //场景需要的资源太大，导致场景加载超时，这里回到上一个界面并提示
                Singleton<GameManager>.Instance.tipStyle = TipStyle.connectTimeOut;
                UIManager.GetInstance().CloseAllWindow();
                UIManager.GetInstance().ShowUIWindow(WindowName.JoinClassRoomWindow.ToString());
                UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
                SocketUnity.GetInstance().Disconnect();
            }
        }
    }
    /// <summary>
    /// 检测并使用委托的方式传入事件
    /// </summary>
    /// <param name="now"></param>
    private void Check_Run_LoadFunction(int now)
    {
        if (mono_dic != null)
        {
            try
            {
                LoadingPreacher _preacher; //中间缓存值，用于保存委托传过来的东西
                if (mono_dic.TryGetValue(now, out _preacher))   //如果条件类型符合参数的条件，则取value值
                {
                    // Taken out first, so a stalled progress value does not run it again.
                    mono_dic.Remove(now);
                    _preacher.Function(_preacher.Para);
                }
            }
            catch
            {
                //避免在加载流程中发生错误卡住
                this.now = 150;
                tips.Show();
            }
        }
    }

    /// <summary>
    /// 场景加载：
    /// 当加载进度与mono_dic中的进度值一致时，将会调用绑定在一起的事件函数
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    IEnumerator LoadScene(EGameMode mode)
    {
        async = SceneManager.LoadSceneAsync(2);
        async.allowSceneActivation = false;//加载完毕时不直接进入场景
        // The operation finishes only after Update allows activation at 100, so the code below
        // runs once the new scene is active.
        yield return async;

        // A mode without a case opens no game window.
        switch (mode)
        {
            //开始创建新场景
            case EGameMode.FruitMode:
                OpenUIWindow(WindowName.FruitGameWindow.ToString());
                break;
            case EGameMode.AnimalMode:
                OpenUIWindow(WindowName.AnimalGameWindow.ToString());
                break;
            case EGameMode.ProMode:
                OpenUIWindow(WindowName.ProGameWindow.ToString());
                break;
            case EGameMode.HandMode:
                OpenUIWindow(WindowName.HandGameWindow.ToString());
                break;
        }

        // The mission header opens only if it is not already loaded.
        if (MacroPara.isMission)
        {
            if (!UIManager.GetInstance().IsLoadWindow(WindowName.MissionHeadWindow.ToString()))
            {
                OpenUIWindow(WindowName.MissionHeadWindow.ToString());
            }

        }

        // Resets the bar for the next load.
        now = 0;
        fill.fillAmount = now;
    }


    private void LoadingNextScene(EGameMode mode, Dictionary<int, LoadingPreacher> dic = null)
    {
        //初始化信息，加载下一个Unity场景路径为s的场景
        mono_dic = dic;
        // dic may be null; Check_Run_LoadFunction then skips all actions.
        StartCoroutine(LoadScene(mode));
    }


    //加载下一个场景
    private void LoadingNext(object[] obj)
    {
        // obj[0] must be an EGameMode and obj[1] a Dictionary<int, LoadingPreacher> or null, or
        // the casts throw.
        isNeedUpdate = false;
        Singleton<GameManager>.Instance.isLoading = true;
        // 检查并下载资源
        if (aliyunTemp.IsUpdateVoice())
        {
            // While downloading, Update shows download progress and a file counter instead of
            // scene progress. The callback switches the display back and starts the scene load.
            isNeedUpdate = true;
            displayUpdate.gameObject.Show();
            loadTime.Hide();

            aliyunTemp.DownLoadAsset(() =>
            {

                isNeedUpdate = false;
                displayUpdate.gameObject.Hide();
                loadTime.Show();
                LoadingNextScene((EGameMode)obj[0], (Dictionary<int, LoadingPreacher>)obj[1]);
            });
        }
        else
        {
            displayUpdate.gameObject.Hide();
            loadTime.Show();
            LoadingNextScene((EGameMode)obj[0], (Dictionary<int, LoadingPreacher>)obj[1]);
        }



    }

}
