/*
 * Plays a video clip by URL in a full-screen window, with play and pause buttons, a seek slider,
 * time labels, a control bar that hides itself, and an end page offering replay, continue or stop.
 * Control runs in a fixed order: OnEnable calls InitVideo, which sets the URL and calls Prepare;
 * prepareCompleted runs Prepared, which starts playback and sets the slider range; each frameReady
 * runs TestVideo, which moves the slider and time label; loopPointReached runs PlayEndOrLoop. When
 * the user is logged in, most actions do not touch the player directly. They store the change in
 * GameInterface.openPauseWindow and send a fee request through MusicGameNet. isHandleUp and
 * tempHideTime are shared between the input handlers, the frame event and Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using DG.Tweening;
using UnityEngine.UI;
public class VideoWindow : BaseUIWindow
{

    private const string videoURL = "http://media.example/updates/app/MusicGame";

    /// <summary>
    /// At 0.1, a 200-pixel horizontal drag shifts the slider by 20 units, which is 20 seconds
    /// because the slider's range is the clip length in seconds.
    /// </summary>
    private const float sensitiveParam = 0.1f;  //灵敏度参数，该值越大，则触控一次移动时值越大
    /// <summary>
    /// Seconds of unscaled time the control bar stays visible after a tap or drag before Update
    /// hides it.
    /// </summary>
    private const float hideTime = 8f; //影藏时间


    private VideoPlayer vPlayer;
    private RawImage videoCanvas;

    private GameObject btnPlay;
    private GameObject btnPause;
    private GameObject btnBack;

    private Slider videoProcess;
    private GameObject loadPicture;

    private GameObject Logo;
    private GameObject btnList;

    private GameObject btnPlayCenter;
    private GameObject btnPauseCenter;


    private Text disPlayTime;
    private Text disPlayTimeBig;

    private string timeTotal;
    private string timeCurrent;

    private float timeCount;

    //视频播放结束后的界面
    private GameObject endpage;
    private GameObject rePlayBtn;
    private GameObject continuePlayBtn;
    private GameObject stopPlayBtn;


    private string filePath;

    /// <summary>
    /// The looping spinner tween on loadPicture, kept so it can be killed when the video reloads
    /// and when the window is disabled.
    /// </summary>
    private Tweener tempTween;

    /// <summary>
    /// Pointer position and slider value captured at drag start; each drag step offsets from this
    /// baseline rather than accumulating small deltas.
    /// </summary>
    private Vector3 beginPos;
    private float tempValue;

    /// <summary>
    /// Countdown for the control bar. Any positive value keeps btnList visible, and Update
    /// decrements it and clamps it to 0. A tap sets it to -1 to hide the bar on the next frame.
    /// </summary>
    private float tempHideTime;

    private float lastTime;


    /// <summary>
    /// False while the user drags the canvas or the slider. During that time TestVideo stops
    /// writing the player time into the slider, so playback frames do not overwrite the position
    /// being chosen, and taps do not toggle the bar.
    /// </summary>
    private bool isHandleUp = true;
    /// <summary>
    /// Guard for the logged-in branch of PlayEndOrLoop: it holds 1 when that branch may run and 2
    /// after it has run. The fee callback and OnDisable set it back to 1.
    /// </summary>
    private int runOnce = 1;

    /// <summary>
    /// Unity runs Awake before OnEnable, so every child reference is cached here before InitVideo
    /// uses it; the hierarchy paths must match the prefab. Also registers PauseVideo as a message
    /// handler and subscribes the player events.
    /// </summary>
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.VideoWindow, "PauseVideo", PauseVideo);

        vPlayer = transform.Find("VideoPlayer").GetComponent<VideoPlayer>();
        videoCanvas = transform.Find("VideoPlayer").GetComponent<RawImage>();

        btnList = transform.Find("BtnList").gameObject;

        Logo = transform.Find("Logo").gameObject;

        loadPicture = transform.Find("LoadPicture").gameObject;
        videoProcess = transform.Find("BtnList/videoProcess").GetComponent<Slider>();


        btnPlay = transform.Find("BtnList/BtnPlay").gameObject;

        btnPause = transform.Find("BtnList/BtnPause").gameObject;

        btnBack = transform.Find("BtnList/BtnBack").gameObject;

        disPlayTime = transform.Find("BtnList/Time").GetComponent<Text>();
        disPlayTimeBig = transform.Find("BtnList/BigTime").GetComponent<Text>();

        btnPlayCenter = transform.Find("BtnList/BtnPlayCenter").gameObject;
        btnPauseCenter = transform.Find("BtnList/BtnPauseCenter").gameObject;


        endpage = transform.Find("EndPage").gameObject;
        rePlayBtn = transform.Find("EndPage/RePlay").gameObject;
        continuePlayBtn = transform.Find("EndPage/ContinuePlay").gameObject;
        stopPlayBtn = transform.Find("EndPage/EndPlay").gameObject;

        filePath = string.Empty;

        ButtonInit();


        //添加机型适配
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            // This fixed size is applied only for the 1080 screen ratio; other ratios keep the
            // prefab's size.
            this.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(2440, 1200);
        }

        vPlayer.loopPointReached += PlayEndOrLoop;

        // frameReady fires only when sendFrameReadyEvents is true, and TestVideo is the only code
        // that advances the slider and the time label during playback.
        vPlayer.sendFrameReadyEvents = true;
        vPlayer.frameReady += TestVideo;

        // Prepared runs once the Prepare call issued by InitVideo has finished loading the URL.
        vPlayer.prepareCompleted += Prepared;
    }

    /// <summary>
    /// Runs once from Awake. Every player handler first checks vPlayer.isPrepared, so taps during
    /// loading do nothing. Play handlers send fee request type 1 and pause handlers send type 2.
    /// Logged-in users get the player and button change deferred into
    /// GameInterface.openPauseWindow; guests get it immediately.
    /// </summary>
    private void ButtonInit()
    {
        //暂停播放
        EventTriggerListener.Get(btnPlay).onClick = (go) =>
        {
            if (vPlayer.isPrepared)
            {
                if (Singleton<GameManager>.Instance.isLogin)
                {
                    // Playback does not start here; it is held in this callback, and only the fee
                    // request below is sent now.
                    GameInterface.openPauseWindow =
                        () =>
                        {
                            vPlayer.Play();
                            btnPlay.Hide();
                            btnPause.Show();

                            // The center buttons are toggled only when the loading spinner is
                            // hidden, so they do not overlap it while the clip buffers or seeks.
                            if (!loadPicture.activeSelf)
                            {
                                btnPlayCenter.Hide();
                                btnPauseCenter.Show();
                            }
                        };

                    //执行扣费请求
                    MusicGameNet.GetInstance().GetFeelInfo(1, GameInterface.GetInstance().GetFeeStartServer);

                }
                else
                {
                    vPlayer.Play();
                    btnPlay.Hide();
                    btnPause.Show();

                    if (!loadPicture.activeSelf)
                    {
                        btnPlayCenter.Hide();
                        btnPauseCenter.Show();
                    }

                }
            }
        };

        EventTriggerListener.Get(btnPause).onClick = (go) =>
        {
            if (vPlayer.isPrepared)
            {

                if (Singleton<GameManager>.Instance.isLogin)
                {
                    GameInterface.openPauseWindow =
                        () =>
                        {
                            vPlayer.Pause();
                            btnPause.Hide();
                            btnPlay.Show();

                            if (!loadPicture.activeSelf)
                            {
                                btnPlayCenter.Show();
                                btnPauseCenter.Hide();
                            }

                        };

                    // Type 2 with the end-server callback pairs with the type 1 request sent when
                    // playback started.
                    MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
                }
                else
                {
                    vPlayer.Pause();
                    btnPause.Hide();
                    btnPlay.Show();
                    if (!loadPicture.activeSelf)
                    {
                        btnPlayCenter.Show();
                        btnPauseCenter.Hide();
                    }
                }


            }
        };


        //中心按钮触发函数
        EventTriggerListener.Get(btnPlayCenter).onClick = (go) =>
        {
            // Unlike the bottom play button, this one hides both center buttons after starting, so
            // nothing covers the picture.
            if (vPlayer.isPrepared)
            {
                if (Singleton<GameManager>.Instance.isLogin)
                {
                    GameInterface.openPauseWindow =
                        () =>
                        {
                            vPlayer.Play();
                            btnPause.Show();
                            btnPlay.Hide();
                            btnPlayCenter.Hide();
                            btnPauseCenter.Hide();
                        };

                    //执行扣费请求
                    MusicGameNet.GetInstance().GetFeelInfo(1, GameInterface.GetInstance().GetFeeStartServer);
                }
                else
                {
                    vPlayer.Play();
                    btnPause.Show();
                    btnPlay.Hide();
                    btnPlayCenter.Hide();
                    btnPauseCenter.Hide();
                }

            }
        };

        EventTriggerListener.Get(btnPauseCenter).onClick = (go) =>
        {
            if (vPlayer.isPrepared)
            {
                if (Singleton<GameManager>.Instance.isLogin)
                {
                    GameInterface.openPauseWindow =
                        () =>
                        {
                            vPlayer.Pause();
                            btnPause.Hide();
                            btnPlay.Show();
                            btnPlayCenter.Show();
                            btnPauseCenter.Hide();
                        };

                    MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
                }
                else
                {
                    vPlayer.Pause();
                    btnPause.Hide();
                    btnPlay.Show();
                    btnPlayCenter.Show();
                    btnPauseCenter.Hide();
                }


            }
        };


        //返回按钮
        EventTriggerListener.Get(btnBack).onClick = (go) =>
        {
            // Logged-in users get the player stopped at once, and a study-record end is saved;
            // navigation and the closing fee request wait in the callback. Guests in direct-video
            // mode are sent back to the login window with this window closed. Other guests return
            // to the chosen window.
            if (Singleton<GameManager>.Instance.isLogin)
            {
                GameInterface.openPauseWindow = () =>
                {
                    OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                    MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
                };

                MusicGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);
                vPlayer.Stop();

            }
            else
            {
                vPlayer.Stop();

                if (Singleton<GameManager>.Instance.isDirectVideo) //直接视频播放
                {
                    CloseUIWindow();
                    OpenUIWindow(WindowName.LoginWindow.ToString());
                }
                else
                {
                    OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                }

            }
        };

        // A tap toggles the control bar. If the bar is hidden (tempHideTime 0), the countdown
        // restarts at 8 and the center button matching the play state appears. If it is visible
        // (for example 3 left), the countdown is set to -1 and Update hides the bar.
        EventTriggerListener.Get(videoCanvas.gameObject).SetScaleChange(false).onUp = (go) =>
        {
            if (vPlayer.isPrepared)
            {
                if (isHandleUp)
                {
                    if (tempHideTime <= 0)
                    {
                        tempHideTime = hideTime;
                    }
                    else
                    {
                        tempHideTime = -1;
                    }

                    //当加载动画不显示

                    if (!loadPicture.activeSelf && tempHideTime != -1)
                    {
                        if (vPlayer.isPlaying)
                        {
                            btnPauseCenter.Show();
                            btnPlayCenter.Hide();
                        }
                        else
                        {
                            btnPauseCenter.Hide();
                            btnPlayCenter.Show();
                        }
                    }
                }

            }


        };


        // Records the drag baseline that my_Drag offsets from.
        EventTriggerListener.Get(videoCanvas.gameObject).my_DragBegin = (go) =>
        {
            if (vPlayer.isPrepared)
            {
                beginPos = Input.mousePosition;
                tempValue = videoProcess.value;
            }
        };

        // The new position is baseline plus horizontal offset times sensitiveParam. For example,
        // starting at 30 and dragging 150 pixels left gives 30 - 15 = 15. Results outside
        // 0..maxValue leave the slider at its last valid value. Each step also restarts the hide
        // countdown and shows the large time label in place of the center buttons.
        EventTriggerListener.Get(videoCanvas.gameObject).my_Drag = (go) =>
        {
            if (vPlayer.isPrepared)
            {
                isHandleUp = false;

                tempHideTime = hideTime;
                float t = tempValue + (Input.mousePosition - beginPos).x * sensitiveParam;
                if (t <= videoProcess.maxValue && t >= 0)
                {
                    videoProcess.value = t;
                    DisplayTime((int)t);
                }

                disPlayTimeBig.gameObject.Show();
                btnPlayCenter.Hide();
                btnPauseCenter.Hide();
            }
        };
        // The seek happens only when the drag is released, using the slider value the drag left
        // behind; frame syncing then resumes.
        EventTriggerListener.Get(videoCanvas.gameObject).my_DragEnd = (go) =>
        {
            if (vPlayer.isPrepared)
            {
                ChangeVideo(videoProcess.value);
            }

            disPlayTimeBig.gameObject.Hide();

            isHandleUp = true;
        };

        // Seeks to wherever the slider was released. ChangeVideo checks isPrepared itself, so no
        // check is needed here.
        EventTriggerListener.Get(videoProcess.gameObject).SetScaleChange(false).onUp = (obj) =>
        {
            ChangeVideo(videoProcess.value);
            disPlayTimeBig.gameObject.Hide();
            isHandleUp = true;
        };

        // The Slider component moves its own value during the drag; this only refreshes the labels
        // and pauses frame syncing so TestVideo does not pull the handle back.
        EventTriggerListener.Get(videoProcess.gameObject).my_Drag = (go) =>
        {
            if (vPlayer.isPrepared)
            {
                isHandleUp = false;

                DisplayTime((int)videoProcess.value);
                disPlayTimeBig.gameObject.Show();
            }

        };


        EventTriggerListener.Get(stopPlayBtn).onClick = (go) =>
        {
            OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());

            vPlayer.Stop();
        };


        // Sends a study-record start and defers the reload to saveComplete. The GameManager fields
        // are unchanged, so InitVideo loads the same path again.
        EventTriggerListener.Get(rePlayBtn).onClick = (go) =>
        {
            endpage.Hide();
            MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);

            GetSongManager.GetInstance().saveComplete = () =>
            {
                InitVideo();
            };

        };

        // NextVideoInfo returns null when the current video is last or not found, and then the
        // click does nothing. Otherwise this sets isVideo and videoPath so InitVideo takes the
        // next entry's path, and sets songId so the next continue moves one step further.
        EventTriggerListener.Get(continuePlayBtn).onClick = (go) =>
        {

            VideoInfo nextVideoInfo = NextVideoInfo();

            if (nextVideoInfo != null)
            {
                Singleton<GameManager>.Instance.chooseSongInfo.songId = nextVideoInfo.videoId;

                Singleton<GameManager>.Instance.chooseSongInfo.studyType = 5;

                Singleton<GameManager>.Instance.isVideo = true;

                Singleton<GameManager>.Instance.videoPath = nextVideoInfo.videoCover;

                MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);

                GetSongManager.GetInstance().saveComplete = () =>
                {
                    InitVideo();
                };
            }


        };

    }

    /// <summary>
    /// Linear search of the current level's video list for the chosen songId, returning the first
    /// match or -1. The indexer expects videoInfo to hold an entry for levelId.
    /// </summary>
    private int GetCurrentIndex()
    {
        int result = -1;

        int tempLevelId = Singleton<GameManager>.Instance.chooseSongInfo.levelId;

        int tempCurrentSongId = Singleton<GameManager>.Instance.chooseSongInfo.songId;

        List<VideoInfo> videoInfos = Singleton<GameManager>.Instance.videoInfo[tempLevelId].videoInfo;

        for (int i = 0; i < videoInfos.Count; i++)
        {
            if (videoInfos[i].videoId == tempCurrentSongId)
            {
                result = i;
                break;
            }
        }

        return result;

    }

    /// <summary>
    /// True only when the current video is found and is not the last. With 4 entries, index 2 gives
    /// true, index 3 gives false, and -1 gives false.
    /// </summary>
    private bool IsContinuePlay()
    {
        bool result = false;

        int currentIndex = GetCurrentIndex();

        if (currentIndex != -1)
        {
            int tempLevelId = Singleton<GameManager>.Instance.chooseSongInfo.levelId;
            List<VideoInfo> videoInfos = Singleton<GameManager>.Instance.videoInfo[tempLevelId].videoInfo;

            if (currentIndex < videoInfos.Count - 1)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the entry right after the current one, or null when IsContinuePlay is false.
    /// </summary>
    private VideoInfo NextVideoInfo()
    {

        VideoInfo videoInfo = null;

        int currentIndex = GetCurrentIndex();
        if (IsContinuePlay())
        {
            int tempLevelId = Singleton<GameManager>.Instance.chooseSongInfo.levelId;

            List<VideoInfo> videoInfos = Singleton<GameManager>.Instance.videoInfo[tempLevelId].videoInfo;
            videoInfo = videoInfos[currentIndex + 1];
        }

        return videoInfo;
    }

    /// <summary>
    /// Runs on every enable, so reopening the window always reloads the video from the start with
    /// background music stopped and time scale restored to 1.
    /// </summary>
    void OnEnable()
    {

        Time.timeScale = 1;

        Singleton<MusicGameManager>.Instance.MGMode = EGameMode.Video; //解屏

        AudioManager.GetInstance().StopBGM();

        Singleton<GameManager>.Instance.isReset = false;

        InitVideo();
    }

    /// <summary>
    /// Kills the spinner, resets the end-of-clip guard so a pending state does not carry into the
    /// next opening, stops the player and restores the background music.
    /// </summary>
    void OnDisable()
    {

        if (tempTween != null)
        {
            tempTween.Kill();
        }

        runOnce = 1;

        vPlayer.Stop();

        AudioManager.GetInstance().PlayBGM("Audio/BGM-Short");
    }

    /// <summary>
    /// Message handler registered in Awake and ignored while the window is inactive. Unlike the
    /// buttons, it branches on internet availability rather than login: online, the pause is
    /// deferred behind a type 2 fee request; offline, the player pauses at once. The argument is
    /// not read.
    /// </summary>
    public void PauseVideo(object[] obj)
    {
        if (gameObject.activeSelf)
        {
            if (Singleton<CheckInternet>.Instance.IsInternet())
            {
                GameInterface.openPauseWindow =
                        () =>
                        {
                            vPlayer.Pause();
                            btnPause.Hide();
                            btnPlay.Show();
                            btnPlayCenter.Show();
                            btnPauseCenter.Hide();
                        };

                MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
            }
            else
            {
                vPlayer.Pause();
                btnPause.Hide();
                btnPlay.Show();
                btnPlayCenter.Show();
                btnPauseCenter.Hide();
            }

        }
    }


    /// <summary>
    /// Called from OnEnable and from the replay and continue callbacks. Puts the UI into its
    /// loading state, picks the URL, resets the slider and labels, then starts asynchronous
    /// preparation. The slider stays non-interactable until Prepared.
    /// </summary>
    private void InitVideo()
    {
        isHandleUp = true;

        tempHideTime = hideTime;

        loadPicture.Show();
        btnPlay.Hide();
        btnPlayCenter.Hide();
        btnPause.Show();
        btnPauseCenter.Hide();
        endpage.Hide();
        continuePlayBtn.Show();
        Logo.Show();
        // Spinner turns 720 degrees every 1.5 s, loops indefinitely and runs on unscaled time. A
        // reload while the window stays enabled kills the previous spinner first.
        if (tempTween != null)
        {
            tempTween.Kill();
        }
        tempTween = loadPicture.transform.DORotate(new Vector3(0, 0, -720), 1.5f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(true);

        // In video mode the path comes from GameManager.videoPath. Otherwise it is built from the
        // song id, and direct-video mode replaces it with a fixed clip.
        if (Singleton<GameManager>.Instance.isVideo)
        {
            filePath = Singleton<GameManager>.Instance.videoPath;
        }
        else
        {
            filePath = "http://media.example/updates/app/MusicGame/Video/" + Singleton<GameManager>.Instance.chooseSongInfo.songId + ".mp4";

            if (Singleton<GameManager>.Instance.isDirectVideo)
            {
                filePath = "http://media.example/updates/app/MusicGame/ad/direct.mp4";
            }
        }

        videoProcess.value = 0;
        videoProcess.interactable = false;
        timeCount = 0f;
        timeTotal = "00:00";
        timeCurrent = "00:00";

        vPlayer.url = filePath;
        vPlayer.Prepare();

    }



    /// <summary>
    /// Per-frame handler. While no drag is in progress, it copies the player time into the slider
    /// and rounds it for the label; for example 61.6 s becomes 62, shown as "01:02". The first
    /// frame after a load or a seek also hides the spinner that InitVideo or ChangeVideo showed.
    /// </summary>
    void TestVideo(VideoPlayer source, long frameIdx)
    {

        if (isHandleUp)
        {
            videoProcess.value = (float)source.time;
            lastTime = (float)source.time;
            DisplayTime((int)(videoProcess.value + 0.5f));

            if (loadPicture.activeSelf)
            {
                loadPicture.Hide();
            }
        }


    }

    /// <summary>
    /// Starts playback and derives the clip length from frame count and frame rate. For example,
    /// 4500 frames at 30 fps gives a maxValue of 150, shown as "02:30". Minutes are not capped, so
    /// 75 minutes shows as "75:00".
    /// </summary>
    void Prepared(VideoPlayer player)
    {
        player.Play();
        videoProcess.interactable = true;
        loadPicture.Hide();
        Logo.Hide();
        videoCanvas.texture = vPlayer.texture;
        videoProcess.maxValue = (float)vPlayer.frameCount / vPlayer.frameRate;

        int t = (int)videoProcess.maxValue;

        int min = t / 60;
        int sec = t % 60;
        if (min < 10)
        {
            timeTotal = "0";
        }
        else
        {
            timeTotal = string.Empty;
        }
        timeTotal = timeTotal + min.ToString() + ":";
        if (sec < 10)
        {
            timeTotal += "0";
        }
        timeTotal += sec.ToString();
        disPlayTime.text = timeCurrent + "/" + timeTotal;
    }

    /// <summary>
    /// Seeks the player to the slider value truncated to whole seconds (42.9 seeks to 42). The
    /// spinner shows until the next frameReady hides it.
    /// </summary>
    void ChangeVideo(float value)
    {
        if (vPlayer.isPrepared)
        {
            loadPicture.Show();
            vPlayer.time = (long)value;
        }
    }

    /// <summary>
    /// Uses unscaled time so the countdown runs regardless of Time.timeScale. After a tap sets 8,
    /// the bar appears on the next frame because 8 &gt; 0.2, and it hides about 8 seconds later
    /// once the value drops below 0.
    /// </summary>
    void Update()
    {

        if (vPlayer.isPrepared)
        {
            tempHideTime -= Time.unscaledDeltaTime;
            if (tempHideTime < 0)
            {
                tempHideTime = 0;

                if (btnList.activeSelf)
                {
                    btnList.Hide();
                }

            }
            else if (tempHideTime > 0.2f && (!btnList.activeSelf))
            {
                btnList.Show();

            }
        }
    }

    /// <summary>
    /// In video mode, the end page and the continue check wait in the callback, and the player
    /// stops now. A logged-in non-video clip is rewound and paused once: a type 2 fee request is
    /// sent now, and the callback later requests type 1 and resumes through GameInterface.GetFee.
    /// runOnce blocks repeats until then. Guests loop straight back to the start.
    /// </summary>
    private void PlayEndOrLoop(VideoPlayer player)
    {
        if (Singleton<GameManager>.Instance.isVideo)
        {

            GameInterface.openPauseWindow = () =>
            {
                if (!IsContinuePlay())
                {
                    continuePlayBtn.Hide();
                }

                endpage.Show();
                MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
            };


            MusicGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);

            vPlayer.Stop();
        }
        else
        {
            if (Singleton<GameManager>.Instance.isLogin)
            {
                if (runOnce == 1)
                {
                    runOnce++;
                    GameInterface.openPauseWindow = () =>
                    {
                        GameInterface.GetFee = () =>
                        {
                            player.Play();
                            runOnce = 1;
                        };

                        MusicGameNet.GetInstance().GetFeelInfo(1, GameInterface.GetInstance().GetFeeStartServer);

                    };

                    //暂停服务
                    MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);

                    videoProcess.value = 0;
                    player.time = 0;

                    player.Pause();
                }

            }
            else
            {
                videoProcess.value = 0f;
                player.time = 0;
                player.Play();
            }
        }
        Debug.LogError("视频结束！");
    }


    /// <summary>
    /// Formats whole seconds as mm:ss; for example 125 gives min 2 and sec 5, shown as "02:05".
    /// Both labels are written together with the total set in Prepared.
    /// </summary>
    private void DisplayTime(int tempTime)
    {

        int min = tempTime / 60;
        int sec = tempTime % 60;
        if (min < 10)
        {
            timeCurrent = "0";
        }
        else
        {
            timeCurrent = string.Empty;
        }
        timeCurrent = timeCurrent + min.ToString() + ":";
        if (sec < 10)
        {
            timeCurrent += "0";
        }
        timeCurrent += sec.ToString();
        disPlayTime.text = timeCurrent + "/" + timeTotal;
        disPlayTimeBig.text = timeCurrent + "/" + timeTotal;

    }


}
