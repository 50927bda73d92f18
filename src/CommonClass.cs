/*
 * Serializable data holders for settings, lessons, notices, class rooms, reports, users and
 * videos, most with an Init that resets fields to empty strings, 0 or -1. VideoClassDownload is a
 * MonoBehaviour created lazily as a single instance that downloads cover images into sprite
 * dictionaries keyed by id. Each of its two loaders walks a list one entry per coroutine, each
 * step starting the next. Each step skips entries already cached, stores new sprites, optionally
 * sets them on a parallel list of Image objects, and runs the callback once the end of the list is
 * reached.
 */
using UnityEngine;

/// <summary>
/// 设置信息
/// </summary>
[System.Serializable]
public class VoiceSetInfo
{
    // 1 绿色提示， 2 棍子提示
    // 音乐 音效 节拍器 模式 提示
    public int BGM = 1;
    /// <summary>
    /// Like BGM, every setting is 1 on a new instance; these are plain ints with no range enforced
    /// here.
    /// </summary>
    public int soundEffect = 1;
    public int cursorSet = 1;
    public int soundModule = 1;
}

/// <summary>
/// 到下一课需要数据 信息
/// </summary>
[System.Serializable]
public class ReturnSongInfo
{
    public int upLevelId;
    public int songId;
}

/// <summary>
/// 获得新的证书 需要的数据
/// </summary>
[System.Serializable]
public class ReturnCertificateInfo : CertificateInfo
{
    /// <summary>
    /// These fields come on top of the members inherited from CertificateInfo, so one object
    /// carries the certificate data and the lesson and song ids.
    /// </summary>
    public int upLevelId;
    public int songId;
    public string url;
    /// <summary>
    /// pass为通关 completion为完成课程
    /// </summary>
    public string isPass;
    /// <summary>
    /// 当前获得证书的课程名称
    /// </summary>
    public string gradeName;
    // 课程Id
    public int courseId;
}


/// <summary>
/// 通知
/// </summary>
[System.Serializable]

public class NoticeCount
{
    public int noticeTypeId;
    public int count;
    /// <summary>
    /// firstRead is a plain int; no values for it are fixed in this class.
    /// </summary>
    public int firstRead;
}
// 网络端 通知结构
[System.Serializable]

public class NoticeInfoNet
{
    public int state;
    public string noticeName;
    public string noticeTime;
    public int noticeId;
    public int type;
}

[System.Serializable]
public class NoticeInfoLocal
{
    public string content;
    public string url;
}

/// <summary>
/// 通知  合并后  本地加网络
/// </summary>
[System.Serializable]

public class NoticeInfo
{
    // 本地
    public int noticeTypeId { get; set; }
    /// <summary>
    /// Declared as properties, unlike the public fields of NoticeCount and NoticeInfoNet.
    /// </summary>
    public int count { get; set; }

    // 网络
    public int state { get; set; }
    /// <summary>
    /// content has the same name and type as NoticeInfoLocal.content, while NoticeInfoLocal.url and
    /// NoticeInfoNet.type have no member here.
    /// </summary>
    public string noticeName { get; set; }
    public string noticeTime { get; set; }
    public int noticeId { get; set; }
    public string content { get; set; }
}


public class  VersionNewContent
{
    // 版本新内容
    public string content { get; set; }
}



[System.Serializable]
public class ABSongInfo
{
    public int startNumber;
    public int endNumber;
    public int sendNumber;
    public string classNumber;  // 班级号
    public string token;
}


/// <summary>
/// 课堂  教师端
/// </summary>
[System.Serializable]
public class ClassRoomDetailInfo
{
    // 课堂时间
    public string classTime;
    // 歌曲名称
    public string songName;
    // 教师名称
    public string teacherName;
    // 课堂成绩
    public string score;
    // 总成绩
    public string totalScore;
    /// <summary>
    /// Created with the object and never replaced here, so Init clears this same list in place, and
    /// any other holder of the reference sees it emptied.
    /// </summary>
    public System.Collections.Generic.List<StudentInfo> studentInfo = new System.Collections.Generic.List<StudentInfo>();

