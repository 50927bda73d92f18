/*
 * Runs the in-game heads-up display for a MIDI play session: avatar, song title, score, perfect
 * and miss counters, progress bar, pause, exit, the AB segment button and a 3-2-1 resume
 * countdown. Awake registers named MsgDispatcher handlers, so hit, continue, exit, loading, start
 * and pause-background events from elsewhere reach this window, and then Init caches children and
 * wires the buttons. Hit handlers keep the combo and refresh counters from the static AboutMidi
 * state. The progress update ends the song once Cur_MidiIndex reaches the note count, and the
 * result then goes to the mission, homework, ranked, guest or classroom path. Exit restores the
 * idle display and runs from both OnDisable and ResetWindow.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class ProGameWindow : BaseUIWindow
{
    private Image head;

    private Image slider;

    private Image timing;

    private Image wait;

    private Text coinNum;
    private Text songName;
    private Text perfect;
    private Text miss;

    private Text nameSong;

    private Text song;

    private GameObject game_Head;

    private GameObject pause;

    private GameObject loading;

    private GameObject exit;

    private GameObject synchronous;

    private GameObject nameMask;

    private GameObject exitTip;

    private GameObject tipExit;

    private GameObject pauseBg;

    private GameObject abDan;

    private Transform canvas;

    private int CurUIScore = 0;

    /// <summary>
    /// Current run of consecutive perfect hits; any miss, ABDanReset or Exit sets it back to zero.
    /// </summary>
    private int ComboNumber = 0;

    /// <summary>
    /// True while the countdown started by ContunieTiming runs; it blocks the pause button and lets
    /// Update step the countdown.
    /// </summary>
    private bool isTiming = false;

    /// <summary>
    /// Seconds between countdown steps; ContunieTiming sets it back to 1.
    /// </summary>
    private float runTime = 1.0f;

    /// <summary>
    /// Unscaled seconds gathered toward the next countdown step; BeginTiming sets it back to zero.
    /// </summary>
    private float totalTime_timing = 0;

    /// <summary>
    /// Countdown step 0, 1 or 2; BeginTiming shows ComboNumber sprite 3 - gen_timing, so the steps
    /// show entries 3, 2 and 1.
    /// </summary>
    private int gen_timing;


    /// <summary>
    /// Set when exit comes from the Synchronous panel, so that ShowExitContent also hides that
    /// panel; Exit clears it.
    /// </summary>
    private bool isTipExit;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = EGameScene.Game;
        // Senders must use these event strings exactly, including the ContunieTiming and
        // ShowPuaseBg spellings, or the handler never runs.
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "MissHit", MissHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "PerfectHit", PerfectHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "Exit", ExitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "CloseLoading", CloseLoad);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "StartGame", StartGame);
        MsgDispatcher.RegisterEvent(this, WindowName.ProGameWindow, "ShowPuaseBg", ShowPuaseBg);
        Init();
    }

    private void MissHitAction(object[] obj)
    {
        MissHit();
    }

    private void PerfectHitAction(object[] obj)
    {
        PerfectHit();
    }

    private void ContinueGame(object[] obj)
    {
        ContunieTiming();
    }

    private void ExitAction(object[] obj)
    {
        Exit();
    }

    private void CloseLoad(object[] obj)
    {
        CloseLoading();
    }

    private void Init()
    {
        head = transform.Find("Game_Head/Head/headmask/Image").GetComponent<Image>();
        slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        timing = transform.Find("Timing").GetComponent<Image>();
        wait = transform.Find("Wait").GetComponent<Image>();
        coinNum = transform.Find("Game_Head/Coin/Text").GetComponent<Text>();
        songName = transform.Find("Game_Head/NameMask/SongName").GetComponent<Text>();
        // The SongClickMove is added here so that Assign can toggle or reset it depending on the
        // title width.
        songName.gameObject.AddComponent<SongClickMove>();
        perfect = transform.Find("Game_Head/Perfect").GetComponent<Text>();
        miss = transform.Find("Game_Head/Miss").GetComponent<Text>();
        game_Head = transform.Find("Game_Head").gameObject;
        pause = transform.Find("Game_Head/Pause").gameObject;
        loading = transform.Find("Loading").gameObject;
        exit = transform.Find("Game_Head/Exit").gameObject;
        synchronous = transform.Find("Synchronous").gameObject;
        nameMask = transform.Find("Game_Head/NameMask").gameObject;
        nameSong = synchronous.transform.Find("songName").GetComponent<Text>();
        //退出提示
        song = transform.Find("ExitTip/songName").GetComponent<Text>();
        exitTip = transform.Find("ExitTip").gameObject;
        tipExit = transform.Find("Synchronous/exit").gameObject;
        pauseBg = transform.Find("PauseBg").gameObject;
        abDan = game_Head.transform.Find("ABDan").gameObject;
        // Found globally by name, outside this window's hierarchy; OnEnable hides its Background
        // and Exit shows it again.
        canvas = GameObject.Find("GameStart/Canvas").transform;

        // Pause does nothing while the countdown runs. On levelId 6 it pauses MIDI and opens the
        // pause window at once. On other levels that action is stored in
        // GameInterface.openPauseWindow and GetFeelInfo is requested with argument 2 and
        // GetFeeEndServer as callback.
        RegisterEventClick(pause, (o) =>
        {
            if (!isTiming)
            {
                if (Singleton<GameManager>.Instance.chooseSongInfo.levelId == 6)
                {
                    GameInterface.GetInstance().PauseMidi();
                    OpenUIWindow(WindowName.PauseWindow.ToString());
                }
                else
                {
                    GameInterface.openPauseWindow = () =>
                    {
                        GameInterface.GetInstance().PauseMidi();
                        OpenUIWindow(WindowName.PauseWindow.ToString());
                    };
                    MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
                }
            }
        }, true);

        // The exit button reacts on release and only shows the confirmation; the sure button
        // performs the exit and cancle just hides the tip.
        EventTriggerListener.Get(exit).onUp = (o) =>
        {
            ShowExitTip();
        };
        RegisterEventClick("sure", (o) =>
        {
            ShowExitContent();
        }, true);

        RegisterEventClick("cancle", (o) =>
        {
            exitTip.Hide();
        }, true);

        // The Synchronous panel's exit skips confirmation: it sets isTipExit, fills the tip's song
        // name through ShowExitTip and then exits at once.
        EventTriggerListener.Get(tipExit).onUp = (o) =>
        {
            isTipExit = true;
            ShowExitTip();
            ShowExitContent();
        };

        //ABDan
        EventTriggerListener.Get(abDan).onClick = (o) =>
        {
            GameInterface.GetInstance().PauseMidi();
            OpenUIWindow(WindowName.ABWindow.ToString());
        };

    }



    /// <summary>
    /// Type 1 always hides the pause background. With no argument or any other type it follows
    /// startOrPause: paused shows the background and pauses MIDI, started hides it, and any other
    /// state leaves it as it is. The first argument must be a boxed int, or the cast throws.
    /// </summary>
    public void ShowPuaseBg(object[] obj)
    {
        int type = 0;
        if (obj != null && obj.Length > 0)
        {
            type = (int)obj[0];
        }
        if (type == 1)
        {
            pauseBg.Hide();
        }
        else
        {
            if (Singleton<GameManager>.Instance.startOrPause == StartOrPause.pause)
            {
                pauseBg.Show();
                GameInterface.GetInstance().PauseMidi();
            }
            else if (Singleton<GameManager>.Instance.startOrPause == StartOrPause.start)
            {
                pauseBg.Hide();
            }
        }
    }



    private void ShowExitTip()
    {
        exitTip.Show();
        song.text = Singleton<GameManager>.Instance.classSongInfo.songName;
    }

    /// <summary>
    /// Leaves the classroom game: clears isOneMore, closes this window, opens JoinClassRoomWindow,
    /// and sends EnterOrQuitClassRoom for the current class number with argument 2 and
    /// QuitClassRoom as callback.
    /// </summary>
    private void ShowExitContent()
    {
        if (isTipExit)
        {
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
        song.text = string.Empty;
        exitTip.Hide();
        Singleton<GameManager>.Instance.isOneMore = false;
        CloseUIWindow();
        OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        MusicGameNet.GetInstance().EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber, 2, GameInterface.GetInstance().QuitClassRoom);
    }

    /// <summary>
    /// Hides the global Background and hides the header in mission mode. In isOneMore mode, pause
    /// and AB are hidden and the Synchronous panel shows the class song name until StartGame hides
    /// it. Otherwise AB shows only when not homework and isBarLine is set.
    /// </summary>
    private void OnEnable()
    {
        pauseBg.Hide();
        canvas.Find("Background").gameObject.Hide();
        if (MacroPara.isMission)
        {
            game_Head.Hide();
        }
        else
        {
            game_Head.Show();
        }
        Assign();
        if (Singleton<GameManager>.Instance.isOneMore)
        {
            pause.Hide();
            abDan.Hide();
            synchronous.Show();
            nameSong.text = Singleton<GameManager>.Instance.classSongInfo.songName;
        }
        else
        {
            if (Singleton<GameManager>.Instance.isHomework)
            {
                abDan.Hide();
            }
            else
            {
                if (Singleton<GameManager>.Instance.isBarLine)
                {
                    abDan.Show();
                }
                else
                {
                    abDan.Hide();
                }
            }
            pause.Show();
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
    }

    public void StartGame(object[] obj)
    {
        synchronous.Hide();
        GameInterface.GetInstance().MidiContunieOrder();
    }

    /// <summary>
    /// In mission mode the mission header window opens before the loading overlay is hidden; Exit
    /// shows that overlay again.
    /// </summary>
    private void CloseLoading()
    {
        if (MacroPara.isMission)
        {
            OpenUIWindow(WindowName.MissionHeadWindow.ToString());
        }
        loading.Hide();
    }

    //返回游戏界面赋值
    private void Assign()
    {
        head.sprite = MacroPara.head;
        songName.text = MacroPara.songName;
        // A title wider than 360 is anchored and pivoted top-left and handed to
        // SongClickMove.ToggleClick; a shorter one is centred and reset. For example,
        // preferredWidth 420 takes the first branch and 300 the second.
        if (songName.preferredWidth > 360)
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
            songName.GetComponent<SongClickMove>().ToggleClick();
        }
        else
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            songName.GetComponent<SongClickMove>().ResetSongEle();
        }
    }

    /// <summary>
    /// Raises Max_Combo whenever the run passes it; for example, combo 12 against a stored 11 sets
    /// 12. The perfect and score texts show AboutMidi values padded to 4 digits and are not counted
    /// here. SongProgressBar runs first and may end the song.
    /// </summary>
    public void PerfectHit()
    {
        ComboNumber++;
        if (ComboNumber > AboutMidi.Max_Combo)
        {
            AboutMidi.Max_Combo = ComboNumber;
        }
        ComboEffects();
        SongProgressBar();
        MacroMethod.SetTextNumber(AboutMidi.GameOve_PerfectCount, perfect, 4);
        MacroMethod.SetTextNumber(AboutMidi.Game_GetScore, coinNum, 4);
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowPerfect", null);
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowGold", null);
        }
    }
    /// <summary>
    /// The progress bar updates before the combo reset, so a miss on the last note also ends the
    /// song.
    /// </summary>
    public void MissHit()
    {
        SongProgressBar();
        ComboNumber = 0;
        MacroMethod.SetTextNumber(AboutMidi.GameOve_MissCount, miss, 4);
    }

    /// <summary>
    /// Counts combo milestones. A run can reach each value only once, so each multiple counts once
    /// per run: at 200 both the 100 and 200 counters go up, and at 600 all three do.
    /// </summary>
    private void ComboEffects()
    {
        if (ComboNumber > 0)
        {
            if (ComboNumber % 100 == 0)
            {
                AboutMidi.ComboCount_100++;
            }
            if (ComboNumber % 200 == 0)
            {
                AboutMidi.ComboCount_200++;
            }
            if (ComboNumber % 300 == 0)
            {
                AboutMidi.ComboCount_300++;
            }
        }
    }

    //进度条
    private void SongProgressBar()
    {
        // The float cast avoids integer division; index 50 of 200 notes gives 0.25. The song ends
        // only when the index equals the count exactly.
        slider.fillAmount = AboutMidi.Cur_MidiIndex / (float)AboutMidi.List_MidiData.Count;
        if (AboutMidi.Cur_MidiIndex == AboutMidi.List_MidiData.Count)
        {
            NerverGameOver();
        }
    }

    /// <summary>
    /// Sets isOver_Midi, then reports. Outside isOneMore, missions go to GetConfirmScores and
    /// homework to GetHomeworkScores. Logged-in play saves the study record, with the rank lookup
    /// stored in openPauseWindow, and guests open game over directly. In isOneMore the score is
    /// uploaded to the class over the socket.
    /// </summary>
    private void NerverGameOver()
    {
        AboutMidi.isOver_Midi = true;
        if (!Singleton<GameManager>.Instance.isOneMore)
        {
            if (MacroPara.isMission)
            {
                GameInterface.GetInstance().GetConfirmScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo);
            }
            else if (Singleton<GameManager>.Instance.isHomework)
            {
                GameInterface.GetInstance().GetHomeworkScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo);
            }
            else
            {
                if (Singleton<GameManager>.Instance.isLogin)
                {
                    GameInterface.openPauseWindow = () =>
                    {
                        GameInterface.GetInstance().GetServerRankInfo();
                    };
                    MusicGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);
                }
                else
                {
                    GameInterface.GetInstance().OpenGameOverWindow();
                }
            }
        }
        else
        {
            if (Singleton<GameManager>.Instance.isAB)
            {
                // The AB total builds up across rounds: a total of 30 plus 12 perfects uploads 42.
                AboutMidi.ABDan_TotleScore += AboutMidi.ABDan_Perfect;
                UploadClassScore upLoadClassScore_Ab = new UploadClassScore()
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,            //token
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,      //课堂号
                    name = Singleton<GameManager>.Instance.userInfo.name,               //名称
                    account = Singleton<GameManager>.Instance.userInfo.account,          //账号
                    score = AboutMidi.ABDan_TotleScore,                 //分值

                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, upLoadClassScore_Ab);
            }
            else
            {
                UploadClassScore upLoadClassScore = new UploadClassScore()
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,                     //token
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,    //课堂号
                    name = Singleton<GameManager>.Instance.userInfo.name,                       //名称
                    account = Singleton<GameManager>.Instance.userInfo.account,                 //账号
                    score = AboutMidi.Game_GetScore,                      //分值

                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, upLoadClassScore);
            }

        }
    }

    /// <summary>
    /// Clears only the shown perfect and miss texts and the combo; the AboutMidi AB counters keep
    /// their values.
    /// </summary>
    public void ABDanReset()
    {
        MacroMethod.SetTextNumber(0, perfect, 4);
        MacroMethod.SetTextNumber(0, miss, 4);
        ComboNumber = 0;
    }

    /// <summary>
    /// The AB version of PerfectHit counts into ABDan_Perfect and shows it, with no progress-bar
    /// update or end-of-song check.
    /// </summary>
    public void ABDanPerfectHit(int sign)
    {
        AboutMidi.ABDan_Perfect++;
        ComboNumber++;
        if (ComboNumber > AboutMidi.Max_Combo)
        {
            AboutMidi.Max_Combo = ComboNumber;
        }
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Perfect, perfect, 4);
        ComboEffects();
    }

    /// <summary>
    /// Counts into ABDan_Miss and shows it; the combo is reset before ComboEffects, whose check
    /// then does nothing.
    /// </summary>
    public void ABDanMissHit()
    {
        AboutMidi.ABDan_Miss++;
        ComboNumber = 0;
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Miss, miss, 4);
        ComboEffects();
    }


    /// <summary>
    /// This method and WaitTextFadeIn start each other on completion, pulsing the wait image
    /// between alpha 50/255 and 1 until the tween is killed, as Exit does.
    /// </summary>
    private void WaitTextFadeOut()
    {
        wait.DOFade(50f / 255, 1f).SetEase(Ease.InExpo).OnComplete(() => WaitTextFadeIn());
    }

    private void WaitTextFadeIn()
    {
        wait.DOFade(1f, 1f).SetEase(Ease.Linear).OnComplete(() => WaitTextFadeOut());
    }

    /// <summary>
    /// Shows one countdown step: it kills the running fade, sets the sprite opaque white at 1.5
    /// times its size, and fades it out over one second. Steps 0 and 1 advance gen_timing. Step 2
    /// wraps it to 0, stops timing, clears isContinues and resumes MIDI, so the sprites go 3, 2, 1
    /// and play resumes on the call that shows 1.
    /// </summary>
    private void BeginTiming()
    {
        totalTime_timing = 0f;
        timing.DOKill(false);
        Sprite sp = Singleton<MusicGameManager>.Instance.ComboNumber[3 - gen_timing];
        timing.color = Color.white;
        timing.sprite = sp;
        timing.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.rect.width * 1.5f, sp.rect.height * 1.5f);
        timing.DOFade(0, 1f);
        if (gen_timing < 2)
        {
            gen_timing++;
        }
        else
        {
            gen_timing = 0;
            isTiming = false;
            Singleton<GameManager>.Instance.isContinues = false;
            GameInterface.GetInstance().MidiContunieOrder();
        }
    }

    /// <summary>
    /// The first step shows at once; Update fires the other two, runTime seconds apart.
    /// </summary>
    public void ContunieTiming()
    {
        runTime = 1f;
        isTiming = true;
        BeginTiming();
    }

    /// <summary>
    /// Two countdown drivers share totalTime_timing and gen_timing. With isContinues set, the
    /// socket's continueTime is used up before steps advance each runTime; isTiming drives the
    /// local countdown. Unscaled time keeps both running while Time.timeScale is 0.
    /// </summary>
    private void Update()
    {
        if (Singleton<GameManager>.Instance.isContinues)
        {
            // BeginTiming moves gen_timing from 0 to 1, so this starts a countdown once; after
            // step 2, isContinues is false, which stops a restart.
            if (gen_timing == 0)
            {
                BeginTiming();
            }
            if (SocketUnity.GetInstance().continueTime > 0)
            {
                SocketUnity.GetInstance().continueTime -= Time.unscaledDeltaTime;
            }
            else
            {
                totalTime_timing += Time.unscaledDeltaTime;
                if (totalTime_timing >= runTime)
                {
                    totalTime_timing = 0;
                    BeginTiming();
                }
            }
        }
        if (isTiming)
        {
            totalTime_timing += Time.unscaledDeltaTime;
            if (totalTime_timing >= runTime)
            {
                // No reset is needed here because BeginTiming zeroes totalTime_timing itself.
                BeginTiming();
            }
        }
    }

    /// <summary>
    /// 复原数值
    /// </summary>
    private void OnDisable()
    {
        Exit();
        if (!MacroPara.isNormalOver && !Singleton<GameManager>.Instance.isOneMore && !Singleton<GameManager>.Instance.isHomework)
        {
            AboutMidi.ReSet_MIDI();
            if (MacroPara.isMission)
            {
                AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
            }
            else
                AudioManager.GetInstance().PlayBGM("Audio/BGM-Short");
        }
    }

    /// <summary>
    /// The window manager's reset does the same teardown as leaving the window.
    /// </summary>
    public override void ResetWindow()
    {
        Exit();
    }

    /// <summary>
    /// Restores the idle display: shows the global Background again, sets the counters to 0000,
    /// clears the combo and timing state, kills the wait pulse and makes it transparent, and shows
    /// the loading overlay that CloseLoading hides.
    /// </summary>
    public void Exit()
    {
        canvas.Find("Background").gameObject.Show();
        head.sprite = null;
        coinNum.text = "0000";
        slider.fillAmount = 0;
        songName.text = string.Empty;
        perfect.text = "0000";
        miss.text = "0000";
        CurUIScore = ComboNumber = 0;
        isTiming = false;
        isTipExit = false;
        totalTime_timing = gen_timing = 0;
        wait.DOKill();
        wait.color = new Color(1, 1, 1, 0);
        loading.Show();
    }

}
