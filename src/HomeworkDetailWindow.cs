/*
 * Shows a paged list of students' song results for the current homework class, asking the server
 * for one page at a time and adding one cloned row per result to the grid. OnEnable empties the
 * shared practiceDetailInfo and asks for page 1. HomeworkDetail is the reply callback: it builds
 * the rows and advances page. A drag that ends at the bottom asks for the next page, and isLoading
 * allows only one request at a time. OnDisable destroys the rows, so the next opening starts from
 * an empty grid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
/// <summary>
/// 作业详情
/// </summary>
public class HomeworkDetailWindow : BaseUIWindow {

    private GameObject back;//退出
    private GameObject window;//窗口
    private GameObject grid;//滚动条内容父物体

    private GameObject scrollbar;//滚动表
    private GameObject noDetail;//没有歌曲详情

    /// <summary>
    /// Next page to request, starting at 1; HomeworkDetail advances it after every successful
    /// reply, even an empty one.
    /// </summary>
    private int page;//歌曲详情数据页数
    /// <summary>
    /// Page count reported by the server; the drag handler compares page with it before asking for
    /// more.
    /// </summary>
    private int sumPage;//一共多少页
    /// <summary>
    /// True from a request until its reply arrives, so drag-ends in between send nothing.
    /// </summary>
    private bool isLoading;

    private void Awake() {
        //动画
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        //获取物体
        back = transform.Find("Back").gameObject;
        window = transform.Find("Window").gameObject;
        grid = window.transform.Find("grid").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        noDetail = transform.Find("NoDetail").gameObject;

        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080) {
            // On the 1080 screen ratio the back button is shifted by the offset WindowManager
            // holds.
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }

    }
    private void OnEnable() {
        // Emptied before page 1 is asked for, so a previous homework's data is not used while the
        // reply is pending.
        Singleton<GameManager>.Instance.practiceDetailInfo.Clear();
        page = 1;//第一页
        isLoading = true;
        MusicGameNet.GetInstance().HomeworkSongDetail(page, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, HomeworkDetail);//获得服务器的歌曲详情数据
        // Value 1 puts the scrollbar at the top, the opposite end from the 0 that the drag handler
        // waits for.
        scrollbar.GetComponent<Scrollbar>().value = 1;//滚动条初始值设为1
    }
    private void Start() {
        //退出
        EventTriggerListener.Get(back).SetScaleChange(false).onClick = delegate (GameObject go) {
            OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
        };//返回
        //滚动窗口
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = delegate (GameObject go) {
            // A drag that ends with the scrollbar at 0 (the bottom) asks for the next page, but
            // only while page has not passed sumPage, so no request is made after the last page,
            // nor while the reply for the page asked for last is still on its way.
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page <= sumPage && !isLoading) {
                isLoading = true;
                MusicGameNet.GetInstance().HomeworkSongDetail(page, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, HomeworkDetail);//获得服务器的歌曲详情数据
            }
        };
    }
    private void OnDisable() {
        //销毁克隆的物体
        if (grid.transform.childCount > 0) {
            // Destroy takes effect only at the end of the frame, so childCount stays the same
            // through the loop and every clone is reached.
            for (int i = 0; i < grid.transform.childCount; i++) {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
    }
    //获得作业的歌曲详情数据
    public void HomeworkDetail(JsonData data) {
        // Cleared before the code is checked, so after a failed reply the next drag retries the
        // same page, because page only advances on success.
        isLoading = false;

        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success") {
            sumPage = int.Parse(data["sumPage"].ToString());
            //获取数据
            JsonData d = data["practiceInfo"];
            // Replaced with this page's items only; rows from earlier pages stay in the grid and
            // on screen.
            Singleton<GameManager>.Instance.practiceDetailInfo = JsonMapper.ToObject<List<PracticeDetailInfo>>(d.ToJson());

            if (Singleton<GameManager>.Instance.practiceDetailInfo.Count > 0) {
                //如果有歌曲详情
                window.Show();
                noDetail.Hide();
                for (int i = 0; i < Singleton<GameManager>.Instance.practiceDetailInfo.Count; i++) {
                    //克隆
                    GameObject go = Resources.Load<GameObject>("PrefabData/homeworkDetailData");
                    if (go != null) {
                        GameObject obj = Instantiate(go, grid.transform);
                        //设置数据
                        obj.transform.Find("songName").GetComponent<Text>().CheckNameCount(Singleton<GameManager>.Instance.practiceDetailInfo[i].songName);
                        obj.transform.Find("name").GetComponent<Text>().CheckNameCount(Singleton<GameManager>.Instance.practiceDetailInfo[i].studentName);
                        // The server's index is shown plus one, so "0" reads as 1.
                        obj.transform.Find("index").GetComponent<Text>().text = (int.Parse(Singleton<GameManager>.Instance.practiceDetailInfo[i].index) + 1).ToString();
                        obj.transform.Find("score").GetComponent<Text>().text = Singleton<GameManager>.Instance.practiceDetailInfo[i].socre.ToString();
                        obj.transform.Find("miss").GetComponent<Text>().text = Singleton<GameManager>.Instance.practiceDetailInfo[i].miss.ToString();
                        obj.transform.Find("combo").GetComponent<Text>().text = Singleton<GameManager>.Instance.practiceDetailInfo[i].combo.ToString();
                        Image isCompleteImg = obj.transform.Find("isComplete").GetComponent<Image>();
                        int isComplete = Singleton<GameManager>.Instance.practiceDetailInfo[i].isComplete;
                        // 1 shows the yyes sprite; any other value shows xno.
                        if (isComplete == 1) {
                            isCompleteImg.sprite = Resources.Load<Sprite>("Image/Homework/yyes");
                        } else {
                            isCompleteImg.sprite = Resources.Load<Sprite>("Image/Homework/xno");
                        }
                        isCompleteImg.SetNativeSize();
                    }
                }
            } else {
                // An empty reply switches to the no-details view only for page 1; an empty later
                // page leaves the loaded rows in place.
                if (page == 1) {
                    //如果没有歌曲详情
                    window.Hide();
                    noDetail.Show();
                }
            }
            //页数加1
            page += 1;
        }
    }
}