    /// <summary>
    /// Empties the texts and the student list.
    /// </summary>
    public void Init()
    {
        // Strings are reset to empty rather than null, so the texts can be shown or compared after
        // Init without null checks.
        classTime = string.Empty;
        songName = string.Empty;
        teacherName = string.Empty;
        score = string.Empty;
        totalScore = string.Empty;
        studentInfo.Clear();
    }

}

/// <summary>
/// 课堂  教师端  练习学生信息
/// </summary>
[System.Serializable]

public class StudentInfo
{
    // 学生姓名
    public string name;
    // 课堂成绩
    public string score;
    // 总成绩
    public string totalScore;
    // 状态
    public int state;

    public void Init()
    {
        name = string.Empty;
        score = string.Empty;
        totalScore = string.Empty;
        // state returns to 0 together with the three texts.
        state = 0;
    }
}

/// <summary>
/// 课堂  学生端
/// </summary>
[System.Serializable]
public class ClassRoomInfo
{
    // 课堂ID
    public string classNumber;
    // 教师名称
    public string teacherName;
    // 教师token
    public string teacherToken;
    // 主ip地址
    public string ipAdd;
    /// <summary>
    /// The fields above are filled by JsonMapper from the class-room reply of the heartbeat check,
    /// matched by member name. Init resets all four to empty strings.
    /// </summary>
    public void Init()
    {
        classNumber = string.Empty;
        teacherName = string.Empty;
        teacherToken = string.Empty;
        ipAdd = string.Empty;
    }
}

/// <summary>
/// 教师端 课堂记录 
/// </summary>
[System.Serializable]
public class ClassRoomRecordInfo
{
    // 课堂ID
    public string classNumber;
    // 教师名称
    public string teacherName;
    // 课堂时间
    public string classTime;
    // 学生人数
    public int studentNumber;

    public void Init()
    {
        classNumber = string.Empty;
        teacherName = string.Empty;
        classTime = string.Empty;
        studentNumber = 0;
    }
}


/// <summary>
/// 课堂  学生端 歌曲列表
/// </summary>
[System.Serializable]
public class ClassSongInfo
{
    public int index;
    public int songId;
    public string songName;
    public int songSpeed;
    // 练习状态
    public int studyType;
    public int isProfess;

    /// <summary>
    /// isProfess is not reset, so it keeps its previous value after Init.
    /// </summary>
    public void Init()
    {
        index = 0;
        songId = 0;
        songName = string.Empty;
        songSpeed = 0;
        studyType = 0;
    }
}

/// <summary>
/// 课堂  学生端 学生课堂成绩（进度）
/// </summary>
[System.Serializable]
public class StudentClassScore
{
    // 课堂Id
    public string classNumber;
    // 学生姓名
    public string name;
    // 学生账号
    public string account;
    // 状态
    public int state;
    // 成绩
    public int score;
    // 练习模式
    public int type;
    // toeken
    public string token;
    public string endTime;

    /// <summary>
    /// Only the six fields below are reset; classNumber and endTime keep their values.
    /// </summary>
    public void Init()
    {
        name = string.Empty;
        account = string.Empty;
        state = 0;
        score = 0;
        type = 0;
        token = string.Empty;
    }
}

/// <summary>
/// 课堂  学生端 学生课堂状态
/// </summary>
[System.Serializable]
public class StudentClassState
{
    // 课堂Id
    public string classNumber;
    // 学生姓名
    public string name;
    // 学生账号
    public string account;
    // 状态
    public int state;
    // toeken
    public string token;

    /// <summary>
    /// classNumber is not reset, while the other four fields are.
    /// </summary>
    public void Init()
    {
        name = string.Empty;
        account = string.Empty;
        state = 0;
        token = string.Empty;
    }
}

/// <summary>
/// Not marked Serializable, unlike most holders here.
/// </summary>
public class UploadClassScore
{
    // 课堂Id
    public string classNumber;
    public string token;

    public string name;
    // 学生账号
    public string account;
    // 成绩
    public int score;
    // 成绩类型 
    public int type = 2;

    public void Init()
    {
        classNumber = string.Empty;
        token = string.Empty;
        name = string.Empty;
        account = string.Empty;
        score = 0;
    }
}


