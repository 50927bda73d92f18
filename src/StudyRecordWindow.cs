/*
 * Shows the user's study history one server page at a time. Each time the window is enabled it
 * requests page 1, and each successful reply adds one row per record under grid, then advances the
 * page counter. Dragging the list to the bottom asks for the next page. isLoading keeps a second
 * request from going out before the previous reply arrives. The back button scrolls to the top,
 * destroys the rows and shows MyResultWindow.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
//学习记录
public class StudyRecordWindow : BaseUIWindow
{
    private GameObject scrollbar;
    private GameObject window;
    private GameObject btn_back;
    private GameObject record_data;
    private GameObject grid;
    private GameObject norecord;
    /// <summary>
    /// Number of the next page to request; it starts at 1 and moves up after each successful reply.
    /// </summary>
    private int page;
    /// <summary>
    /// Set when a request is sent and cleared when its reply arrives, so drags in between send
    /// nothing.
    /// </summary>
    private bool isLoading;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        page = 1;
        scrollbar = transform.Find("Scrollbar").gameObject;
        window = transform.Find("Window").gameObject;
        grid = window.transform.GetChild(0).gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        norecord = transform.Find("NoRecord").gameObject;
        BackButton();
        DrupRecord();
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            // On 1080-ratio screens the back button is shifted by pos1080 to fit the layout.
            btn_back.transform.localPosition -= WindowManager.Instance.pos1080;
        }       
    }
    private void OnEnable()
    {
        // Each enable starts again from page 1. Old rows are removed only by the back button.
        page = 1;
        isLoading = true;
        MusicGameNet.GetInstance().GetUserStudyInfo(page, StudyRecordServer);
    }
    private void DrupRecord()
    {
        EventTriggerListener.Get(window).my_DragEnd = (GameObject go) =>
        {
            // A scrollbar value of 0 means the list has been dragged to the bottom, which asks for
            // the next page, once the reply for the page asked for last is in.
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && !isLoading)
            {
                isLoading = true;
                MusicGameNet.GetInstance().GetUserStudyInfo(page, StudyRecordServer);
            }
        };
    }

    private void BackButton()
    {
        RegisterEventClick("Btn_Back", (go) =>
        {
            // A value of 1 puts the list back at the top, so a later drag does not read 0 left
            // over from this visit.
            scrollbar.GetComponent<Scrollbar>().value = 1;
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same
                // during the loop and indexing by i reaches every row.
                Destroy(grid.transform.GetChild(i).gameObject);
            }

            UIManager.GetInstance().ShowUIWindow(WindowName.MyResultWindow.ToString());
        }, false);
    }
    public void StudyRecordServer(JsonData data)
    {
        // Cleared before the code check, so after a failed reply the next drag retries the same
        // page, since page was not advanced.
        isLoading = false;
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData studyInfo = data["userStudyInfo"];
            List<StudyRecordInfo> studyRecordInfo = JsonMapper.ToObject<List<StudyRecordInfo>>(studyInfo.ToJson());
            if (studyRecordInfo.Count > 0)
            {
                window.SetActive(true);
                norecord.SetActive(false);
                for (int i = 0; i < studyRecordInfo.Count; i++)
                {
                    // The row prefab is loaded from Resources on each pass and instantiated as a
                    // child of grid.
                    record_data = (GameObject)Resources.Load("PrefabData/StudyRecordData");
                    GameObject recordItem = Instantiate(record_data, grid.transform);
                    recordItem.name = studyRecordInfo[i].songName;
                    recordItem.transform.Find("Songname").GetComponent<Text>().text = studyRecordInfo[i].songName;
                    recordItem.transform.Find("Studytime").GetComponent<Text>().text = studyRecordInfo[i].studyTime;
                    recordItem.transform.Find("Timelengtn").GetComponent<Text>().text = studyRecordInfo[i].timeLength;
                    var studytype = studyRecordInfo[i].studyType;
                    recordItem.transform.Find("Score").GetComponent<Text>().text = studyRecordInfo[i].songScore.ToString();
                    recordItem.transform.Find("TotleScore").GetComponent<Text>().text = studyRecordInfo[i].totalScore.ToString();
                    MacroMethod.CheckNameCount(recordItem.transform.Find("Songname").GetComponent<Text>(), studyRecordInfo[i].songName);
                    // studyType values "1" to "6" map to mode labels; any other value keeps the
                    // prefab's default text.
                    switch (studytype)
                    {
                        case "1":
                            recordItem.transform.Find("Studymode").GetComponent<Text>().text = "视频模式";
                            break;
                        case "2":
                            recordItem.transform.Find("Studymode").GetComponent<Text>().text = "水果模式";
                            break;
                        case "3":
                            recordItem.transform.Find("Studymode").GetComponent<Text>().text = "专业模式";
                            break;
                        case "4":
                            recordItem.transform.Find("Studymode").GetComponent<Text>().text = "进阶模式";
                            break;
                        case "5":
                            recordItem.transform.Find("Studymode").GetComponent<Text>().text = "视频课堂";
                            break;
                        case "6":
                            recordItem.transform.Find("Studymode").GetComponent<Text>().text = "指尖模式";
                            break;
                        default:
                            break;
                    }
                    // A studyDevice of "1" shows the Organization icon; any other value shows
                    // Home.
                    if (studyRecordInfo[i].studyDevice == "1")
                    {
                        recordItem.transform.Find("Home").gameObject.SetActive(false);
                        recordItem.transform.Find("Organization").gameObject.SetActive(true);
                    }
                    else
                    {
                        recordItem.transform.Find("Home").gameObject.SetActive(true);
                        recordItem.transform.Find("Organization").gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // An empty first page shows the no-record view; an empty later page leaves the
                // rows already shown.
                if (page == 1)
                {
                    window.SetActive(false);
                    norecord.SetActive(true);
                }                          
            }
            // Advanced even when the page was empty. For example, if page 3 returns nothing, the
            // next drag asks for page 4.
            page++;
        }
    }
}
