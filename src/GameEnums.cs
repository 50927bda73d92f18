/// <summary>
/// Game-wide integer enums and two callback delegates: animation and asset bundle ids, drum pads,
/// game modes and scenes, note and rest lengths, network message codes, and tip and window names.
/// Several enums give two names the same value, and some start above zero, so a zero default is not
/// always a named member.
/// </summary>
public enum AnimationName : int {
    /// <summary>
    /// Each theme lists its drum pads in DrumSignal order, CRASH through CRASH2, and Fruit and
    /// Animal then add four star booms; Animal starts at 13 and Hand at 46, so Animal_SNARE = 13 +
    /// SNARE 2 = 15.
    /// </summary>
    Fruit_CRASH = 0,
    Fruit_HIHAT = 1,
    Fruit_SNARE = 2,
    Fruit_KICK = 3,
    Fruit_TOM1 = 4,
    Fruit_TOM2 = 5,
    Fruit_TOM3 = 6,
    Fruit_RIDE = 7,
    Fruit_CRASH2 = 8,
    Fruit_StarBoom1 = 9,
    Fruit_StarBoom2 = 10,
    Fruit_StarBoom3 = 11,
    Fruit_StarBoom4 = 12,
    Animal_CRASH = 13,
    Animal_HIHAT = 14,
    Animal_SNARE = 15,
    Animal_KICK = 16,
    Animal_TOM1 = 17,
    Animal_TOM2 = 18,
    Animal_TOM3 = 19,
    Animal_RIDE = 20,
    Animal_CRASH2 = 21,
    Animal_StarBoom1 = 22,
    Animal_StarBoom2 = 23,
    Animal_StarBoom3 = 24,
    Animal_StarBoom4 = 25,
    Num_Boom1 = 26,
    Num_Boom2 = 27,
    Num_Boom3 = 28,
    Num_Boom4 = 29,
    Num_Boom5 = 30,
    Num_Boom6 = 31,
    OverStar1 = 32,
    /// <summary>
    /// Alias of OverStar1 (both 32); converting 32 back to a name may give either.
    /// </summary>
    StarOver32 = 32,
    OverStar2 = 33,
    OverStar3 = 34,
    OverStar4 = 35,
    OverStar5 = 36,
    BookBgAnim = 37,
    BookFlash = 38,
    MissionWin = 39,
    MissionLose = 40,
    MissionGift = 41,
    BirdFly = 42,
    SunMove = 43,
    ClickDrum = 44,
    ClickDrum1 = 45,
    Hand_CRASH = 46,
    Hand_HIHAT = 47,
    Hand_SNARE = 48,
    Hand_KICK = 49,
    Hand_TOM1 = 50,
    Hand_TOM2 = 51,
    Hand_TOM3 = 52,
    Hand_RIDE = 53,
    Hand_CRASH2 = 54,
}

public enum AssetBundleName : int {
    androidanimalhitanim = 0,
    androidfruithitanim = 1,
    androidoverstar = 2,
    androidbookbg = 3,
    androidstarboom = 4,
    androidipa = 5,
    androidmissionwin = 6,
    androidmissionlose = 7,
    androidmissiongift = 8,
    androidwindow = 9,
    androiddan = 10,
    androidbirdfly = 11,
    androidsunmove = 12,
    androidhandhit = 13,
}

public enum AssetType : int {
    GameObject = 0,
    Animation = 1,
    NormalPicture = 2,
}

internal enum BookPos : int {
    Init = 0,
    Jun = 1,
    Sen = 2,
    High = 3,
}

public enum ChooseMode : int {
    zero = 0,
    one = 1,
    two = 2,
    three = 3,
    four = 4,
}

public enum CollectTip : int {
    CollectSuccess = 0,
    CollectFailed = 1,
    CancelSuccess = 2,
    CancelFiled = 3,
    TooOften = 4,
}

public enum ConnectType : int {
    ip = 0,
    domainName = 1,
}

public enum DrumSignal : int {
    /// <summary>
    /// None is -1, so a default DrumSignal is CRASH (0), not None; pads 0–8 match the order of the
    /// AnimationName theme groups.
    /// </summary>
    None = -1,
    CRASH = 0,
    HIHAT = 1,
    SNARE = 2,
    KICK = 3,
    TOM1 = 4,
    TOM2 = 5,
    TOM3 = 6,
    RIDE = 7,
    CRASH2 = 8,
    OPENHIHAT = 9,
    CLOSEHIHAT = 10,
}

