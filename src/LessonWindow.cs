/*
 * Lesson selection screen with two toggle rows: the top row lists the lessons of the chosen level,
 * and picking one fills the content row with that lesson's courses. Course lists come from
 * GameManager.courseInfoDic, which maps a parent id to its courses keyed by courseId. When a
 * lesson is not cached yet, they come from the server through MusicGameNet, and CourseInfoServer
 * caches and shows them. Buttons are prefab clones named by their course id, which the click
 * handlers parse back. Picking a course records it through SetChooseSongInfo, and ThreeClick then
 * opens a window chosen by the course name.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LessonWindow : BaseUIWindow
{
    /// <summary>
    /// Class type whose buttons are currently built; -1 forces a rebuild on the first enable.
    /// </summary>
    private int currentClassTypeId = -1;//-1即默认界面
    /// <summary>
    /// Last lesson picked in the top row. The lesson click handler sets it, and OnEnable compares
    /// it.
    /// </summary>
    private int currentLessonId = -1;

    private GameManager gameManager;
    private GameObject btn_back;
    private GameObject btnToggle;
    private GameObject content;
    private GameObject funBg;
    private GameObject magBg;

    private GameObject firstChild;
    private void Awake()
    {
        gameManager = Singleton<GameManager>.Instance;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        btn_back = transform.Find("Btn_Back").gameObject;
        btnToggle = transform.Find("BtnToggle").gameObject;
        // Toggles in each row join their parent's ToggleGroup (see CreateCourseBtn), so only one
        // lesson and one course are on at a time.
        btnToggle.AddComponent<ToggleGroup>();
        content = transform.Find("BtnWindow/content").gameObject;
        funBg = transform.Find("FunBg").gameObject;
        magBg = transform.Find("MagBg").gameObject;
        if (content.GetComponent<ToggleGroup>() == null)
        {
            content.AddComponent<ToggleGroup>();
        }

        // Registers the back button once; it returns to MainWindow.
        BackClick();


        // 适应mac修改 暂时修改
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }
    private void OnEnable()
    {
        firstChild = null;
        // Buttons are rebuilt only when the chosen class type or lesson differs from what was
        // built last; otherwise the existing rows stay as they were.
        if (currentClassTypeId != gameManager.chooseSongInfo.classTypeId || currentLessonId != gameManager.chooseSongInfo.lessonId)
        {
            for (int i = 0; i < btnToggle.transform.childCount; i++)
            {
                Destroy(btnToggle.transform.GetChild(i).gameObject);
            }
            currentClassTypeId = gameManager.chooseSongInfo.classTypeId;
            // Class type 102 shows the MagBg background; every other type shows FunBg.
            if (gameManager.chooseSongInfo.classTypeId == 102)
            {
                magBg.Show();
                funBg.Hide();
            }
            else
            {
                magBg.Hide();
                funBg.Show();
            }
            InitButton();
        }

    }
    void InitButton()
    {
        // Lessons are looked up by the chosen levelId; the indexer throws if that level has no
        // entry.
        Dictionary<int, CourseInfo> dic = gameManager.courseInfoDic[gameManager.chooseSongInfo.levelId];
        if (dic.Count == 0)
        {
            return;
        }
        int index = 0;
        foreach (CourseInfo lesson in dic.Values)
        {
            index++;
            // Runs when a lesson toggle turns on. It clears the content row and refills it from
            // the cache or from the server.
            GameObject btn = CreateCourseBtn(lesson, btnToggle.transform, delegate (GameObject go)
            {
                for (int i = 0; i < content.transform.childCount; i++)
                {
                    Destroy(content.transform.GetChild(i).gameObject);
                }
                // Button names are the course ids set in CreateCourseBtn, so parsing the name
                // recovers the lesson id.
                int lessonId = int.Parse(go.name);
                // Stores the lesson in chooseSongInfo, which ThreeClick and CourseInfoServer read
                // back later.
                gameManager.SetChooseSongInfo(2, lessonId);
                currentLessonId = lessonId;
                if (gameManager.courseInfoDic.ContainsKey(lessonId))
                {
                    Dictionary<int, CourseInfo> tempDic = gameManager.courseInfoDic[lessonId];

                    // Layout depends on the course count. With 2 courses the row is centered with
                    // 100 spacing; with 3 or more it is pivoted on its left edge with 35 spacing.
                    if (tempDic.Count < 3)
                    {
                        content.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                        content.GetComponent<GridLayoutGroup>().spacing = new Vector2(100, 0);
                    }
                    else
                    {
                        content.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
                        content.GetComponent<GridLayoutGroup>().spacing = new Vector2(35, 0);
                    }

                    foreach (CourseInfo course in tempDic.Values)
                    {
                        CreateCourseBtn(course, content.transform, delegate (GameObject courseBtn)
                        {
                            ThreeClick(courseBtn);
                        });
                    }
                }
                else
                {
                    // Uncached lessons are fetched. The lesson id is captured so the reply can be
                    // compared with the lesson chosen when it arrives.
                    MusicGameNet.GetInstance().GetCourseInfo(lessonId, (data) => CourseInfoServer(data, lessonId));
                }
            });
            if (index == 1)
            {
                firstChild = btn;
            }
        }
        // Reached when the first clone came back null because its asset was not found; the first
        // existing child is used instead.
        if (firstChild == null)
        {
            firstChild = btnToggle.transform.GetChild(0).gameObject;
        }
        // Turning the toggle on runs its onValueChanged listener if it was off, which builds the
        // content row for the first lesson.
        firstChild.GetComponent<Toggle>().isOn = true;  //默认选中第一个
    }

    private void BackClick()
    {
        RegisterEventClick("Btn_Back", delegate (GameObject go)
        {
            OpenUIWindow(WindowName.MainWindow.ToString());
        }, false);

    }
    /// <summary>
    /// Handles the server reply for one lesson's courses. Only code "200" with message "success" is
    /// used. An empty course list is neither cached nor shown, so a later click asks the server
    /// again.
    /// </summary>
    public void CourseInfoServer(JsonData data, int lessonId)
    {
        string tempCode = data["code"].ToString();
        string tempMsg = data["message"].ToString();
        if (tempCode == "200" && tempMsg == "success")
        {
            JsonData tempResult = data["courseInfo"];
            List<CourseInfo> courseInfoList = JsonMapper.ToObject<List<CourseInfo>>(tempResult.ToJson());

            if (courseInfoList.Count > 0)
            {
                Dictionary<int, CourseInfo> tempDic = new Dictionary<int, CourseInfo>();
                for (int i = 0; i < courseInfoList.Count; i++)
                {
                    // Keyed by courseId; a repeated courseId in the reply makes Add throw.
                    tempDic.Add(courseInfoList[i].courseId, courseInfoList[i]);
                }
                // Cached under the lesson the request was for. If the user switched lessons in the
                // meantime, the content is left to the lesson chosen now. Add throws if that key
                // already exists.
                gameManager.courseInfoDic.Add(lessonId, tempDic);
                if (lessonId != gameManager.chooseSongInfo.lessonId)
                {
                    return;
                }
                // Same layout rule as the cached branch: fewer than 3 courses are centered,
                // otherwise the row is pivoted on its left edge.
                if (tempDic.Count < 3)
                {
                    content.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                    content.GetComponent<GridLayoutGroup>().spacing = new Vector2(100, 0);
                }
                else
                {
                    content.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
                    content.GetComponent<GridLayoutGroup>().spacing = new Vector2(35, 0);
                }
                foreach (CourseInfo course in tempDic.Values)
                {
                    CreateCourseBtn(course, content.transform, delegate (GameObject go)
                    {
                        ThreeClick(go);
                    });
                }
            }

        }
    }
    /// <summary>
    /// Selects a course from its button and opens the window matching its name.
    /// </summary>
    private void ThreeClick(GameObject obj)
    {
        int courseId = int.Parse(obj.name);
        gameManager.SetChooseSongInfo(3, courseId);
        // Reads back the lesson and course just stored, so the lesson's courses must already be in
        // courseInfoDic.
        CourseInfo tempInfo = gameManager.courseInfoDic[gameManager.chooseSongInfo.lessonId][gameManager.chooseSongInfo.courseId];
        // Names containing "课程" or "教程" open CourseWindow, and names containing "考级" open
        // GradeTestWindow. Any other name opens nothing.
        if (tempInfo.courseName.IndexOf("课程") > -1 || tempInfo.courseName.IndexOf("教程") > -1)
        {
            OpenUIWindow(WindowName.CourseWindow.ToString());
        }
        else if (tempInfo.courseName.IndexOf("考级") > -1)
        {
            OpenUIWindow(WindowName.GradeTestWindow.ToString());
        }
    }

    /// <summary>
    /// Clones the button prefab for a course under par and wires its toggle. It returns null, with
    /// nothing attached, when no asset exists for that courseId.
    /// </summary>
    private GameObject CreateCourseBtn(CourseInfo course, Transform par, EventTriggerListener.VoidDelegate action)
    {
        GameObject clone = ResourceLoadManager.GetInstance().LoadAssetOfResource("androidbuttonlist/" + course.courseId);
        if (clone != null)
        {
            clone.name = course.courseId.ToString();
            clone.transform.parent = par;
            clone.transform.localScale = Vector3.one;
            // State 2 shows the lock and disables the toggle, but releasing the button still
            // stores the course id in tempCourseId and opens LessonTipWindow, which picks its
            // image from it. State 3 is locked with no tip; other states stay selectable.
            if (course.courseState == 2)
            {
                clone.transform.Find("lock").gameObject.SetActive(true);
                clone.GetComponent<Toggle>().interactable = false;
                EventTriggerListener.Get(clone).SetScaleChange(false).onUp = delegate (GameObject go)
                {
                    gameManager.tempCourseId = course.courseId;
                    OpenUIWindow(WindowName.LessonTipWindow.ToString());
                };
            }
            else if (course.courseState == 3)
            {
                clone.transform.Find("lock").gameObject.SetActive(true);
                clone.GetComponent<Toggle>().interactable = false;
            }
            clone.GetComponent<Toggle>().group = par.GetComponent<ToggleGroup>();
            // Only a toggle turning on calls action, so the toggle switched off when another in
            // its group is picked does nothing.
            clone.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    action(clone);
                }
            });
        }
        return clone;
    }
}
