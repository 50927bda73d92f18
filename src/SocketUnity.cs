/*
 * Runs the client side of the classroom socket session. GameNet queues raw server messages, and
 * Update takes one per frame, parses its SocketInfo envelope and decrypts the payload. It then
 * acts on the message type by updating GameManager state, switching windows or sending events to
 * the game window picked by GameManager.mode. While a class song runs and the MIDI is not over,
 * Update also uploads the score every two seconds. SendMsg wraps encrypted JSON in the same
 * envelope, and SocketConnect resets per-session state before connecting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DG.Tweening;
using UnityMidi;
using UnityEngine.Video;
public class SocketUnity : MonoBehaviour,IMsgReceiver,IMsgSender
{
    private GameNet gameNet;
    private bool isConnect;
    public string userToken = "YOUR_USER_TOKEN";
    public string classNumber="19163";
    private static SocketUnity instance;
    public bool isClassSong;
    /// <summary>
    /// Outgoing messages awaiting confirmation, keyed by order number; replyInfo holds the
    /// confirmed order numbers that SendMsgInfo checks. Both are cleared by InitData on each
    /// connect.
    /// </summary>
    private Dictionary<string, SendMsgInfo> sendMsgInfoList;
    private Dictionary<string, string> replyInfo;
    /// <summary>
    /// Last time a heartbeat arrived or socketClassInfo was sent.
    /// </summary>
    private DateTime recTime;
    /// <summary>
    /// Seconds left until the next score upload; counts down in Update and is reset to 2.
    /// </summary>
    private  float sendTime=2f;
    private float heartTime=4;
    /// <summary>
    /// Seconds between the MIDI player's current time and the time the server sent with
    /// continueGame.
    /// </summary>
    public float continueTime;
    /// <summary>
    /// Index of the last class song applied; -1 means none since the last connect.
    /// </summary>
    private int classSongIndex=-1;
    /// <summary>
    /// Reused for every score upload.
    /// </summary>
    private UploadClassScore classScore = new UploadClassScore();

    #region  开启 创建服务器

    /// <summary>
    /// Creates a GameObject carrying the component on first use, and par only applies then.
    /// AddComponent runs Awake, which also sets instance, so a SocketUnity placed in a scene claims
    /// the singleton the same way.
    /// </summary>
    public static SocketUnity GetInstance(Transform par=null)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("SocketUnity");
            instance = go.AddComponent<SocketUnity>();
            if(par!=null)
                go.transform.parent = par;
        }
        return instance;
    }

    private void Awake()
    {
        instance = this;
        sendMsgInfoList = new Dictionary<string, SendMsgInfo>();
        replyInfo = new Dictionary<string, string>();
        // GameNet owns the receive queue that Update drains.
        gameNet = GameNet.GetInstance();
    }

    #endregion 

    #region  连接服务器

    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
      
        //处理收到的事件
        if (gameNet.InfoQueue.Count > 0)
        {
            // Only one message is taken per frame; any others wait for later frames.
            string info = gameNet.InfoQueue.Dequeue();
           
            // Any exception from parsing, decrypting or a handler is caught below and logged as a
            // format error, and the message is dropped.
            try
            {
                 SocketInfo socketInfo = JsonMapper.ToObject<SocketInfo>(info);
                ReceiveMgsEnum type = (ReceiveMgsEnum)socketInfo.type;
                // The envelope's type is plain while info is encrypted; it is decrypted here once,
                // before each case parses it.
                string decrypted = FileTool.DecryptString(socketInfo.info);
                if(type!=ReceiveMgsEnum.heartBeat)
                    Debug.LogError("收到服务器的消息=" + info+"  解密信息 = "+decrypted);
                  switch (type)
                {
                    //回复信息
                    case ReceiveMgsEnum.relpyInfo:
                        break;
                    case ReceiveMgsEnum.heartBeat:
                        // Heartbeats only refresh recTime and are not logged.
                        recTime = DateTime.Now;
                        break;
                    //处理收到服务器学生状态
                    case ReceiveMgsEnum.studentClassState:
                        // Replaces the whole student list, then asks ClassRoomWindow to redraw it.
                        Singleton<GameManager>.Instance.studentClassState = JsonMapper.ToObject<List<StudentClassState>>(decrypted);
                        MsgDispatcher.SendEvent(this, WindowName.ClassRoomWindow, "ShowStudent");
                        break;
                    //处理收到服务器学生分数
                    case ReceiveMgsEnum.studentClassScore:
                        break;
                    //处理收到服务器课堂歌曲信息
                    case ReceiveMgsEnum.classSongInfo:
                        ClassSongInfo classSongInfo = JsonMapper.ToObject<ClassSongInfo>(decrypted);
                        // Repeats of the same index are ignored. InitData resets the index to -1,
                        // so the first song after connecting is applied unless it also carries -1.
                        // A new song clears isClassSong, which stops score upload until the next
                        // startGame.
                        if (classSongIndex != classSongInfo.index)
                        {
                            isClassSong = false;
                            classSongIndex = classSongInfo.index;
                            Singleton<GameManager>.Instance.classSongInfo.songId = classSongInfo.songId;
                            Debug.LogError("id"+classSongInfo.songId);
                            Singleton<GameManager>.Instance.classSongInfo.songName = classSongInfo.songName;
                            Singleton<GameManager>.Instance.classSongInfo.songSpeed = classSongInfo.songSpeed;
                            Singleton<GameManager>.Instance.classSongInfo.studyType = classSongInfo.studyType;
                            Singleton<GameManager>.Instance.classSongInfo.isProfess = classSongInfo.isProfess;
                            MsgDispatcher.SendEvent(this, WindowName.ClassRoomWindow, "ClassSongInfo");
                        }
                        break;
                    //处理游戏开始消息
                    case ReceiveMgsEnum.startGame:
                        // Restarts the two-second score upload interval.
                        sendTime = 2f;
                        // Only the first startGame of a song sends StartGame. isClassSong is then
                        // set in every case, so repeats do nothing until endGame, abEnd or a new
                        // song index clears it.
                        if (!isClassSong)
                        {
                            switch(Singleton<GameManager>.Instance.mode)
                            {
                                case ChooseMode.one:
                                    MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "StartGame");
                                    break;
                                case ChooseMode.two:
                                    MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "StartGame");
                                    break;
                                case ChooseMode.three:
                                    MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "StartGame");
                                    break;
                            }
                        }
                            isClassSong = true;
                        break;
                    //处理游戏结束消息
                    case ReceiveMgsEnum.endGame:
                        isClassSong = false;
                        if(Singleton<GameManager>.Instance.studentClassScore.Count>0)
                        {
                            Singleton<GameManager>.Instance.studentClassScore.Clear();
                        }
                        // The raw decrypted payload goes to ConnectCAndUnity before the score list
                        // is replaced.
                        ConnectCAndUnity.GetInstance(null).DisPlay(decrypted);
                        Singleton<GameManager>.Instance.studentClassScore = JsonMapper.ToObject<List<StudentClassScore>>(decrypted);
                        // If the end window is already showing, only the scores are updated and
                        // the open windows are left as they are.
                        if (!UIManager.GetInstance().WindowIsShow(WindowName.OneMoreEndWindow.ToString()))
                        { 
                            UIManager.GetInstance().CloseAllWindow();
                            UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreEndWindow.ToString());
                            //游戏结束要显示的画面(  可能服务器在内部 比客户端先结束,可能出现UI还未加载)
                            MsgDispatcher.SendEvent(this, WindowName.OneMoreEndWindow, "NormalEndGame");
                        }
                        break;
                    //游戏异常
                    case ReceiveMgsEnum.endGameExp:
                        // This case and endClass both disconnect, return to JoinClassRoomWindow
                        // and show the tip window; they differ only in tipStyle.
                        Disconnect();
                        Singleton<GameManager>.Instance.tipStyle = TipStyle.abNormal;
                        UIManager.GetInstance().CloseAllWindow();
                        UIManager.GetInstance().ShowUIWindow(WindowName.JoinClassRoomWindow.ToString());
                        UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
                        break;
                    //课程结束消息
                    case ReceiveMgsEnum.endClass:
                        Disconnect();
                        Singleton<GameManager>.Instance.tipStyle = TipStyle.scatterd;
                        UIManager.GetInstance().CloseAllWindow();
                        UIManager.GetInstance().ShowUIWindow(WindowName.JoinClassRoomWindow.ToString());
                        UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
                        break;
                    //登陆失败  踢出班级消息
                     case ReceiveMgsEnum.kickOutClass:
                        Disconnect();
                        int outStyle=0;
                         // The payload is a TipStyle number; if it fails to parse, outStyle stays
                         // 0 and that value is used. Unlike the cases above, open windows are not
                         // closed.
                         int.TryParse(decrypted,out outStyle);
                        Singleton<GameManager>.Instance.tipStyle = (TipStyle)outStyle;
                        UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
                        break;
                     case ReceiveMgsEnum.socketExp:
                        Debug.LogError("网络不好socket断开连接！！！");
                        // A payload of exactly "socketExp" disconnects and shows the timeout tip;
                        // any other payload keeps the connection and shows the socketExp tip. Both
                        // return to JoinClassRoomWindow.
                        if(decrypted=="socketExp")
                        {
                            Disconnect();
                            Singleton<GameManager>.Instance.tipStyle = TipStyle.connectTimeOut;
                        }
                        else
                        {
                            Singleton<GameManager>.Instance.tipStyle = TipStyle.socketExp;
                        }
                        UIManager.GetInstance().CloseAllWindow();
                        UIManager.GetInstance().ShowUIWindow(WindowName.JoinClassRoomWindow.ToString());
                        UIManager.GetInstance().ShowUIWindow(WindowName.OneMoreTipWindow.ToString());
                        break;
                    //暂停游戏
                    case ReceiveMgsEnum.pauseGame:
                        // Sets the shared pause flag before notifying the current mode's game
                        // window.
                        Singleton<GameManager>.Instance.startOrPause = StartOrPause.pause;
                        switch (Singleton<GameManager>.Instance.mode)
                        {
                            case ChooseMode.one:
                                MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "ShowPuaseBg");
                                break;
                            case ChooseMode.two:
                                MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "ShowPuaseBg");
                                break;
                            case ChooseMode.three:
                                MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "ShowPuaseBg");
                                break;
                        }
                        break;
                    //继续游戏
                    case ReceiveMgsEnum.continueGame:
                        Singleton<GameManager>.Instance.startOrPause = StartOrPause.start;
                        Singleton<GameManager>.Instance.operationGameInfo = JsonMapper.ToObject<OperationGameInfo>(decrypted);
                        // Both times are in milliseconds and are converted to seconds. Example:
                        // MIDI at 12500 and server time "10000" give 2.5. The server time must
                        // parse as an integer, or the catch drops the message.
                        continueTime = MidiPlayer.GetInstance().CurrentTime / 1000f-(int.Parse(Singleton<GameManager>.Instance.operationGameInfo.time) / 1000f);
                        Singleton<GameManager>.Instance.isContinues = true;
                        switch (Singleton<GameManager>.Instance.mode)
                        {
                            case ChooseMode.one:
                                // Resume sends the same "ShowPuaseBg" event as pause. The window
                                // has to tell the two apart through startOrPause.
                                MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "ShowPuaseBg");
                                break;
                            case ChooseMode.two:
                                MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "ShowPuaseBg");
                                break;
                            case ChooseMode.three:
                                MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "ShowPuaseBg");
                                break;
                        }
                        break;

                    //课堂AB歌曲信息
                    case ReceiveMgsEnum.abSongInfo:
                        Singleton<GameManager>.Instance.abSongInfo = JsonMapper.ToObject<ABSongInfo>(decrypted);
                        // The range from the server overwrites any locally typed range before
                        // ABSongThing runs.
                        ResPath.ABStart = Singleton<GameManager>.Instance.abSongInfo.startNumber; 
                        ResPath.ABEnd = Singleton<GameManager>.Instance.abSongInfo.endNumber;
                        GameInterface.GetInstance(null).ABSongThing();
                        break;
                        //  AB 练习结束
                   case ReceiveMgsEnum.abEnd:
                         // Same resets as ABWindow.ClearData, but it returns to ClassRoomWindow
                         // without a network call.
                         isClassSong = false;
                         Singleton<GameManager>.Instance.isAB = false;
                         ResPath.ABStart = 0;
                         ResPath.ABEnd = 0;
                         ResPath.lastTime = 0;
                        UIManager.GetInstance().CloseAllWindow();
                       UIManager.GetInstance().ShowUIWindow(WindowName.ClassRoomWindow.ToString());
                        break;
                }
            }
            catch
            {
                Debug.LogError("收到服务器消息格式错误！！！");
            }
        }

        // Score upload runs every frame after message handling, whether or not a message arrived.
        if (isClassSong&&!AboutMidi.isOver_Midi)
        {
            sendTime -= Time.deltaTime;
            if (sendTime < 0)
            {
                // classScore is reused, so each upload calls Init before filling it from the
                // current user, class and score.
                classScore.Init();
                classScore.token = Singleton<GameManager>.Instance.userInfo.token;
                classScore.classNumber = Singleton<GameManager>.Instance.classRoomInfo.classNumber;
                classScore.name = Singleton<GameManager>.Instance.userInfo.name;
                classScore.account = Singleton<GameManager>.Instance.userInfo.account;
                classScore.score = AboutMidi.Game_GetScore;
                SendMsg(SendMgsEnum.uploadClassScore, classScore);
                sendTime = 2f;
            }
        }
    }


    /// <summary>
    /// Resets per-connection state; called at the start of SocketConnect.
    /// </summary>
    void InitData()
    {
        classSongIndex = -1;
        replyInfo.Clear();
        sendMsgInfoList.Clear();
        heartTime = 4;
        sendTime = 2f;
    }


    /// <summary>
    /// 连接服务器
    /// </summary>
    /// <param name="action">连接成功回调</param>
    public void SocketConnect(Action action=null)
    {
        // State is reset before any existing connection is dropped and the new one is opened.
        InitData();
        if (isConnect)
        {
            Disconnect();
        }
        // The address comes from classRoomInfo and the port from ServerConfig.
        gameNet.ConnectServer(Singleton<GameManager>.Instance.classRoomInfo.ipAdd, ServerConfig.port);
        if (action != null)
        {
            // The callback runs right after ConnectServer returns and before isConnect is set;
            // setting action to null only clears the local parameter.
            action();
            action = null;
        }
        isConnect = true;
    }

 
    #endregion

    #region 发送消息

    public void SendMsg(SendMgsEnum type,object  info)
    {
        // The payload is serialized to JSON and encrypted, then the envelope with the numeric type
        // is serialized again for sending.
        SocketInfo msgInfo = new SocketInfo
        {
            type = (int)type,
            info = FileTool.EncryptString(JsonMapper.ToJson(info))
        };
        gameNet.SendMsg(JsonMapper.ToJson(msgInfo));
        if(type==SendMgsEnum.socketClassInfo)
        {
            // Sending socketClassInfo refreshes recTime the same way a heartbeat does.
            recTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Sends an already-built string unchanged; SendMsgInfo uses it for resends.
    /// </summary>
    void SendMsg(string info)
    {
        Debug.LogError( "发送消息222="+info);
        gameNet.SendMsg(info);
    }

    /// <summary>
    /// The "D" format gives 36 characters with four hyphens; removing them leaves 32 lowercase hex
    /// digits.
    /// </summary>
    string GuidTo32String()
    {
        return Guid.NewGuid().ToString("D").ToLower().Replace("-", string.Empty);
    }

    /// <summary>
    /// Clearing isConnect keeps SocketConnect and OnApplicationQuit from disconnecting again.
    /// </summary>
    public void Disconnect()
    {
        gameNet.DisConnect();
        isConnect = false;
    }

    void OnApplicationQuit()
    {
        // Drops the connection on quit only when one was opened.
        if (isConnect)
        {
            Disconnect();
            Debug.LogError("hahah");
        }
    }

    #endregion

    #region 发送 接收信息对应的校验类

    /// <summary>
    /// Tracks one outgoing message for resending until its order number appears in replyInfo.
    /// </summary>
    private class SendMsgInfo
    {
        //信息编号
        public string orderNumber;
        //信息详情
        public string sendInfo;
        //发送次数
        public int sendCount = 1;
        public SendMsgInfo() { }

        public SendMsgInfo(string orderNumber, string sendInfo)
        {
            this.orderNumber = orderNumber;
            this.sendInfo = sendInfo;
        }

        /// <summary>
        /// Every 2 seconds, if no reply is recorded, the stored text is sent again and sendCount
        /// rises; another check is scheduled while sendCount is at most 3. Starting from 1, that
        /// gives resends at 2, 4 and 6 seconds, then it stops. A reply removes its order number
        /// from replyInfo.
        /// </summary>
        private void CheckReply()
        {
            GameInterface.GetInstance(null).DelayDo(() =>
            {
                if (!instance.replyInfo.ContainsKey(orderNumber))
                {
                    //没有收到回复 重新发送
                    instance.SendMsg(this.sendInfo);
                    sendCount++;
                    if (sendCount <= 3)
                        CheckReply();
                }
                else
                {
                    Debug.LogError("服务器已收到消息=" + orderNumber);
                    instance.replyInfo.Remove(orderNumber);
                }
            }, 2f);
        }
    }

    #endregion
}