public enum EGameMode : int {
    /// <summary>
    /// Values skip 0 and 5, so default(EGameMode) has no name; None is 7 rather than 0.
    /// </summary>
    Video = 1,
    FruitMode = 2,
    ProMode = 3,
    AnimalMode = 4,
    HandMode = 6,
    None = 7,
}

public enum EGameScene : int {
    Start = 0,
    Login = 1,
    Game = 2,
}

public enum EMidiState : int {
    Stop = 0,
    Play = 1,
    Pause = 2,
    /// <summary>
    /// Alias of Stop (both 0), so a stored value cannot tell ClosePlay from Stop.
    /// </summary>
    ClosePlay = 0,
}

public enum InternetType : int {
    wifi = 0,
    Data = 1,
}

public enum LoadAssetType : int {
    /// <summary>
    /// Numbered from 0, while LoadType starts at 1 (resources 1), so casting between the two enums
    /// shifts the meaning.
    /// </summary>
    resourse = 0,
    assetbundle = 1,
}

public enum LoadType : int {
    resources = 1,
    assetbundle = 2,
}

public enum NoteCommand : int {
    /// <summary>
    /// Each value is the MIDI status high nibble minus 8: NoteOn 144 is 0x90, and (144 &gt;&gt; 4)
    /// - 8 = 1.
    /// </summary>
    NoteOff = 0,
    NoteOn = 1,
    PolyTouch = 2,
    Control = 3,
    Program = 4,
    Pressure = 5,
    Bend = 6,
}

public enum NoteType : int {
    None = 0,
    /// <summary>
    /// Plain lengths use the note's divisor (4 for a quarter); EighthNoteDot appends a 1 to 8,
    /// giving 81, and tuplets use their count, so the values are not all powers of two.
    /// </summary>
    WholeNote = 1,
    HalfNote = 2,
    QuarterNote = 4,
    EighthNote = 8,
    EighthNoteDot = 81,
    SixteenthNote = 16,
    ThirtySecondNote = 32,
    BigTriplet = 13,
    Triplet = 3,
    Quintuplet = 5,
    Sextuplet = 6,
    Septulet = 7,
}

internal enum NumType : int {
    one = 0,
    five = 1,
    ten = 2,
}

/// <summary>
/// Same members and values as NumType, but a distinct type, so converting between them needs a
/// cast.
/// </summary>
internal enum NumberType : int {
    one = 0,
    five = 1,
    ten = 2,
}

public delegate void OnComplete();

public delegate void PreacherFunction(object param);

public enum ReceiveMgsEnum : int {
    /// <summary>
    /// Sits at 10000, apart from the consecutive codes 0–16; a zero value reads as heartBeat.
    /// </summary>
    relpyInfo = 10000,
    heartBeat = 0,
    studentClassState = 1,
    studentClassScore = 2,
    classSongInfo = 3,
    startGame = 4,
    endGame = 5,
    endGameExp = 6,
    endClass = 7,
    kickOutClass = 8,
    studentOut = 9,
    socketExp = 10,
    studentSongState = 11,
    connectTimeOut = 12,
    pauseGame = 13,
    continueGame = 14,
    abSongInfo = 15,
    abEnd = 16,
}

public enum RestType : int {
    None = 0,
    WholeRest = 1,
    HalfRest = 2,
    QuarterRest = 4,
    /// <summary>
    /// Dotted rests append a 1 to the plain value: 4 becomes 41, and 16 becomes 161.
    /// </summary>
    QuarterRestDot = 41,
    EighthRest = 8,
    EighthRestDot = 81,
    SixteenthRest = 16,
    SixteenthRestDot = 161,
    ThirtySecondRest = 32,
    ThirtySecondRestDot = 321,
}

public enum ResultType : int {
    dowanload = 0,
    error = 1,
}

public enum ScreenRatio : int {
    none = 0,
    ratio1080 = 1,
    ratio1200 = 2,
    /// <summary>
    /// Alias of none (both 0), so 0 may print as either name.
    /// </summary>
    tenswo = 0,
}