/// <summary>
/// 课堂  作业列表
/// </summary>
[System.Serializable]
public class HomeworkListInfo
{
    // 课堂时间
    public string classNumber;
    // 教师姓名
    public string teacherName;
    // 完成时间
    public string completedTime;
    // 是否完成
    public int isCompleted;
    // 课堂描述
    public string homeworkDescribe;

    /// <summary>
    /// All five fields are reset, with isCompleted set to 0.
    /// </summary>
    public void Init()
    {
        classNumber = string.Empty;
        teacherName = string.Empty;
        completedTime = string.Empty;
        homeworkDescribe = string.Empty;
        isCompleted = 0;
    }
}

/// <summary>
/// 课堂  学生端 练习详情
/// </summary>
public class PracticeDetailInfo
{
    // 编号
    public string index;
    // 歌曲名称
    public string songName;
    // 学生姓名
    public string studentName;
    //, 练习时间
    public string praticeTime;

    // 是否完成
    public int isComplete;
    /// <summary>
    /// The class has no Init, so a reused instance keeps its old numbers until each one is set
    /// again.
    /// </summary>
    public int speed;
    public int socre;
    public int totalSocre;
    public int miss;
    public int combo;
}

/// <summary>
/// 课堂  教师端 歌曲列表
/// </summary>
[System.Serializable]
public class PraticeSongInfo
{
    public string index;
    // 歌曲id
    public string songId;
    public string songName;

    // 歌曲练习token
    public string songToken;

    // 学习模式
    public int studyMode;

    // 学习要求
    public int condition;
    public int conditionNumber;
    public int speed;
    // 是否完成
    public int isComplete;

    /// <summary>
    /// Only the four strings are reset; studyMode, condition, conditionNumber, speed and isComplete
    /// keep their values.
    /// </summary>
    public void Init()
    {
        index = string.Empty;
        songId = string.Empty;
        songName = string.Empty;
        songToken = string.Empty;

    }
}

/// <summary>
/// 歌曲成绩
/// </summary>
public class SongScoreInfo
{
    public int songScore;
    public int missCount;
    public int comboCount;
    public int totleScore;
    public string recordId;

    /// <summary>
    /// Scores reset to 0 here, whereas SongInfoLocal.Init uses -1 for its score fields.
    /// </summary>
    public void Init()
    {
        songScore = 0;
        missCount = 0;
        comboCount = 0;
        totleScore = 0;
        recordId = string.Empty;
    }
}


/// 代理 考级信息
public class ProxyExamInfo
{
    /// <summary>
    /// Both members are created with the holder, so neither is null on a new instance.
    /// </summary>
    public ExamInfo baseInfo = new ExamInfo();
    public ExamInfo songInfo = new ExamInfo();
}

/// <summary>
/// 代理歌曲信息
/// </summary>
public class ProxySongInfo
{
    public int page { get; set; }
    public int SumPage { get; set; }
    public System.Collections.Generic.List<SongInfoNet> songInfoList = new System.Collections.Generic.List<SongInfoNet>();

    /// <summary>
    /// page restarts at 1 while SumPage goes to 0, and the song list is cleared in place rather
    /// than replaced.
    /// </summary>
    public void Init()
    {
        page = 1;
        SumPage = 0;
        songInfoList.Clear();
    }
}


/// <summary>
/// 成绩单
/// </summary>
[System.Serializable]
public class ReportCardInfo
{
    // 注册账户时间
    public string joinTime;
    // 学习第一首歌的时间
    public string firstTime;
    // 第一首歌
    public string firstSong;
    // 学习天数
    public int studyTotalDay;
    // 学习歌曲数
    public int studySongCount;
    // 总练习时间
    public int studyTime;
    // IPA练习时长
    public int practiceCount;
    // 进阶使用时长
    public int advanceCount;
    // 享受模式练习时长
    public int pkCount;
    // 满分数量（10首）
    public int fullMarkSong;

