/*
 * A single GameInterface component, created on first use, connects the game's windows, the MIDI
 * and audio players and the server response handlers. Server callbacks such as SaveConfirmStart
 * and StartSaveHomework check "code" and "message", copy coin balances into GameManager and then
 * call LoadGameFile. LoadGameFile builds audio and MIDI loading steps and hands them to the
 * loading window; the MIDI step analyses the file according to the game mode. Playback moves
 * through AboutMidi.Midi_State: Stop, then Play through PlayMidiAndAudio, Pause through PauseMidi,
 * and Play again through MidiContunieOrder. End-of-game handlers store scores, chain the rank
 * requests and open result windows. The static Action hooks are one-shot: each handler that fires
 * one sets it to null afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityMidi;

public class GameInterface : MonoBehaviour, IMsgReceiver, IMsgSender
{
    public delegate void OnGetSpeed(int data);  //获取速度的委托回调

    public delegate void ProcessingDataOne(JsonData data);

    /// <summary>
    /// Set from the "url" field of a "level" record in SaveEndServer.
    /// </summary>
    public string url;

    public bool isGetConfirmEnd;

    /// <summary>
    /// Filled from praticeResultInfo.state by EndSaveHomework. The local variable named state in
    /// SaveConfirmStart hides this field, so that method does not change it.
    /// </summary>
    public int state;

    /// <summary>
    /// Filled from praticeResultInfo.isComplete by EndSaveHomework.
    /// </summary>
    public int isComplete;

    /// <summary>
    /// StartSaveHomework sets this to true when the server answers 400 with a message other than
    /// "1". This class only ever sets it to true.
    /// </summary>
    public bool isShua;

    /// <summary>
    /// One-shot hook. SaveEndServer, SaveConfirmEnd (on "faild2"), GetFeeStartServer and
    /// GetFeeEndServer each invoke it and then set it to null, so it must be registered again
    /// before every request that should fire it.
    /// </summary>
    public static Action openPauseWindow;

    /// <summary>
    /// One-shot hook that EndSaveHomework invokes after showing the homework end window, then sets
    /// to null.
    /// </summary>
    public static Action openPauseHomeworkWindow;

    /// <summary>
    /// One-shot hook that GetFeeStartServer invokes only when the charge is allowed, after
    /// openPauseWindow, and then sets to null.
    /// </summary>
    public static Action GetFee;

    private static Action dd;
    /// <summary>
    /// Backing field for GetInstance; stays null until the first call.
    /// </summary>
    private static GameInterface instance = null;

    public bool isCanClickCollect = true;

    public string SearchText = string.Empty;
    /// <summary>
    /// 主界面的游戏部分的实例化
    /// </summary>
    public static GameInterface GetInstance(Transform par = null)
    {
        // The GameObject and component are created on the first call only. par is applied only at
        // that moment, so a parent passed on a later call is ignored.
        if (instance == null)
        {
            GameObject mGameObj = new GameObject("GameInterface");
            instance = mGameObj.AddComponent<GameInterface>();
            if (par != null) mGameObj.transform.parent = par;
        }
        return instance;
    }

    /// <summary>
    /// 重置等待时间
    /// </summary>
    public void ResetWaitWindow()
    {
        // Only tells the LoadDataTipWindow to reset its timer; use OpenWaitWindow to show it.
        MsgDispatcher.SendEvent(this, WindowName.LoadDataTipWindow, "ResetTime");
    }
    /// <summary>
    /// 开打等待界面
    /// </summary>
    public void OpenWaitWindow()
    {
        UIManager.GetInstance().ShowUIWindow(WindowName.LoadDataTipWindow.ToString());
    }

    /// <summary>
    /// 弹出消息窗口
    /// </summary>
    /// <param name="tipName"></param>
    public void OpenTips(TipName tipName, string param1 = null, string param2 = null, string param3 = null)
    {
        UIManager.GetInstance().ShowUIWindow(WindowName.TipsWindow.ToString());
        // When param1 is null, only the tip name is sent and param2 and param3 are dropped. For
        // example, OpenTips(TipName.lessMoney) sends just the enum value.
        if (param1 != null)
        {
            object[] tipArgs = SystemTool.GetObjectAry(tipName, param1, param2, param3);
            MsgDispatcher.SendEvent(this, WindowName.TipsWindow, "OpenTip", tipArgs);
        }
        else
        {
            MsgDispatcher.SendEvent(this, WindowName.TipsWindow, "OpenTip", tipName);
        }

    }

    public void OpenVipTips(VipTipsName obj)
    {
        UIManager.GetInstance().ShowUIWindow(WindowName.VipTipsWindow.ToString());
        MsgDispatcher.SendEvent(this, WindowName.VipTipsWindow, "OpenVipTip", obj);
    }

    /// <summary>
    /// 获取歌曲的速度
    /// </summary>
    /// <param name="file_name"></param>
    public void GetSongTempo(string file_name, OnGetSpeed action)
    {
        // If MIDI is not stopped, nothing loads and the callback is never invoked.
        if (AboutMidi.Midi_State == EMidiState.Stop)
        {
            // Path is the local MIDI folder plus file_name plus ".mid", the same pattern
            // LoadGameFile uses with the song id.
            string file_path = AliYunDownload.Instance.midiFilePathLocal + file_name + ".mid";
            if (FileTool.IsExistFile(file_path))
            {
                // The tempo is read inside the load callback because it is only available on the
                // player after LoadMidiData finishes.
                MidiPlayer.GetInstance().LoadMidiData(file_path, -1, () =>
                {
                    int tempo = (int)MidiPlayer.GetInstance().Tempo;

                    // A tempo of 0 falls back to 80, the same value used when the file is missing,
                    // so the callback always receives a positive value.
                    if (tempo == 0)
                    {
                        tempo = 80;
                    }
                    if (action != null)
                    {
                        action(tempo);
                    }

                });
            }
            else
            {
                int tempo = 80;
                if (action != null)
                {
                    action(tempo);
                }
            }

        }
    }

    /// <summary>
    /// 延迟一些时间执行某个方法
    /// </summary>
    /// <param name="_action"></param>
    /// <param name="_time"></param>
    public void DelayDo(Action _action, float _time)
    {
        // The coroutine runs on this component, so it stops if the component's GameObject is
        // destroyed or deactivated.
        StartCoroutine(DelayInvokeDo(_action, _time));
    }

    IEnumerator DelayInvokeDo(Action _action, float _time)
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the delay still elapses while
        // PauseMidi has the time scale at 0.
        yield return new WaitForSecondsRealtime(_time); //延迟暂停
        // _action must not be null; it is invoked without a check.
        _action();
    }

    private void Update()
    {
    }

    /// <summary>
    /// 加载音频
    /// </summary>
    private void Loading_Audio(object audio_path)
    {
        // The parameter is typed object to match the PreacherFunction signature used in
        // Loading_Game; it holds the .ogg path.
        AudioManager.GetInstance().LoadExternalAudio(audio_path as string);
    }

    /// <summary>
    /// 加载MIDI
    /// </summary>
    /// <param name="obj"></param>
    private void Loading_Midi(object obj)
    {
        // Array layout comes from Loading_Game: index 0 is the MIDI path, 1 the boxed tempo int, 2
        // the audio path and 3 the boxed EGameMode.
        object[] list = obj as object[];
        MidiPlayer.GetInstance().LoadMidiData(list[0] as string, (int)list[1], delegate
        {
            // Analysis runs only after LoadMidiData signals completion, because it works on the
            // loaded MIDI data.
            AnalyzeMidi((EGameMode)list[3]);
        });
    }

    /// <summary>
    /// 解析MIDI文件
    /// </summary>
    /// <param name="state">游戏模式</param>
    private void AnalyzeMidi(EGameMode state)
    {
        var songId = GameManager.Instance.chooseSongInfo.songId.ToString();
        // The MIDI voice is set from the chosen song's speed state before the mode-specific
        // analysis runs.
        MidiPlayer.GetInstance().SetMidiVoice(GameManager.Instance.CheckSpeedState(songId));
        // AnimalMode always runs the fruit analysis plus the pro loader. Fruit and Hand load
        // bar-line data only when isBarLine is set. ProMode always loads it. Any other mode, such
        // as Video, gets only the voice setting.
        switch (state)   //MIDI解析
        {
            case EGameMode.AnimalMode:
                MidiPlayer.GetInstance().AnalysisFruitMidi();
                GameModeManager.LoadAndProAnalysisMidi();
                break;
            case EGameMode.FruitMode:
                MidiPlayer.GetInstance().AnalysisFruitMidi();
                if (GameManager.Instance.isBarLine)
                {
                    Debug.LogError("是否进来！！");
                    GameModeManager.LoadAndAnalysisMidi();
                }
                break;
            case EGameMode.ProMode:
                MidiPlayer.GetInstance().AnalysisProMidi();
                GameModeManager.LoadAndAnalysisMidi();
                break;
            case EGameMode.HandMode:
                MidiPlayer.GetInstance().AnalysisFruitMidi();
                if (GameManager.Instance.isBarLine)
                {
                    Debug.LogError("是否进来！！");
                    GameModeManager.LoadAndAnalysisMidi();
                }
                break;
        }
    }

    /// <summary>
    /// 加载游戏主要资源（音频、曲谱）（异步）
    /// </summary>
    private Dictionary<int, LoadingPreacher> Loading_Game(string midi_path, int midi_tempo, string audio_path, EGameMode game_mode)
    {
        // Collects the loading steps keyed by int; the LoadingWindow receives this dictionary
        // through LoadingNextScene.
        Dictionary<int, LoadingPreacher> all_action = new Dictionary<int, LoadingPreacher>();

        //1.加载音频
        LoadingPreacher loadAudio = new LoadingPreacher(audio_path, new PreacherFunction(Loading_Audio));
        // Random.Range with int arguments returns 10 through 19, so the audio key is always
        // distinct from and below the MIDI key 50, and Add cannot hit a duplicate.
        all_action.Add(UnityEngine.Random.Range(10, 20), loadAudio);

        //2.加载Midi
        object[] midi_obj = new object[] { midi_path, midi_tempo, audio_path, game_mode };
        LoadingPreacher loadMidi = new LoadingPreacher(midi_obj, new PreacherFunction(Loading_Midi));
        all_action.Add(50, loadMidi);

        return all_action;
    }

    //加载游戏文件
    /// <summary>
    /// 加载游戏文件
    /// </summary>
    /// <param name="songName">歌曲名称</param>
    /// <param name="songId">歌曲ID</param>
    /// <param name="songSpeed">歌曲速度</param>
    /// <param name="studyType">游戏模式</param>
    public void LoadGameFile(string songName, string songId, int songSpeed, EGameMode studyType)
    {
        // Restores the time scale because PauseMidi may have left it at 0.
        Time.timeScale = 1; //恢复游戏正常速度
        AboutMidi.ReSet_MIDI();

        // In mission, class-room (isOneMore) and homework flows, the songId argument replaces the
        // chosen song's id. It must parse as an int here because this line sits before the try
        // block.
        if (MacroPara.isMission || Singleton<GameManager>.Instance.isOneMore || Singleton<GameManager>.Instance.isHomework)
        {
            Singleton<GameManager>.Instance.chooseSongInfo.songId = int.Parse(songId);
        }
        string midi_path = AliYunDownload.Instance.midiFilePathLocal + songId + ".mid";
        string audio_path = AliYunDownload.Instance.oggFilePathLocal + songId + ".ogg";
        MacroPara.songName = songName;
        EGameMode game_mode = studyType;
        int midi_tempo = 0;
        try
        {
            // If the .ogg exists locally, the MIDI loader gets -1 as its tempo. Otherwise the
            // audio is marked ready and the caller's songSpeed is passed on.
            if (AliYunDownload.Instance.IsExistSongFile(songId + ".ogg"))
            {
                midi_tempo = -1;
            }
            else
            {
                AboutMidi.isReady_Audio = true;
                midi_tempo = songSpeed;
            }
            Singleton<GameManager>.Instance.isReset = false;
            // The steps are not run here. They go to the LoadingWindow together with the game
            // mode, which runs them while loading the next scene.
            var all_action = Loading_Game(midi_path, midi_tempo, audio_path, game_mode);
            MusicGameManager.Instance.MGMode = game_mode;
            Debug.LogError(MusicGameManager.Instance.MGMode);
            UIManager.GetInstance().ShowUIWindow(WindowName.LoadingWindow.ToString());
            MsgDispatcher.SendEvent(this, WindowName.LoadingWindow, "LoadingNextScene", SystemTool.GetObjectAry(game_mode, all_action));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }

    /// <summary>
    /// 开始MIDI和音频的播放
    /// </summary>
    public void PlayMidiAndAudio()
    {

        // Only starts from Stop. MidiCurTime_isPlay is raised before PlayMidi and lowered again by
        // ActualBeginGame once audio starts.
        if (AboutMidi.Midi_State == EMidiState.Stop)
        {
            AboutMidi.MidiCurTime_isPlay = true;
            MidiPlayer.GetInstance().PlayMidi();
            ActualBeginGame();
        }
        else
        {
            Debug.LogError("Now midi is Playing!");
        }
    }

    /// <summary>
    /// 是否所有资源准备就绪（同步），正式开始游戏
    /// </summary>
    public void ActualBeginGame()
    {
        // If the MIDI player is not ready, audio does not start, Midi_State stays Stop and
        // MidiCurTime_isPlay stays true.
        if (MidiPlayer.GetInstance().IsReadyPlaying)
        {
            AudioManager.GetInstance().PlayOrder();
            AboutMidi.Midi_State = EMidiState.Play;
            AboutMidi.MidiCurTime_isPlay = false;
        }
    }

    /// <summary>
    /// 暂停游戏
    /// </summary>
    public void PauseMidi()
    {
        // Pause order is audio, MIDI, time scale set to 0, then state set to Pause.
        // MidiContunieOrder undoes each of these steps.
        if (AboutMidi.Midi_State == EMidiState.Play)
        {
            AudioManager.GetInstance().PauseOrder();
            MidiPlayer.GetInstance().PausePlayMidi();
            Time.timeScale = 0;
            AboutMidi.Midi_State = EMidiState.Pause;
        }
        else
        {
            Debug.LogError("Now midi not Playing!");
        }
        // The video window is told to pause whatever the MIDI state is.
        if (MusicGameManager.Instance.MGMode == EGameMode.Video)
        {
            MsgDispatcher.SendEvent(this, WindowName.VideoWindow, "PauseVideo");
        }
    }

    /// <summary>
    /// 程序切到后台的时候调用
    /// </summary>
    public void OnBackGround()
    {
        // Reports to the server only while playing. Missions submit a confirm score with the note
        // count as total, 0 score and -1 for miss and combo. Other songs, unless levelId is 6,
        // send fee info type 2, handled by GetFeeEndServer.
        if (AboutMidi.Midi_State == EMidiState.Play)
        {
            if (MacroPara.isMission)
            {
                GetConfirmScores(AboutMidi.List_MidiData.Count, 0, -1, -1);
            }
            else if (Singleton<GameManager>.Instance.chooseSongInfo.levelId != 6)
            {
                MusicGameNet.GetInstance().GetFeelInfo(2, GetFeeEndServer);//暂停是2      
            }
            UIManager.GetInstance().ShowUIWindow(WindowName.PauseWindow.ToString());
        }
        // Called in every case; when nothing is playing it only logs and handles the video pause.
        PauseMidi();
    }

    /// <summary>
    /// i继续
    /// </summary>
    public void ContunieMidi()
    {
        // Only notifies the current mode's game window to resume its timing. Playback itself
        // resumes in MidiContunieOrder.
        if (MusicGameManager.Instance.MGMode == EGameMode.FruitMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "ContunieTiming");
        }
        if (MusicGameManager.Instance.MGMode == EGameMode.AnimalMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "ContunieTiming");
        }
        if (MusicGameManager.Instance.MGMode == EGameMode.ProMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "ContunieTiming");
        }
        if (MusicGameManager.Instance.MGMode == EGameMode.HandMode)
        {
            MsgDispatcher.SendEvent(this, WindowName.HandGameWindow, "ContunieTiming");
        }
    }

    /// <summary>
    /// 开始游戏(继续)
    /// </summary>
    public void MidiContunieOrder()
    {
        // Only resumes from Pause: audio plays, the time scale goes back to 1, MIDI plays and the
        // state returns to Play.
        if (AboutMidi.Midi_State == EMidiState.Pause)
        {
            AudioManager.GetInstance().PlayOrder();
            Time.timeScale = 1f;
            MidiPlayer.GetInstance().PlayMidi();
            AboutMidi.Midi_State = EMidiState.Play;
        }
        else
        {
            Debug.LogError("Now midi not Pause!");
        }
    }

    /// <summary>
    /// 保存服务器(开始)
    /// </summary>
    public void SaveEndServer(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        // Both code "200" and message "success" are required; on any other response nothing is
        // updated and openPauseWindow is not fired.
        if (code == "200" && message == "success")
        {
            var structData = data["studyRecordInfo"];
            var type = structData["type"].ToString();
            Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            // A negative sum is clamped, so -3 is stored as practiceCoin 0. The other coin
            // handlers do the same.
            int sum = int.Parse(data["sum"].ToString());
            if (sum < 0)
            {
                sum = 0;
            }
            Singleton<GameManager>.Instance.userInfo.practiceCoin = sum;

            // A "song" record marks the first song in that upper level with a matching id as
            // passed, notifies the grade test window by song name and raises isGetSeal.
            if (type == "song")
            {
                int upLevelId = int.Parse(structData["upLevelId"].ToString());
                int songId = int.Parse(structData["songId"].ToString());
                List<SongInfoNet> songList = Singleton<GameManager>.Instance.songInfo[upLevelId].songInfoList;
                for (int i = 0; i < songList.Count; i++)
                {
                    if (songList[i].songId == songId)
                    {
                        songList[i].isPass = "true";
                        MsgDispatcher.SendEvent(this, WindowName.GradeTestWindow, "PassSong", songList[i].songName);
                        break;
                    }
                }
                MacroPara.isGetSeal = true;
            }
            // A "level" record also marks the song passed and stores the certificate details, that
            // passed level's own. When isPass is true it also marks the matching grade.
            if (type == "level")
            {
                int upLevelId = int.Parse(structData["upLevelId"].ToString());
                int songId = int.Parse(structData["songId"].ToString());
                List<SongInfoNet> songList = Singleton<GameManager>.Instance.songInfo[upLevelId].songInfoList;
                for (int i = 0; i < songList.Count; i++)
                {
                    if (songList[i].songId == songId)
                    {
                        songList[i].isPass = "true";
                        MsgDispatcher.SendEvent(this, WindowName.GradeTestWindow, "PassSong", songList[i].songName);
                        break;
                    }
                }
                // bool.Parse accepts "true" or "false" in any letter case and throws on anything
                // else.
                bool isPass = bool.Parse(structData["isPass"].ToString());
                if (isPass)
                {
                    string gradeName = structData["gradeName"].ToString();
                    int courseId = int.Parse(structData["courseId"].ToString());
                    List<GradeInfo> gradeList = Singleton<GameManager>.Instance.gradeInfo[courseId];
                    for (int i = 0; i < gradeList.Count; i++)
                    {
                        if (gradeList[i].gradeName == gradeName)
                        {
                            gradeList[i].isPass = "true";
                            // The grade window receives the index of the matching grade in the
                            // list, not its name.
                            MsgDispatcher.SendEvent(this, WindowName.GradeTestWindow, "PassLevel", i);
                            break;
                        }
                    }
                }
                // "certificateType" and "certificatetype" are separate JSON keys because lookups
                // are case-sensitive; they fill certificateType and type respectively.
                MacroPara.Book_Info = new CertificateInfo
                {
                    certificateId = structData["certificateId"].ToString(),
                    getTime = structData["getTime"].ToString(),
                    getDate = structData["getDate"].ToString(),
                    certificateName = structData["certificateName"].ToString(),
                    certificateNumber = structData["certificateNumber"].ToString(),
                    certificateType = int.Parse(structData["certificateType"].ToString()),
                    type = int.Parse(structData["certificatetype"].ToString())
                };
                url = structData["url"].ToString();
                MacroPara.isGetSeal = true;
                MacroPara.isGetBook = true;
            }
            // Fires for song, level and any other record type once the response succeeded.
            if (GameInterface.openPauseWindow != null)
            {
                GameInterface.openPauseWindow();
                GameInterface.openPauseWindow = null;
            }
        }
    }

    public void GetServerRankInfo()
    {
        // Starts a chain of four requests: all-song rank (1), org rank (2), user all rank (1),
        // then user org rank (2). Each handler starts the next only on success. Only the last one
        // opens the game over window, so a failed step ends the chain without it.
        MusicGameNet.GetInstance().GetSongRank(1, AllSongRank);
    }

    private void AllSongRank(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            var structData = data["songRankInfo"];
            // Round-trips through JSON text so LitJson can map the node onto a typed list.
            List<SongRankInfo> rankList = JsonMapper.ToObject<List<SongRankInfo>>(structData.ToJson());
            // Keys 1 to 4 are added by the four handlers in turn. ClearRankInfo empties the
            // collection so a later fetch can add them again.
            Singleton<GameManager>.Instance.songRankDic.Add(1, rankList);
            MusicGameNet.GetInstance().GetSongRank(2, OrgSongRank);
        }
    }

    private void OrgSongRank(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            var structData = data["songRankInfo"];
            List<SongRankInfo> rankList = JsonMapper.ToObject<List<SongRankInfo>>(structData.ToJson());
            Singleton<GameManager>.Instance.songRankDic.Add(2, rankList);
            MusicGameNet.GetInstance().GetUserSongRank(1, AllUserSongRank);
        }
    }

    private void AllUserSongRank(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            var structData = data["songRankInfo"];
            UserSongRankInfo songRankInfo = JsonMapper.ToObject<UserSongRankInfo>(structData.ToJson());
            // Key 3 holds a single UserSongRankInfo object rather than a list.
            Singleton<GameManager>.Instance.songRankDic.Add(3, songRankInfo);
            MusicGameNet.GetInstance().GetUserSongRank(2, OrgUserSongRank);
        }
    }

    private void OrgUserSongRank(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            var structData = data["songRankInfo"];
            UserSongRankInfo songRankInfo = JsonMapper.ToObject<UserSongRankInfo>(structData.ToJson());
            Singleton<GameManager>.Instance.songRankDic.Add(4, songRankInfo);
            // End of the rank chain; the game over window opens only after all four results are
            // stored.
            ShowGameOverWindow(WindowName.GameOverWindow.ToString());
        }
    }

    public void ClearRankInfo()
    {
        if (Singleton<GameManager>.Instance.songRankDic.Count > 0)
        {
            Singleton<GameManager>.Instance.songRankDic.Clear();
        }
    }

    /// <summary>
    /// 保存服务器(开始)
    /// </summary>
    public void SaveConfirmStart(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // state 1 means the charge succeeded and play may start; any other value opens the
            // low-balance tip.
            int state = int.Parse(data["state"].ToString()); //1扣费成功
            if (state == 1)  //可以玩
            {
                Singleton<GameManager>.Instance.confirmSongInfo.studyRecordId = data["studyRecordId"].ToString();
                Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
                int sum = int.Parse(data["sum"].ToString());
                if (sum < 0)
                {
                    sum = 0;
                }
                Singleton<GameManager>.Instance.userInfo.practiceCoin = sum;

                // A gameId of 0 skips loading. gameState 1, 2 and 3 select Fruit, Animal and Pro
                // mode, always with tempo -1. Other gameState values load nothing.
                if (Singleton<GameManager>.Instance.confirmInfo.gameId != 0)
                {
                    if (Singleton<GameManager>.Instance.confirmInfo.gameState == 1)
                    {
                        LoadGameFile(Singleton<GameManager>.Instance.confirmInfo.gameName, Singleton<GameManager>.Instance.confirmInfo.gameId.ToString(), -1, EGameMode.FruitMode);
                    }
                    else if (Singleton<GameManager>.Instance.confirmInfo.gameState == 2)
                    {
                        LoadGameFile(Singleton<GameManager>.Instance.confirmInfo.gameName, Singleton<GameManager>.Instance.confirmInfo.gameId.ToString(), -1, EGameMode.AnimalMode);
                    }
                    else if (Singleton<GameManager>.Instance.confirmInfo.gameState == 3)
                    {
                        LoadGameFile(Singleton<GameManager>.Instance.confirmInfo.gameName, Singleton<GameManager>.Instance.confirmInfo.gameId.ToString(), -1, EGameMode.ProMode);
                    }
                }
            }
            else
            {
                OpenTips(TipName.lessMoney);
            }
        }
    }

    /// <summary>
    /// 获取分数
    /// </summary>
    /// <param name="totleScore"></param>
    /// <param name="songScore"></param>
    public void GetConfirmScores(int totleScore, int songScore, int miss, int combo)
    {
        // Scores are stored in confirmSongInfo before the request because EndCorfirmRecord sends
        // them; SaveConfirmEnd handles the reply.
        Singleton<GameManager>.Instance.confirmSongInfo.totleScore = totleScore;
        Singleton<GameManager>.Instance.confirmSongInfo.score = songScore;
        Singleton<GameManager>.Instance.confirmSongInfo.miss = miss;
        Singleton<GameManager>.Instance.confirmSongInfo.maxCombo = combo;
        MusicGameNet.GetInstance().EndCorfirmRecord(SaveConfirmEnd);
    }

    /// <summary>
    /// 保存服务器(结束)
    /// </summary>
    public void SaveConfirmEnd(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            var structData = data["gameRecordInfo"];
            Singleton<GameManager>.Instance.confirmSongInfo.isPass = bool.Parse(structData["isPass"].ToString());
            Singleton<GameManager>.Instance.confirmSongInfo.isGetGift = bool.Parse(structData["isGetPrize"].ToString());
            Singleton<GameManager>.Instance.confirmSongInfo.isExistence = structData["isExistence"].ToString();
            // myRank, excessNum and url are read only for a passed game, so these fields keep
            // their previous values otherwise.
            if (Singleton<GameManager>.Instance.confirmSongInfo.isPass)
            {
                Singleton<GameManager>.Instance.confirmSongInfo.myRank = int.Parse(structData["myRank"].ToString());
                Singleton<GameManager>.Instance.confirmSongInfo.excessNum = int.Parse(structData["excessNum"].ToString());
                Singleton<GameManager>.Instance.confirmSongInfo.url = structData["url"].ToString();
            }
            // isGetPrize is true whenever isExistence has any characters, independent of the
            // isGetPrize field read into isGetGift above.
            Singleton<GameManager>.Instance.confirmSongInfo.isGetPrize = Singleton<GameManager>.Instance.confirmSongInfo.isExistence.Length > 0;
            Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(structData["gameCoin"].ToString());
            int sum = int.Parse(structData["sum"].ToString());
            if (sum < 0)
            {
                sum = 0;
            }
            Singleton<GameManager>.Instance.userInfo.practiceCoin = sum;

            ShowGameOverWindow(WindowName.ConfirmEndWindow.ToString());
        }
        else if (code == "400" && message == "faild2")
        {
            Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            int sum = int.Parse(data["sum"].ToString());
            if (sum < 0)
            {
                sum = 0;
            }
            Singleton<GameManager>.Instance.userInfo.practiceCoin = sum;
            if (GameInterface.openPauseWindow != null)
            {
                GameInterface.openPauseWindow();
                GameInterface.openPauseWindow = null;
            }
        }
    }

    /// <summary>
    /// 扣费开始
    /// </summary>
    /// <param name="data"></param>
    public void GetFeeStartServer(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            int sum = int.Parse(data["sum"].ToString());
            int state = int.Parse(data["state"].ToString());
            // The clamp runs before the check below, so a negative sum behaves like 0.
            if (sum < 0)
            {
                sum = 0;
            }
            Singleton<GameManager>.Instance.userInfo.practiceCoin = sum;
            // Allowed when state is 1 with a positive balance, when state is 2, or for classTypeId
            // 6. Example: state 1 with sum -2 becomes sum 0, fails the check and opens the
            // lessMoney tip.
            if ((state == 1 && sum > 0) || state == 2 || Singleton<GameManager>.Instance.chooseSongInfo.classTypeId == 6)
            {
                if (GameInterface.openPauseWindow != null)
                {
                    GameInterface.openPauseWindow();
                    GameInterface.openPauseWindow = null;
                }
                if (GameInterface.GetFee != null)
                {
                    GameInterface.GetFee();
                    GameInterface.GetFee = null;
                }
            }
            else
            {
                GameInterface.GetInstance().OpenTips(TipName.lessMoney);
            }
        }
    }

    /// <summary>
    /// 扣费结束
    /// </summary>
    /// <param name="data"></param>
    public void GetFeeEndServer(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // Only practiceCoin is updated here; gameCoin is not read from this response.
            int sum = int.Parse(data["sum"].ToString());
            if (sum < 0)
            {
                sum = 0;
            }
            Singleton<GameManager>.Instance.userInfo.practiceCoin = sum;
            if (GameInterface.openPauseWindow != null)
            {
                GameInterface.openPauseWindow();
                GameInterface.openPauseWindow = null;
            }
        }
    }




    public void OpenGameOverWindow()
    {
        ShowGameOverWindow(WindowName.GameOverWindow.ToString());
    }

    /// <summary>
    /// Shared by the game over, rank chain and confirm end paths: it marks a normal end, stops
    /// audio, opens the given window and clears isOver_Midi.
    /// </summary>
    private void ShowGameOverWindow(string windowName)
    {
        MacroPara.isNormalOver = true;
        AudioManager.GetInstance().StopOrder();
        UIManager.GetInstance().ShowUIWindow(windowName);
        AboutMidi.isOver_Midi = false;
    }

    public void QuitClassRoom(JsonData data)
    {
        // The response data is not inspected; the socket is disconnected on every call.
        SocketUnity.GetInstance().Disconnect();
    }

    public void StartSaveHomework(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // The record id is stored before loading so the later homework save can refer to it.
            // studyMode 2, 3, 4 and 5 select Fruit, Pro, Animal and Hand mode, using
            // GameManager.speed as the tempo; other modes load nothing.
            Singleton<GameManager>.Instance.songScoreInfo.recordId = data["recordId"].ToString();
            switch (Singleton<GameManager>.Instance.praticeSong.studyMode)
            {
                case 2://打地鼠
                    LoadGameFile(Singleton<GameManager>.Instance.praticeSong.songName, Singleton<GameManager>.Instance.praticeSong.songId, Singleton<GameManager>.Instance.speed, EGameMode.FruitMode);
                    break;
                case 3://跳音块
                    LoadGameFile(Singleton<GameManager>.Instance.praticeSong.songName, Singleton<GameManager>.Instance.praticeSong.songId, Singleton<GameManager>.Instance.speed, EGameMode.ProMode);
                    break;
                case 4://动物钢琴
                    LoadGameFile(Singleton<GameManager>.Instance.praticeSong.songName, Singleton<GameManager>.Instance.praticeSong.songId, Singleton<GameManager>.Instance.speed, EGameMode.AnimalMode);
                    break;
                case 5:
                    LoadGameFile(Singleton<GameManager>.Instance.praticeSong.songName, Singleton<GameManager>.Instance.praticeSong.songId, Singleton<GameManager>.Instance.speed, EGameMode.HandMode);
                    break;
            }
        }
        else if (code == "400")
        {
            // Message "1" means an insufficient balance. Any other 400 message sets isShua and
            // asks the start window to show its tips.
            if (message == "1") //余额不足
            {
                GetInstance().OpenTips(TipName.lessMoney);
            }
            else//已完成  刷错了
            {
                isShua = true;
                MsgDispatcher.SendEvent(this, WindowName.HomeworkStartWindow, "ShowTips");
            }
        }
    }

    public void GetHomeworkScores(int totleScore, int songScore, int miss, int combo)
    {
        Singleton<GameManager>.Instance.songScoreInfo.totleScore = totleScore;
        Singleton<GameManager>.Instance.songScoreInfo.songScore = songScore;
        // missCount is derived from the two scores, not taken from miss. For example, totleScore
        // 120 and songScore 100 give 20.
        Singleton<GameManager>.Instance.songScoreInfo.missCount = totleScore - songScore;
        Singleton<GameManager>.Instance.songScoreInfo.comboCount = combo;

        Debug.LogError("totleScore==" + totleScore);
        Debug.LogError("miss==" + miss);
        // The first argument 2 and the class number are passed straight to SavePratice;
        // EndSaveHomework handles the reply.
        MusicGameNet.GetInstance().SavePratice(2, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, EndSaveHomework);
    }

    public void EndSaveHomework(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            var structData = data["praticeResultInfo"];
            state = int.Parse(structData["state"].ToString());
            isComplete = int.Parse(structData["isComplete"].ToString());
            Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(structData["gameCoin"].ToString());
            Singleton<GameManager>.Instance.userInfo.practiceCoin = int.Parse(structData["sum"].ToString());
            // The homework end window opens before the one-shot hook runs, so the hook sees it
            // already shown.
            UIManager.GetInstance().ShowUIWindow(WindowName.HomeworkEndWindow.ToString());
            if (GameInterface.openPauseHomeworkWindow != null)
            {
                GameInterface.openPauseHomeworkWindow();
                GameInterface.openPauseHomeworkWindow = null;
            }


        }

    }

    #region AB段
    /// <summary>
    /// 清理界面上的所有旧物体（ABDan）
    /// </summary>
    private void ClearSomething()
    {
        // Destroys the GameObjects in all six AboutMidi object lists, skipping null entries, then
        // empties each list so a new section starts empty. Unity's Destroy takes effect at the end
        // of the frame.
        for (int i = 0; i < AboutMidi.List_ShowedMidiObj.Count; i++)
        {
            if (AboutMidi.List_ShowedMidiObj[i] != null)
            {
                Destroy(AboutMidi.List_ShowedMidiObj[i].gameObject);
            }
        }
        AboutMidi.List_ShowedMidiObj.Clear();
        for (int i = 0; i < AboutMidi.List_ShowBarLineObj.Count; i++)
        {
            if (AboutMidi.List_ShowBarLineObj[i] != null)
            {
                Destroy(AboutMidi.List_ShowBarLineObj[i].gameObject);
            }
        }
        AboutMidi.List_ShowBarLineObj.Clear();
        foreach (var item in AboutMidi.List_ABDanBarLineObj)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        AboutMidi.List_ABDanBarLineObj.Clear();
        foreach (var item in AboutMidi.List_ABShowBarLineObj)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        AboutMidi.List_ABShowBarLineObj.Clear();
        foreach (var item in AboutMidi.List_ABDanMidiObj)
        {
            if (item != null)
            {
                Destroy(item.gameObject);                
            }
        }
        AboutMidi.List_ABDanMidiObj.Clear();
        foreach (var item in AboutMidi.List_ABDanShowedMidiObj)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        AboutMidi.List_ABDanShowedMidiObj.Clear();
    }

    /// <summary>
    /// 设置界面的部分初始工作（ABDan）
    /// </summary>
    public void SetSomething()
    {
        // Finds the section's time range from the bar list. Start is the ABStart bar's beginTime
        // minus 5, clamped at 0. End is the beginTime of the bar after ABEnd, minus 5. Example: an
        // ABStart bar at 12000 gives 11995.
        Singleton<GameManager>.Instance.isAB = true;
        double abStartTime = 0;
        double abEndTime = 0;
        for (int i = 0; i < Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList.Count; i++)
        {
            if (Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList[i].index == ResPath.ABStart)
            {
                abStartTime = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList[i].beginTime - 5;
                if (abStartTime <= 0)
                {
                    abStartTime = 0;
                }
            }
            if (Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList[i].index == ResPath.ABEnd + 1)
            {
                abEndTime = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList[i].beginTime - 5;
            }
        }
        // Needs a non-empty bar list. When ABEnd is the last bar there is no following bar, so the
        // end becomes the MIDI's total time.
        if (Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList[Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList.Count - 1].index == ResPath.ABEnd)
        {
            abEndTime = MidiPlayer.GetInstance().TotalTime;
        }
        ResPath.ABStartTime = abStartTime;
        ResPath.ABEndTime = abEndTime;


        // Every mode except AnimalMode counts another repetition here.
        if (MusicGameManager.Instance.MGMode != EGameMode.AnimalMode)
        {
            AboutMidi.ABDan_Count++;
        }
        // The previous pass's perfect count is added to the running total before the per-pass
        // counters are reset.
        AboutMidi.ABDan_TotleScore += AboutMidi.ABDan_Perfect;//重复段按钮的总分
        AboutMidi.ABDan_Perfect = 0;//重复段界面的分数包括完美和失误
        AboutMidi.ABDan_Miss = 0;//重复段界面的分数包括完美和失误

        // Closing the info window first makes the next line open it fresh instead of leaving an
        // existing one in place.
        if (UIManager.GetInstance().IsLoadWindow(WindowName.ABShowInfoWindow.ToString()))
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.ABShowInfoWindow.ToString());
        }
        UIManager.GetInstance().ShowUIWindow(WindowName.ABShowInfoWindow.ToString());

        // Lead-in before the section starts. It defaults to 4.5 and changes per mode: Fruit and
        // Animal use 5 in class-room play, Pro uses 5 there and 3 otherwise, Hand uses 6 there.
        float delayTime = 4.5f;  //延迟时间

        switch (MusicGameManager.Instance.MGMode)
        {
            case EGameMode.FruitMode:
                if (GameManager.Instance.isOneMore)
                {
                    delayTime = 5; //MIDI暂停时间
                }
                FruitGameWindow fruitWindow = (FruitGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.FruitGameWindow.ToString());
                if (fruitWindow != null)
                {
                    fruitWindow.ABDanReset();
                }
                break;
            case EGameMode.ProMode:
                if (GameManager.Instance.isOneMore)  //班级课堂
                {
                    delayTime = 5; //MIDI暂停时间
                }
                else
                {
                    delayTime = 3; //MIDI暂停时间
                }
                ProGameWindow proWindow = (ProGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.ProGameWindow.ToString());
                if (proWindow != null)
                {
                    proWindow.ABDanReset();
                }
                break;
            case EGameMode.AnimalMode:
                if (GameManager.Instance.isOneMore)
                {
                    delayTime = 5; //MIDI暂停时间
                }
                AnimalGameWindow animalWindow = (AnimalGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString());
                if (animalWindow != null)
                {
                    animalWindow.ABDanReset();
                }
               

                break;
            case EGameMode.HandMode:
                if (GameManager.Instance.isOneMore)
                {
                    delayTime = 6; //MIDI暂停时间
                }
                HandGameWindow handWindow = (HandGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.HandGameWindow.ToString());
                if (handWindow != null)
                {
                    handWindow.ABDanReset();
                }
                break;
        }

        // Rewinds delayTime*1000 before the section start. Example: abStartTime 11995 with
        // delayTime 4.5 gives lastTime 7495. A start at or below the lead-in rewinds to 0.
        if (abStartTime > delayTime * 1000)
        {
            ResPath.lastTime = (int)(abStartTime - delayTime * 1000);
        }
        else  //延迟后（MIDI暂停时间）开始之前一小节
        {
            ResPath.lastTime = 0;

        }
        MidiPlayer.GetInstance().ResetTime(ResPath.lastTime);
    }

    /// <summary>
    /// 创建重复段需要的生成器（ABDan）
    /// </summary>
    public void CreatABPractice()
    {
        // Order matters: old objects are cleared first, then SetSomething computes ABStartTime and
        // ABEndTime, which the loop below needs.
        Singleton<GameManager>.Instance.isABExercise = false;
        ClearSomething();
        SetSomething();
        //生成重复段需要的midi元素
        for (int i = 0; i < AboutMidi.List_MidiData.Count; i++)
        {
            // Both ends are inclusive. The original note index i is passed so each created object
            // keeps its position in List_MidiData.
            if (AboutMidi.List_MidiData[i].time >= ResPath.ABStartTime && AboutMidi.List_MidiData[i].time <= ResPath.ABEndTime)
            {
                GameModeManager.gameModeManager.CreateObj(AboutMidi.List_MidiData[i], AboutMidi.List_ABDanMidiObj, i);
            }
        }
        // Bar-line positions are recalculated for just the section's bars, using the animal-mode
        // coordinates, before any bar lines are created.
        List<BarMidiInfo> abBarList = Singleton<MusicScoreAnalysis>.Instance.GetBarInfo(ResPath.ABStart, ResPath.ABEnd);
        Singleton<MusicScoreAnalysis>.Instance.CalculateLineMidiInfo(abBarList, MidiPos.YPositionAni, MidiPos.XStartPositionAni, MidiPos.XEndPositionAni);
        //生成重复段需要的小节线
        if (Singleton<GameManager>.Instance.isBarLine)
        {
            for (int i = 0; i < Singleton<MusicScoreAnalysis>.Instance.barLineInfoList.Count; i++)
            {
                GameModeManager.gameModeManager.CreatBarLine(Singleton<MusicScoreAnalysis>.Instance.barLineInfoList[i], AboutMidi.List_ABDanBarLineObj);
            }
        }
    }

    public void ABSongThing()
    {
        // Resumes first if paused, so the section starts on a playing MIDI.
        if (AboutMidi.Midi_State == EMidiState.Pause)
        {
            GetInstance().MidiContunieOrder();
        }
        UIManager.GetInstance().CloseUIWindows(WindowName.ABWindow.ToString());
        if (UIManager.GetInstance().IsLoadWindow(WindowName.ABShowInfoWindow.ToString()))
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.ABShowInfoWindow.ToString());
        }
        UIManager.GetInstance().ShowUIWindow(WindowName.ABShowInfoWindow.ToString());
        // ProMode uses only the pro practice builder, called with AnimalMode. Fruit and Hand use
        // CreatABPractice. AnimalMode runs both.
        if (MusicGameManager.Instance.MGMode == EGameMode.ProMode)
        {
            GameModeManager.gameModeManager.CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.AnimalMode);
        }
        else if (MusicGameManager.Instance.MGMode == EGameMode.FruitMode)
        {
            GetInstance().CreatABPractice();
        }
        else if (MusicGameManager.Instance.MGMode == EGameMode.AnimalMode)
        {
            GameModeManager.gameModeManager.CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.AnimalMode);
            GetInstance().CreatABPractice();
        }
        else if (MusicGameManager.Instance.MGMode == EGameMode.HandMode)
        {
            GetInstance().CreatABPractice();
        }
        // The pause background is chosen from GameManager.mode, which is separate from MGMode.
        switch (Singleton<GameManager>.Instance.mode)
        {
            case ChooseMode.one:
                MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "ShowPuaseBg", 1);
                break;
            case ChooseMode.two:
                MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "ShowPuaseBg", 1);
                break;
            case ChooseMode.three:
                MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "ShowPuaseBg", 1);
                break;
            case ChooseMode.four:
                MsgDispatcher.SendEvent(this, WindowName.HandGameWindow, "ShowPuaseBg", 1);
                break;
        }
    }

    /// <summary>
    /// 保存重复段信息
    /// </summary>
    /// <param name="data"></param>
    public void ABDanServer(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        // On success, every window is closed and the screen returns to the window stored in
        // ChooseWindowName.
        if (code == "200" && message == "success")
        {
            Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            UIManager.GetInstance().CloseAllWindow();
            UIManager.GetInstance().ShowUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
        }
    }

    #endregion

    #region 进入班级课堂
    public void EnterClassRoom(JsonData data)
    {
        var code = data["code"].ToString();
        var message = data["message"].ToString();
        // Only the code is checked here. The socket info is filled before connecting because the
        // connect callback sends it.
        if (code == "200")
        {
            Singleton<GameManager>.Instance.isOneMore = true;
            UIManager.GetInstance().CloseAllWindow();
            UIManager.GetInstance().ShowUIWindow(WindowName.ClassRoomWindow.ToString());
            Singleton<GameManager>.Instance.socketClassInfo.classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber;
            Singleton<GameManager>.Instance.socketClassInfo.token = Singleton<GameManager>.Instance.userInfo.token;
            Singleton<GameManager>.Instance.socketClassInfo.name = Singleton<GameManager>.Instance.userInfo.name;

            SocketUnity.GetInstance().SocketConnect(() =>
            {
                SocketUnity.GetInstance().SendMsg(SendMgsEnum.socketClassInfo, Singleton<GameManager>.Instance.socketClassInfo);
            });
        }
        else if (code == "400")
        {
            // Message "1" means the user was kicked; any other 400 message means the class was
            // dissolved. Both cases open OneMoreTipWindow with a different tipStyle, and other
            // codes do nothing.
            if (message == "1") //被踢
            {
                Singleton<GameManager>.Instance.tipStyle = TipStyle.kick;
                UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
            }
            else//已解散
            {
                Singleton<GameManager>.Instance.tipStyle = TipStyle.scatterd;
                UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
            }
        }
    }
    #endregion
}
