/*
 * Lists the user's past classes page by page and opens the detail view for a chosen one. OnEnable
 * requests page 1, and ClassRoomRecord appends rows and advances page. A drag that ends with the
 * scrollbar at 0 fetches the next page while page has not passed sumPage. Each row's detail button
 * writes its class number into GameManager.classrecordInfo before opening
 * ClassRoomRecordDetailWindow, which reads that value when enabled.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassRoomRecordWindow : BaseUIWindow
{
    private GameObject window;
    private GameObject grid;
    private GameObject scrollbar;
    private GameObject noRecord;
    private GameObject back;
    /// <summary>
    /// Total page count from the last successful response; it gates the drag-end request.
    /// </summary>
    private int sumPage;
    private int page = 1;
    private int getPage;
    // Use this for initialization

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        noRecord = transform.Find("NoRecord").gameObject;
        back = transform.Find("Back").gameObject;
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        page = 1;
        MusicGameNet.GetInstance().GetClassRoomRecord(page, ClassRoomRecord);
        scrollbar.transform.GetComponent<Scrollbar>().value = 1;
    }

    void Start()
    {
        RegisterEventClick("Back", (go) =>
        {
            CloseUIWindow();
            OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        }, false);
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (go) =>
        {
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page <= sumPage)
            {
                MusicGameNet.GetInstance().GetClassRoomRecord(page, ClassRoomRecord);
            }
        };

    }


    private void ClassRoomRecord(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData list = data["classRoom"];
            sumPage = int.Parse(data["sumPage"].ToString());
            getPage = int.Parse(data["currentPage"].ToString());
            // Only a response whose currentPage is at least page is rendered; an older page
            // arriving late is ignored.
            if (page <= getPage)
            {
                List<ClassRoomRecordInfo> recordInfos = JsonMapper.ToObject<List<ClassRoomRecordInfo>>(list.ToJson());
                if (recordInfos.Count > 0)
                {
                    // Any non-empty page brings the list back into view and hides the no-record
                    // notice.
                    window.Show();
                    noRecord.Hide();
                    for (int i = 0; i < recordInfos.Count; i++)
                    {
                        ClassRoomRecordInfo info = recordInfos[i];
                        GameObject prefab = Resources.Load<GameObject>("PrefabData/classRecordData");
                        if (prefab != null)
                        {
                            GameObject data_go = GameObject.Instantiate(prefab, grid.transform);
                            data_go.transform.Find("classNumber").GetComponent<Text>().text = info.classNumber;
                            data_go.transform.Find("teacher").GetComponent<Text>().text = info.teacherName;
                            data_go.transform.Find("time").GetComponent<Text>().text = info.classTime;
                            data_go.transform.Find("studentNumber").GetComponent<Text>().text = info.studentNumber.ToString();
                            GameObject detail = data_go.transform.Find("detail").gameObject;
                            EventTriggerListener.Get(detail).onUp = (go) =>
                              {
                                  // Reads the class number back from this row's label text rather
                                  // than from info, so the value passed on is what the label
                                  // shows.
                                  Singleton<GameManager>.Instance.classrecordInfo.classNumber = data_go.transform.Find("classNumber").GetComponent<Text>().text;
                                  OpenUIWindow(WindowName.ClassRoomRecordDetailWindow.ToString());
                              };
                        }
                    }
                }
                else
                {
                    // Only an empty first page means there are no records at all; an empty later
                    // page leaves the rows already loaded visible.
                    if (page == 1)
                    {
                        window.Hide();
                        noRecord.Show();
                    }
                }
                // page advances even on an empty response, so drags keep requesting until page
                // exceeds sumPage.
                page++;
            }
        }
    }

    void OnDisable()
    {

        // Rows are destroyed at the end of the frame, so the loop sees a fixed childCount. The
        // next enable restarts the list from page 1.
        if (grid.transform.childCount > 0)
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
    }
}