    // 积分
    public int integral;
    // IPA使用量
    public int ipaCount;
    // 机构排名
    public int organizationRank;
    /// <summary>
    /// Each rank int has a companion percent kept as a string, so its text format depends on
    /// whatever fills it.
    /// </summary>
    public string organizationPercent;
    // 全国排名
    public int countryRank;
    public string countryPercent;
    // 进阶排名
    public int advanceRank;
    public string advancePercent;
    // 享受模式排名
    public int pkRank;
    public string pkPercent;
}

/// <summary>
/// 本地加网络的 歌曲本 名称
/// </summary>
[System.Serializable]
public class SongBookInfo
{
    //  歌曲本Id
    public int songTypeId { get; set; }
    //  歌曲本名称 
    public string songTypeName { get; set; }
    // 0,可练习 1,已完成 2,未开放 3,不可练习
    public int songState { get; set; }
}

/// <summary>
/// Not marked Serializable; it holds a chosen song's ids and, once a result arrives, that result's
/// score figures.
/// </summary>
public class SongInfoLocal
{
    public int songId;
    public string songName;
    public int studyType;
    public int songSpeed;
    public int instrumentId;
    // 课程种类
    public int classTypeId;
    // 课程课程Id
    public int lessonId;
    // 课程ID
    public int courseId;
    // 课本id
    public int levelId;
    // 获得成绩后的record  记录
    public string studyRecordId;

    // 获得成绩后的相关数据歌曲成绩(net)
    public int songScore;
    public int missCount;
    public int comboCount;
    public int totleScore;

    /// <summary>
    /// -1 marks every number as unset, so a real score or id of 0 stays distinct from a cleared
    /// one. instrumentId is the one int that Init leaves untouched.
    /// </summary>
    public void Init()
    {
        totleScore = -1;
        comboCount = -1;
        missCount = -1;
        songScore = -1;

        studyRecordId = string.Empty;
        levelId = -1;
        courseId = -1;
        lessonId = -1;
        classTypeId = -1;
        songSpeed = -1;
        songId = -1;
        songName = string.Empty;
        studyType = -1;
    }
}

/// <summary>
/// 网络获取单曲
/// </summary>
[System.Serializable]
public class SongInfoNet
{
    // 课本Id
    public int upLevelId { get; set; }
    // 歌曲Id
    public int songId { get; set; }
    //  歌曲 名称 
    public string songName { get; set; }
    //  是否通关 否 初见 了解 鉴赏 掌握 精通 
    public string isPass { get; set; }
    //  是否收藏 
    public string isCollect { get; set; }
    public int videoModeState { get; set; }
    public int fruitModeState { get; set; }
    public int professModeState { get; set; }
    public int animalModeState { get; set; }

    // 0,可练习 1,已完成 2,未开放 3,不可练习
    public int songState { get; set; }
}

/// <summary>
/// 用户的排名信息
/// </summary>
[System.Serializable]
public class SongRankInfo
{
    public string userName;

    public int songScore;

    public int rank;

    public string isTrue; //是否真实排名 (YES:真实排名   NO:没有排名)

}

/// <summary>
/// 成绩单 历史练习
/// </summary>
[System.Serializable]
public class StudyRecordInfo
{
    //  歌曲 名称 
    public string songName { get; set; }
    //  练习时间    
    public string studyTime { get; set; }
    //  用时时间    
    public string timeLength { get; set; }
    //  练习类型    
    public string studyType { get; set; }
    //  分数    
    public int songScore { get; set; }
    //  总分 
    public int totalScore { get; set; }
    //  设备 
    public string studyDevice { get; set; }

}

/// <summary>
/// 本地账户用户  特殊号码 1 VIP号码  2 学生游客账户 3 老师游客账户
/// </summary>
public class UserInfo : UserInfoNet
{
    /// <summary>
    /// headPic and account belong to UserInfo itself, so CopyContent never touches them; it reads
    /// only UserInfoNet's properties.
    /// </summary>
    public UnityEngine.Sprite headPic { get; set; }
    public string account;

    //========================用户信息========================

