/*
 * Holds the app's shared session state in one singleton: login and user data, the chosen class,
 * course, level and song, AB-section and bar-line practice flags, classroom, homework, practice
 * and video data, and sound settings. Init returns much of this to defaults, and it also clears
 * the static ResPath AB bounds and the video download caches. Fields such as userInfo,
 * chooseSongInfo and the song dictionaries are left as they are. SetChooseSongInfo writes the
 * selection from a chosen depth downward, and CheckSpeedState asks the download helper whether a
 * song's .ogg file exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    public int updateCount = -1;

    public int activeCount = -1;

    public WindowName ChooseWindowName;

    public CollectTip collectTip;

    public Dictionary<int, List<NoticeInfoLocal>> updateNoticeDic = new Dictionary<int, List<NoticeInfoLocal>>();

    public Dictionary<int, Dictionary<Sprite, Sprite>> activeNoticeDic = new Dictionary<int, Dictionary<Sprite, Sprite>>();

    public UserInfo userInfo = new UserInfo();

    public GameObject mask = null;

    public bool isLogin = false;

    public bool isFocus;

    public bool isOneMore;

    public bool isABExercise=false;

    public bool isHomework = false;

    public bool isAB = false;

    public bool isBarLine = false;

    public ScreenRatio screenRatio = ScreenRatio.tenswo;

    public bool isContinues = false;

    public TipStyle tipStyle = TipStyle.None;

    public Dictionary<int, ClassTypeInfo> classTypeInfoDic = new Dictionary<int, ClassTypeInfo>();

    public Dictionary<int, Dictionary<int, CourseInfo>> courseInfoDic = new Dictionary<int, Dictionary<int, CourseInfo>>();

    public SongInfoLocal chooseSongInfo = new SongInfoLocal();

    public List<SongBookInfo> songbook = new List<SongBookInfo>();

    public List<CertificateInfo> baseInfoDic = new List<CertificateInfo>();

    public List<CertificateInfo> songInfoDic = new List<CertificateInfo>();

    public Dictionary<int, object> songRankDic = new Dictionary<int, object>();

    public Dictionary<int, ProxyExamInfo> examInfo = new Dictionary<int, ProxyExamInfo>();

    public Dictionary<int, List<GradeInfo>> gradeInfo = new Dictionary<int, List<GradeInfo>>();

    public Dictionary<int, ProxySongInfo> songInfo = new Dictionary<int, ProxySongInfo>();

    public Dictionary<int, ProxySongInfo> newSongInfo = new Dictionary<int, ProxySongInfo>();

    public Dictionary<string, ProxySongInfo> searchInfo = new Dictionary<string, ProxySongInfo>();

    public bool isReset = true;

    public ConfirmRankInfo confirmRankInfo = new ConfirmRankInfo();

    public ConfirmInfo confirmInfo = new ConfirmInfo();

    public ConfirmSongInfo confirmSongInfo = new ConfirmSongInfo();

    public ConfirmRoleInfo confirmRoleInfo = new ConfirmRoleInfo();

    public ConfirmRecordInfo confirmRecordInfo=new ConfirmRecordInfo();

    public SetVoice BGM = SetVoice.open;

    public SetVoice SoundEffect = SetVoice.open;

    public bool isSendHeart=true;

    public bool isVipTips=true;

    public LocalSetInfo localSetInfo = new LocalSetInfo();

    public VoiceSetInfo voiceSetInfo = new VoiceSetInfo();

    public ClassRoomInfo classRoomInfo = new ClassRoomInfo();

    public ClassRoomRecordInfo classrecordInfo = new ClassRoomRecordInfo();

    public SocketClassInfo socketClassInfo = new SocketClassInfo();

    public List<StudentClassState> studentClassState = new List<StudentClassState>();

    public List<ClassRoomDetailInfo> roomDetailInfo = new List<ClassRoomDetailInfo>();

    public ClassSongInfo classSongInfo = new ClassSongInfo();

    public List<StudentClassScore> studentClassScore = new List<StudentClassScore>();

    public OperationGameInfo operationGameInfo = new OperationGameInfo();

    public ABSongInfo abSongInfo = new ABSongInfo();

    public List<BarInfo> barLineInfo = new List<BarInfo>();

    public StartOrPause startOrPause = StartOrPause.start;

    public bool isChange = true;

    public List<HomeworkListInfo> homeworkInfo = new List<HomeworkListInfo>();

    public HomeworkListInfo homeworkListInfo;

    public List<PraticeSongInfo> praticeSongInfo = new List<PraticeSongInfo>();

    public PraticeSongInfo praticeSong;

    public List<PracticeDetailInfo> practiceDetailInfo = new List<PracticeDetailInfo>();

    public SongScoreInfo songScoreInfo = new SongScoreInfo();

    public List<VideoTypeInfo> videoTypeInfo = new List<VideoTypeInfo>();

    public Dictionary<int, ProxyVideoClassInfo> VideoClassInfo=new Dictionary<int, ProxyVideoClassInfo>();

    public Dictionary<int, ProxyVideoInfo> videoInfo=new Dictionary<int,ProxyVideoInfo>();

    public Sprite currentSprite = new Sprite();

    public string videoPath = string.Empty;

    public string name = string.Empty;

    public string Teacher = string.Empty;

    public string Type = string.Empty;

    public bool isVideo = false;

    public bool isDirectVideo=false;

    public int speed;

    public string userName=string.Empty;

    /// <summary>
    /// userName and username are two separate fields that differ only in letter case.
    /// </summary>
    public string username=string.Empty;

    public string token=string.Empty;

    public bool isContinue = false;

    public bool isLoading = false;

    public int tempCourseId = 0;

    public int defaultMode=1;

    public ChooseMode mode = ChooseMode.zero;

    /// <summary>
    /// Collections are cleared and info objects are reset through their own Init rather than
    /// replaced, so code that holds them sees the emptied instances.
    /// </summary>
    public void Init() {

        isABExercise = false;
        isOneMore = false;
        isLogin = false;
        mask = null;
        isReset = true;
        isContinue = false;
        isChange = true;
        isAB = false;
        isBarLine = false;
        isVideo = false;
        updateCount = -1;
        activeCount = -1;
        // The AB bounds and times are static ResPath fields, so they outlive this object's state
        // and are zeroed here along with it.
        ResPath.ABStart = 0;
        ResPath.ABEnd = 0;
        ResPath.lastTime = 0;
        ResPath.ABEndTime = 0;
        ResPath.ABStartTime = 0;

        barLineInfo.Clear();
        mode = ChooseMode.zero;
        updateNoticeDic.Clear();
        activeNoticeDic.Clear();
        MacroPara.Init();
        classRoomInfo.Init();
        classrecordInfo.Init();
        roomDetailInfo.Clear();
        socketClassInfo.Init();
        studentClassState.Clear();
        classSongInfo.Init();
        songScoreInfo.Init();
        studentClassScore.Clear();
        homeworkInfo.Clear();
        praticeSongInfo.Clear();
        practiceDetailInfo.Clear();
        // Clears the download helper's class and type caches together with the video lists below,
        // so the cached and listed video data are emptied at the same time.
        VideoClassDownload.GetInstance().classDic.Clear();
        VideoClassDownload.GetInstance().typeDic.Clear();
        VideoClassInfo.Clear();
        videoInfo.Clear();
        videoTypeInfo.Clear();
        // These two fields have no initializer and are assigned only from outside, so they can
        // still be null here.
        if (praticeSong != null)
        {
            praticeSong.Init();
        }
        if (homeworkListInfo != null)
        {
            homeworkListInfo.Init();
        }
    }

    /// <summary>
    /// The thresholds cascade: a lower index writes id into more levels, and every level it writes
    /// gets the same id. An index of 0 or 1 sets classTypeId, lessonId, courseId and levelId. An
    /// index of 2 starts at lessonId, 3 starts at courseId, and 4 sets only levelId. An index of 5
    /// or more changes nothing.
    /// </summary>
    public void SetChooseSongInfo(int index, int id)
    {

        if (index < 2)
        {
            chooseSongInfo.classTypeId = id;
        }

        if (index < 3)
        {
            chooseSongInfo.lessonId = id;
        }

        if (index < 4)
        {
            chooseSongInfo.courseId = id;
        }

        if (index < 5)
        {
            // A different level invalidates the chosen song, so songId becomes -1, while choosing
            // the same level again keeps it. For example, with levelId 5, index 3 and id 7,
            // courseId and levelId become 7 and songId becomes -1.
            if (chooseSongInfo.levelId != id)
            {
                chooseSongInfo.songId = -1;
            }
            chooseSongInfo.levelId = id;
        }
    }

    /// <summary>
    /// Appends ".ogg" to the name, so "abc" is looked up as "abc.ogg", and the result is exactly
    /// the download helper's answer.
    /// </summary>
    public bool CheckSpeedState(string fileName) {

        string speedFileName = fileName + ".ogg";
        if(AliYunDownload.Instance.IsExistSongFile(speedFileName))
        {
            return true;
        }

        return false;
    }

}
