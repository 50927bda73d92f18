/*
 * Drives the main screen of the app. Awake finds child objects by fixed hierarchy paths, registers
 * three dispatcher events and fills btnDic. OnEnable refreshes per-user state each time the window
 * shows: course locks, avatar, coin counts, the 11th-class buttons and the VIP area. It also sends
 * two requests whose callbacks set the notice badge and the homework marker. Start wires every
 * click and toggle handler once, and Unity runs Awake, then OnEnable, then Start, so the fields
 * are set before they are used. Settings live in the bounced popup, and toggles write into the
 * shared GameManager and save voiceSetInfo through WriteSetVoiceInfo.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MainWindow 主界面 包括视频课程窗口和各种功能按钮
/// </summary>
public class MainWindow : BaseUIWindow
{
    //顶部栏
    private Text userName;
    /// <summary>
    /// Shows userInfo.practiceCoin; it is filled on each OnEnable.
    /// </summary>
    private Text gold;
    /// <summary>
    /// Shows userInfo.gameCoin; it is filled on each OnEnable.
    /// </summary>
    private Text coin;

    //左侧三个按钮
    private GameObject video;//课程讲解按钮

    //右侧四个按钮
    private GameObject btn_notice;
    /// <summary>
    /// The settings button opens bounced with setBg; the sub-panel buttons below are all children
    /// of SetBg.
    /// </summary>
    private GameObject btn_set;
    /// <summary>
    /// A tap on this object closes the popup only while no sub-panel or tip is open.
    /// </summary>
    private GameObject bouncedBtn;
    private GameObject bounced;
    private GameObject btn_sound;
    private GameObject btn_cursor;
    private GameObject btn_module;
    private GameObject btn_customer;
    private GameObject btn_exit;
    private GameObject btn_mark;
    //新增班级相关按钮
    private GameObject HeadFrame;
    private GameObject setBg;
    private GameObject tipBg;
    private GameObject classRoom;//加入班级
    private GameObject homework;//我的作业
    private GameObject newHomework;//新游戏任务提示
    private GameObject soundBg;
    private GameObject close;
    private GameObject connect;
    private GameObject btn_close;
    private GameObject sure;

    //课程解锁按钮
    private GameObject btnRoot;
    /// <summary>
    /// Opens ConfirmWindow on click.
    /// </summary>
    private GameObject btn_confirm;

    //公告相关
    private GameObject noticeImg;
    /// <summary>
    /// Not assigned anywhere in this class; the badge text is noticeNum.
    /// </summary>
    private Text updateNum;
    private Text noticeNum;

    //音效
    private GameObject musicOpen;
    private GameObject musicClose;
    private GameObject soundOpen;
    private GameObject soundClose;
    //光标
    private GameObject moveCursor;
    private GameObject jumpCursor;
    private GameObject cursorBg;
    private GameObject cursorClose;
    //音频模式
    private GameObject moduleBG;
    private GameObject moduleClose;
    private GameObject module1;
    private GameObject module2;
    private GameObject module3;
    private GameObject module4;
    //头像 通知栏
    private Image headPic;
    /// <summary>
    /// The image inside the tip panel; a click on a state-2 locked course replaces its sprite.
    /// </summary>
    private Image tip;

    //体验乐园
    private GameObject BtnExperience;
    //金币和游戏币框
    private GameObject goldFrame;
    private GameObject coinFrame;
    /// <summary>
    /// The avatar frame; a click on it opens PersonalWindow.
    /// </summary>
    private GameObject frame;

    //公告和活动的数量
    private int updateCount;
    private int activCount;

    //会员头像和会员按钮
    private GameObject vipHeadPic;
    private GameObject vipBtn;
    private GameObject vipTime;
    /// <summary>
    /// The last badge total, written by both NoticeCountServer and MainNoticeCount.
    /// </summary>
    private int sum;

    //二维码
    private Image bird;
    private Image sun;

    //Manager引用
    private GameManager gameManager;

    //字典
    private Dictionary<int, WindowName> btnDic = new Dictionary<int, WindowName>();

    //动画
    private BaseAnimation birdAnim;
    private BaseAnimation sunAnim;

    //第11届课程模块
    private GameObject class11;
    private GameObject homework11;

    /// <summary>
    /// 自定义窗口初始化
    /// </summary>
    void Awake()
    {
        // The window is marked with the HideOther show mode before anything else is set up.
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Each registration ties an event name sent to MainWindow to one handler here: the badge
        // refresh, logout, and the avatar refresh.
        MsgDispatcher.RegisterEvent(this, WindowName.MainWindow, "MainNoticeCount", MainNoticeCount);
        MsgDispatcher.RegisterEvent(this, WindowName.MainWindow, "LoginOut", LoginOut);
        MsgDispatcher.RegisterEvent(this, WindowName.MainWindow, "SetHeadPic", SetHeadPic);
        // The cached manager is used by most handlers, while other lines reach the same singleton
        // through Singleton<GameManager>.Instance.
        gameManager = Singleton<GameManager>.Instance;
        //二维码
        bird = transform.Find("BG/bird").GetComponent<Image>();
        sun = transform.Find("BG/sun").GetComponent<Image>();
        //二维码动画
        birdAnim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.BirdFly);
        // The animations are fetched once and bound to the bird and sun images here; OnEnable
        // plays them and Exit stops them.
        birdAnim.InitImage(bird);
        sunAnim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.SunMove);
        sunAnim.InitImage(sun);
        //案例解说
        video = transform.Find("Btn/Video").gameObject;
        //头像框
        frame = transform.Find("Title/Frame").gameObject;
        //用户名
        userName = transform.Find("Title/Frame/Name").GetComponent<Text>();
        //金币框
        goldFrame = transform.Find("Title/GoldFrame").gameObject;
        //游戏币框
        coinFrame = transform.Find("Title/CoinFrame").gameObject;
        //金币数量
        gold = transform.Find("Title/GoldFrame/Gold").GetComponent<Text>();
        //游戏币数量
        coin = transform.Find("Title/CoinFrame/Coin").GetComponent<Text>();
        //获取到通知按钮
        btn_notice = transform.Find("Title/Btn_Notice").gameObject;
        // noticeImg is the badge; NoticeCountServer and MainNoticeCount turn it on or off and
        // write the total into noticeNum.
        noticeImg = transform.Find("Title/Btn_Notice/count").gameObject;
        noticeNum = transform.Find("Title/Btn_Notice/count/num").GetComponent<Text>();

        //设置
        btn_set = transform.Find("Title/Btn_Set").gameObject;
        // SourseBtnInit scans the direct children of btnRoot and reads each child's name as a
        // class type id.
        btnRoot = transform.Find("Btn").gameObject;
        // bounced holds the settings popup; setBg, soundBg, cursorBg, moduleBG, connect and tipBg
        // are all found under the same Title/Bounced path.
        bounced = transform.Find("Title/Bounced").gameObject;
        bouncedBtn = bounced.transform.Find("BouncedBtn").gameObject;
        // These four entries sit inside SetBg, so btn_sound.transform.parent and
        // btn_customer.transform.parent both refer to setBg.
        btn_sound = transform.Find("Title/Bounced/SetBg/Sound").gameObject;
        btn_cursor = transform.Find("Title/Bounced/SetBg/Cursor").gameObject;
        btn_customer = transform.Find("Title/Bounced/SetBg/Customer").gameObject;
        btn_exit = transform.Find("Title/Bounced/SetBg/Exit").gameObject;

        //光标
        tipBg = transform.Find("Title/Bounced/Tip").gameObject;
        // The cursor sub-panel; its close button hides it and shows setBg again.
        cursorBg = transform.Find("Title/Bounced/CursorBg").gameObject;
        cursorClose = transform.Find("Title/Bounced/CursorBg/close").gameObject;
        moveCursor = transform.Find("Title/Bounced/CursorBg/cursorSet/move").gameObject;
        jumpCursor = transform.Find("Title/Bounced/CursorBg/cursorSet/jump").gameObject;
        //提示
        tip = transform.Find("Title/Bounced/Tip/tips").GetComponent<Image>();
        // sure closes both the tip and the whole popup, while the other close buttons go back to
        // setBg.
        sure = transform.Find("Title/Bounced/Tip/sure").gameObject;
        //体验乐园
        BtnExperience = transform.Find("Btn/Experience").gameObject;
        //成绩
        btn_mark = transform.Find("Btn/Mark").gameObject;
        //音效
        soundBg = transform.Find("Title/Bounced/SoundBg").gameObject;
        // setBg has to be assigned here, before the 1080 block at the end of Awake moves it.
        setBg = transform.Find("Title/Bounced/SetBg").gameObject;
        // Looked up relative to soundBg, so this is the sound panel's own close button.
        close = soundBg.transform.Find("close").gameObject;
        //头像
        HeadFrame = transform.Find("Title/Frame/HeadFrame").gameObject;
        // OnEnable and SetHeadPic set this image's sprite from userInfo.headPic.
        headPic = transform.Find("Title/Frame/Head").GetComponent<Image>();
        //课程解锁
        btn_confirm = transform.Find("Btn/ToComfirm").gameObject;
        //加入班级
        classRoom = transform.Find("Btn/Class").gameObject;
        //声音
        musicOpen = soundBg.transform.Find("Music/open").gameObject;
        // Open and close pairs for background music and sound effects; Start adds a listener to
        // each pair.
        musicClose = soundBg.transform.Find("Music/close").gameObject;
        soundOpen = soundBg.transform.Find("Sound/open").gameObject;
        soundClose = soundBg.transform.Find("Sound/close").gameObject;
        //通知界面
        connect = transform.Find("Title/Bounced/Connect").gameObject;
        // Hides the customer panel and shows setBg again.
        btn_close = connect.transform.Find("btn_close").gameObject;
        //声音的模式
        btn_module = transform.Find("Title/Bounced/SetBg/Module").gameObject;
        moduleBG = transform.Find("Title/Bounced/MoudleBG").gameObject;
        moduleClose = moduleBG.transform.Find("close").gameObject;
        // Start maps these four toggles to soundModule values 1 to 4.
        module1 = moduleBG.transform.Find("ModleSet/module1").gameObject;
        module2 = moduleBG.transform.Find("ModleSet/module2").gameObject;
        module3 = moduleBG.transform.Find("ModleSet/module3").gameObject;
        module4 = moduleBG.transform.Find("ModleSet/module4").gameObject;

        //会员
        vipBtn = transform.Find("Title/Vip/VipPic").gameObject;
        // The parent of vipBtn, Title/Vip, is what VipTipsInit shows or hides and what the 1080
        // block shifts.
        vipHeadPic = transform.Find("Title/Vip/VipTag").gameObject;
        vipTime = transform.Find("Title/Vip/UserTime").gameObject;
        //作业
        homework = transform.Find("Btn/Homework").gameObject;
        // UnCompleteCount shows this marker when the server reports unfinished homework.
        newHomework = homework.transform.Find("new").gameObject;
        // OnEnable shows these two buttons only for users whose special value is 2.
        class11 = transform.Find("Btn/Class11").gameObject;
        homework11 = transform.Find("Btn/Homework11").gameObject;
        // The lookups at the course fetch read this map only with ids from the 102 and 103
        // buttons; both of those ids lead to LessonWindow.
        btnDic.Add(103, WindowName.LessonWindow);
        btnDic.Add(102, WindowName.LessonWindow);
        btnDic.Add(14, WindowName.MagicLibraryWindow);
        //1080
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            // On 1080 screens the settings button, the notice button and setBg move by pos1080,
            // while the name, gold, coin and VIP frames move by its negative. The two groups
            // therefore shift in opposite directions. This runs only in Awake, so enabling the
            // window again does not move them again.
            btn_set.transform.localPosition += Singleton<WindowManager>.Instance.pos1080;
            btn_notice.transform.localPosition += Singleton<WindowManager>.Instance.pos1080;
            setBg.transform.localPosition += Singleton<WindowManager>.Instance.pos1080;
            userName.transform.parent.localPosition -= Singleton<WindowManager>.Instance.pos1080;
            gold.transform.parent.localPosition -= Singleton<WindowManager>.Instance.pos1080;
            coin.transform.parent.localPosition -= Singleton<WindowManager>.Instance.pos1080;
            vipBtn.transform.parent.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }
    /// <summary>
    /// 使能界面执行脚本
    /// </summary>
    private void OnEnable()
    {
        // Stops the screen from dimming while the main window is up; the check skips the
        // assignment when the value is already set.
        if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // special equal to 2 shows both 11th-class buttons and any other value hides them; the
        // check runs on every enable, so a change of user takes effect.
        if (Singleton<GameManager>.Instance.userInfo.special == 2)
        {
            class11.Show();
            homework11.Show();
        }
        else
        {
            class11.Hide();
            homework11.Hide();
        }
        // Resets timeScale to 1, so the main screen runs at normal speed whatever value a previous
        // screen left.
        Time.timeScale = 1;
        //动画
        birdAnim.AnimationPlay();
        // Both animations start on every enable, and Exit stops them from OnDisable or
        // ResetWindow.
        sunAnim.AnimationPlay();

        bounced.Hide();
        // btn_sound's parent is setBg, so this undoes the Hide done by the customer handler;
        // bounced stays hidden until the settings button is pressed.
        btn_sound.transform.parent.gameObject.Show();
        // Runs on every enable, but SourseBtnInit does work only while courseInfoDic is empty.
        SourseBtnInit();
        //获取通知栏数量
        MusicGameNet.GetInstance().NoticeCount(NoticeCountServer);
        // With no cached sprite, the avatar is requested by URL and headPic is left as it is in
        // this branch.
        if (gameManager.userInfo.headPic == null)
        {
            ConfirmRoleDownload.GetInstance().LoadUserHeadPic(gameManager.userInfo.avatarURL);
        }
        else
        {
            headPic.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
            // MacroPara.head receives the same sprite as headPic.
            MacroPara.head = Singleton<GameManager>.Instance.userInfo.headPic;
        }
        MacroMethod.CheckNameCount(userName, gameManager.userInfo.name);

        // The two counters are written from the user info each time the window shows.
        gold.text = Singleton<GameManager>.Instance.userInfo.practiceCoin.ToString();
        coin.text = Singleton<GameManager>.Instance.userInfo.gameCoin.ToString();

        //增加体验乐园
        gameManager.SetChooseSongInfo(1, 0);

        // Invoke finds the method by its name string after 0.2 seconds, so the string must match
        // the name of VipTipsInit.
        this.Invoke("VipTipsInit", 0.2f);

        //获取课程和作业
        MusicGameNet.GetInstance().UnComplete(UnCompleteCount);
    }
    /// <summary>
    /// Start runs once, after the first OnEnable, so each handler below is attached a single time.
    /// </summary>
    void Start()
    {
        //班级为11
        EventTriggerListener.Get(class11).SetScaleChange(false).onClick = delegate (GameObject go)
        {
            // Both 11th-class buttons only open the formalStudent tip.
            GameInterface.GetInstance().OpenTips(TipName.formalStudent);
        };
        //作业11
        EventTriggerListener.Get(homework11).SetScaleChange(false).onClick = delegate (GameObject go)
        {
            GameInterface.GetInstance().OpenTips(TipName.formalStudent);
        };
        //提示金币
        EventTriggerListener.Get(goldFrame).onClick = delegate (GameObject go)
        {
            GameInterface.GetInstance().OpenTips(TipName.gold);
        };
        //提示游戏币
        EventTriggerListener.Get(coinFrame).onClick = delegate (GameObject go)
        {
            GameInterface.GetInstance().OpenTips(TipName.coin);
        };
        //案例解说
        EventTriggerListener.Get(video).onUp = delegate (GameObject go)
        {
            // Stores the choice (1, 188) in GameManager before VideoClassWindow opens.
            Singleton<GameManager>.Instance.SetChooseSongInfo(1, 188);
            OpenUIWindow(WindowName.VideoClassWindow.ToString());
        };
        //设置按钮
        EventTriggerListener.Get(btn_set).onUp = delegate (GameObject go)
        {
            // Opens the popup on its main settings list.
            bounced.Show();
            setBg.Show();
        };
        //声音
        EventTriggerListener.Get(btn_sound).onUp = delegate (GameObject go)
        {
            // The toggles are matched to the stored BGM and SoundEffect before the panel shows.
            // Their listeners fire on these isOn changes, but they act only when the stored state
            // differs, so nothing is saved by this sync.
            if (gameManager.BGM == SetVoice.open)
            {
                musicOpen.GetComponent<Toggle>().isOn = true;
                musicClose.GetComponent<Toggle>().isOn = false;
            }
            else
            {
                musicOpen.GetComponent<Toggle>().isOn = false;
                musicClose.GetComponent<Toggle>().isOn = true;
            }
            if (gameManager.SoundEffect == SetVoice.open)
            {
                soundOpen.GetComponent<Toggle>().isOn = true;
                soundClose.GetComponent<Toggle>().isOn = false;
            }
            else
            {
                soundOpen.GetComponent<Toggle>().isOn = false;
                soundClose.GetComponent<Toggle>().isOn = true;
            }
            soundBg.Show();
            setBg.Hide();
        };
        //光标
        EventTriggerListener.Get(btn_cursor).onUp = delegate (GameObject go)
        {
            // cursorSet 1 turns the jump toggle on and 2 turns the move toggle on; any other value
            // leaves both toggles unchanged. The cursor listeners have no state check, so a toggle
            // turned on here writes the same value again and saves the file.
            if (gameManager.voiceSetInfo.cursorSet == 1)
            {
                moveCursor.GetComponent<Toggle>().isOn = false;
                jumpCursor.GetComponent<Toggle>().isOn = true;
            }
            else if (gameManager.voiceSetInfo.cursorSet == 2)
            {
                moveCursor.GetComponent<Toggle>().isOn = true;
                jumpCursor.GetComponent<Toggle>().isOn = false;
            }
            cursorBg.Show();
            setBg.Hide();
        };

        //声音模式选择
        EventTriggerListener.Get(btn_module).onUp = delegate (GameObject go)
        {
            // A soundModule of 2, 3 or 4 selects that toggle. Any other value, such as 0 or 5, is
            // reset to 1 in memory and module1 is turned on. If module1 was off, its listener then
            // saves the file.
            if (gameManager.voiceSetInfo.soundModule == 2)
            {
                module1.GetComponent<Toggle>().isOn = false;
                module2.GetComponent<Toggle>().isOn = true;
                module3.GetComponent<Toggle>().isOn = false;
                module4.GetComponent<Toggle>().isOn = false;
            }
            else if (gameManager.voiceSetInfo.soundModule == 3)
            {
                module1.GetComponent<Toggle>().isOn = false;
                module2.GetComponent<Toggle>().isOn = false;
                module3.GetComponent<Toggle>().isOn = true;
                module4.GetComponent<Toggle>().isOn = false;
            }
            else if (gameManager.voiceSetInfo.soundModule == 4)
            {
                module1.GetComponent<Toggle>().isOn = false;
                module2.GetComponent<Toggle>().isOn = false;
                module3.GetComponent<Toggle>().isOn = false;
                module4.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                gameManager.voiceSetInfo.soundModule = 1;
                module1.GetComponent<Toggle>().isOn = true;
                module2.GetComponent<Toggle>().isOn = false;
                module3.GetComponent<Toggle>().isOn = false;
                module4.GetComponent<Toggle>().isOn = false;
            }
            moduleBG.Show();
            setBg.Hide();
        };
        //关闭音频模式按钮
        EventTriggerListener.Get(moduleClose).onClick = delegate (GameObject go)
        {
            // Closing the module panel returns to the main settings list.
            moduleBG.Hide();
            setBg.Show();
        };
        // Each module listener acts only when its toggle turns on; it stores its number and saves
        // the file. Turning a toggle off does nothing, so a switch from module2 to module3 saves
        // only from module3's listener.
        module1.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                gameManager.voiceSetInfo.soundModule = 1;
                WriteSetVoiceInfo();
            }
        });
        module2.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                gameManager.voiceSetInfo.soundModule = 2;
                WriteSetVoiceInfo();
            }
        });
        module3.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                gameManager.voiceSetInfo.soundModule = 3;
                WriteSetVoiceInfo();
            }
        });
        module4.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                gameManager.voiceSetInfo.soundModule = 4;
                WriteSetVoiceInfo();
            }
        });
        //客户
        EventTriggerListener.Get(btn_customer).onUp = delegate (GameObject go)
        {
            // Opens the customer panel and hides btn_customer's parent, which is setBg; btn_close
            // and OnEnable show it again.
            connect.Show();
            btn_customer.transform.parent.gameObject.Hide();
        };
        //退出登录
        EventTriggerListener.Get(btn_exit).onUp = delegate (GameObject go)
        {
            // Clears the stored accounts, writes localSetInfo to userInfoPath encrypted, then runs
            // the same LoginOut that the dispatcher event calls.
            gameManager.localSetInfo.userAccount.Clear();
            string json = JsonMapper.ToJson(gameManager.localSetInfo);
            //写入用户信息
            FileTool.EncryptCreateFile(Singleton<AliYunDownload>.Instance.userInfoPath, json);
            LoginOut(null);
        };
        //成绩成绩
        EventTriggerListener.Get(btn_mark).onUp = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.MyResultWindow.ToString());
        };
        //体验乐园
        EventTriggerListener.Get(BtnExperience).onDown = delegate (GameObject go)
        {
            // This button reacts on onDown rather than onUp and stores the choice (1, 6) before
            // CourseWindow opens.
            gameManager.SetChooseSongInfo(1, 6);
            OpenUIWindow(WindowName.CourseWindow.ToString());
        };
        //头像
        EventTriggerListener.Get(frame).SetSize(0.95f).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.PersonalWindow.ToString());
        };
        //弹窗退出
        EventTriggerListener.Get(bouncedBtn).SetScaleChange(false).onClick = delegate (GameObject go)
        {
            // A tap outside closes the popup only from the main settings list. With the sound,
            // customer, tip, cursor or module panel open the tap is ignored, and that panel's own
            // close button must be used.
            if (!soundBg.activeSelf && !connect.activeSelf && !tipBg.activeSelf && !cursorBg.activeSelf &&
                !moduleBG.activeSelf)
            {
                bounced.Hide();
                setBg.Hide();
            }
        };
        //课程解锁
        EventTriggerListener.Get(btn_confirm).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.ConfirmWindow.ToString());
        };
        //加入班级
        EventTriggerListener.Get(classRoom).onClick = delegate (GameObject go)
        {
            // Background music is muted first, and this window closes after the next one opens,
            // the reverse of the order used by the notice handler.
            AudioManager.GetInstance().MuteBGMPlayer();
            OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
            CloseUIWindow();
        };
        //公告
        EventTriggerListener.Get(btn_notice).onClick = delegate (GameObject go)
        {
            CloseUIWindow();
            OpenUIWindow(WindowName.NoticeWindow.ToString());
            // Sends (1, 2) to NoticeWindow's RunUpfateOrActive event; NoticeCountServer sends (1,
            // 1) or (2, 1) on the same event.
            MsgDispatcher.SendEvent(this, WindowName.NoticeWindow, "RunUpfateOrActive", SystemTool.GetObjectAry(1, 2));
        };

        #region  准备音效
        // Turning music on restores its volume through ReSetBGMVolume, and turning it off mutes
        // the player; both cases then save the file.
        musicOpen.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true && Singleton<GameManager>.Instance.BGM == SetVoice.close)
            {
                Singleton<GameManager>.Instance.BGM = SetVoice.open;
                AudioManager.GetInstance().ReSetBGMVolume();
                WriteSetVoiceInfo();
            }
        });

        musicClose.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true && Singleton<GameManager>.Instance.BGM == SetVoice.open)
            {
                Singleton<GameManager>.Instance.BGM = SetVoice.close;
                AudioManager.GetInstance().MuteBGMPlayer();
                WriteSetVoiceInfo();
            }
        });

        // Sound effects only change the stored flag and save it; no audio call is made here.
        soundOpen.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true && Singleton<GameManager>.Instance.SoundEffect == SetVoice.close)
            {
                Singleton<GameManager>.Instance.SoundEffect = SetVoice.open;
                WriteSetVoiceInfo();
            }
        });
        soundClose.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true && Singleton<GameManager>.Instance.SoundEffect == SetVoice.open)
            {
                Singleton<GameManager>.Instance.SoundEffect = SetVoice.close;
                WriteSetVoiceInfo();
            }
        });
        #endregion

        #region 光标
        //光标
        moveCursor.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            // move maps to cursorSet 2 and jump to 1, the same mapping the cursor handler uses
            // when it syncs the toggles.
            if (value == true)
            {
                gameManager.voiceSetInfo.cursorSet = 2;
                WriteSetVoiceInfo();
            }
        });
        jumpCursor.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value == true)
            {
                gameManager.voiceSetInfo.cursorSet = 1;
                WriteSetVoiceInfo();
            }
        });
        //光标关闭
        EventTriggerListener.Get(cursorClose).onClick = delegate (GameObject go)
        {
            // Closing the cursor panel returns to the main settings list.
            cursorBg.Hide();
            setBg.Show();
        };
        #endregion
        #region 音效 光标 客服关闭
        //音效界面关闭
        EventTriggerListener.Get(close).onClick = delegate (GameObject go)
        {
            soundBg.Hide();
            setBg.Show();
        };

        //客服关闭
        EventTriggerListener.Get(btn_close).onClick = delegate (GameObject go)
        {
            connect.Hide();
            setBg.Show();
        };

        //提示

        EventTriggerListener.Get(sure).onUp = delegate (GameObject go)
        {
            // Unlike the sub-panel close buttons, this also hides bounced, so the user leaves the
            // popup entirely.
            tipBg.Hide();
            bounced.Hide();
        };
        #endregion
        //VIP按钮
        EventTriggerListener.Get(vipBtn).SetScaleChange(false).onClick = delegate (GameObject go)
        {
            GameInterface.GetInstance().OpenVipTips(VipTipsName.buyVip);
        };
        //作业
        EventTriggerListener.Get(homework).onClick = delegate (GameObject go)
        {
            OpenUIWindow(WindowName.HomeworkWindow.ToString());
        };
    }

    /// <summary>
    /// Dispatcher handler registered in Awake; it ignores its arguments and reads userInfo.headPic
    /// again, so the sprite must already be stored there.
    /// </summary>
    public void SetHeadPic(object[] obj)
    {
        headPic.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
        MacroPara.head = Singleton<GameManager>.Instance.userInfo.headPic;
    }

    private void VipTipsInit()
    {
        // The flag is cleared on the first run, so later enables skip all VIP setup until
        // isVipTips is true again.
        if (gameManager.isVipTips)
        {
            gameManager.isVipTips = false;
            // vipState 0 hides the VIP area. States 1 to 4 show it with a status text, and only
            // state 1 shows the VIP tag; any other value changes nothing.
            switch (gameManager.userInfo.vipState)
            {
                //不是vip
                case 0:
                    vipBtn.transform.parent.gameObject.Hide();
                    break;
                //启用
                case 1:
                    vipBtn.transform.parent.gameObject.Show();
                    vipTime.GetComponent<Text>().text = ("剩余" + gameManager.userInfo.vipResidueTime + "天");
                    // The remaining-time tip is offered only at exactly 7, 3 or 1 days left, and
                    // only when this token is not in vipUserTime; with 5 days left the code falls
                    // to the else branch.
                    if (gameManager.userInfo.vipResidueTime == 7)
                    {
                        if (!IsExist(gameManager.localSetInfo.vipUserTime))
                        {
                            GameInterface.GetInstance().OpenVipTips(VipTipsName.remainTime);
                        }
                    }
                    else if (gameManager.userInfo.vipResidueTime == 3)
                    {
                        if (!IsExist(gameManager.localSetInfo.vipUserTime))
                        {
                            GameInterface.GetInstance().OpenVipTips(VipTipsName.remainTime);
                        }
                    }
                    else if (gameManager.userInfo.vipResidueTime == 1)
                    {
                        if (!IsExist(gameManager.localSetInfo.vipUserTime))
                        {
                            GameInterface.GetInstance().OpenVipTips(VipTipsName.remainTime);
                        }
                    }
                    else
                    {
                        // On any other day count, a stored token is removed from vipUserTime, and
                        // from vipUserPermission if it is there too. For example, 10 days left
                        // with the token in both lists removes it from both and saves. With the
                        // token only in vipUserPermission nothing changes, because the save
                        // depends on vipUserTime.
                        if (IsExist(gameManager.localSetInfo.vipUserTime))
                        {
                            // List.Remove drops only the first match, and IsExist has just
                            // confirmed that one exists.
                            gameManager.localSetInfo.vipUserTime.Remove(gameManager.userInfo.token);
                            if (IsExist(gameManager.localSetInfo.vipUserPermission))
                            {
                                gameManager.localSetInfo.vipUserPermission.Remove(gameManager.userInfo.token);
                            }
                            string json = JsonMapper.ToJson(gameManager.localSetInfo);
                            //写入用户信息
                            FileTool.EncryptCreateFile(Singleton<AliYunDownload>.Instance.userInfoPath, json);
                        }
                    }
                    vipHeadPic.Show();
                    break;
                //未开通
                case 2:
                    vipBtn.transform.parent.gameObject.Show();
                    vipTime.GetComponent<Text>().text = ("未开通");
                    vipHeadPic.Hide();
                    break;
                //不可用
                case 3:
                    vipBtn.transform.parent.gameObject.Show();
                    vipTime.GetComponent<Text>().text = ("不可用");
                    // The limited-use tip opens only when the token is not in vipUserPermission.
                    if (!IsExist(gameManager.localSetInfo.vipUserPermission))
                    {
                        GameInterface.GetInstance().OpenVipTips(VipTipsName.limitUse);
                    }
                    vipHeadPic.Hide();
                    break;
                //过期
                case 4:
                    vipBtn.transform.parent.gameObject.Show();
                    vipTime.GetComponent<Text>().text = ("已过期");
                    vipHeadPic.Hide();
                    break;
            }
        }
    }

    //是否在本地有存储的记录
    private bool IsExist(List<string> obj)
    {
        // A linear search for the current token by string equality: an empty list returns false,
        // and a null list throws on obj.Count.
        bool isExist = false;
        for (int i = 0; i < obj.Count; i++)
        {
            if (obj[i] == gameManager.userInfo.token)
            {
                isExist = true;
                break;
            }
        }
        return isExist;
    }


    /// <summary>
    /// 课程解锁资源初始化
    /// </summary>
    private void SourseBtnInit()
    {
        // All setup is skipped once any course list is cached, so the locks and handlers stay as
        // the last pass with an empty cache left them.
        if (gameManager.courseInfoDic.Count == 0)
        {
            for (int i = 0; i < btnRoot.transform.childCount; i++)
            {
                GameObject btn = btnRoot.transform.GetChild(i).gameObject;
                // TryParse leaves 0 when a child name is not a number, so such a button is skipped
                // unless classTypeInfoDic has the key 0.
                int classTypeId = 0;
                int.TryParse(btn.name, out classTypeId);
                if (gameManager.classTypeInfoDic.ContainsKey(classTypeId))
                {
                    ClassTypeInfo info = gameManager.classTypeInfoDic[classTypeId];
                    // State 2 shows the lock and opens the tip on click. State 3 shows the lock
                    // but sets no handler, so any onUp set by an earlier pass stays in place. Any
                    // other state hides the lock.
                    if (info.classTypeState == 2)//图片上锁,点击弹窗
                    {
                        btn.transform.Find("lock").gameObject.SetActive(true);
                        EventTriggerListener.Get(btn).onUp = delegate (GameObject go)
                        {
                            //设置按钮视图
                            bounced.Show();
                            setBg.Hide();
                            tipBg.Show();
                            // The tip sprite is loaded from Resources on each click and resized to
                            // its native size.
                            tip.sprite = Resources.Load<Sprite>("Image/funk");
                            tip.SetNativeSize();
                        };
                    }
                    else if (info.classTypeState == 3)//图片上锁,不能点击
                    {
                        btn.transform.Find("lock").gameObject.SetActive(true);
                    }
                    else//图片上解锁，能点击
                    {
                        btn.transform.Find("lock").gameObject.SetActive(false);
                        // Each pass sets the click handler again; onUp is replaced, not added to,
                        // so repeated OnEnable calls do not stack handlers, and a button unlocked
                        // since an earlier pass drops the locked-popup one set under state 2.
                        if (classTypeId == 102 || classTypeId == 103)
                        {//正常使用
                            // Only ids 102 and 103 go through the course fetch; unlocked ids other
                            // than these, 14 and 129 get the lock hidden and no handler.
                            EventTriggerListener.Get(btn).onUp = delegate (GameObject go)
                            {
                                // GetCourseServer is handed the requested id as the key for
                                // the fetched courses and for the btnDic lookup.
                                gameManager.SetChooseSongInfo(1, classTypeId);
                                // The request is sent only when this id has no cached courses;
                                // otherwise the window opens at once.
                                if (!gameManager.courseInfoDic.ContainsKey(classTypeId))
                                {
                                    MusicGameNet.GetInstance().GetCourseInfo(classTypeId, (data) => GetCourseServer(data, classTypeId));
                                }
                                else
                                {
                                    // This path reads the level back from chooseSongInfo, while
                                    // the fetch path passes the captured classTypeId to
                                    // GetCourseServer.
                                    OpenUIWindow(btnDic[gameManager.chooseSongInfo.levelId].ToString());
                                }
                            };
                        }
                        else if (classTypeId == 14)
                        {
                            //魔法神曲
                            EventTriggerListener.Get(btn).onUp = delegate (GameObject go)
                            {
                                // Magic library and parent-child buttons open their windows
                                // directly, with no course fetch.
                                gameManager.SetChooseSongInfo(1, classTypeId);
                                OpenUIWindow(WindowName.MagicLibraryWindow.ToString());
                            };
                        }
                        else if (classTypeId == 129)
                        {
                            //亲子
                            EventTriggerListener.Get(btn).onUp = delegate (GameObject go)
                            {
                                gameManager.SetChooseSongInfo(1, classTypeId);
                                OpenUIWindow(WindowName.CourseWindow.ToString());
                            };
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 声音设置存储文件
    /// </summary>
    private void WriteSetVoiceInfo()
    {
        // The enum values are stored as ints before serialising, so the saved JSON holds the sound
        // flags along with cursorSet and soundModule.
        Singleton<GameManager>.Instance.voiceSetInfo.BGM = (int)Singleton<GameManager>.Instance.BGM;
        Singleton<GameManager>.Instance.voiceSetInfo.soundEffect = (int)Singleton<GameManager>.Instance.SoundEffect;
        string json = LitJson.JsonMapper.ToJson(Singleton<GameManager>.Instance.voiceSetInfo);
        // Every settings change writes the whole voiceSetInfo to voiceSetPath, encrypted.
        FileTool.EncryptCreateFile(Singleton<AliYunDownload>.Instance.voiceSetPath, json);
    }

    /// <summary>
    /// 获取到课程回调
    /// </summary>
    /// <param name="data"></param>
    private void GetCourseServer(JsonData data, int key)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // A reply counts as a success only when code is "200" and message is "success"; any other
        // reply leaves the cache alone and opens nothing.
        if (code == "200" && message == "success")
        {
            JsonData courseInfos = data["courseInfo"];
            // The courseInfo array is turned back into JSON text and mapped to a list of
            // CourseInfo.
            List<CourseInfo> courseList = JsonMapper.ToObject<List<CourseInfo>>(courseInfos.ToJson());
            if (courseList.Count > 0)
            {
                // The courses are stored under the levelId the request went out for, even if another
                // button changed chooseSongInfo before the reply.
                Dictionary<int, CourseInfo> courseDic = new Dictionary<int, CourseInfo>();
                for (int i = 0; i < courseList.Count; i++)
                {
                    int courseId = courseList[i].courseId;
                    // Dictionary.Add throws on a repeated courseId. A levelId already stored, for
                    // example after two quick clicks that both sent a request, is replaced.
                    courseDic.Add(courseId, courseList[i]);
                }
                gameManager.courseInfoDic[key] = courseDic;
            }
            // The window opens even when the course list is empty. In that case nothing is cached,
            // so the next click fetches again. It opens only while this level is still the one
            // chosen.
            if (key == gameManager.chooseSongInfo.levelId)
            {
                OpenUIWindow(btnDic[key].ToString());
            }
        }
    }

    /// <summary>
    /// 返回登录界面
    /// </summary>
    public void LoginOut(object[] obj)
    {
        // The logout request is sent with LoginOutServer as its callback; all windows close and
        // LoginWindow opens without waiting for the reply.
        MusicGameNet.GetInstance().LoginOut(LoginOutServer);
        UIManager.GetInstance().CloseAllWindow();
        OpenUIWindow(WindowName.LoginWindow.ToString());
    }

    /// <summary>
    /// 公告数量回调
    /// </summary>
    /// <param name="data"></param>
    public void NoticeCountServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData noticeInfo = data["noticeCount"];
            List<NoticeCount> noticeCountList = JsonMapper.ToObject<List<NoticeCount>>(noticeInfo.ToJson());
            bool isUpdate = false;
            bool isActive = false;
            for (int i = 0; i < noticeCountList.Count; i++)
            {
                // Entries with noticeTypeId 1 set updateCount and isUpdate, and every other type
                // sets activeCount and isActive; when several entries share a kind, the last one
                // wins.
                if (noticeCountList[i].noticeTypeId == 1)
                {
                    gameManager.updateCount = noticeCountList[i].count;
                    if (noticeCountList[i].firstRead == 1)
                    {
                        isUpdate = true;
                    }
                    else
                    {
                        isUpdate = false;
                    }
                }
                else
                {
                    if (noticeCountList[i].firstRead == 1)
                    {
                        isActive = true;
                    }
                    else
                    {
                        isActive = false;
                    }
                    gameManager.activeCount = noticeCountList[i].count;
                }
            }
            // If no update entry had firstRead 1, NoticeWindow opens on updates with (1, 1). If it
            // did but no activity entry had firstRead 1, it opens with (2, 1). If both did,
            // nothing opens, and an empty list opens the update view.
            if (!isUpdate)
            {
                OpenUIWindow(WindowName.NoticeWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.NoticeWindow, "RunUpfateOrActive", SystemTool.GetObjectAry(1, 1));
            }
            else if (!isActive)
            {
                OpenUIWindow(WindowName.NoticeWindow.ToString());
                MsgDispatcher.SendEvent(this, WindowName.NoticeWindow, "RunUpfateOrActive", SystemTool.GetObjectAry(2, 1));
            }
            // The badge shows update plus activity counts, e.g. 2 + 3 shows "5". At 0 the badge is
            // hidden, and it is shown again once the sum rises.
            sum = gameManager.updateCount + gameManager.activeCount;
            if (sum > 0)
            {
                noticeImg.SetActive(true);
                noticeNum.text = sum.ToString();
            }
            else
            {
                noticeImg.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 刷新数据
    /// </summary>
    /// <param name="obj"></param>
    public void MainNoticeCount(object[] obj)
    {
        // Recomputes the badge from the counts held in GameManager, so a MainNoticeCount event
        // refreshes it without a request.
        sum = gameManager.updateCount + gameManager.activeCount;
        if (sum > 0)
        {
            noticeImg.SetActive(true);
            noticeNum.text = sum.ToString();
        }
        else
        {
            noticeImg.SetActive(false);
        }
    }

    //获取该用户的未完成作业数目
    private void UnCompleteCount(LitJson.JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // int.Parse throws if unCompletedCount is not an integer string; zero hides the
            // marker, and any other value, even a negative one, shows it.
            int unCompletedNum = int.Parse(data["unCompletedCount"].ToString());
            if (unCompletedNum == 0)
            {
                newHomework.Hide();
            }
            else
            {
                newHomework.Show();
            }
        }
    }

    /// <summary>
    /// 退出账户回调
    /// </summary>
    /// <param name="data"></param>
    private void LoginOutServer(LitJson.JsonData data)
    {
        // The reply is parsed and its state read, but no UI change follows here; LoginOut has
        // already switched to the login window.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData loginOutInfo = data["loginOutInfo"];
            int state = int.Parse(loginOutInfo["state"].ToString());
            if (state == 1)
            {
            }
        }
    }

    private void OnDisable()
    {
        // Disabling the window stops both animations, and ResetWindow does the same through Exit.
        Exit();
    }
    public override void ResetWindow()
    {
        Exit();
    }
    private void Exit()
    {
        // Counterpart of the AnimationPlay calls in OnEnable.
        birdAnim.AnimationStop();
        sunAnim.AnimationStop();
    }
}