    public void CopyContent(UserInfoNet obj)
    {
        // Reflection over UserInfoNet's public properties copies every readable and writable one
        // from obj onto this object, assigning each value as it is. Public fields would not be
        // picked up, and every UserInfoNet member is a property. obj must be an instance, because
        // the instance getters need a target.
        System.Type infoType = typeof(UserInfoNet);
        System.Reflection.PropertyInfo[] infos = infoType.GetProperties();
        foreach (var item in infos)
        {
            // Every UserInfoNet member is an auto-property with get and set, so this check passes
            // for each of them.
            if (item.CanRead && item.CanWrite)
            {
                item.SetValue(this, item.GetValue(obj, null), null);
            }
        }

    }

    public void Init()
    {
        headPic = null;
        // Copying from a fresh UserInfoNet sets each inherited property to its default: null for
        // the strings and 0 for the ints, special included. account is not cleared.
        CopyContent(new UserInfoNet());
    }
}

/// <summary>
/// 网络上的用户信息
/// </summary>
[System.Serializable]
public class UserInfoNet
{
    public string token { get; set; }

    public string name { get; set; }
    public string englishName { get; set; }

    public string sex { get; set; }
    public string englishSex { get; set; }

    public int practiceCoin { get; set; }
    public int gameCoin { get; set; }

    public string avatarURL { get; set; }
    public string phone { get; set; }
    public string organization { get; set; }
    public string organizationId { get; set; }

    public string city { get; set; }

    public string birthday { get; set; }
    // 是否为vipState 1 是 0 不是
    public int vipState { get; set; }
    public string vipTime { get; set; }
    // vip有效期
    public int vipResidueTime { get; set; }
    // 是否是特殊号码 1 VIP号码  2 学生游客账户 3 老师游客账户
    public int special { get; set; }


}



/// <summary>
/// 单曲排行榜信息-用户排名信息
/// </summary>
[System.Serializable]
public class UserSongRankInfo
{
    public string userName;

    public int songScore;

    public int rank;
}
/// <summary>
/// 代理视频类型
/// </summary>
public class ProxyVideoClassInfo
{
    // 当前页码
    public int currentPage;

    // 总页码
    public int sumPage;

    // 网络数据
    public System.Collections.Generic.List<VideoClassInfo> videoClassInfo = new System.Collections.Generic.List<VideoClassInfo>();

    /// <summary>
    /// Both page numbers become -1, and the list is cleared in place rather than replaced.
    /// </summary>
    public void Init()
    {
        currentPage = -1;
        sumPage = -1;
        videoClassInfo.Clear();
    }
}

/// <summary>
/// 代理视频
/// </summary>
public class ProxyVideoInfo
{
    // 当前页码
    public int currentPage;

    // 总页码
    public int sumPage;

    // 网络数据
    public System.Collections.Generic.List<VideoInfo> videoInfo = new System.Collections.Generic.List<VideoInfo>();

    public void Init()
    {
        // Same reset as ProxyVideoClassInfo.Init, for the video list.
        currentPage = -1;
        sumPage = -1;
        videoInfo.Clear();
    }
}

/// <summary>
/// 视频大类
/// </summary>
public class VideoClassInfo
{
    /// <summary>
    /// videoClassId is the key LoadClassPic uses in its sprite dictionary, and videoClassCover is
    /// the URL it downloads.
    /// </summary>
    public int  videoClassId;

    public int videoClassState;

    // 类型名称
    public string videoClassName;

    // 老师
    public string teacher;

    public string typeName;

    // 小类头像
    public string videoClassCover;

    public void Init()
    {
        videoClassId = -1;
        videoClassState = -1;
        videoClassName = string.Empty;
        teacher = string.Empty;
        typeName = string.Empty;
        videoClassCover = string.Empty;
    }

}

/// <summary>
/// 视频小类
/// </summary>
public class VideoInfo
{
    public int  videoId;

    public int videoState;

    // 类型名称
    public string videoName;
    // 小类头像
    public string videoCover;

    public void Init()
    {
        videoId = -1;
        videoState = -1;
        videoName = string.Empty;
        videoCover = string.Empty;
    }
}

/// <summary>
/// 视频类型
/// </summary>
public class VideoTypeInfo
{
    /// <summary>
    /// videoTypeId keys the type sprite dictionary, and videoTypeCover is the URL LoadTypePic
    /// downloads.
    /// </summary>
    public int videoTypeId;

