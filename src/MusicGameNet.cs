/*
 * Wraps the game's HTTP API. Each public method builds a WWWForm from its arguments and from
 * shared GameManager state (login token, chosen song, cached page numbers), then starts the
 * GetInfo coroutine. GetInfo POSTs the form, parses the JSON reply with LitJson and hands it to
 * the caller's callback. GetInstance creates one instance on demand, and Awake sets the server
 * base address and device identifier. InitAddress must run before any request, because it builds
 * every endpoint URL and the two lookup tables GetInfo reads. GetInfo also drives a shared loading
 * window through the isClose flag, so chained requests can keep that window open between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

/// <summary>
/// MonoBehaviour so it can run coroutines; all requests started here live and die with this
/// component's GameObject.
/// </summary>
public class MusicGameNet : MonoBehaviour
{
    /// <summary>
    /// Callback signature for both success and error handlers; receives the reply already parsed
    /// into a LitJson JsonData tree.
    /// </summary>
    public delegate void ProcessingDataOne(JsonData data);

    /// <summary>
    /// Cached component returned by GetInstance; static, so every caller shares one set of URLs,
    /// device identifier and isClose flag.
    /// </summary>
    static MusicGameNet instance;
    /// <summary>
    /// Taken from the GameManager singleton in Awake; most request builders read the login token
    /// and the current song selection from it, so they need a logged-in user before use.
    /// </summary>
    GameManager gameManager;

    #region 地址
    #region 公用

    /// <summary>
    /// 设备唯一表示
    /// </summary>
    public string deviceUniqueIdentifier;
    /// <summary>
    /// Default base URL; every endpoint is this string plus a relative path. Awake may replace it
    /// from a local file, and InitAddress bakes whichever value is current into the path fields, so
    /// a later change has no effect until InitAddress runs again.
    /// </summary>
    static string serverAddress = "https://address.lorbetra.example:8089/";
    /// <summary>
    /// APK版本信息
    /// </summary>
    string getApkVersionPath;
    /// <summary>
    /// 登录
    /// </summary>
    string getLoginPath;
    /// <summary>
    /// 查询学生学习记录
    /// </summary>
    string getUserStudyInfoPath;
    /// <summary>
    /// 查询学生证书
    /// </summary>
    string getUserCertificatePath;
    /// <summary>
    /// 课程成绩单
    /// </summary>
    string getReportCardPath;
    /// <summary>
    /// 保存学习记录
    /// </summary>
    string saveStudyRecordPath;
    /// <summary>
    /// 好友排行榜|校排行榜
    /// </summary>
    string songRankPath;
    /// <summary>
    /// 个人排行榜
    /// </summary>
    string userSongRankPath;
    /// <summary>
    /// 搜索乐谱
    /// </summary>
    string searchSongPath;
    /// <summary>
    /// 退出登录
    /// </summary>
    string loginOutPath;
    /// <summary>
    /// 获取未读的信息总条目
    /// </summary>
    string noticeCountPath;
    /// <summary>
    /// 获取消息列表
    /// </summary>
    string noticeInfoPath;
    /// <summary>
    /// 获取信息详情
    /// </summary>
    string noticeContentInfoPath;
    /// <summary>
    /// 发送心跳包
    /// </summary>
    string heartBeatPath;
    /// <summary>
    /// 获取凑成收藏
    /// </summary>
    string getCollectInfoPath;
    /// <summary>
    /// 获取课程ID
    /// </summary>
    string getGameInfoPath;
    /// <summary>
    /// 获取视频分类
    /// </summary>
    string getVideoType;
    /// <summary>
    /// 获取视频列表
    /// </summary>
    string getVideoInfo;
    /// <summary>
    /// 获取视频课程
    /// </summary>
    string getVideoClass;
    /// <summary>
    /// Keyed by full endpoint URL, and only ContainsKey is ever used, so the string values are
    /// labels only; requests to these URLs never open the loading window or touch isClose before
    /// sending.
    /// </summary>
    Dictionary<string, string> NotOpenWaitPath;
    /// <summary>
    /// Same keying as NotOpenWaitPath; a successful reply to one of these URLs never closes the
    /// loading window, leaving that to the callback or a later request.
    /// </summary>
    Dictionary<string, string> NotCloseWaitPath;
    #endregion

    #region 闯关自定义
    /// <summary>
    /// 获取自定义难度单关闭排行
    /// </summary>
    string getCustomInfoPath;
    /// <summary>
    /// 获取自定义难度多关闭排行
    /// </summary>
    string getCustomRankPath;
    /// <summary>
    /// 获取玩法角色
    /// </summary>
    string getGameRolePath;
    /// <summary>
    /// 获取闯关战绩
    /// </summary>
    string getRecordInfoPath;
    /// <summary>
    /// 获取得奖记录
    /// </summary>
    string getPrizeInfoPath;
    /// <summary>
    /// 激活角色
    /// </summary>
    string purchaseRolePath;
    /// <summary>
    /// 使用角色&取消使用
    /// </summary>
    string roleUsePath;
    /// <summary>
    /// 获取游戏难度曲目
    /// </summary>
    string getSongDifficultyPath;
    /// <summary>
    /// 闯关单曲游戏确认
    /// </summary>
    string getgameRecordInfoPath;
    /// <summary>
    /// 查看闯关礼物
    /// </summary>
    string getGiftInfoPath;
    #endregion

    #region 曲谱请求地址
    /// <summary>
    /// 获取乐器类型
    /// </summary>
    string getInstrumentPath;
    /// <summary>
    /// 获取课程类型
    /// </summary>
    string getClassTypePath;
    /// <summary>
    /// 获取课程类型
    /// </summary>
    string getClassCoursePath;
    /// <summary>
    /// 获取课程级考试
    /// </summary>
    string getEmploysListPath;
    /// <summary>
    /// 获取课程成绩
    /// </summary>
    string gradeQueryPath;
    /// <summary>
    /// 获取乐谱重难度
    /// </summary>
    string getSongLibraryPath;
    /// <summary>
    /// 获取课程信息
    /// </summary>
    string getSongInfoPath;
    /// <summary>
    /// 获取歌曲信息
    /// </summary>
    string getFeelInfoPath;
    #endregion

    #region  登录页面
    /// <summary>
    /// 用户注册
    /// </summary>
    string getRegisterPath;
    /// <summary>
    /// 获取验证码
    /// </summary>
    string getCodePath;
    /// <summary>
    /// 是否已经激活
    /// </summary>
    string getIsActiveParh;

    //保存设备
    string getSaveDevicePath;
    #endregion

    #region 老师练习房间
    /// <summary>
    /// 获取课程信息 get
    /// </summary>
    string classRoomInfo;
    /// <summary>
    /// 练习房间信息
    /// </summary>
    string getClassRoomInfo;
    /// <summary>
    /// 进入或退出房间
    /// </summary>
    string enterOrQuitClassRoom;
    /// <summary>
    /// 班级练习记录
    /// </summary>
    string getClassRoomRecord;
    /// <summary>
    /// 个人练习记录
    /// </summary>
    string getClassRoomDetail;
    #endregion

    #region 老师作业
    /// <summary>
    /// 获取余额
    /// </summary>
    string getMoney;
    /// <summary>
    /// 待完成作业
    /// </summary>
    string unComplete;
    /// <summary>
    /// 已经提交作业
    /// </summary>
    string homeworkList;
    /// <summary>
    /// 班级详情
    /// </summary>
    string homeworkDetail;
    /// <summary>
    /// 学生详情
    /// </summary>
    string checkWorkDetail;
    /// <summary>
    /// 开始练习
    /// </summary>
    string savePratice;
    #endregion
    #endregion

    /// <summary>
    /// Shared "may close the loading window" flag. GetInfo sets it false when it opens the window
    /// and true just before the success callback, and closes the window afterwards only if it is
    /// still true. A callback that starts another windowed request therefore flips it back to false
    /// and keeps the window up.
    /// </summary>
    bool isClose = true;

    /// <summary>
    /// Lazily creates the single network object. par only parents the new GameObject on first
    /// creation; it is ignored once an instance exists.
    /// </summary>
    public static MusicGameNet GetInstance(Transform par = null)
    {
        // Unity's overloaded == also reports a destroyed component as null, so a new object is
        // built if the old one was destroyed.
        if (instance == null)
        {
            GameObject obj = new GameObject("MusicGameNet");
            // AddComponent runs Awake before returning, so the device identifier and base address
            // are already set when instance is assigned.
            instance = obj.AddComponent<MusicGameNet>();
            if (par != null)
            {
                obj.transform.parent = par;
            }
        }
        // Callers still need InitAddress before issuing requests, because GetInstance never calls
        // it.
        return instance;
    }

    /// <summary>
    /// Sets process-wide values once: an optional server override from disk, the device identifier,
    /// and the GameManager reference.
    /// </summary>
    private void Awake()
    {
        // Override file lives under the download root reported by AliYunDownload; only its first
        // line is used.
        string url = Singleton<AliYunDownload>.Instance.androidRoot + "LorbeTra/ip.txt";

        if (System.IO.File.Exists(url))
        {
            string[] ip = System.IO.File.ReadAllLines(url);
            // An empty file leaves the default serverAddress untouched.
            if (ip.Length > 0)
            {
                // The line is used exactly as read, so it must already end with a slash, since
                // endpoint paths are appended without one.
                serverAddress = ip[0];
                ServerConfig.ip = "10.1.1.168";
            }
        }
        string macAdress = AndroidInterface.GetInstance().GetMacAddress();
        // When the platform call reports "error", deviceUniqueIdentifier keeps whatever value it
        // already had.
        if (macAdress != "error")
        {
            FileTool.CreateFile(Singleton<AliYunDownload>.Instance.androidRoot + "LorbeTra/MacAdress.txt", macAdress);
            // The MD5 hash of the MAC address becomes the identifier sent as
            // deviceUniqueIdentifier by login, heartbeat, record saving and device activation.
            deviceUniqueIdentifier = FileTool.ComputeStringMd5(macAdress);
        }
        // Written on every start, whether or not a new identifier was computed.
        FileTool.CreateFile(Singleton<AliYunDownload>.Instance.androidRoot + "LorbeTra/Unique.txt", deviceUniqueIdentifier);
        // GameManager is read from its singleton here, so it must be constructible by the time
        // this object wakes.
        gameManager = Singleton<GameManager>.Instance;
    }

    /// <summary>
    /// 初始化请求路径
    /// </summary>
    public void InitAddress()
    {
        // Every endpoint is rebuilt from the current serverAddress. Calling this after Awake, and
        // after any change to serverAddress, is required, because all request methods and
        // GetInfo's table lookups use these fields.
        getApkVersionPath = serverAddress + "magicservice/androidNotice/apkVersionInfo.htmls";
        getLoginPath = serverAddress + "magicservice/android/login.htmls";
        getInstrumentPath = serverAddress + "magicservice/androidCourse/getInstrumentInfo.htmls";
        getClassTypePath = serverAddress + "magicservice/androidCourse/getClassType.htmls";
        getClassCoursePath = serverAddress + "magicservice/androidCourse/getCourseInfo.htmls";
        getEmploysListPath = serverAddress + "magicservice/androidCourse/getExamInfo.htmls";
        gradeQueryPath = serverAddress + "magicservice/androidCourse/gradeQuery.htmls";
        getSongLibraryPath = serverAddress + "magicservice/androidCourse/getSongBookInfo.htmls";
        getSongInfoPath = serverAddress + "magicservice/androidSong/getSongInfo.htmls";
        getUserStudyInfoPath = serverAddress + "magicservice/androidRecords/getUserStudyInfo.htmls";
        getUserCertificatePath = serverAddress + "magicservice/androidCertificate/getUserCertificateInfo.htmls";
        getReportCardPath = serverAddress + "magicservice/androidReportCard/getReportCard.htmls";
        saveStudyRecordPath = serverAddress + "magicservice/androidRecords/saveStudyRecord.htmls";
        songRankPath = serverAddress + "magicservice/androidSong/songRank.htmls";
        userSongRankPath = serverAddress + "magicservice/androidSong/userSongRank.htmls";
        searchSongPath = serverAddress + "magicservice/androidSong/searchSong.htmls";
        loginOutPath = serverAddress + "magicservice/android/loginOut.htmls";
        noticeCountPath = serverAddress + "magicservice/androidNotice/noticeCount.htmls";
        noticeInfoPath = serverAddress + "magicservice/androidNotice/noticeInfo.htmls";
        noticeContentInfoPath = serverAddress + "magicservice/androidNotice/noticeContentInfo.htmls";
        heartBeatPath = serverAddress + "magicservice/androidHeartBeat/heartBeat.htmls";
        getCollectInfoPath = serverAddress + "magicservice/androidCollect/getCollectInfo.htmls";
        getCustomInfoPath = serverAddress + "magicservice/androidGame/getCustomInfo.htmls";
        getCustomRankPath = serverAddress + "magicservice/androidGame/getCustomRank.htmls";
        getGameRolePath = serverAddress + "magicservice/androidGameRole/getGameRole.htmls";
        getRecordInfoPath = serverAddress + "magicservice/androidGame/getRecordInfo.htmls";
        getPrizeInfoPath = serverAddress + "magicservice/androidGame/getPrizeInfo.htmls";
        purchaseRolePath = serverAddress + "magicservice/androidGameRole/purchaseRole.htmls";
        roleUsePath = serverAddress + "magicservice/androidGameRole/roleUse.htmls";
        getGameInfoPath = serverAddress + "magicservice/androidGame/getGameInfo.htmls";
        getgameRecordInfoPath = serverAddress + "magicservice/androidGame/getgameRecordInfo.htmls";
        getGiftInfoPath = serverAddress + "magicservice/androidGame/getGiftInfo.htmls";
        getSongDifficultyPath = serverAddress + "magicservice/androidSong/difficulty.htmls";
        getFeelInfoPath = serverAddress + "magicservice/androidRecords/feeInfo.htmls";

        classRoomInfo = serverAddress + "magicservice/androidCourse/classRoomInfo.htmls";
        enterOrQuitClassRoom = serverAddress + "magicservice/androidCourse/enterOrQuitClassRoom.htmls";
        getClassRoomRecord = serverAddress + "magicservice/androidCourse/getClassRoomRecord.htmls";
        getClassRoomInfo = serverAddress + "magicservice/androidCourse/getClassRoomInfo.htmls";
        getClassRoomDetail = serverAddress + "magicservice/androidCourse/getClassRoomDetail.htmls";
        getMoney = serverAddress + "magicservice/school/getMoney.htmls";
        unComplete = serverAddress + "magicservice/androidHomework/unComplete.htmls";
        homeworkList = serverAddress + "magicservice/androidHomework/homeworkList.htmls";
        homeworkDetail = serverAddress + "magicservice/androidHomework/homeworkDetail.htmls";
        checkWorkDetail = serverAddress + "magicservice/androidHomework/checkWorkDetail.htmls";
        savePratice = serverAddress + "magicservice/androidHomework/savePratice.htmls";
        abDanPath = serverAddress + "magicservice/abDan/getRecordInfo.htmls";
        getVideoType = serverAddress + "magicservice/androidVideo/getVideoType.htmls";
        getVideoClass = serverAddress + "magicservice/androidVideo/getVideoClass.htmls";
        getVideoInfo = serverAddress + "magicservice/androidVideo/getVideoInfo.htmls";

        getRegisterPath = serverAddress + "magicservice/android/registerUser.htmls";
        getCodePath = serverAddress + "magicservice/android/code.htmls";
        getIsActiveParh = serverAddress + "magicservice/android/getDeviceType.htmls";
        getSaveDevicePath = serverAddress + "magicservice/android/saveDevice.htmls";
        // Fresh dictionaries on each call, so calling InitAddress again does not hit duplicate-key
        // errors from Add, and the tables track the current base address.
        NotOpenWaitPath = new Dictionary<string, string>();
        NotCloseWaitPath = new Dictionary<string, string>();
        // Version check, collection info, heartbeat and classroom-info requests run silently: no
        // loading window is opened for them.
        NotOpenWaitPath.Add(getCollectInfoPath, "notOpen");
        NotOpenWaitPath.Add(getApkVersionPath, "notOpen");
        NotOpenWaitPath.Add(heartBeatPath, "notOpen");
        NotOpenWaitPath.Add(getClassRoomInfo, "notOpen");
        // The same four silent URLs must also be here. Otherwise a successful reply would close a
        // window opened by some other request still in flight.
        NotCloseWaitPath.Add(getCollectInfoPath, "notClose");
        NotCloseWaitPath.Add(getApkVersionPath, "notClose");
        NotCloseWaitPath.Add(heartBeatPath, "notClose");
        NotCloseWaitPath.Add(getClassRoomInfo, "notClose");
        // Game roles and song library do open the window but never close it on success, so their
        // callers or a follow-up request must close LoadDataTipWindow.
        NotCloseWaitPath.Add(getGameRolePath, "notClose");
        NotCloseWaitPath.Add(getSongLibraryPath, "notClose");
    }
    //------------------公用-------------------
    #region 公用
    /// <summary>
    /// 获取APK版本信息
    /// </summary>
    /// <param name="action"></param>
    /// <param name="exp"></param>
    /// <returns></returns>
    public void GetAPKVersionInfo(ProcessingDataOne action, ProcessingDataOne exp)
    {

        // Only version query that supplies an error callback besides heartbeat, so a network
        // failure here reaches exp with a synthetic code.
        WWWForm form = new WWWForm();
        // The type value is sent as a fixed literal.
        form.AddField("type", "lorbetra");
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        StartCoroutine(GetInfo(getApkVersionPath, form, action, exp));
    }
    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="userAccount">账号</param>
    /// <param name="passWord">密码</param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void Login(string userAccount, string passWord, ProcessingDataOne action)
    {
        if (userAccount == "13999999999" && passWord == "123456")
        {
            deviceUniqueIdentifier = "DEMO_DEVICE_IDENTIFIER";
        }
        // Credentials go in the POST body with the device identifier; the reply, including the
        // token later read from gameManager.userInfo, is handled by the caller's action.
        WWWForm form = new WWWForm();
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        form.AddField("userAccount", userAccount);
        form.AddField("passWord", passWord);
        StartCoroutine(GetInfo(getLoginPath, form, action));
    }
    /// <summary>
    /// 获取教辅乐谱中乐器分类
    /// </summary>
    /// <param name="action"></param>
    public void GetInstrumentInfo(ProcessingDataOne action)
    {
        // A null form is passed straight to UnityWebRequest.Post. This is the one request here
        // that needs no token.
        StartCoroutine(GetInfo(getInstrumentPath, null, action));
    }
    /// <summary>
    /// 获取教辅乐谱中课程分类
    /// </summary>
    /// <param name="instrumentId"></param>
    /// <param name="action"></param>
    public void GetClassTypeInfo(int instrumentId, ProcessingDataOne action)
    {
        // The instrument id picked by the caller narrows the course categories the server returns.
        WWWForm form = new WWWForm();
        form.AddField("instrumentId", instrumentId);
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(getClassTypePath, form, action));
    }
    /// <summary>
    /// 获取教辅乐谱中课程列表
    /// </summary>
    /// <param name="classTypeId"></param>
    /// <param name="action"></param>
    public void GetCourseInfo(int classTypeId, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("classTypeId", classTypeId);
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(getClassCoursePath, form, action));
    }
    /// <summary>
    /// 获取课程下的考试
    /// </summary>
    /// <param name="courseId"></param>
    /// <param name="action"></param>
    public void GetExamInfo(int courseId, ProcessingDataOne action)
    {
        // Sends only the course id, with no token.
        WWWForm form = new WWWForm();
        form.AddField("courseId", courseId);
        StartCoroutine(GetInfo(getEmploysListPath, form, action));
    }
    /// <summary>
    /// 获取用户课程级考试分数
    /// </summary>
    /// <param name="courseId"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetGradeQuery(int courseId, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("courseId", courseId);
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(gradeQueryPath, form, action));
    }
    /// <summary>
    /// 获取乐谱库
    /// </summary>
    /// <param name="courseId"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetSongBookInfo(int courseId, ProcessingDataOne action)
    {
        // No token is sent. This URL is in NotCloseWaitPath, so the loading window stays open
        // after the reply.
        WWWForm form = new WWWForm();
        form.AddField("courseId", courseId);
        StartCoroutine(GetInfo(getSongLibraryPath, form, action));
    }
    /// <summary>
    /// 获取曲谱信息
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetSongInfo(ProcessingDataOne action)
    {
        // Builds a paged song query for the level in gameManager.chooseSongInfo.
        WWWForm form = new WWWForm();
        form.AddField("courseId", gameManager.chooseSongInfo.levelId);
        form.AddField("token", gameManager.userInfo.token);
        // The page defaults to 1, and a cached page for this level in the cache matching
        // defaultMode replaces it. Modes other than 1 and 2 always request page 1.
        int page = 1;
        if (Singleton<GameManager>.Instance.defaultMode == 1)
        {
            if (gameManager.songInfo.ContainsKey(gameManager.chooseSongInfo.levelId))
            {
                page = gameManager.songInfo[gameManager.chooseSongInfo.levelId].page;
            }
        }
        else if (Singleton<GameManager>.Instance.defaultMode == 2)
        {
            if (gameManager.newSongInfo.ContainsKey(gameManager.chooseSongInfo.levelId))
            {
                page = gameManager.newSongInfo[gameManager.chooseSongInfo.levelId].page;
            }
        }
        // Page size is fixed at 10. The same cached page number must be advanced by the caller
        // between calls to load further pages.
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        form.AddField("type", gameManager.defaultMode);
        int type;
        // Maps specific level ids to a songState code: 129→3, 130→2, 131→1, 187→4, and any other
        // id →0. For example, levelId 130 sends songState 2.
        switch(gameManager.chooseSongInfo.levelId)
        {
            case 129:
                type = 3;
                break;
            case 130:
                type = 2;
                break;
            case 131:
                type = 1;
                break;
            case 187:
                type = 4;
                break;
            default:
                type = 0;
                break;
        }
        form.AddField("songState", type);
        StartCoroutine(GetInfo(getSongInfoPath, form, action));
    }
    /// <summary>
    /// 查询学生学习记录
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetUserStudyInfo(int page, ProcessingDataOne action)
    {
        // Study history is paged 20 per page; the caller supplies the page number.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 20);
        StartCoroutine(GetInfo(getUserStudyInfoPath, form, action));
    }
    /// <summary>
    /// 查询学生证书
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetCertificateInfo(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        // Certificates are fetched as a single page of up to 80 entries.
        form.AddField("page", 1);
        form.AddField("pageSize", 80);
        StartCoroutine(GetInfo(getUserCertificatePath, form, action));
    }
    /// <summary>
    /// 获取课程成绩单
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetReportCardInfo(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(getReportCardPath, form, action));
    }
    /// <summary>
    /// 保存练习记录（开始）
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void SaveStudyRecordStart(ProcessingDataOne action)
    {
        // Opens a practice record on the server. The reply is expected to carry the studyRecordId
        // that SaveStudyRecordEnd, GetFeelInfo and ABDanPractice later send back from
        // chooseSongInfo.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        
        form.AddField("songId", gameManager.chooseSongInfo.songId);
        form.AddField("studyType", gameManager.chooseSongInfo.studyType);
        form.AddField("songSpeed", gameManager.chooseSongInfo.songSpeed);
        // upLevelId starts as the chosen level and may be replaced by the song's parent level
        // below.
        int upLevelId = gameManager.chooseSongInfo.levelId;
        // Only for level ids 1 to 5 outside video mode is the song looked up in the cached list.
        // That lookup uses the dictionary indexer, so songInfo must already hold this level or a
        // KeyNotFoundException is thrown.
        if (upLevelId == 1 || upLevelId == 2 || upLevelId == 3 || upLevelId == 4 || upLevelId == 5)
        {
            if (!gameManager.isVideo)
            {
                List<SongInfoNet> info = gameManager.songInfo[upLevelId].songInfoList;
                // The whole list is scanned without breaking, so if a songId appears twice the
                // last match's upLevelId wins. If none matches, the chosen level id is sent
                // unchanged.
                for (int i = 0; i < info.Count; i++)
                {
                    if (info[i].songId == gameManager.chooseSongInfo.songId)
                    {
                        upLevelId = info[i].upLevelId;
                    }
                }
            }
        }
        // state is 3 when the resolved upLevelId is 6 and 0 otherwise. For example, level 3 whose
        // song entry has upLevelId 6 sends upLevelId 6 and state 3.
        int state = 0;
        if (upLevelId == 6)
        {
            state = 3;
        }
        form.AddField("upLevelId", upLevelId);
        form.AddField("state", state);
        // Cleared before sending. GetInfo clears it again when opening the window and sets it true
        // before calling action on success.
        isClose = false;
        Debug.LogError(gameManager.chooseSongInfo.songId+"=="+ gameManager.chooseSongInfo.studyType+ "==="+ gameManager.chooseSongInfo.levelId+ "==="+ state);
        StartCoroutine(GetInfo(saveStudyRecordPath, form, action));
    }
    /// <summary>
    /// 保存练习记录（结束）
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void SaveStudyRecordEnd(ProcessingDataOne action)
    {
        // Closes the record opened by SaveStudyRecordStart, using the studyRecordId stored from
        // that reply. Results are read from AboutMidi at call time, so this must run after the
        // game has finished scoring.
        WWWForm form = new WWWForm();
        // Results are copied into chooseSongInfo first, so other code reading chooseSongInfo
        // afterwards sees the values that were sent.
        gameManager.chooseSongInfo.songScore = AboutMidi.Game_GetScore;
        gameManager.chooseSongInfo.missCount = AboutMidi.GameOve_MissCount;
        gameManager.chooseSongInfo.comboCount = AboutMidi.Max_Combo;
        // totleScore is the number of entries in AboutMidi.List_MidiData, not a sum of points. A
        // song with 250 MIDI entries sends totleScore 250.
        gameManager.chooseSongInfo.totleScore = AboutMidi.List_MidiData.Count;
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        form.AddField("songScore", gameManager.chooseSongInfo.songScore);
        form.AddField("studyRecordId", gameManager.chooseSongInfo.studyRecordId);
        form.AddField("missCount", gameManager.chooseSongInfo.missCount);
        form.AddField("comboCount", gameManager.chooseSongInfo.comboCount);
        form.AddField("totleScore", gameManager.chooseSongInfo.totleScore);
        // state is 1, or 4 when chooseSongInfo.levelId is 6. Unlike the start call, this compares
        // the raw levelId, not the remapped upLevelId.
        int state = 1;
        if(gameManager.chooseSongInfo.levelId==6)
        {
            state = 4;
        }
        form.AddField("state", state);

        // Set so the loading window may close after this reply unless the callback starts another
        // windowed request.
        isClose = true;
        StartCoroutine(GetInfo(saveStudyRecordPath, form, action));
    }
    /// <summary>
    /// 好友/校内排行榜
    /// </summary>
    /// <param name="rankType"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetSongRank(int rankType, ProcessingDataOne action)
    {
        // Always asks for the first 10 entries, with studyType 0, for the chosen song.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("rankType", rankType);
        form.AddField("studyType", 0);
        form.AddField("page", 1);
        form.AddField("pageSize", 10);
        form.AddField("songId", gameManager.chooseSongInfo.songId);
        // rankType 2 also sends the user's organizationId; other rank types omit it.
        if (rankType == 2)
        {
            form.AddField("organizationId", gameManager.userInfo.organizationId);
        }
        StartCoroutine(GetInfo(songRankPath, form, action));
    }
    /// <summary>
    /// 个人排行榜
    /// </summary>
    /// <param name="rankType"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetUserSongRank(int rankType, ProcessingDataOne action)
    {
        // Same filter rules as GetSongRank, but with no paging fields, for the current user's own
        // standing.
        Debug.Log(rankType);
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("rankType", rankType);
        form.AddField("studyType", 0);
        form.AddField("songId", gameManager.chooseSongInfo.songId);
        if (rankType == 2)
        {
            form.AddField("organizationId", gameManager.userInfo.organizationId);
        }
        StartCoroutine(GetInfo(userSongRankPath, form, action));
    }
    /// <summary>
    /// 设置是否完成标志
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public void SetIsClose(bool value)
    {
        // Lets a callback keep the loading window open after GetInfo's success handler returns, by
        // setting this to false, or request closing by setting it true.
        isClose = value;
    }
    /// <summary>
    /// 静默获取数据方法
    /// </summary>
    IEnumerator GetInfo(string url, WWWForm form, ProcessingDataOne action, ProcessingDataOne exception=null)
    {
        // Done synchronously when StartCoroutine begins this coroutine. A request started inside
        // another request's success callback therefore resets isClose before that callback
        // returns, which keeps the shared window open.
        if(!NotOpenWaitPath.ContainsKey(url))
        {
            isClose = false;
            GameInterface.GetInstance().OpenWaitWindow();
            GameInterface.GetInstance().ResetWaitWindow();
        }
        // Every request is a form POST, including the one with a null form.
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        // Timeout is 6 seconds. When it expires, the error branch below runs.
        www.timeout = 6;
        yield return www.SendWebRequest();

        // Transport failures and HTTP error statuses both take this path; the success action is
        // never called for them.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            string data;
            // The failure is turned into a small JSON object: code 200 when the error text is
            // exactly "Request timeout", code 700 for anything else. For example, a dropped
            // connection reaches exception as {"code":700}.
            if (www.error == "Request timeout")
            {
                data = "{\"code\":" + 200 + "}";
            }
            else
            {
                data = "{\"code\":" + 700 + "}";
            }
            // The loading window is closed on every failure, even for URLs in NotCloseWaitPath or
            // that never opened it.
            UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
            JsonData Infos = JsonMapper.ToObject(data);
            // Without an error callback the failure is only logged. Most request methods pass
            // none.
            if (exception != null)
            {
                exception(Infos);
            }

            // Disposed in both branches, so the request's native resources are released after
            // handling.
            www.Dispose();
        }
        else
        {
            // Only status 200 is parsed and delivered. Other non-error statuses reach neither
            // callback and leave the loading window as it was.
            if (www.responseCode == 200)
            {
                string data = www.downloadHandler.text;
                // Heartbeat replies are left out of the log; every other reply body is logged.
                if (url != heartBeatPath)
                {
                    Debug.LogError(data);
                }
                JsonData Infos = JsonMapper.ToObject(data);
                // Reset before the callback so the window closes by default. The callback can veto
                // this via SetIsClose(false) or by starting another windowed request.
                isClose = true;
                // JsonMapper.ToObject throws on a body that is not valid JSON; in that case action
                // is not called and the window is not closed.
                action(Infos);
                // Checked after the callback returns, so decisions made inside action take effect
                // here.
                if (isClose && !NotCloseWaitPath.ContainsKey(url))
                {
                    UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
                }
            }
            www.Dispose();
        }
    }
    /// <summary>
    /// 搜索曲谱
    /// </summary>
    /// <param name="songName"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void SearchSong(string songName, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("songName", songName);
        // The page comes from searchInfo keyed by the exact search text, so a new search term
        // always starts at page 1.
        int page = 1;
        // Search results use 20 per page, unlike the 10 used for song lists.
        if (gameManager.searchInfo.ContainsKey(songName))
        {
            page = gameManager.searchInfo[songName].page;
        }
        form.AddField("page", page);
        form.AddField("pageSize", 20);
        StartCoroutine(GetInfo(searchSongPath, form, action));
    }
    /// <summary>
    /// 退出登录
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void LoginOut(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        StartCoroutine(GetInfo(loginOutPath, form, action));
    }
    /// <summary>
    /// 获取未读的信息总条目
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void NoticeCount(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(noticeCountPath, form, action));
    }
    /// <summary>
    /// 获取消息列表
    /// </summary>
    /// <param name="type"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void NoticeInfo(int type, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        Debug.LogError("type=" + type);
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("type", type);
        StartCoroutine(GetInfo(noticeInfoPath, form, action));
    }
    /// <summary>
    /// 获取消息详情
    /// </summary>
    /// <param name="noticeId"></param>
    /// <param name="noticeTypeId"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void NoticeContentInfo(int noticeId, int noticeTypeId, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("noticeId", noticeId);
        form.AddField("type", noticeTypeId);
        StartCoroutine(GetInfo(noticeContentInfoPath, form, action));
    }
    /// <summary>
    /// 发送心跳
    /// </summary>
    public void HeartBeat(ProcessingDataOne action, ProcessingDataOne Exp)
    {
        // Sends the token and device identifier, and passes Exp so network failures and timeouts
        // reach the caller through the synthetic code object.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        // Set before sending. Because the heartbeat URL is in both tables, GetInfo neither opens
        // nor closes the window for it and only sets the flag to true on success.
        isClose = true;
        StartCoroutine(GetInfo(heartBeatPath, form, action, Exp));
    }
    /// <summary>
    /// 获取歌曲信息 收藏和未完成可以用这个方法
    /// </summary>
    /// <param name="type"></param>
    /// <param name="songId"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetCollectInfo(int type,int songId, ProcessingDataOne action)
    {
        // This URL is in both tables, so the query runs with no loading window at all.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("songId", songId);
        form.AddField("type", type);
        StartCoroutine(GetInfo(getCollectInfoPath, form, action));
    }
    #endregion

    #region 游戏模式
    /// <summary>
    /// 获取自定义闯关信息
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetCustomInfo(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(getCustomInfoPath, form, action));
    }

    /// <summary>
    /// 获取自定义闯关多关排行
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetCustomRank(int page, ProcessingDataOne action)
    {
        // Multi-stage custom ranking, 10 per page, page chosen by the caller.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getCustomRankPath, form, action));
    }
    /// <summary>
    /// 获取角色
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetGameRole(ProcessingDataOne action)
    {
        // Role list URL is in NotCloseWaitPath, so the loading window opened here must be closed
        // by the callback or a follow-up request.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(getGameRolePath, form, action));
    }
    /// <summary>
    /// 获取闯关记录
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetRecordInfo(int page, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getRecordInfoPath, form, action));
    }
    /// <summary>
    /// 获取奖励
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetPrizeInfo(int page, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getPrizeInfoPath, form, action));
    }
    /// <summary>
    /// 激活角色
    /// </summary>
    /// <param name="id"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void PurchaseRole(int id, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("roleId", id);
        StartCoroutine(GetInfo(purchaseRolePath, form, action));
    }
    /// <summary>
    /// 使用角色
    /// </summary>
    /// <param name="id"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public void RoleUse(int id, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("roleId", id);
        StartCoroutine(GetInfo(roleUsePath, form, action));
    }
    /// <summary>
    /// 获取课程ID
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetGameInfo(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        StartCoroutine(GetInfo(getGameInfoPath, form, action));
    }
    /// <summary>
    /// 闯关多关游戏定位(开始)
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void StartCorfirmRecord(ProcessingDataOne action)
    {
        // Opens a multi-stage challenge run with state 0, using gameNum and gameId from
        // gameManager.confirmInfo. EndCorfirmRecord later sends state 1 to the same URL.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        form.AddField("gameNum", gameManager.confirmInfo.gameNum);
        form.AddField("gameId", gameManager.confirmInfo.gameId);
        form.AddField("state", 0);
        // Cleared ahead of the request. GetInfo still sets it true before calling action on a 200
        // reply.
        isClose = false;
        StartCoroutine(GetInfo(getgameRecordInfoPath, form, action));
    }
    /// <summary>
    /// 闯关多关游戏定位(结束)
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void EndCorfirmRecord(ProcessingDataOne action)
    {
        // Reports a finished challenge using confirmSongInfo, whose studyRecordId must have been
        // filled from an earlier reply.
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        form.AddField("gameNum", gameManager.confirmInfo.gameNum);
        form.AddField("gameName", gameManager.confirmInfo.gameName);
        form.AddField("studyRecordId", gameManager.confirmSongInfo.studyRecordId);
        form.AddField("score", gameManager.confirmSongInfo.score);
        form.AddField("totleScore", gameManager.confirmSongInfo.totleScore);
        form.AddField("miss", gameManager.confirmSongInfo.miss);
        // The value sent as perfect is confirmSongInfo.maxCombo.
        form.AddField("perfect", gameManager.confirmSongInfo.maxCombo);
        form.AddField("state", 1);
        // Lets the loading window close after this reply unless the callback starts another
        // windowed request.
        isClose = true;
        StartCoroutine(GetInfo(getgameRecordInfoPath, form, action));
    }
    /// <summary>
    /// 获取闯关礼物
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetGiftInfo(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", gameManager.userInfo.token);
        // Gifts are looked up by the current confirmInfo.gameNum, so the challenge must already be
        // selected.
        form.AddField("gameNum", gameManager.confirmInfo.gameNum);
        StartCoroutine(GetInfo(getGiftInfoPath, form, action));
    }
    /// <summary>
    /// 根据难度获取曲目
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetDifficultySongInfo(int difficulty,ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("difficulty", difficulty);
        form.AddField("type", gameManager.defaultMode);
        form.AddField("token", gameManager.userInfo.token);
        // Uses the same page caches as GetSongInfo, but keyed by the difficulty value instead of a
        // level id. A difficulty equal to some level id therefore shares that level's page.
        int page = 1;
        if (Singleton<GameManager>.Instance.defaultMode == 1)
        {
            if (gameManager.songInfo.ContainsKey(difficulty))
            {
                page = gameManager.songInfo[difficulty].page;
            }
        }
        else if (Singleton<GameManager>.Instance.defaultMode == 2)
        {
            if (gameManager.newSongInfo.ContainsKey(difficulty))
            {
                page = gameManager.newSongInfo[difficulty].page;
            }
        }
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getSongDifficultyPath, form, action));
    }
    /// <summary>
    /// 获取点赞信息
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public void GetFeelInfo(int type, ProcessingDataOne action)
    {
        // Chooses which record the like applies to: homework mode (mode 2) uses
        // songScoreInfo.recordId, and normal play (mode 1) uses chooseSongInfo.studyRecordId.
        WWWForm form = new WWWForm();
        int mode = 1;
        if (gameManager.isHomework)
        {
            mode = 2;
            form.AddField("studyRecordId", gameManager.songScoreInfo.recordId);
        }
        else
        {
            form.AddField("studyRecordId", gameManager.chooseSongInfo.studyRecordId);
        }
        form.AddField("mode", mode);
        form.AddField("type", type);
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        StartCoroutine(GetInfo(getFeelInfoPath, form, action));
    }
    #endregion

    #region 练习房间
    /// <summary>
    /// 获取课程信息
    /// </summary>
    /// <param name="page">页码</param>
    /// <param name="action"></param>
    public void ClassRoomInfo(int page, ProcessingDataOne action)
    {
        // Course list for practice rooms, 10 per page.
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(classRoomInfo, form, action));
    }
    /// <summary>
    /// 进入/退出课程
    /// </summary>
    /// <param name="classNumber"></param>
    /// <param name="type"></param>
    /// <param name="action"></param>
    public void EnterOrQuitClassRoom(string classNumber, int type, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("classNumber", classNumber);
        form.AddField("type", type);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        StartCoroutine(GetInfo(enterOrQuitClassRoom, form, action));
    }
    /// <summary>
    /// 学校教室信息
    /// </summary>
    /// <param name="type"></param>
    /// <param name="action"></param>
    public void CancelEnterClassRoom(int type, ProcessingDataOne action)
    {
        // Posts to the classroom-info URL, which is in both tables, so the call shows no loading
        // window and the callback receives the reply directly.
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("type", type);
        StartCoroutine(GetInfo(getClassRoomInfo, form, action));
    }
    /// <summary>
    /// 班级练习记录
    /// </summary>
    /// <param name="page"></param>
    /// <param name="action"></param>
    public void GetClassRoomRecord(int page, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getClassRoomRecord, form, action));
    }
    /// <summary>
    /// 个人练习记录
    /// </summary>
    /// <param name="page"></param>
    /// <param name="classNumber"></param>
    /// <param name="action"></param>
    public void GetClassRoomDetail(int page, string classNumber, ProcessingDataOne action)
    {
        // Reads the token through the cached gameManager field rather than the singleton; both
        // refer to the GameManager taken in Awake.
        WWWForm form = new WWWForm();
        form.AddField("classNumber", classNumber);
        form.AddField("token", gameManager.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getClassRoomDetail, form, action));
    }
    /// <summary>
    /// 获取余额
    /// </summary>
    /// <returns>信息</returns>
    public void GetMoney(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        StartCoroutine(GetInfo(getMoney, form, action));
    }
    #endregion

    #region 练习作业
    /// <summary>
    /// 待完成作业
    /// </summary>
    /// <returns>信息</returns>
    public void UnComplete(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        StartCoroutine(GetInfo(unComplete, form, action));
    }
    /// <summary>
    /// 已完成作业
    /// </summary>
    /// <param name="page">页码</param>
    /// <returns>信息</returns>
    public void HomeworkList(int page, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(homeworkList, form, action));
    }
    /// <summary>
    /// 查看学生作业
    /// </summary>
    /// <param name="page">页码</param>
    /// <param name="classNumber">班级编号</param>
    /// <returns>信息</returns>
    public void HomeworkDetail(int page, string classNumber, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("classNumber", classNumber);
        form.AddField("page", page);
        form.AddField("pageSize", 20);
        StartCoroutine(GetInfo(homeworkDetail, form, action));
    }
    /// <summary>
    /// 查看学生作业
    /// </summary>
    /// <param name="page">页码</param>
    /// <param name="classNumber">班级编号</param>
    /// <returns>信息</returns>
    public void HomeworkSongDetail(int page, string classNumber, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        // The user's own token is sent under the studentToken name, with the song token from
        // praticeSong, so a practice song must be selected first.
        form.AddField("studentToken", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("classNumber", classNumber);
        form.AddField("songToken", Singleton<GameManager>.Instance.praticeSong.songToken);
        form.AddField("page", page);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(checkWorkDetail, form, action));
    }
    /// <summary>
    /// 保存练习
    /// </summary>
    /// <param name="classNumber">班级编号</param>
    /// <param name="type">类型</param>
    /// <returns></returns>
    public void SavePratice(int type, string classNumber, ProcessingDataOne action)
    {
        // type is sent unchanged; only type 2 attaches results, so other types post just the
        // identity and song fields.
        WWWForm form = new WWWForm();
        form.AddField("studentToken", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("classNumber", classNumber);
        form.AddField("songToken", Singleton<GameManager>.Instance.praticeSong.songToken);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        form.AddField("type", type);
        // For type 2 the speed and score fields are copied from songScoreInfo and
        // GameManager.speed at call time, so they must already hold the finished run's results.
        if (type == 2)
        {
            form.AddField("speed", Singleton<GameManager>.Instance.speed);
            form.AddField("recordId", Singleton<GameManager>.Instance.songScoreInfo.recordId);
            form.AddField("songScore", Singleton<GameManager>.Instance.songScoreInfo.songScore);
            form.AddField("missCount", Singleton<GameManager>.Instance.songScoreInfo.missCount);
            form.AddField("comboCount", Singleton<GameManager>.Instance.songScoreInfo.comboCount);
            form.AddField("totleScore", Singleton<GameManager>.Instance.songScoreInfo.totleScore);
        }
        StartCoroutine(GetInfo(savePratice, form, action));
    }
    #endregion

    #region AB单
    /// <summary>
    /// AB单
    /// </summary>
    string abDanPath;
    public void ABDanPractice(ProcessingDataOne action)
    {
        // deviceType is a fixed literal 2. The record id comes from chooseSongInfo, so a record
        // must already be open.
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("deviceType", 2);
        form.AddField("studyRecordId", gameManager.chooseSongInfo.studyRecordId);
        Debug.LogError("ABDan_Count===="+ AboutMidi.ABDan_Count);
        // Adds ABDan_Perfect into the running ABDan_TotleScore before sending. Each call adds
        // again: with total 40 and perfect 10, the first call sends 50 and a second call sends 60.
        AboutMidi.ABDan_TotleScore += AboutMidi.ABDan_Perfect;
        form.AddField("totleScore", AboutMidi.ABDan_TotleScore);
        form.AddField("totleCount", AboutMidi.ABDan_Count);
        form.AddField("gameCoin", AboutMidi.Game_GetScore);
        StartCoroutine(GetInfo(abDanPath, form, action));
    }
    #endregion

    #region 视频课程

    /// <summary>
    /// 获取视频类型
    /// </summary>
    /// <returns>信息</returns>
    public void GetVideoType(ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", "VIDEO_TYPE_TOKEN");
        StartCoroutine(GetInfo(getVideoType, form, action));
    }

    /// <summary>
    /// 获取视频列表
    /// </summary>
    /// <returns>信息</returns>
    public void GetVideoInfo(int page, int id, ProcessingDataOne action)
    {
        // Videos are paged 10 at a time within the class id given by the caller.
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("page", page);
        form.AddField("videoClassId", id);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getVideoInfo, form, action));
    }

    /// <summary>
    /// 获取视频课程
    /// </summary>
    /// <returns>信息</returns>
    public void GetVideoClass(int page, int id, ProcessingDataOne action)
    {
        // Video classes are paged 10 at a time within the video type id given by the caller.
        WWWForm form = new WWWForm();
        form.AddField("token", Singleton<GameManager>.Instance.userInfo.token);
        form.AddField("page", page);
        form.AddField("videoTypeId", id);
        form.AddField("pageSize", 10);
        StartCoroutine(GetInfo(getVideoClass, form, action));
    }
    #endregion

    #region  登录页面
    /// <summary>
    /// 用户注册
    /// </summary>
    /// <returns>信息</returns>
    public void GetRegisterUser(string name,string phone,string password,string number, ProcessingDataOne action)
    {
        // Registration needs no token. The device identifier from Awake is sent with the user's
        // details.
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        form.AddField("phone", phone);
        form.AddField("password", password);
        form.AddField("number", number);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        StartCoroutine(GetInfo(getRegisterPath, form, action));
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    /// <returns>信息</returns>
    public void GetCode(string phone, ProcessingDataOne action)
    {
        WWWForm form = new WWWForm();
        form.AddField("phone", phone);
        StartCoroutine(GetInfo(getCodePath, form, action));
    }

    /// <summary>
    /// 是否已经激活
    /// </summary>
    /// <returns>信息</returns>
    public void GetIsActive(ProcessingDataOne action)
    {
        // Asks whether this device identifier is already activated; only the identifier is sent.
        WWWForm form = new WWWForm();
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        StartCoroutine(GetInfo(getIsActiveParh, form, action));
    }
    /// <summary>
    /// 保存激活设备
    /// </summary>
    /// <returns></returns>
    public void GetSaveDevide(string token, ProcessingDataOne action)
    {
        // Takes the token as a parameter instead of reading gameManager.userInfo, so it can run
        // before userInfo has been populated.
        WWWForm form = new WWWForm();
        form.AddField("token", token);
        form.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
        StartCoroutine(GetInfo(getSaveDevicePath, form, action));
    }

    #endregion
}