public enum SendMgsEnum : int {
    /// <summary>
    /// Matches ReceiveMgsEnum.relpyInfo at 10000; here the zero value is none.
    /// </summary>
    relpyInfo = 10000,
    none = 0,
    uploadClassScore = 1,
    socketClassInfo = 2,
    upClassSongInfo = 3,
    prepareOk = 4,
    quitClassRoom = 5,
    addOrRemoveStudent = 6,
    startClass = 7,
    songTimeOut = 8,
}

public enum SetVoice : int {
    /// <summary>
    /// Starts at 1, so a default SetVoice or StartOrPause (0) is not a named member.
    /// </summary>
    open = 1,
    close = 2,
}

public enum StartOrPause : int {
    start = 1,
    pause = 2,
}

public enum TipName : int {
    accountError = 0,
    accountExp = 1,
    deviceClose = 2,
    deviceNotActive = 3,
    deviceNotAdd = 4,
    deviceTimeout = 5,
    internetExp = 6,
    lessMoney = 7,
    organizationError = 8,
    otherLogin = 9,
    requestTimeout = 10,
    serverExp = 11,
    specialAccount = 12,
    teacherAccount = 13,
    classTips = 14,
    coin = 15,
    gold = 16,
    register = 17,
    active = 18,
    formalStudent = 19,
    success = 20,
    faile = 21,
}

public enum TipStyle : int {
    none = 0,
    kick = 1,
    noCoin = 2,
    scatterd = 3,
    abNormal = 4,
    exit = 5,
    socketExp = 6,
    connectTimeOut = 7,
    /// <summary>
    /// Second name for 0 besides none; the two names differ only in case.
    /// </summary>
    None = 0,
}

public enum UIWindowLucenyType : int {
    Lucency = 0,
    Translucence = 1,
    ImPenetrable = 2,
    Pentrate = 3,
}

public enum UIWindowShowMode : int {
    Normal = 0,
    ReverseChange = 1,
    HideOther = 2,
}

public enum UIWindowType : int {
    Normal = 0,
    Fixed = 1,
    PopUp = 2,
}

public enum VipTipsName : int {
    buyVip = 0,
    remainTime = 1,
    limitUse = 2,
}

public enum WindowName : int {
    /// <summary>
    /// Numbered consecutively from 0 to 51 in declaration order.
    /// </summary>
    BeginAnimationWindow = 0,
    DemoWindow = 1,
    StartWindow = 2,
    MainWindow = 3,
    LoadingWindow = 4,
    FruitGameWindow = 5,
    AnimalGameWindow = 6,
    ProGameWindow = 7,
    GameOverWindow = 8,
    PauseWindow = 9,
    GradeTestWindow = 10,
    CourseWindow = 11,
    CollectTipWindow = 12,
    SearchWindow = 13,
    PersonalWindow = 14,
    MissionHeadWindow = 15,
    ConfirmConditionWindow = 16,
    ConfirmEndWindow = 17,
    LoginWindow = 18,
    StudyRecordWindow = 19,
    NoticeWindow = 20,
    ResultListWindow = 21,
    MyResultWindow = 22,
    CertificateWindow = 23,
    MagicLibraryWindow = 24,
    LessonWindow = 25,
    VideoWindow = 26,
    ConfirmWindow = 27,
    ConfirmRecordWindow = 28,
    ConfirmRoleWindow = 29,
    LoadDataTipWindow = 30,
    TipsWindow = 31,
    ConfirmPrizeWindow = 32,
    ConfirmRuleWindow = 33,
    LessonTipWindow = 34,
    VipTipsWindow = 35,
    JoinClassRoomWindow = 36,
    ClassRoomWindow = 37,
    ClassRoomRecordWindow = 38,
    ClassRoomRecordDetailWindow = 39,
    OneMoreEndWindow = 40,
    OneMoreTipWindow = 41,
    HomeworkWindow = 42,
    HomeWorkSongWindow = 43,
    HomeworkStartWindow = 44,
    HomeworkDetailWindow = 45,
    HomeworkEndWindow = 46,
    ABWindow = 47,
    ABShowInfoWindow = 48,
    VideoClassWindow = 49,
    VideoListWindow = 50,
    HandGameWindow = 51,
}
