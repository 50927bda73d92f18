/*
 * Drives the grade-test window for the currently chosen course. On enable it either reuses the
 * exam info and grade results cached on GameManager by course id, or fetches exam info and then
 * results from the server. ShowGrades marks passed levels and selects the first level and first
 * category, and those toggle changes load that level's songs through ChangeAction. Dispatcher
 * messages can later mark a song or a level as passed while the window is open.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GradeTestWindow : BaseUIWindow
{
    private GameManager manager;
    private Transform baseAndsong;
    private Transform gradeGrid;
    private Transform windowGrid;
    private Transform modeBtn;
    private Transform speed;
    private Transform window;
    private Scrollbar gradeBar;
    private GameObject back;
    private GameObject explain;
    private GameObject ExplainImage;
    private GameObject close;
    private Image title;
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.GradeTestWindow, "PassSong", ChangeSongPass);
        MsgDispatcher.RegisterEvent(this, WindowName.GradeTestWindow, "PassLevel", ChangeLevelPass);
        manager = Singleton<GameManager>.Instance;
        Init();
        // screenRatio is only set for the 160 and 177 ratios at startup, so the back button is
        // shifted only on 1080-class screens.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    /// <summary>
    /// The dispatcher passes an object array, and a first element of any type other than string
    /// throws InvalidCastException here; ChangeLevelPass likewise needs an int.
    /// </summary>
    private void ChangeSongPass(object[] obj)
    {
        PassSong((string)obj[0]);
    }

    private void ChangeLevelPass(object[] obj)
    {
        PassLevel((int)obj[0]);
    }

    void Init()
    {
        baseAndsong = transform.Find("baseAndsong");
        gradeGrid = transform.Find("grade/grid");
        window = transform.Find("window");
        windowGrid = transform.Find("window/grid");
        modeBtn = transform.Find("ModeBtn");
        speed = transform.Find("speed");
        gradeBar = transform.Find("grade/bar").GetComponent<Scrollbar>();
        title = transform.Find("bg/title").GetComponent<Image>();
        // A missing sprite loads as null, which Unity treats as false, so the title keeps its
        // current image.
        if (Resources.Load<Sprite>("Image/Title/" + manager.chooseSongInfo.courseId))
        {
            title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.chooseSongInfo.courseId);

        }

        back = transform.Find("back").gameObject;
        explain = transform.Find("Explain").gameObject;
        ExplainImage = transform.Find("ExplainImage").gameObject;
        close = transform.Find("ExplainImage/close").gameObject;


        // Listeners react only to a toggle turning on, so clearing toggles never triggers a song
        // load.
        for (int i = 0; i < baseAndsong.childCount; i++)
        {
            baseAndsong.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    ChangeAction();
                }
            });
        }
        for (int i = 0; i < gradeGrid.childCount; i++)
        {
            gradeGrid.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    ChangeAction();
                }
            });
        }

    }



    private void OnEnable()
    {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.GradeTestWindow;
        // When both caches exist, the UI is rebuilt only if isReset was set; otherwise it stays as
        // it was when the window was last hidden.
        if (manager.examInfo.ContainsKey(manager.chooseSongInfo.courseId)
            && manager.gradeInfo.ContainsKey(manager.chooseSongInfo.courseId))
        {
            if (manager.isReset)
            {
                ShowGrades();

            }
        }
        else
        {
            MusicGameNet.GetInstance().GetExamInfo(manager.chooseSongInfo.courseId, ExamInfoServer);

        }
    }

    void ExamInfoServer(JsonData data)
    {

        // Categories are matched by exact type-name text; entries with other names are ignored,
        // and a later entry with the same name overwrites an earlier one.
        ProxyExamInfo proxyExamInfo = new ProxyExamInfo();
        JsonData examData = data["examInfo"];
        List<ExamInfo> examInfo = JsonMapper.ToObject<List<ExamInfo>>(examData.ToJson());
        for (int i = 0; i < examInfo.Count; i++)
        {
            if (examInfo[i].examTypeName == "基本功")
            {
                proxyExamInfo.baseInfo = examInfo[i];
            }
            if (examInfo[i].examTypeName == "曲目练习")
            {
                proxyExamInfo.songInfo = examInfo[i];
            }
        }
        // A second response for this course (the window enabled again before results arrived, or
        // after a failed results request) replaces the cached entry.
        manager.examInfo[manager.chooseSongInfo.courseId] = proxyExamInfo;
        // Results are requested only after exam info is stored, so ShowGrades always sees both.
        MusicGameNet.GetInstance().GetGradeQuery(manager.chooseSongInfo.courseId, GradeInfoServer);
    }

    void GradeInfoServer(JsonData data)
    {
        JsonData gradeData = data["userGradeInfo"];
        List<GradeInfo> gradeInfo = JsonMapper.ToObject<List<GradeInfo>>(gradeData.ToJson());
        manager.gradeInfo[manager.chooseSongInfo.courseId] = gradeInfo;
        ShowGrades();

    }

    void ShowGrades()
    {
        for (int i = 0; i < modeBtn.childCount; i++)
        {
            modeBtn.GetChild(i).Find("shadow").gameObject.Hide();
            modeBtn.GetChild(i).GetComponent<Toggle>().interactable = true;
            modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        // The i-th result entry maps to the i-th level toggle, so the list must have at least as
        // many entries as toggles. isPass is text parsed with bool.Parse, which accepts "true" or
        // "false" in any case and throws on anything else.
        for (int i = 0; i < gradeGrid.childCount; i++)
        {
            if (bool.Parse(manager.gradeInfo[manager.chooseSongInfo.courseId][i].isPass))
            {
                gradeGrid.GetChild(i).Find("win").gameObject.Show();
            }
            else
            {
                gradeGrid.GetChild(i).Find("win").gameObject.Hide();
            }
        }
        // Each of these toggles that actually changes to on fires ChangeAction, so the base
        // category songs for level 0 are loaded.
        gradeGrid.GetChild(0).GetComponent<Toggle>().isOn = true;
        baseAndsong.GetChild(0).GetComponent<Toggle>().isOn = true;
        gradeBar.value = 1f;

        if (Resources.Load<Sprite>("Image/Title/" + manager.chooseSongInfo.courseId))
        {
            title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.chooseSongInfo.courseId);

        }
    }

    /// <summary>
    /// For each level toggle that is on, the first category toggle that is on decides the source:
    /// index 0 reads baseInfo and any higher index reads songInfo. For example, level 2 with
    /// category 1 uses songInfo.examLevelInfo[2].examLevelId. The break only leaves the inner loop,
    /// so each level toggle that is on triggers its own load.
    /// </summary>
    void ChangeAction()
    {
        for (int i = 0; i < gradeGrid.childCount; i++)
        {
            for (int k = 0; k < baseAndsong.childCount; k++)
            {
                if (gradeGrid.GetChild(i).GetComponent<Toggle>().isOn && baseAndsong.GetChild(k).GetComponent<Toggle>().isOn)
                {
                    if (k > 0)
                    {
                        if (manager.examInfo.ContainsKey(manager.chooseSongInfo.courseId))
                        {
                            int examLevelId = manager.examInfo[manager.chooseSongInfo.courseId].songInfo.examLevelInfo[i].examLevelId;
                            manager.SetChooseSongInfo((int)ChooseSongType.grade, examLevelId);
                            GetSongManager.GetInstance().GetSong(window, "gradeEle", modeBtn, speed, 0);
                        }
                    }
                    else
                    {
                        if (manager.examInfo.ContainsKey(manager.chooseSongInfo.courseId))
                        {
                            int examLevelId = manager.examInfo[manager.chooseSongInfo.courseId].baseInfo.examLevelInfo[i].examLevelId;
                            manager.SetChooseSongInfo((int)ChooseSongType.grade, examLevelId);
                            GetSongManager.GetInstance().GetSong(window, "gradeEle", modeBtn, speed, 0);
                        }
                    }

                    break;
                }

            }
        }
    }
    void Start()
    {
        // Turning the toggles off does not reload songs. Setting isReset makes the next OnEnable
        // redraw from the cached data.
        RegisterEventClick(back, (go) =>
        {
            OpenUIWindow(WindowName.LessonWindow.ToString());
            for (int i = 0; i < gradeGrid.childCount; i++)
            {
                gradeGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
            for (int i = 0; i < baseAndsong.childCount; i++)
            {
                baseAndsong.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
            manager.isReset = true;
        }, false);

        RegisterEventClick(explain, (go) =>
        {
            ExplainImage.Show();
        }, true);

        RegisterEventClick(close, (go) =>
        {
            ExplainImage.Hide();
        }, true);

    }
    /// <summary>
    /// Every window grid child whose GameObject name equals the song name gets its pass mark shown.
    /// </summary>
    void PassSong(string songName)
    {
        for (int i = 0; i < windowGrid.childCount; i++)
        {
            if (windowGrid.GetChild(i).name == songName)
            {
                windowGrid.GetChild(i).Find("pass").gameObject.Show();
            }
        }

    }
    /// <summary>
    /// The level index is used directly as a child index, so a value outside the grid's range
    /// throws.
    /// </summary>
    void PassLevel(int gradeLevel)
    {
        gradeGrid.GetChild(gradeLevel).Find("win").gameObject.Show();
    }
    private void OnDisable()
    {
        for (int i = 0; i < modeBtn.childCount; i++)
        {
            modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        ExplainImage.Hide();
    }
    /// <summary>
    /// Unlike the back handler, this clears the toggles without setting isReset.
    /// </summary>
    public override void ResetWindow()
    {
        ExplainImage.Hide();
        for (int i = 0; i < gradeGrid.childCount; i++)
        {
            gradeGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        for (int i = 0; i < baseAndsong.childCount; i++)
        {
            baseAndsong.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }
}
