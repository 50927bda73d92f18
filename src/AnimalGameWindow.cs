/*
 * Drives the on-screen display for one round of the rhythm game. Awake looks up the child UI
 * elements once and subscribes to dispatcher events for hits, misses, coins, the resume countdown,
 * loading and game start. The handlers then update the counters, the combo digits, the progress
 * bar and the flying coins. Much of the round state lives in the static AboutMidi fields and the
 * GameManager singleton, which other code also uses. OnEnable fills the AboutMidi position lists,
 * and OnDisable or ResetWindow clears them. When the shared MIDI index reaches the note count, the
 * round result is reported by the path that matches the current mode.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class AnimalGameWindow : BaseUIWindow
{
    private Image head;
    private Image slider;
    private Image hitEffect;
    private Image perfect_Effect;
    private Image miss_Effect;
    private Image timing;
    private Image wait;
    private Image Combo_Kilobit;
    private Image Combo_Hundred;
    private Image Combo_Decade;
    private Image Combo_Single;
    /// <summary>
    /// Holds the four combo digit images in the order Combo_Kilobit, Combo_Hundred, Combo_Decade,
    /// Combo_Single, as added in Init; that is the order handed to SetSpriteNumber.
    /// </summary>
    List<Image> List_ComboImage = new List<Image>();
    private Text coinNum;
    private Text songName;
    private Text perfect;
    private Text miss;
    private Text nameSong;
    private Text song;
    private GameObject game_Head;
    private GameObject pause;
    private GameObject loading;
    private GameObject sliderStar;
    private GameObject exit;
    private GameObject synchronous;
    private GameObject nameMask;
    private GameObject exitTip;
    private GameObject tipExit;
    private GameObject pauseBg;
    private GameObject abDan;
    private Transform GoldCoin;
    private Transform end;
    private Transform canvas;
    private Transform animal;
    private Transform midi_StarPos;
    /// <summary>
    /// Coin counter shown in coinNum; it goes up by one per GiveMeSomeGold event and goes back to 0
    /// in ResetSomething.
    /// </summary>
    private int CurUIScore;
    /// <summary>
    /// Current hit streak; a miss, ABDanReset or ResetSomething sets it to 0.
    /// </summary>
    private int ComboNumber;
    /// <summary>
    /// True while a resume countdown started by ContunieTiming is running; the pause button is
    /// ignored meanwhile.
    /// </summary>
    private bool isTiming;
    /// <summary>
    /// Seconds of unscaled time between two countdown steps.
    /// </summary>
    private float runTime = 1f;
    private float totalTime_timing;
    /// <summary>
    /// Countdown step, 0 to 2; BeginTiming shows sprite ComboNumber[3 - gen_timing], so the steps
    /// use sprites 3, 2 and 1.
    /// </summary>
    private int gen_timing;
    /// <summary>
    /// Set when the player leaves from the synchronous panel, so ShowExitContent also hides that
    /// panel.
    /// </summary>
    private bool isTipExit;
    private float posX;
    public AnimalGameWindow()
    {
    }
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = EGameScene.Game;

        // The event keys must match the strings the senders use exactly as written. Init runs
        // after the subscriptions so every UI lookup happens once per window.
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "MissHit", MissHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "PerfectHit", PerfectHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "GiveMeSomeGold", GetCoin);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "CloseLoading", CloseLoad);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "StartGame", StartGame);
        MsgDispatcher.RegisterEvent(this, WindowName.AnimalGameWindow, "ShowPuaseBg", ShowPuaseBg);
        Init();
    }
    private void MissHitAction(object[] obj)
    {
        MissHit();
    }
    private void PerfectHitAction(object[] obj)
    {
        // obj[0] must be a boxed int lane index; it selects an entry in AboutMidi.MidiObj_EndPos.
        PerfectHit((int)obj[0]);
    }
    private void GetCoin(object[] obj)
    {
        GiveMeSomeGold();
    }
    private void ContinueGame(object[] obj)
    {
        ContunieTiming();
    }
    private void CloseLoad(object[] obj)
    {
        CloseLoading();
    }
    private void Init()
    {
        // All paths are fixed child names. If one is missing, Find returns null and the chained
        // GetComponent throws.
        head = transform.Find("Game_Head/Head/PlayerHand").GetComponent<Image>();
        slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        sliderStar = slider.transform.Find("star").gameObject;
        hitEffect = transform.Find("HitEffects").GetComponent<Image>();
        perfect_Effect = transform.Find("HitEffects/Perfect").GetComponent<Image>();
        miss_Effect = transform.Find("HitEffects/Miss").GetComponent<Image>();
        timing = transform.Find("Timing").GetComponent<Image>();
        wait = transform.Find("Wait").GetComponent<Image>();
        coinNum = transform.Find("Game_Head/Coin").GetComponent<Text>();
        songName = transform.Find("Game_Head/NameMask/SongName").GetComponent<Text>();
        // The component is added once here; Assign later calls ToggleClick or ResetSongEle on it
        // depending on the title width.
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
        song = transform.Find("ExitTip/songName").GetComponent<Text>();
        exitTip = transform.Find("ExitTip").gameObject;
        tipExit = transform.Find("Synchronous/exit").gameObject;
        pauseBg = transform.Find("PauseBg").gameObject;
        abDan = game_Head.transform.Find("ABDan").gameObject;
        // Looked up by a global path, outside this window's hierarchy; OnEnable hides its
        // Background and ResetSomething shows it again.
        canvas = GameObject.Find("GameStart/Canvas").transform;
        GoldCoin = transform.Find("GoldCoin").transform;
        Combo_Kilobit = transform.Find("HitEffects/ComboNum/K").GetComponent<Image>();
        Combo_Hundred = transform.Find("HitEffects/ComboNum/H").GetComponent<Image>();
        Combo_Decade = transform.Find("HitEffects/ComboNum/D").GetComponent<Image>();
        Combo_Single = transform.Find("HitEffects/ComboNum/S").GetComponent<Image>();
        List_ComboImage.Add(Combo_Kilobit);
        List_ComboImage.Add(Combo_Hundred);
        List_ComboImage.Add(Combo_Decade);
        List_ComboImage.Add(Combo_Single);
        RegisterEventClick(pause, (go) =>
        {
            if (isTiming == false)
            {
                // Level 6 pauses at once. Other levels store the pause in
                // GameInterface.openPauseWindow and request info with GetFeelInfo(2, ...), so the
                // pause only happens if that stored delegate is invoked later.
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
        EventTriggerListener.Get(exit).onUp = (go) =>
        {
            ShowExitTip();
        };
        RegisterEventClick("sure", (go) =>
          {
              ShowExitContent();
          }, true);
        RegisterEventClick("cancle", (go) =>
          {
              exitTip.Hide();
          }, true);
        // isTipExit is set before ShowExitContent, so the synchronous panel is also hidden and its
        // song name cleared. The exit tip is shown and hidden again in the same call.
        EventTriggerListener.Get(tipExit).onUp = (go) =>
        {
            isTipExit = true;
            ShowExitTip();
            ShowExitContent();
        };
        // Pauses the MIDI before opening the AB window.
        EventTriggerListener.Get(abDan).onClick = (go) =>
         {
             GameInterface.GetInstance().PauseMidi();
             OpenUIWindow(WindowName.ABWindow.ToString());
         };
    }
    /// <summary>
    /// A null payload counts as 0. A value of 1 always hides the background. Any other value
    /// follows GameManager.startOrPause and pauses the MIDI when it is pause.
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
            // If startOrPause is neither pause nor start, the background is left as it is.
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
    /// Clears the tip text, returns to the class room window and tells the server the player left
    /// the class, using code 2. isOneMore is set to false before CloseUIWindow, so any OnDisable
    /// that runs during the close takes the non-class branch.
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
    /// Prepares the display each time the window opens; the star marker returns to x = -245 before
    /// any progress is drawn.
    /// </summary>
    void OnEnable()
    {
        pauseBg.Hide();
        canvas.Find("Background").gameObject.Hide();
        sliderStar.transform.localPosition = new Vector3(-245, 0, 0);
        if (MacroPara.isMission)
        {
            game_Head.Hide();
        }
        else
        {
            game_Head.Show();
        }
        Assign();
        // Class room round: pause and AB are hidden and the waiting panel shows the class song
        // until StartGame arrives. Otherwise AB is shown only when the round is not homework and
        // isBarLine is true.
        if (Singleton<GameManager>.Instance.isOneMore)
        {
            pause.Hide();
            synchronous.Show();
            abDan.Hide();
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
                if (Singleton<GameManager>.Instance.isBarLine==false)
                {
                    abDan.Hide();
                }
                else
                {
                    abDan.Show();
                }           
            }
            pause.Show();
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
            
    }
    /// <summary>
    /// Hides the waiting panel and tells GameInterface to resume the MIDI.
    /// </summary>
    public void StartGame(object[] obj)
    {
        synchronous.Hide();
        GameInterface.GetInstance().MidiContunieOrder();
    }
    /// <summary>
    /// In mission mode the mission header window is opened before the loading cover is removed.
    /// </summary>
    private void CloseLoading()
    {
        if (MacroPara.isMission)
        {
            OpenUIWindow(WindowName.MissionHeadWindow.ToString());
        }
        loading.Hide();
    }
    /// <summary>
    /// A title wider than 380 units, for example 500, is anchored and pivoted at the top-left and
    /// SongClickMove is toggled. A narrower one is centred and reset. The lane children are then
    /// appended to the AboutMidi lists; nothing here clears them, so the ResetSomething run on
    /// disable keeps them from doubling on the next enable.
    /// </summary>
    private void Assign()
    {
        head.sprite = MacroPara.head;
        songName.text = MacroPara.songName;
        if (songName.preferredWidth > 380)
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0, 1f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1f);
            songName.GetComponent<SongClickMove>().ToggleClick();
        }
        else
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            songName.GetComponent<SongClickMove>().ResetSongEle();
        }
        end = transform.Find("RunWay/Pos/End");
        for (int i = 0; i < end.childCount; i++)
        {
            AboutMidi.MidiObj_EndPos.Add(end.GetChild(i));
        }
        animal = transform.Find("RunWay/Pos/Base");
        for (int i = 0; i < animal.childCount; i++)
        {
            AboutMidi.MidiObj_ClickDrum.Add(animal.GetChild(i));
        }

    }
    /// <summary>
    /// Binds each of the four StarBoom images to the animation whose enum value is Animal_StarBoom1
    /// plus the image index.
    /// </summary>
    private void Anim()
    {
        for (int i = 0; i < 4; i++)
        {
            Image image = transform.Find("Combo/StarBoom/" + i).GetComponent<Image>();
            BaseAnimation anim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.Animal_StarBoom1 + i);
            anim.InitImage(image);
        }
    }
    #region ------------------游戏事件----------------------
    /// <summary>
    /// Raises the streak and the round maximum, redraws the digits from MusicGameManager's sprite
    /// array, then flashes the perfect sprite by copying it into the shared hitEffect image.
    /// </summary>
    private  void PerfectComboCheck()
    {
        ComboNumber += 1;
        if (ComboNumber > AboutMidi.Max_Combo)
        {
            AboutMidi.Max_Combo = ComboNumber;
        }
        MacroMethod.SetSpriteNumber(ComboNumber, List_ComboImage, Singleton<MusicGameManager>.Instance.ComboNumber);
        hitEffect.sprite = perfect_Effect.sprite;
        ImageFadeEffect(hitEffect);
        ComboEffects();
    }
    /// <summary>
    /// Resets the streak and flashes the miss sprite through the same hitEffect image.
    /// </summary>
    private void MissComboCheck()
    {
        ComboNumber = 0;
        hitEffect.sprite = miss_Effect.sprite;
        ImageFadeEffect(hitEffect);
        ComboEffects();
    }
    /// <summary>
    /// perfect时
    /// </summary>
    public void PerfectHit(int sign)
    {
        // Adds a point to Game_GetScore. The perfect text shows AboutMidi.GameOve_PerfectCount,
        // which this method does not change itself.
        AboutMidi.Game_GetScore++;
        PerfectComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(AboutMidi.GameOve_PerfectCount, perfect, 4);
        //飞金币
        CreateGoldCoinObj(AboutMidi.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x);
        // Runs after the counters change, so the last note's score is already counted when the
        // round ends.
        SongProgressBar();
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowPerfect", null);
        }       
    }
    /// <summary>
    ///miss时
    /// </summary>
    public void MissHit()
    {
        SongProgressBar();
        MissComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            // On a miss the digits vanish at once instead of fading: their tweens are killed and
            // alpha is set to 0.
            List_ComboImage[i].DOKill(false);
            List_ComboImage[i].color = new Color(1, 1, 1,0);
        }
        MacroMethod.SetTextNumber(AboutMidi.GameOve_MissCount, miss, 4);
    }
    /// <summary>
    /// Combo连击产生的动画效果
    /// </summary>
    private void ComboEffects()
    {
        // Counts streak milestones: at 300 the 100 and 300 counters each go up by one, at 200 the
        // 100 and 200 counters, and at 600 all three.
        if (ComboNumber > 0)
        {
            if (ComboNumber % 100 == 0)
            {
                AboutMidi.ComboCount_100 += 1;
            }
            if (ComboNumber % 200 == 0)
            {
                AboutMidi.ComboCount_200 += 1;
            }
            if (ComboNumber % 300 == 0)
            {
                AboutMidi.ComboCount_300 += 1;
            }
        }
    }
    /// <summary>
    /// hit及连击数显示图的淡入淡出
    /// </summary>
    /// <param name="effect"></param>
    private void ImageFadeEffect(Image effect)
    {
        // Killing the running tween first lets rapid hits restart the flash from full opacity. The
        // fade then runs for 0.5 s with InExpo, and alpha is forced to 0 when it completes.
        effect.DOKill(false);
        effect.color = Color.white;
        effect.DOFade(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            effect.color = new Color(1f, 1, 1,0);

        });
    }
    #endregion
    /// <summary>
    /// 产生金币飞起
    /// </summary>
    /// <param name="gold_pos"></param>
    private void CreateGoldCoinObj(float gold_pos)
    {
        // In mission mode MissionHeadWindow chooses the parent through an event. Otherwise the
        // coin goes under GoldCoin, whose children ResetSomething destroys.
        GameObject coin = new GameObject("coin");
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "SetCoinParent", new object[] { coin });
        }
        else
        {
            coin.transform.SetParent(GoldCoin);
        }       
        // The start y of -323 is fixed; CoinEle handles the flight from there.
        Vector2 coin_InitPos = new Vector2(gold_pos, -323);
        CoinEle coinEle = coin.AddComponent<CoinEle>();
        coinEle.Init(coin.transform, coin_InitPos, EGameMode.AnimalMode);
    }
    /// <summary>
    /// 获得游戏内显示的金币
    /// </summary>
    public void GiveMeSomeGold()
    {
        CurUIScore += 1;
        MacroMethod.SetTextNumber(CurUIScore, coinNum, 4);
    }
    private void SongProgressBar()
    {
        //进度条
        slider.fillAmount = AboutMidi.Cur_MidiIndex / (float)AboutMidi.List_MidiData.Count;
        // The star rides the filled edge, offset by 245. With a bar 490 wide, fill 0.25 gives
        // 122.5 - 490 + 245 = -122.5, and fill 0 gives -245, the OnEnable position.
        posX = slider.GetComponent<RectTransform>().rect.width * slider.fillAmount - slider.GetComponent<RectTransform>().rect.width + 245;
        sliderStar.transform.localPosition = new Vector3(posX, 0, 0);
        ///判断游戏结束
        if (AboutMidi.Cur_MidiIndex == AboutMidi.List_MidiData.Count)
        {
            NerverGameOver();
        }

    }
    /// <summary>
    /// 播放到结尾时
    /// </summary>
    void NerverGameOver()
    {
        // Outside class rooms the result goes to the mission confirm call, the homework call, or,
        // for logged-in players, a study-record save with rank retrieval stored in
        // openPauseWindow; otherwise the game-over window opens. In a class room the score is sent
        // over the socket instead.
        AboutMidi.isOver_Midi = true;      
        if (Singleton<GameManager>.Instance.isOneMore == false)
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
                    GameInterface.openPauseWindow = () => {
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
                // Each end of an AB round adds that round's perfects to the running AB total
                // before it is uploaded.
                AboutMidi.ABDan_TotleScore += AboutMidi.ABDan_Perfect;
                UploadClassScore uploadClassScore = new UploadClassScore()
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.account,
                    score = AboutMidi.ABDan_TotleScore
                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, uploadClassScore);
            }
            else
            {
                UploadClassScore uploadClassScore = new UploadClassScore()
                {
                    token = Singleton<GameManager>.Instance.userInfo.token,
                    classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber,
                    name = Singleton<GameManager>.Instance.userInfo.name,
                    account = Singleton<GameManager>.Instance.userInfo.account,
                    score = AboutMidi.Game_GetScore
                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, uploadClassScore);
            }
        }       
    }

    ///AB团结束，重置
    public void ABDanReset()
    {
        MacroMethod.SetTextNumber(0, perfect, 4);
        MacroMethod.SetTextNumber(0, miss, 4);
        ComboNumber = 0;
    }
    ///AB团perfect
    public void ABDanPerfectHit(int sign)
    {
        AboutMidi.ABDan_Perfect++;
        AboutMidi.Game_GetScore++;
        PerfectComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Perfect, perfect, 4);
        CreateGoldCoinObj(AboutMidi.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x);
    }
    ///AB团miss
    public void ABDanMissHit()
    {
        AboutMidi.ABDan_Miss++;
        MissComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill(false);
            List_ComboImage[i].color = new Color(1, 1, 1, 0);
        }
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Miss, miss, 4);
    }
    ///倒计时
    private void BeginTiming()
    {
        totalTime_timing = 0;
        timing.DOKill(false);
        Sprite sp = Singleton<MusicGameManager>.Instance.ComboNumber[3 - gen_timing];
        timing.color = Color.white;
        timing.sprite = sp;
        timing.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.rect.width * 1.5f, sp.rect.height * 1.5f);
        timing.DOFade(0, 1f);
        if (gen_timing < 2)
        {
            gen_timing += 1;
        }
        else
        {
            gen_timing = 0;
            isTiming = false;
            Singleton<GameManager>.Instance.isContinues = false;
            GameInterface.GetInstance().MidiContunieOrder();
        }
    }
    ///继续时,倒计时
    public void ContunieTiming()
    {
        // Shows the first step at once; Update shows the next two, each after runTime seconds.
        runTime = 1;
        isTiming = true;
        BeginTiming();
    }
    /// <summary>
    /// Uses unscaled time so the countdown keeps running when Time.timeScale is 0.
    /// </summary>
    void Update()
    {
        if (Singleton<GameManager>.Instance.isContinues)
        {
            // In socket-driven resume, the first step shows as soon as isContinues is set. Later
            // steps wait until the socket's continueTime has counted down to zero.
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
                    Debug.LogError("gen===" + gen_timing);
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
                BeginTiming();
            }
        }
    }
    /// <summary>
    /// Restores the shared background, destroys leftover coins, zeroes the counters and clears the
    /// AboutMidi lane lists so the next Assign starts empty. Loading is shown again so the next
    /// round starts behind the cover until CloseLoading.
    /// </summary>
    private void ResetSomething()
    {
        canvas.Find("Background").gameObject.Show();
        head.sprite = null;
        for (int i = 0; i < GoldCoin.childCount; i++)
        {
            Destroy(GoldCoin.GetChild(i).gameObject);
        }
        coinNum.text = "0000";
        slider.fillAmount = 0;
        songName.text = string.Empty;
        perfect.text = "0000";
        miss.text = "0000";
        CurUIScore = 0;
        ComboNumber = 0;
        isTiming = false;
        isTipExit = false;
        totalTime_timing = 0;
        gen_timing = 0;
        AboutMidi.MidiObj_ClickDrum.Clear();
        AboutMidi.MidiObj_EndPos.Clear();
        AboutMidi.MidiObj_StartPos.Clear();
        loading.Show();

        wait.DOKill(false);
        wait.color = new Color(1, 1, 1, 0);
    }
    /// <summary>
    /// After a round that did not end normally, and outside class and homework modes, the MIDI
    /// state is reset and the background music for the current mode resumes.
    /// </summary>
    void OnDisable()
    {
        ResetSomething();
        if (MacroPara.isNormalOver == false)
        {
            if (Singleton<GameManager>.Instance.isOneMore == false)
            {
                if (Singleton<GameManager>.Instance.isHomework == false)
                {
                    AboutMidi.ReSet_MIDI();
                    if (MacroPara.isMission)
                    {
                        AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
                    }
                    else
                    {
                        AudioManager.GetInstance().PlayBGM("Audio/BGM-Short");
                    }

                }
            }
        }
    }
    /// <summary>
    /// Manual reset through the base window; it does not run the OnDisable MIDI and music handling.
    /// </summary>
    public override void ResetWindow()
    {
        ResetSomething();
    }
}
