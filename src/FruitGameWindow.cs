/*
 * Runs the on-screen side of a nine-lane drum game whose game logic lives in the shared AboutMidi,
 * GameManager and GameInterface state. Awake registers MsgDispatcher handlers, caches child
 * references and binds the drum and star animations. On each enable the window sets up the header
 * for mission, class, homework or free play, and fills the shared lane lists. Hit and miss events
 * then update the combo, the counters, the coins and the progress bar until the progress index
 * reaches the note count, which triggers score reporting. A three-step resume countdown runs from
 * Update, and Exit, called on disable or reset, clears the UI and the shared lane lists so the
 * next enable rebuilds them.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FruitGameWindow : BaseUIWindow
{

    private Image head, slider, hitEffect, perfect_Effect, miss_Effect, timing, wait;
    private Text coinNum, songName, perfect, miss, nameSong, song;
    private GameObject game_Head, pause, loading, exit, synchronous, nameMask, lessoning, exitTip, tipExit, pauseBg, abDan;
    private Image Combo_Kilobit, Combo_Hundred, Combo_Decade, Combo_Single;
    private Transform GoldCoin, end_pos, end_pos1;
    /// <summary>
    /// Holds the four combo digit images in the order Init adds them, Combo_Kilobit first and
    /// Combo_Single last, which is the order MacroMethod.SetSpriteNumber receives.
    /// </summary>
    private List<Image> List_ComboImage = new List<Image>();
    private Transform canvas;
    /// <summary>
    /// CurUIScore is the coin counter shown in the header. ComboNumber is the current run of
    /// consecutive perfect hits; a miss, ABDanReset or Exit sets it back to zero.
    /// </summary>
    private int CurUIScore, ComboNumber;
    /// <summary>
    /// Seconds each countdown digit stays on screen before BeginTiming shows the next one.
    /// </summary>
    private float runTime = 1f;
    /// <summary>
    /// isTiming marks the local countdown started by ContunieTiming and blocks the pause button.
    /// isTipExit is set only by the forced-exit button so ShowExitContent also clears the
    /// synchronous panel.
    /// </summary>
    private bool isTiming, isTipExit, isABDanStart;
    private float totalTime_timing, totalTime;
    /// <summary>
    /// gen_timing is the countdown step (0, 1 or 2). BeginTiming shows sprite ComboNumber[3 -
    /// gen_timing], so the digits come from indices 3, 2 and then 1.
    /// </summary>
    private int num, gen_timing;
    private static Action gq;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        CurrentUIType.Scene = EGameScene.Game;
        // Handlers are looked up by these exact strings, so senders must use the same spellings,
        // including "ContunieTiming" and "ShowPuaseBg".
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "MissHit", MissHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "PerfectHit", PerfectHitAction);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "HitDrumAnime", DrumAnim);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "GiveMeSomeGold", GetCoin);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "ContunieTiming", ContinueGame);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "CloseLoading", CloseLoad);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "StartGame", StartGame);
        MsgDispatcher.RegisterEvent(this, WindowName.FruitGameWindow, "ShowPuaseBg", ShowPuaseBg);
        // Awake runs before the first OnEnable, so the references cached in Init exist before
        // OnEnable and Assign use them.
        Init();
        Anim();
    }

    private void MissHitAction(object[] obj)
    {
        MissHit();
    }
    private void PerfectHitAction(object[] obj)
    {
        // obj[0] must be a boxed int lane index from 0 to 8, because PerfectHit uses it to index
        // MidiObj_EndPos.
        PerfectHit((int)obj[0]);
    }
    private void DrumAnim(object[] obj)
    {
        // The signal is cast to AnimationName; Anim binds values 0 to 8 to the Drum/0 to Drum/8
        // images, so only those indices have an image to animate.
        HitDrumAnime((int)obj[0]);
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

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        head = transform.Find("Game_Head/Head/headmask/Image").GetComponent<Image>();
        slider = transform.Find("Game_Head/Slider").GetComponent<Image>();
        hitEffect = transform.Find("HitEffects").GetComponent<Image>();
        perfect_Effect = transform.Find("HitEffects/Perfect").GetComponent<Image>();
        miss_Effect = transform.Find("HitEffects/Miss").GetComponent<Image>();
        timing = transform.Find("Timing").GetComponent<Image>();
        wait = transform.Find("Wait").GetComponent<Image>();
        coinNum = transform.Find("Game_Head/Coin/Text").GetComponent<Text>();
        songName = transform.Find("Game_Head/NameMask/Mask/SongName").GetComponent<Text>();
        songName.gameObject.AddComponent<SongClickMove>();
        perfect = transform.Find("Game_Head/Perfect").GetComponent<Text>();
        miss = transform.Find("Game_Head/Miss").GetComponent<Text>();
        game_Head = transform.Find("Game_Head").gameObject;
        pause = transform.Find("Game_Head/Pause").gameObject;
        loading = transform.Find("Loading").gameObject;
        exit = transform.Find("Game_Head/Exit").gameObject;
        lessoning = transform.Find("Game_Head/Lessoning").gameObject;
        synchronous = transform.Find("Synchronous").gameObject;
        nameMask = transform.Find("Game_Head/NameMask").gameObject;
        nameSong = synchronous.transform.Find("songName").GetComponent<Text>();
        song = transform.Find("ExitTip/songName").GetComponent<Text>();
        exitTip = transform.Find("ExitTip").gameObject;
        tipExit = transform.Find("Synchronous/exit").gameObject;
        pauseBg = transform.Find("PauseBg").gameObject;
        abDan = game_Head.transform.Find("ABDan").gameObject;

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
        //注册游戏暂停按钮点击事件
        RegisterEventClick(pause, (GameObject go) =>
        {
            // Pausing is ignored while the resume countdown runs, so the countdown and the pause
            // window never overlap.
            if (isTiming == false)
            {
                // Level 6 pauses at once. Other levels store the pause action in
                // GameInterface.openPauseWindow and call GetFeelInfo(2, ...) with GetFeeEndServer
                // as the handler, instead of pausing here.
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
        });
        //退出课程
        EventTriggerListener.Get(exit).onUp = (GameObject go) =>
        {
            ShowExitTip();
        };
        RegisterEventClick("sure", (GameObject go) =>
        {
            ShowExitContent();
        });
        //取消退出
        RegisterEventClick("cancle", (GameObject go) =>
        {
            exitTip.Hide();
        });
        //老师强制退出课程
        EventTriggerListener.Get(tipExit).onUp = (GameObject go) =>
        {
            isTipExit = true;
            ShowExitTip();
            ShowExitContent();
        };
        //ABDan
        EventTriggerListener.Get(abDan).onClick = delegate (GameObject go)
        {
            GameInterface.GetInstance().PauseMidi();
            OpenUIWindow(WindowName.ABWindow.ToString());
        };

    }
    /// <summary>
    /// A missing or empty obj counts as type 0. Type 1 always hides the background; otherwise it
    /// follows GameManager.startOrPause, and any other state leaves it unchanged.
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
            return;
        }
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
    /// <summary>
    /// 显示出课提示
    /// </summary>
    private void ShowExitTip()
    {
        exitTip.Show();
        song.text = Singleton<GameManager>.Instance.classSongInfo.songName;
    }
    /// <summary>
    /// 显示出课内容
    /// </summary>
    private void ShowExitContent()
    {
        // Only the forced-exit path clears the synchronous panel and its song name; the normal
        // confirm path leaves them.
        if (isTipExit)
        {
            synchronous.Hide();
            nameSong.text = string.Empty;
        }
        song.text = string.Empty;
        exitTip.Hide();
        // isOneMore is cleared before CloseUIWindow; OnDisable tests this flag to decide whether
        // to reset the MIDI data and play menu music.
        Singleton<GameManager>.Instance.isOneMore = false;
        CloseUIWindow();
        OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        // Asks the server to leave the current classroom with code 2, and
        // GameInterface.QuitClassRoom handles the reply.
        MusicGameNet.GetInstance().EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber, 2, GameInterface.GetInstance().QuitClassRoom);
    }

    private void OnEnable()
    {
        // Hides the GameStart canvas Background while the game runs; Exit shows it again.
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
        // Assign runs before the mode branch and fills the song data, lane markers and shared lane
        // lists.
        Assign();
        // In class mode (isOneMore) pausing and the AB section are hidden, the synchronous panel
        // shows the class song, and the name strip moves to its class-mode position.
        if (Singleton<GameManager>.Instance.isOneMore)
        {
            pause.Hide();
            abDan.Hide();
            synchronous.Show();
            lessoning.Show();
            nameMask.transform.localPosition = new Vector3(711.5f, 482, 0);
            nameSong.text = Singleton<GameManager>.Instance.classSongInfo.songName;
        }
        else
        {
            // The ABDan button shows only outside class mode and homework, and only when isBarLine
            // is set.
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
            lessoning.Hide();
            nameMask.transform.localPosition = new Vector3(4.4f, 510f, 0);
            nameSong.text = string.Empty;
        }
    }
    /// <summary>
    /// Hides the waiting panel before resuming playback through MidiContunieOrder.
    /// </summary>
    public void StartGame(object[] obj)
    {
        synchronous.Hide();
        GameInterface.GetInstance().MidiContunieOrder();
    }
    private void CloseLoading()
    {
        // In mission mode the mission header window opens before the loading screen is hidden.
        if (MacroPara.isMission)
        {
            OpenUIWindow(WindowName.MissionHeadWindow.ToString());
        }

        loading.Hide();
    }
    /// <summary>
    /// 开启游戏显示数据
    /// </summary>
    private void Assign()
    {
        head.sprite = MacroPara.head;
        songName.text = MacroPara.songName;
        // A name wider than 360 units is anchored top-left and SongClickMove's ToggleClick is
        // called; a narrower one is centred and ResetSongEle is called. For example, a 420-unit
        // title takes the top-left branch.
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
        //游戏打击动态点
        for (int i = 0; i < 9; i++)
        {
            //动态终点挂载
            end_pos = transform.Find("EndPos/" + i);
            end_pos.transform.localRotation = new Quaternion(0, 0, 0, 0);
            end_pos.DORotate(new Vector3(0, 0, -720), 6, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(UpdateType.Fixed);
            end_pos1 = transform.Find("EndPos/0" + i);
            // The Count < 9 guard keeps repeated enables from adding duplicates. Exit clears both
            // lists, so each game adds all nine entries again.
            if (AboutMidi.MidiObj_ClickDrum.Count < 9)
            {
                AboutMidi.MidiObj_ClickDrum.Add(transform.Find("Drum/" + i + "/fruit"));
                AboutMidi.MidiObj_EndPos.Add(end_pos1);
            }
        }
        Debug.LogError(AboutMidi.MidiObj_EndPos[4].position);
    }
    private void Anim()
    {
        // Binds Drum/i to AnimationName i, and Combo/StarBoom/i to Fruit_StarBoom1 + i. This
        // relies on those enum values being consecutive.
        for (int i = 0; i < 9; i++)
        {
            Image obj = transform.Find("Drum/" + i).GetComponent<Image>();
            BaseAnimation anim = AnimationManager.GetInstance().GetAnimationByName((AnimationName)i);
            anim.InitImage(obj);
        }
        for (int i = 0; i < 4; i++)
        {
            Image obj = transform.Find("Combo/StarBoom/" + i).GetComponent<Image>();
            BaseAnimation anim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.Fruit_StarBoom1 + i);
            anim.InitImage(obj);
        }
    }
    /// <summary>
    /// Perfect COMBO 判断
    /// </summary>
    private void PerfectComboCheck()
    {
        // Max_Combo keeps the longest run of the song, which NerverGameOver reports.
        ComboNumber += 1;
        if (ComboNumber > AboutMidi.Max_Combo)
        {
            AboutMidi.Max_Combo = ComboNumber;
        }

        // The combo digits use the same MusicGameManager ComboNumber sprite array that the
        // countdown uses.
        MacroMethod.SetSpriteNumber(ComboNumber, List_ComboImage, Singleton<MusicGameManager>.Instance.ComboNumber);
        // The shared hitEffect image borrows the Perfect child's sprite and then fades out.
        hitEffect.sprite = perfect_Effect.sprite;
        ImageFadeEffect(hitEffect);
        ComboEffects();
    }
    /// <summary>
    /// 打击动态
    /// </summary>
    /// <param name="signal"></param>
    public void HitDrumAnime(int signal)
    {
        // Plays the lane animation that Anim bound to the image Drum/signal.
        AnimationManager.GetInstance().GetAnimationByName((AnimationName)signal).AnimationPlay();
    }
    /// <summary>
    /// Miss  COMBO 判断
    /// </summary>
    private void MissComboCheck()
    {
        ComboNumber = 0;
        // Uses the same hitEffect image as a perfect hit, with the Miss child's sprite.
        hitEffect.sprite = miss_Effect.sprite;
        ImageFadeEffect(hitEffect);
        ComboEffects();
    }
    /// <summary>
    /// 准确点击后的特效对应的表现
    /// </summary>
    public void PerfectHit(int sign)
    {
        // Game_GetScore is the hit count reported at game over and uploaded in class mode.
        AboutMidi.Game_GetScore += 1;
        //连击数量相关显示
        PerfectComboCheck();
        // SetSpriteNumber has already set the digits; each one now flashes opaque and fades out.
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        // The width argument 4 matches the "0000" text Exit restores.
        MacroMethod.SetTextNumber(AboutMidi.GameOve_PerfectCount, perfect, 4);
        // The coin flies toward the x position of the struck lane's end point.
        CreateGoldCoinObj(AboutMidi.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x);
        //歌曲打击进度条
        SongProgressBar();
        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "ShowPerfect", null);
        }

    }

    /// <summary>
    /// 未准确点击
    /// </summary>
    public void MissHit()
    {
        //暂停过程进度条同步
        SongProgressBar();
        //连击数量相关显示
        MissComboCheck();
        // Digits are cleared at once, not faded, with their running fades killed first so a late
        // fade cannot bring them back.
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill(false);
            List_ComboImage[i].color = new Color(1, 1, 1, 0);
        }
        MacroMethod.SetTextNumber(AboutMidi.GameOve_MissCount, miss, 4);
    }
    /// <summary>
    /// 连击特效
    /// </summary>
    private void ComboEffects()
    {
        // Effects change only at exact counts: 0 stops all four star bursts, 100 starts the first
        // two and 200 starts the other two. Counts such as 150 leave them as they are.
        if (ComboNumber == 0)
        {
            for (int i = 0; i < 4; i++)
            {
                var effect = AnimationManager.GetInstance().GetAnimationByName(AnimationName.Fruit_StarBoom1 + i);
                effect.AnimationStop();
            }
        }
        else if (ComboNumber == 100)
        {
            for (int i = 0; i < 2; i++)
            {
                var effect = AnimationManager.GetInstance().GetAnimationByName(AnimationName.Fruit_StarBoom1 + i);
                effect.AnimationPlay();
            }
        }
        else if (ComboNumber == 200)
        {
            for (int i = 2; i < 4; i++)
            {
                var effect = AnimationManager.GetInstance().GetAnimationByName(AnimationName.Fruit_StarBoom1 + i);
                effect.AnimationPlay();
            }

        }
        // Milestone counters use multiples. For example, 300 raises the 100 and 300 counters, and
        // 600 raises all three.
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
    ///渐隐渐现
    /// </summary>
    /// <param name="effect"></param>
    private void ImageFadeEffect(Image effect)
    {
        // Killing the running fade lets rapid hits restart the effect from full opacity. The image
        // fades to 0 over 0.5 seconds with InExpo easing, and OnComplete forces alpha back to 0.
        effect.DOKill(false);
        effect.color = Color.white;
        effect.DOFade(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            effect.color = new Color(1, 1, 1, 0);
        });

    }
    /// <summary>
    /// 金币动画粒子
    /// </summary>
    private void CreateGoldCoinObj(float gold_pos)
    {
        // Creates a new object for every perfect hit. In mission mode it is handed to
        // MissionHeadWindow through "SetCoinParent"; otherwise it is parented under GoldCoin so
        // Exit can destroy it.
        GameObject coins = new GameObject("coin");

        if (MacroPara.isMission)
        {
            MsgDispatcher.SendEvent(this, WindowName.MissionHeadWindow, "SetCoinParent", coins);
        }
        else
        {
            coins.transform.SetParent(GoldCoin);
        }
        // Every coin targets y = -323 in the lane's column, and CoinEle receives this target with
        // the fruit game mode.
        Vector2 to = new Vector2(gold_pos, -323);
        var coinEle = coins.AddComponent<CoinEle>();
        coinEle.Init(coins.transform, to, EGameMode.FruitMode);
    }
    /// <summary>
    /// 点击击中时金币数量变化
    /// </summary>
    public void GiveMeSomeGold()
    {
        // This coin counter is separate from AboutMidi.Game_GetScore and is reset only by Exit.
        CurUIScore += 1;
        MacroMethod.SetTextNumber(CurUIScore, coinNum, 4);
    }
    /// <summary>
    /// 歌曲进度条变化
    /// </summary>
    private void SongProgressBar()
    {
        // Progress is the note index over the note count; for example, index 45 of 180 notes gives
        // 0.25. When the index equals the count, the game-over routine runs.
        slider.fillAmount = AboutMidi.Cur_MidiIndex / (1f * AboutMidi.List_MidiData.Count);
        if (AboutMidi.Cur_MidiIndex == AboutMidi.List_MidiData.Count)
        {
            NerverGameOver();
        }

    }
    /// <summary>
    /// AB段重置
    /// </summary>
    public void ABDanReset()
    {
        // Resets only the displayed counters and the combo; the AboutMidi AB counters are left
        // unchanged.
        MacroMethod.SetTextNumber(0, perfect, 4);
        MacroMethod.SetTextNumber(0, miss, 4);
        ComboNumber = 0;
    }
    /// <summary>
    /// AB段完美打击
    /// </summary>
    public void ABDanPerfectHit(int sign)
    {
        // AB section hits count toward both ABDan_Perfect and Game_GetScore, but they do not move
        // the progress bar, so this path never triggers game over.
        AboutMidi.ABDan_Perfect += 1;
        AboutMidi.Game_GetScore += 1;
        PerfectComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            ImageFadeEffect(List_ComboImage[i]);
        }
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Perfect, perfect, 4);
        CreateGoldCoinObj(AboutMidi.MidiObj_EndPos[sign].GetComponent<RectTransform>().anchoredPosition.x);
    }
    /// <summary>
    /// AB段失误打击
    /// </summary>
    public void ABDanMissHit()
    {
        AboutMidi.ABDan_Miss += 1;
        MissComboCheck();
        for (int i = 0; i < List_ComboImage.Count; i++)
        {
            List_ComboImage[i].DOKill(false);
            List_ComboImage[i].color = new Color(1, 1, 1, 0);
        }
        MacroMethod.SetTextNumber(AboutMidi.ABDan_Miss, miss, 4);
    }
    private void NerverGameOver()
    {
        // Sets isOver_Midi first, then routes the result. Outside class mode it goes to mission
        // confirm, homework scores, the logged-in save (which stores the rank request in
        // openPauseWindow before saving), or the local game-over window. In class mode the score
        // is uploaded over the socket.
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
                // In AB class mode this section's perfects are added to ABDan_TotleScore, and that
                // total is uploaded.
                AboutMidi.ABDan_TotleScore += AboutMidi.ABDan_Perfect;
                UploadClassScore uploadClassScore = new UploadClassScore()
                { token = Singleton<GameManager>.Instance.userInfo.token, classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber, name = Singleton<GameManager>.Instance.userInfo.name, account = Singleton<GameManager>.Instance.userInfo.account, score = AboutMidi.ABDan_TotleScore };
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
    /// <summary>
    /// Wait字体变化
    /// </summary>
    private void WaitTextFadeOut()
    {
        // Fades to alpha 50/255 in 1 second, and WaitTextFadeIn fades back to full in 1 second.
        // Each completion starts the other, so the loop runs until Exit kills it.
        wait.DOFade(50 / 255f, 1).SetEase(Ease.InExpo).OnComplete(WaitTextFadeIn);
    }
    private void WaitTextFadeIn()
    {
        wait.DOFade(1f, 1).SetEase(Ease.Linear).OnComplete(WaitTextFadeOut);
    }
    //判断游戏开始倒计时数字

    private void BeginTiming()
    {
        // Each call shows one digit: step 0 shows sprite 3, step 1 shows sprite 2 and step 2 shows
        // sprite 1. The third call resets the step, clears both countdown flags and resumes
        // playback.
        totalTime_timing = 0;
        timing.DOKill(false);
        var sprite = Singleton<MusicGameManager>.Instance.ComboNumber[3 - gen_timing];
        timing.color = Color.white;
        timing.sprite = sprite;
        // The digit is drawn at 1.5 times its sprite size; for example, a 40x60 sprite gives
        // 60x90.
        timing.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width * 1.5f, sprite.rect.height * 1.5f);
        timing.DOFade(0f, 1f);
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
    public void ContunieTiming()
    {
        // Shows the first digit immediately; Update shows the next ones every runTime seconds.
        runTime = 1f;
        isTiming = true;
        BeginTiming();
    }

  
    private void Update()
    {
        // This is the server-driven resume. At step 0 the first digit shows at once.
        // SocketUnity.continueTime then counts down in unscaled time before each later digit waits
        // runTime seconds.
        if (Singleton<GameManager>.Instance.isContinues)
        {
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
        // Local resume path started by ContunieTiming; BeginTiming resets totalTime_timing, so
        // each digit lasts runTime seconds.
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
    /// 物体禁用时触发
    /// </summary>
    private void OnDisable()
    {
        // Exit always runs. After it, the MIDI data is reset and menu music plays, unless the game
        // ended normally or the mode is class or homework.
        Exit();
        if (!MacroPara.isNormalOver && Singleton<GameManager>.Instance.isOneMore == false && Singleton<GameManager>.Instance.isHomework == false)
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
    /// <summary>
    /// 销毁前执行的汇报方法
    /// </summary>
    public void Exit()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount stays fixed during
        // this loop and every coin is visited.
        if (GoldCoin.childCount > 0)
        {
            for (int i = 0; i < GoldCoin.childCount; i++)
            {
                Destroy(GoldCoin.GetChild(i).gameObject);
            }
        }
        canvas.Find("Background").gameObject.Show();
        head.sprite = null;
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
        // Stops the lane animations and the EndPos rotation tweens that Assign started.
        for (int i = 0; i < 9; i++)
        {
            AnimationManager.GetInstance().GetAnimationByName((AnimationName)i).AnimationStop();
            end_pos = this.transform.Find("EndPos/" + i);
            end_pos.DOKill(false);
        }
        for (int i = 0; i < 4; i++)
        {
            AnimationManager.GetInstance().GetAnimationByName(AnimationName.Fruit_StarBoom1 + i).AnimationStop();
        }
        // Emptying the shared lists lets Assign's Count < 9 guard fill them again on the next
        // enable.
        AboutMidi.MidiObj_ClickDrum.Clear();
        AboutMidi.MidiObj_EndPos.Clear();
        AboutMidi.MidiObj_StartPos.Clear();
        wait.DOKill(false);
        wait.color = new Color(1, 1, 1, 0);
        // The loading screen shows again, so CloseLoading must hide it for the next game.
        loading.Show();
    }

    public override void ResetWindow()
    {
        // A window reset clears the same state as disabling, apart from OnDisable's MIDI reset and
        // music.
        Exit();
    }
}
