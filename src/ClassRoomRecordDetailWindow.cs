/*
 * Shows the per-song results of one past class as a paged list that grows as the user drags to its
 * end. OnEnable resets to page 1 and asks MusicGameNet for that page. It uses the class number
 * that the record list window stored on GameManager.classrecordInfo. ClassRoomDetail then appends
 * one row per song to the grid and advances page. Start's drag-end handler fetches the next page
 * only while the scrollbar sits at 0 and page has not passed sumPage. OnDisable destroys the rows
 * so each opening starts from an empty grid.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassRoomRecordDetailWindow : BaseUIWindow
{
    private GameObject window;
    private GameObject grid;
    private GameObject scrollbar;
    private GameObject back;
    /// <summary>
    /// Total page count from the last successful response; it is 0 until the first one arrives, so
    /// a drag before then requests nothing.
    /// </summary>
    private int sumPage;
    /// <summary>
    /// Next page to request; it advances only after a response whose currentPage is at least this
    /// value has been rendered.
    /// </summary>
    private int page = 1;
    /// <summary>
    /// Page number the server reports in the latest response, compared against page to decide
    /// whether to render it.
    /// </summary>
    private int getPage;
    // Use this for initialization

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        back = transform.Find("Back").gameObject;
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        page = 1;
        MusicGameNet.GetInstance().GetClassRoomDetail(page, Singleton<GameManager>.Instance.classrecordInfo.classNumber, ClassRoomDetail);
        // Value 1 is the end opposite to 0, which the drag handler treats as having reached the
        // last loaded row.
        scrollbar.GetComponent<Scrollbar>().value = 1;
    }

    void Start()
    {
        RegisterEventClick("Back", (go) =>
        {
            OpenUIWindow(WindowName.ClassRoomRecordWindow.ToString());
        }, false);
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (go) =>
        {
            // Trace with sumPage 2: after page 1 renders, page is 2, so one drag at the end loads
            // page 2. Page then becomes 3, and further drags request nothing.
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page <= sumPage)
            {
                MusicGameNet.GetInstance().GetClassRoomDetail(page, Singleton<GameManager>.Instance.classrecordInfo.classNumber, ClassRoomDetail);
            }
        };
    }

    private void ClassRoomDetail(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData list = data["classRoomDetail"];
            sumPage = int.Parse(data["sumPage"].ToString());
            getPage = int.Parse(data["currentPage"].ToString());
            // A response for a lower page than expected, e.g. currentPage 1 while page is 2, is
            // dropped so its rows are not appended twice.
            if (page <= getPage)
            {
                // GameManager.roomDetailInfo is overwritten with this page's songs only; it does
                // not accumulate across pages.
                Singleton<GameManager>.Instance.roomDetailInfo = JsonMapper.ToObject<List<ClassRoomDetailInfo>>(list.ToJson());
                if (Singleton<GameManager>.Instance.roomDetailInfo.Count > 0)
                {
                    for (int i = 0; i < Singleton<GameManager>.Instance.roomDetailInfo.Count; i++)
                    {
                        ClassRoomDetailInfo info = Singleton<GameManager>.Instance.roomDetailInfo[i];
                        GameObject prefab = Resources.Load<GameObject>("PrefabData/classDetailRecordData");
                        if (prefab != null)
                        {
                            GameObject data_go = GameObject.Instantiate(prefab, grid.transform);
                            data_go.transform.Find("songName").GetComponent<Text>().text = info.songName;
                            // classTime is expected to hold a '-'. For example "08:00-09:00" ends
                            // up as three lines "08:00", "至", "09:00". Any '/' already inside
                            // either part also becomes a line break.
                            string[] time = info.classTime.Split('-');
                            string total_time = time[0] + "/至/" + time[1];
                            data_go.transform.Find("time").GetComponent<Text>().text = total_time.Replace("/", "\n");
                            data_go.transform.Find("teacherScore").GetComponent<Text>().text = info.teacherName + "：" + info.score + "分";
                            Transform score_parents = data_go.transform.Find("studentScore").transform;
                            List<StudentInfo> infos = info.studentInfo;
                            if (infos.Count > 0)
                            {
                                // Bubble sort ordering students by the integer before the first
                                // '/' in score, highest first. For example "72/100" followed by
                                // "90/100" are swapped so 90 comes first. Each score must begin
                                // with an integer for int.Parse.
                                for (int q = 0; q < infos.Count - 1; q++)
                                {
                                    for (int w = 0; w < infos.Count - 1 - q; w++)
                                    {
                                        string[] score = infos[w].score.Split('/');
                                        string[] nextScore = infos[w + 1].score.Split('/');
                                        if (int.Parse(score[0]) < int.Parse(nextScore[0]))
                                        {
                                            StudentInfo temp = infos[w];
                                            infos[w] = infos[w + 1];
                                            infos[w + 1] = temp;
                                        }
                                    }
                                }
                                // The j-th sorted student writes into the j-th child of
                                // studentScore, so the prefab needs at least as many children as
                                // there are students.
                                for (int j = 0; j < infos.Count; j++)
                                {
                                    // States 0 to 5 all produce the same "name：score分" text; any
                                    // other state leaves that child's text as the prefab had it.
                                    switch (infos[j].state)
                                    {
                                        case 0:
                                            score_parents.GetChild(j).GetComponent<Text>().text = infos[j].name + "：" + infos[j].score + "分";
                                            break;
                                        case 1:
                                            score_parents.GetChild(j).GetComponent<Text>().text = infos[j].name + "：" + infos[j].score + "分";
                                            break;
                                        case 2:
                                            score_parents.GetChild(j).GetComponent<Text>().text = infos[j].name + "：" + infos[j].score + "分";
                                            break;
                                        case 3:
                                            score_parents.GetChild(j).GetComponent<Text>().text = infos[j].name + "：" + infos[j].score + "分";
                                            break;
                                        case 4:
                                            score_parents.GetChild(j).GetComponent<Text>().text = infos[j].name + "：" + infos[j].score + "分";
                                            break;
                                        case 5:
                                            score_parents.GetChild(j).GetComponent<Text>().text = infos[j].name + "：" + infos[j].score + "分";
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Advances even when the page held no songs.
                page++;
            }
        }
    }

    void OnDisable()
    {
        // Destroy takes effect at the end of the frame, so childCount stays constant during the
        // loop and every row is visited.
        if (grid.transform.childCount > 0)
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
    }
}