    public int videoTypeState;

    // 类型名称
    public string videoTypeName;
    // 小类头像
    public string videoTypeCover;

    public void Init()
    {
        videoTypeId = -1;
        videoTypeState = -1;
        videoTypeName = string.Empty;
        videoTypeCover = string.Empty;
    }
}

/// <summary>
/// 视频 视频分类 头像下载
/// </summary>
public class VideoClassDownload : UnityEngine.MonoBehaviour, IMsgSender
{
    /// <summary>
    /// Set on the first GetInstance call; the GameObject is created there rather than found in the
    /// scene.
    /// </summary>
    private static VideoClassDownload instance = null;

    /// <summary>
    /// A public sprite cache keyed by id. The loaders fill only the dictionary passed to them,
    /// which may be this one or classDic.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> typeDic = new System.Collections.Generic.Dictionary<int, UnityEngine.Sprite>();

    public System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> classDic = new System.Collections.Generic.Dictionary<int, UnityEngine.Sprite>();

    /// <summary>
    /// Creates the GameObject and component only on the first call. par is applied only then, so a
    /// later call with another parent does not move the existing object.
    /// </summary>
    public static VideoClassDownload GetInstance(UnityEngine.Transform par = null)
    {
        if (instance == null)
        {
            UnityEngine.GameObject obj = new UnityEngine.GameObject("VideoClassDownload");
            instance = obj.AddComponent<VideoClassDownload>();
            if (par != null)
            {
                obj.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// 获取视频类型图片信息
    /// </summary>
    /// <param name="infoList"></param>
    /// <param name="temp"></param>
    /// <param name="action"></param>
    /// <param name="obj"></param>
    public void LoadVideoTypePic(System.Collections.Generic.List<VideoTypeInfo> infoList, System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> temp, System.Action action = null, System.Collections.Generic.List<UnityEngine.GameObject> obj = null)
    {
        // Starts the chain at index 0; the coroutines run on this component, so they stop if its
        // GameObject is destroyed or deactivated.
        StartCoroutine(LoadTypePic(infoList, temp, obj, action, 0));
    }

    /// <summary>
    /// 获取视频分类图片信息
    /// </summary>
    /// <param name="infoList"></param>
    /// <param name="temp"></param>
    /// <param name="action"></param>
    /// <param name="obj"></param>
    public void LoadVideoClassPic(System.Collections.Generic.List<VideoClassInfo> infoList, System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> temp, System.Action action = null, System.Collections.Generic.List<UnityEngine.GameObject> obj = null)
    {
        // Same entry point as the type loader, for class covers keyed by videoClassId.
        StartCoroutine(LoadClassPic(infoList, temp, obj, action, 0));
    }


    private System.Collections.IEnumerator LoadTypePic(System.Collections.Generic.List<VideoTypeInfo> infoList, System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> tempDic, System.Collections.Generic.List<UnityEngine.GameObject> obj = null, System.Action action = null, int beginPos = 0)
    {
        // Skips entries already cached. An empty list skips the loop and runs action in the outer
        // else branch.
        while (beginPos < infoList.Count && tempDic.ContainsKey(infoList[beginPos].videoTypeId))
        {
            beginPos++;
            // When skipping reaches the end, the wait window is closed and the else branch below
            // runs action. For example, two entries that are both cached give beginPos 2.
            if (beginPos == infoList.Count)
            {
                UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
                break;
            }
        }

        if (beginPos < infoList.Count)
        {
            // yield suspends this step until the cover download finishes or fails.
            UnityEngine.WWW www = new UnityEngine.WWW(infoList[beginPos].videoTypeCover);
            yield return www;
            if (www != null && string.IsNullOrEmpty(www.error))
            {
                UnityEngine.Texture2D texture2D = www.texture;
                UnityEngine.Rect tempRect = new UnityEngine.Rect(0, 0, texture2D.width, texture2D.height);
                // The pivot is Vector2.one, the top-right corner, while LoadClassPic uses the
                // centre.
                UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(texture2D, tempRect, UnityEngine.Vector2.one);

                // Checked again after the wait, so that a duplicate id in the list, or another
                // chain filling the same dictionary, never makes Add throw on an existing key.
                if (!tempDic.ContainsKey(infoList[beginPos].videoTypeId))
                {
                    tempDic.Add(infoList[beginPos].videoTypeId, sprite);
                }

                if (obj != null)
                {
                    // obj is indexed in parallel with infoList, so it must be at least as
                    // long.
                    obj[beginPos].GetComponent<UnityEngine.UI.Image>().sprite = sprite;
                }

                beginPos++;
                if (beginPos < infoList.Count)
                {
                    // The next step is started before action is considered, so only the step that
                    // handles the last entry can run action. This step's www is disposed only when
                    // another step follows.
                    StartCoroutine(LoadTypePic(infoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }

                // With three entries, steps 0 and 1 each start the next step. Step 2 raises
                // beginPos to 3, equal to Count, so it runs action and closes the wait window.
                if (action != null && beginPos == infoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
                }
            }
            else
            {
                UnityEngine.Debug.LogError("NULL");
                // A failed download is skipped, so a cover that never loads does not stop the
                // chain; it stays out of tempDic.
                beginPos++;
                if (beginPos < infoList.Count)
                {
                    StartCoroutine(LoadTypePic(infoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }

                if (action != null && beginPos == infoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
                }
            }
        }
        else
        {
            // beginPos can only equal Count here, because the skip loop stops there.
            if (action != null && beginPos == infoList.Count)
            {
                action();
            }
        }
    }

    private System.Collections.IEnumerator LoadClassPic(System.Collections.Generic.List<VideoClassInfo> infoList, System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> tempDic, System.Collections.Generic.List<UnityEngine.GameObject> obj = null, System.Action action = null, int beginPos = 0)
    {
        // Unlike the type loader, every restart of this coroutine (one per entry) reopens
        // and resets the wait window.
        MusicGameNet.GetInstance().SetIsClose(false);
        GameInterface.GetInstance().OpenWaitWindow();
        GameInterface.GetInstance().ResetWaitWindow();


        // The same skip as in the type loader, keyed by videoClassId; it runs after the wait
        // window has been opened above.
        while (beginPos < infoList.Count && tempDic.ContainsKey(infoList[beginPos].videoClassId))
        {
            beginPos++;
            if (beginPos == infoList.Count)
            {
                UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
                break;
            }
        }

        if (beginPos < infoList.Count)
        {
            UnityEngine.WWW www = new UnityEngine.WWW(infoList[beginPos].videoClassCover);
            yield return www;

            if (www != null && string.IsNullOrEmpty(www.error))
            {
                UnityEngine.Texture2D texture2D = www.texture;
                UnityEngine.Rect tempRect = new UnityEngine.Rect(0, 0, texture2D.width, texture2D.height);
                UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(texture2D, tempRect, new UnityEngine.Vector2(0.5f, 0.5f));

                if (!tempDic.ContainsKey(infoList[beginPos].videoClassId))
                {
                    tempDic.Add(infoList[beginPos].videoClassId, sprite);
                }

                if (obj != null)
                {
                    // As in the type loader, obj is indexed in parallel with infoList and must be
                    // at least as long.
                    obj[beginPos].GetComponent<UnityEngine.UI.Image>().sprite = sprite;
                }

                beginPos++;
                if (beginPos < infoList.Count)
                {
                    StartCoroutine(LoadClassPic(infoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }

                if (action != null && beginPos == infoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
                }
            }
            else
            {
                UnityEngine.Debug.LogError("NULL");
                // A failed class cover is skipped the same way and stays out of tempDic, so a
                // later call will try it again.
                beginPos++;
                if (beginPos < infoList.Count)
                {
                    StartCoroutine(LoadClassPic(infoList, tempDic, obj, action, beginPos));
                    www.Dispose();
                }

                if (action != null && beginPos == infoList.Count)
                {
                    action();
                    UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
                }
            }
        }
        else
        {
            // An empty list closes the wait window opened above, as the all-cached loop does.
            UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
            if (action != null && beginPos == infoList.Count)
            {
                action();
            }
        }
    }
}
