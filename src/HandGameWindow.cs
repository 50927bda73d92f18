/*
 * Runs the screen of a hand-drum rhythm game: it finds its child UI parts once in Awake,
 * subscribes to dispatcher messages for hits, coins, loading, start, pause and resume, and wires
 * nine drum pads that forward their signal to MusicGameManager. Each time the window is shown it
 * fills in the player and song info and appends the runway end transforms to the shared AboutMidi
 * lists, which OnDisable clears again. Hit handlers update the combo, counters, flying coins and
 * progress bar, and once the MIDI index reaches the note count the final score is routed by game
 * mode. A three-step countdown driven by Update on unscaled time resumes MIDI playback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Object = UnityEngine.Object;

public class HandGameWindow : BaseUIWindow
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
    private GameObject one;
    private GameObject two;
    private GameObject three;
    private GameObject four;
    private GameObject five;
    private GameObject six;
    private GameObject seven;
    private GameObject eight;
    private GameObject nine;
    private Transform GoldCoin;
    private Transform end;
    private Transform canvas;
    private Transform endPos;
    private Transform midi_StarPos;
    private Transform hand;
    private System.Collections.Generic.List<int> clickNum;

    /// <summary>
    /// Coin total shown in coinNum; raised by one on each GiveMeSomeGold and set back to 0 by
    /// ResetSomething.
    /// </summary>
    private int CurUIScore;
    /// <summary>
    /// Current run of perfect hits; any miss, ABDanReset or ResetSomething sets it to 0.
    /// </summary>
    private int ComboNumber;
    /// <summary>
    /// True while a countdown started by ContunieTiming runs; Update advances it, and the pause
    /// button is ignored while it is set.
    /// </summary>
    private bool isTiming;
    /// <summary>
    /// Seconds since the last countdown step, counted with unscaled time.
    /// </summary>
    private float totalTime_timing;
    /// <summary>
    /// Countdown step 0..2; BeginTiming shows sprite index 3 - gen_timing, so the steps show
    /// indexes 3, 2 and then 1.
    /// </summary>
    private int gen_timing;
    private bool isTipExit;

    /// <summary>
    /// Digit images in thousands, hundreds, tens, units order, the order in which SetSpriteNumber
    /// receives them.
    /// </summary>
    private System.Collections.Generic.List<Image> List_ComboImage = new System.Collections.Generic.List<Image>();
    private float posX;
    /// <summary>
    /// Seconds between countdown steps.
    /// </summary>
    private float runTime = 1f;
    private static System.Action hg;

    public HandGameWindow() : base()
    {
    }

    /// <summary>
    /// Awake runs once per instance, so these subscriptions and the Init wiring happen once, while
    /// OnEnable repeats on every show.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = EGameScene.Game;
        clickNum = new System.Collections.Generic.List<int>();
        // Each handler receives the message payload as object[]; only PerfectHit reads it,
        // expecting element 0 to be a boxed int lane index.
        MsgDispatcher.RegisterEvent(this, WindowName.HandGameWindow, "MissHit", MissHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.HandGameWindow, "PerfectHit", PerfectHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.HandGameWindow, "GiveMeSomeGold", GetCoin);
        MsgDispatcher.RegisterEvent(this, WindowName.HandGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.HandGameWindow, "CloseLoading", CloseLoad);
        MsgDispatcher.RegisterEvent(this, WindowName.HandGameWindow, "StartGame", StartGame);
        MsgDispatcher.RegisterEvent(this, WindowName.HandGameWindow, "ShowPuaseBg", ShowPuaseBg);
        Init();
        Anim();
    }

    private void MissHitAction(object[] obj)
    {
        MissHit();
    }

    private void PerfectHitAction(object[] obj)
    {
        // The unboxing cast throws if obj[0] is not an int or the array is empty.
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
        // Each Find path must match the prefab hierarchy; a missing child gives null and the
        // chained GetComponent call throws.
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
        // SongClickMove is added here so Assign can switch long titles between its scrolling and
        // reset states.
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
        // Looked up globally rather than under this window; its Background is hidden in OnEnable
        // and shown again in ResetSomething.
        canvas = GameObject.Find("GameStart/Canvas").transform;
        GoldCoin = transform.Find("GoldCoin").transform;
        hand = transform.Find("RunWay/Pos/Base");
        // Pad children are named "0" to "8"; HandClick parses the name into a DrumSignal, so the
        // names must stay numeric.
        one = hand.transform.Find("0").gameObject;
        two = hand.transform.Find("1").gameObject;
        three = hand.transform.Find("2").gameObject;
        four = hand.transform.Find("3").gameObject;
        five = hand.transform.Find("4").gameObject;
        six = hand.transform.Find("5").gameObject;
        seven = hand.transform.Find("6").gameObject;
        eight = hand.transform.Find("7").gameObject;
        nine = hand.transform.Find("8").gameObject;
        Combo_Kilobit = transform.Find("HitEffects/ComboNum/K").GetComponent<Image>();
        Combo_Hundred = transform.Find("HitEffects/ComboNum/H").GetComponent<Image>();
        Combo_Decade = transform.Find("HitEffects/ComboNum/D").GetComponent<Image>();
        Combo_Single = transform.Find("HitEffects/ComboNum/S").GetComponent<Image>();
        // Insertion order sets which digit each image shows, so it must stay thousands to units.
        List_ComboImage.Add(Combo_Kilobit);
        List_ComboImage.Add(Combo_Hundred);
        List_ComboImage.Add(Combo_Decade);
        List_ComboImage.Add(Combo_Single);

        // For levelId 6 the pause happens at once; otherwise the pause is stored in
        // GameInterface.openPauseWindow and a GetFeelInfo request is sent with GetFeeEndServer as
        // its callback, so nothing pauses in this handler.
        RegisterEventClick(pause, go => {
            if (!isTiming)
            {
                if (GameManager.Instance.chooseSongInfo.levelId == 6)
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


        // Pointer-up on exit only opens the confirm dialog; "sure" and "cancle" then leave or
        // close it.
        EventTriggerListener.Get(exit).onUp = go=> { ShowExitTip(); };
        RegisterEventClick("sure", go => { ShowExitContent(); }, true);
        RegisterEventClick("cancle", go => { exitTip.Hide(); }, true);
        // Sets isTipExit so ShowExitContent also clears the synchronous panel, then shows and at
        // once closes the dialog while leaving, with no wait for confirmation.
        EventTriggerListener.Get(tipExit).onUp = go => {
            isTipExit = true;
            ShowExitTip();
            ShowExitContent();
        };
        EventTriggerListener.Get(abDan).onClick = go =>
        {
            GameInterface.GetInstance().PauseMidi();
            OpenUIWindow(WindowName.ABWindow.ToString());
        };
        HandClick(one);
        HandClick(two);
        HandClick(three);
        HandClick(four);
        HandClick(five);
        HandClick(six);
        HandClick(seven);
        HandClick(eight);
        HandClick(nine);
    }

    private void HandClick(GameObject game)
    {
        // A Button is added at runtime; each click plays the pad's own AudioSource and sends the
        // pad name, parsed as an int, as the DrumSignal.
        game.AddComponent<Button>().onClick.AddListener(()=> {
            game.GetComponent<AudioSource>().SetScheduledStartTime(0.03f);
            game.GetComponent<AudioSource>().Play();
            MusicGameManager.Instance.HitDrumSignal( (DrumSignal)int.Parse(game.name));
        });
    }

    /// <summary>
    /// A null or empty payload counts as type 0. Type 1 always hides the pause background; any
    /// other type follows GameManager.startOrPause, and the pause state also pauses MIDI.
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
            if (GameManager.Instance.startOrPause == StartOrPause.pause)
            {
                pauseBg.Show();
                GameInterface.GetInstance().PauseMidi();
            }
            else if (GameManager.Instance.startOrPause == StartOrPause.start)
            {
                pauseBg.Hide();
            }
        }
    }

    private void ShowExitTip()
    {
        exitTip.Show();
        song.text = GameManager.Instance.classSongInfo.songName;
    }

    /// <summary>
    /// Leaving clears isOneMore, swaps this window for JoinClassRoomWindow and sends the
    /// quit-classroom request (action code 2) with the class number.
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
        GameManager.Instance.isOneMore = false;
        CloseUIWindow();
        OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        MusicGameNet.GetInstance().EnterOrQuitClassRoom(GameManager.Instance.classRoomInfo.classNumber, 2, GameInterface.GetInstance().QuitClassRoom);
    }

    /// <summary>
    /// Runs on every show. The star goes back to x = -245, and the head bar is hidden in mission
    /// mode.
    /// </summary>
    private void OnEnable()
    {
        pauseBg.Hide();
        canvas.Find("Background").gameObject.Hide();
        sliderStar.transform.localPosition = new Vector3(-245,0,0); 
        if(MacroPara.isMission)
        { game_Head.Hide(); }
        else
        { game_Head.Show();}
        // Assign appends to the shared AboutMidi lists; ResetSomething in OnDisable clears them,
        // so each enable must be paired with a disable or the lists gain duplicates.
        Assign();
        // When isOneMore is set, pause and AB are hidden and the synchronous panel shows the class
        // song name; otherwise AB is shown only outside homework when isBarLine is set.
        if (GameManager.Instance.isOneMore)
        {
            pause.Hide();
            synchronous.Show();
            abDan.Hide();
            nameSong.text = GameManager.Instance.classSongInfo.songName;
        }
        else
        {
            if (GameManager.Instance.isHomework)
            { abDan.Hide(); }
            else if (!GameManager.Instance.isBarLine)
            { abDan.Hide(); }
            else
            { abDan.Show(); }
            pause.Show();
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
    }

    /// <summary>
    /// Hides the synchronous panel and asks GameInterface to continue MIDI playback.
    /// </summary>
    public void StartGame(object[] obj)
    {
        synchronous.Hide();
        GameInterface.GetInstance().MidiContunieOrder();
    }

    /// <summary>
    /// In mission mode the MissionHeadWindow opens before the loading cover is hidden.
    /// </summary>
    private void CloseLoading()
    {
        if(MacroPara.isMission)
        { OpenUIWindow(WindowName.MissionHeadWindow.ToString()); }
        loading.Hide();
    }

    /// <summary>
    /// A title wider than 380 units is pinned top-left and made scrollable through SongClickMove; a
    /// shorter one is centered and its movement reset.
    /// </summary>
    private void Assign()
    {
        head.sprite = MacroPara.head;
        songName.text = MacroPara.songName;
        if (songName.preferredWidth> 380)
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0,1);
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
        // Children of End and EndPos are added in index order, so list position i matches lane i;
        // PerfectHit uses that index to place coins.
        end = transform.Find("RunWay/Pos/End");
        for (int i = 0; i < end.childCount; i++)
        {
            AboutMidi.MidiObj_ClickDrum.Add(end.GetChild(i));
        }
        endPos = transform.Find("RunWay/Pos/EndPos");
        for (int i = 0; i < endPos.childCount; i++)
        {
            AboutMidi.MidiObj_EndPos.Add(endPos.GetChild(i));
        }
    }

    /// <summary>
    /// Binds StarBoom images 0-3 to animations Animal_StarBoom1 + i, which relies on those enum
    /// values being consecutive.
    /// </summary>
    private void Anim()
    {
        for (int i = 0; i < 4; i++)
        {
            var effect = transform.Find("Combo/StarBoom/" + i).GetComponent<Image>();
            var anim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.Animal_StarBoom1 + i);
            anim.InitImage(effect);
        }
    }

    public void HitDrumAnime(int signal)
    {
        // The signal is added to Hand_CRASH, so each drum's animation must follow it in the enum
        // in signal order.
        AnimationManager.GetInstance().GetAnimationByName(AnimationName.Hand_CRASH + signal).AnimationPlay();
    }

    /// <summary>
    /// Raises the combo and Max_Combo, redraws the digits, flashes the perfect sprite and counts
    /// combo milestones.
    /// </summary>
    private void PerfectComboCheck()
    {
        ComboNumber++;
        if (ComboNumber> AboutMidi.Max_Combo)
        { AboutMidi.Max_Combo = ComboNumber; }
        MacroMethod.SetSpriteNumber(ComboNumber, List_ComboImage,MusicGameManager.Instance.ComboNumber);
        hitEffect.sprite = perfect_Effect.sprite;
        ImageFadeEffect(hitEffect);
        ComboEffects();
    }

    private void MissComboCheck()
    {
        ComboNumber = 0;
        hitEffect.sprite = miss_Effect.sprite;
        ImageFadeEffect(hitEffect);
        ComboEffects();
    }

    /// <summary>
    /// Order: score, combo, digit flash, perfect counter, coin at the lane's x, then progress. The
    /// counter shows AboutMidi.GameOve_PerfectCount, which this method does not raise.
    /// </summary>
    public void PerfectHit(int sign)
    {
        AboutMidi.Game_GetScore++;
        PerfectComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(AboutMidi.GameOve_PerfectCount, perfect,4);
        // sign must be a valid index into MidiObj_EndPos as filled by Assign.
        CreateGoldCoinObj(AboutMidi.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x);
        SongProgressBar();
    }

    /// <summary>
    /// Progress is updated first, so a miss on the last note also ends the game; the combo digits
    /// are hidden at once after their tweens are killed.
    /// </summary>
    public void MissHit()
    {
        SongProgressBar();
        MissComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill();
            List_ComboImage[i].color = new Color(1, 1, 1, 0);
        }
        // Shows AboutMidi.GameOve_MissCount, which this method does not raise.
        MacroMethod.SetTextNumber(AboutMidi.GameOve_MissCount, miss,4);
    }

    /// <summary>
    /// Milestone checks are independent: a combo of 300 raises the 100 and 300 counters, and 600
    /// raises all three. A zero combo after a miss raises none.
    /// </summary>
    private void ComboEffects()
    {
        if (ComboNumber > 0)
        {
            if (ComboNumber % 100 == 0)
            { AboutMidi.ComboCount_100++; }
            if (ComboNumber % 200 == 0)
            { AboutMidi.ComboCount_200++; }
            if (ComboNumber % 300 == 0)
            { AboutMidi.ComboCount_300++; }
        }
    }

    private void ImageFadeEffect(Image effect)
    {
        // Killing the running tween first lets quick repeated hits restart the flash from full
        // white instead of stacking fades.
        effect.DOKill();
        effect.color = Color.white;
        // Fades to transparent over 0.5 s with an InExpo ease, so the image stays mostly visible
        // until near the end; OnComplete forces alpha to 0.
        effect.DOFade(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            effect.color = new Color(1, 1, 1, 0);
        });
    }

    /// <summary>
    /// Makes one coin object per perfect hit, parented under GoldCoin, or in mission mode passed to
    /// MissionHeadWindow through "SetCoinParent". Its start point is the lane x at a fixed y of
    /// -323.
    /// </summary>
    private void CreateGoldCoinObj(float gold_pos)
    {
        GameObject coin = new GameObject("coin");
        if (MacroPara.isMission)
        { MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "SetCoinParent", coin); }
        else
        { coin.transform.SetParent(GoldCoin); }
        Vector2 vector2 = new Vector2(gold_pos,-323);
        CoinEle coinEle = coin.AddComponent<CoinEle>();
        coinEle.Init(coin.transform, vector2,EGameMode.HandMode);
    }

    public void GiveMeSomeGold()
    {
        CurUIScore++;
        // Shown as a 4-digit number, matching the "0000" reset text.
        MacroMethod.SetTextNumber(CurUIScore, coinNum,4);
    }

    private void SongProgressBar()
    {
        // The cast to float avoids integer division; index 30 of 120 notes gives 0.25.
        slider.fillAmount = (float)AboutMidi.Cur_MidiIndex / AboutMidi.List_MidiData.Count;
        // The star moves from 245 - width at fill 0 to 245 at fill 1; for a 490-wide bar, fill 0.5
        // gives 245 - 490 + 245 = 0.
        posX = slider.GetComponent<RectTransform>().rect.width* slider.fillAmount - slider.GetComponent<RectTransform>().rect.width + 245;
        sliderStar.transform.localPosition = new Vector3(posX,0,0);
        // Game over fires only when the index equals the note count exactly, and only from a hit
        // or miss call.
        if (AboutMidi.Cur_MidiIndex == AboutMidi.List_MidiData.Count)
        { NerverGameOver(); }
    }

    /// <summary>
    /// Marks MIDI as over, then reports by mode: mission, homework, logged-in save, or a local
    /// game-over window. With isOneMore set it uploads a class score over the socket.
    /// </summary>
    private void NerverGameOver()
    {
        AboutMidi.isOver_Midi = true;
        if (!GameManager.Instance.isOneMore)
        {
            if (MacroPara.isMission)
            { GameInterface.GetInstance().GetConfirmScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo); }
            else if (GameManager.Instance.isHomework)
            { GameInterface.GetInstance().GetHomeworkScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo); }
            else if (GameManager.Instance.isLogin)
            {
                // The rank request is stored as a delegate and the study record is saved with
                // SaveEndServer as the callback.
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
        else
        {
            if (GameManager.Instance.isAB)
            {
                // ABDan_TotleScore is only added to here, so it grows across each AB pass that
                // reaches the end.
                AboutMidi.ABDan_TotleScore += AboutMidi.ABDan_Perfect;
                UploadClassScore uploadClassScore = new UploadClassScore {                                          //AB模式成绩
                    token = GameManager.Instance.userInfo.token,
                    classNumber = GameManager.Instance.classRoomInfo.classNumber,
                    name = GameManager.Instance.userInfo.name,
                    account = GameManager.Instance.userInfo.account,
                    score = AboutMidi.ABDan_TotleScore
                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, uploadClassScore);
            }
            else
            {
                UploadClassScore uploadClassScore = new UploadClassScore { 
                    token = GameManager.Instance.userInfo.token,
                    classNumber = GameManager.Instance.classRoomInfo.classNumber,
                    name = GameManager.Instance.userInfo.name,
                    account = GameManager.Instance.userInfo.account,
                    score = AboutMidi.Game_GetScore
                };
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.uploadClassScore, uploadClassScore);
            }
        }
    }

    /// <summary>
    /// Clears only the on-screen counters and combo, not the AboutMidi AB counters.
    /// </summary>
    public void ABDanReset()
    {
        MacroMethod.SetTextNumber(0, perfect,4);
        MacroMethod.SetTextNumber(0, miss,4);
        ComboNumber = 0;
    }

    /// <summary>
    /// Like PerfectHit but counts and shows ABDan_Perfect and leaves the progress bar alone, so AB
    /// hits never trigger game over here.
    /// </summary>
    public void ABDanPerfectHit(int sign)
    {
        AboutMidi.ABDan_Perfect++;
        AboutMidi.Game_GetScore++;
        PerfectComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Perfect, perfect,4);
        CreateGoldCoinObj(AboutMidi.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x);
    }

    /// <summary>
    /// Like MissHit but counts ABDan_Miss and does not touch progress.
    /// </summary>
    public void ABDanMissHit()
    {
        AboutMidi.ABDan_Miss++;
        MissComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill();
            List_ComboImage[i].color = new Color(1, 1, 1, 0);
        }
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Miss, miss,4);
    }

    /// <summary>
    /// Each step resets the timer, shows the step sprite at 1.5 times its size and fades it over 1
    /// s. Steps 0 and 1 advance; step 2 resets the counter, clears isTiming and isContinues, and
    /// resumes MIDI.
    /// </summary>
    private void BeginTiming()
    {
        totalTime_timing = 0;
        timing.DOKill();
        Sprite sprite;
        sprite = MusicGameManager.Instance.ComboNumber[3 - gen_timing];
        timing.color = Color.white;
        timing.sprite = sprite;
        timing.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width * 1.5f, sprite.rect.height * 1.5f);
        timing.DOFade(0, 1);
        if (gen_timing < 2)
        {
            gen_timing++;
        }else
        {
            gen_timing = 0;
            isTiming = false;
            GameManager.Instance.isContinues = false;
            GameInterface.GetInstance().MidiContunieOrder();
        }
    }

    /// <summary>
    /// Sets a 1 s step and shows the first step at once instead of after the first interval.
    /// </summary>
    public void ContunieTiming()
    {
        runTime = 1;
        isTiming = true;
        BeginTiming();         //一开始就显示
    }

    /// <summary>
    /// Two ways drive the countdown: GameManager.isContinues, which first waits out SocketUnity's
    /// continueTime, and isTiming set by ContunieTiming.
    /// </summary>
    private void Update()
    {
        if (GameManager.Instance.isContinues )
        { 
            // gen_timing is 0 only before the first step, so this shows step one as soon as
            // isContinues is set.
            if (gen_timing == 0)
            { BeginTiming(); }
            // Unscaled time keeps the countdown running even if Time.timeScale is 0 during a
            // pause.
            if (SocketUnity.GetInstance().continueTime > 0)
            { SocketUnity.GetInstance().continueTime -= Time.unscaledDeltaTime; }
            else
            {
                totalTime_timing += Time.unscaledDeltaTime;
                if (totalTime_timing >= runTime)
                {
                    Debug.LogError("gen==="+gen_timing);
                    totalTime_timing = 0f;
                    BeginTiming();
                }
            }
        }
        if(isTiming)
        {
            totalTime_timing += Time.unscaledDeltaTime;
            if (totalTime_timing >= runTime)
            { BeginTiming(); }
        }
    }

    /// <summary>
    /// Sets the UI, counters and countdown back to the state before a song and shows the loading
    /// cover again.
    /// </summary>
    private void ResetSomething()
    {
        canvas.Find("Background").gameObject.Show();
        head.sprite = null;
        // Object.Destroy is deferred to the end of the frame, so childCount stays fixed and every
        // coin child is visited.
        for (int i = 0; i < GoldCoin.childCount; i++)
        {
            Object.Destroy(GoldCoin.GetChild(i).gameObject);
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
        totalTime_timing = 0f;
        gen_timing = 0;
        // Clears the shared lists that Assign filled, so the next OnEnable starts empty.
        AboutMidi.MidiObj_ClickDrum.Clear();
        AboutMidi.MidiObj_EndPos.Clear();
        AboutMidi.MidiObj_StartPos.Clear();
        loading.Show();
        wait.DOKill();
        wait.color = new Color(1, 1, 1, 0);
    }

    private void OnDisable()
    {
        ResetSomething();
        // MIDI state is reset and menu music resumes only when the song did not end normally and
        // neither isOneMore nor homework is set.
        if (!MacroPara.isNormalOver && !GameManager.Instance.isOneMore &&!GameManager.Instance.isHomework)
        { 
            AboutMidi.ReSet_MIDI();
            if (MacroPara.isMission)
            { AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM"); }
            else
            { AudioManager.GetInstance().PlayBGM("Audio/BGM-Short"); }
        }
    }

    public override void ResetWindow()
    {
        // External resets reuse the same cleanup as OnDisable, without the MIDI or music handling.
        ResetSomething();
    }
}
