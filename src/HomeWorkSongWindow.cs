/*
 * Shows one homework's header and its paged list of practice songs, reading the chosen homework
 * from GameManager.homeworkListInfo. Each time the window is enabled, the header is filled and
 * page 1 is requested from MusicGameNet.HomeworkDetail. PraticeSongInfo then appends one prefab
 * row per returned song, and a drag ending at the bottom of the scroll area asks for the next
 * page. The fields page, sumPage and isLoading are shared between the request sites and the reply
 * handler, so only one request is in flight at a time and paging stops after the last page. Rows
 * hand their own song to GameManager.praticeSong before opening the start or detail window, and
 * disabling the window destroys the rows and clears the header.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class HomeWorkSongWindow : BaseUIWindow
{
    GameObject scrollbar;
    GameObject back;
    GameObject window;
    GameObject grid;
    GameObject tip;

    Text classNumber;
    Text teacher;
    Text timer;
    Text explain;
    Image isFinish;
    /// <summary>
    /// Next page to request. It is set to 1 on enable and only advances after a successful reply,
    /// so a failed reply leaves it on the same page for the next drag to retry.
    /// </summary>
    int page;
    /// <summary>
    /// Page count from the last successful reply; it stays 0 until the first reply arrives.
    /// </summary>
    int sumPage;
    /// <summary>
    /// True from sending a request until its reply is handled, which stops the drag handler from
    /// sending a second request for the same page.
    /// </summary>
    bool isLoading;
    
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        scrollbar = transform.Find("Scrollbar").gameObject;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        back = transform.Find("Back").gameObject;

        classNumber = transform.Find("Info/classNumber").GetComponent<Text>();
        teacher = transform.Find("Info/teacher").GetComponent<Text>();
        timer = transform.Find("Info/time").GetComponent<Text>();
        explain = transform.Find("Info/explain").GetComponent<Text>();
        isFinish = transform.Find("Info/isFinish").GetComponent<Image>();
        tip = transform.Find("Tips").gameObject;

        // Awake runs once per instance, so on 1080 ratio screens the back button is shifted by
        // pos1080 a single time.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        // The shared song list is emptied before the first page arrives; each successful reply
        // then replaces it with that page's songs.
        Singleton <GameManager>.Instance.praticeSongInfo.Clear();
        ShowTitleInfo();
        
        page = 1;
        isLoading = true;
        // The first page is requested without the sumPage check that the drag handler uses; its
        // reply sets sumPage for this homework.
        MusicGameNet.GetInstance().HomeworkDetail(page, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, PraticeSongInfo);
        // Value 1 puts the list at its top; the drag handler only loads more at value 0, the
        // bottom.
        scrollbar.GetComponent<Scrollbar>().value = 1;
    }

    void Start()
    {
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (go) =>
        {
            // A drag that ends with the list scrolled to the bottom (value 0) asks for the next
            // page; once page passes sumPage no more requests are sent, and none while a page's
            // reply is still on its way.
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page<=sumPage && !isLoading)
            {
                // Set before sending, so another drag end before the reply cannot request the same
                // page again.
                isLoading = true;
                // Example with sumPage 3: after pages 1 to 3 have been appended, page is 4, 4 <= 3
                // fails and no request is sent.
                MusicGameNet.GetInstance().HomeworkDetail(page, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, PraticeSongInfo);
                
            }
        };
        EventTriggerListener.Get(back).SetScaleChange(false).onUp = (go) =>
        {
            // Back reopens the homework list without touching GameManager.isChange, the flag
            // HomeworkWindow.OnEnable reads to choose between reloading and only updating a row's
            // status.
            OpenUIWindow(WindowName.HomeworkWindow.ToString());
        };
    }

    void OnDisable()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every row is reached.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }

        classNumber.text = string.Empty;
        teacher.text = string.Empty;
        timer.text = string.Empty;
        explain.text = string.Empty;
        // Stopped by name because it was started by name; the tip is hidden here as well, since a
        // stopped coroutine never reaches its own Hide.
        StopCoroutine("ShowTip");
        tip.Hide();
    }
    
    /// <summary>
    /// 显示作业标题信息
    /// </summary>
    void ShowTitleInfo()
    {
        classNumber.text = Singleton<GameManager>.Instance.homeworkListInfo.classNumber;
        MacroMethod.CheckNameCount(teacher, Singleton<GameManager>.Instance.homeworkListInfo.teacherName);
        timer.text = Singleton<GameManager>.Instance.homeworkListInfo.completedTime;
        explain.text = Singleton<GameManager>.Instance.homeworkListInfo.homeworkDescribe;
        // Values 1, 2 and 3 each pick a status sprite; any other value keeps the sprite the image
        // already had.
        switch (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted)
        {
            case 1:
                isFinish.sprite = Resources.Load<Sprite>("Image/Homework/yes1");
                break;
            case 2:
                isFinish.sprite = Resources.Load<Sprite>("Image/Homework/no1");
                break;
            case 3:
                isFinish.sprite = Resources.Load<Sprite>("Image/Homework/guoqi");
                break;
        }
    }

    /// <summary>
    /// Reply handler for HomeworkDetail. isLoading is cleared before the code check so a failed
    /// reply still lets the next drag retry. On success, sumPage is refreshed,
    /// GameManager.praticeSongInfo is replaced by this page's songs, one row is appended per song,
    /// and page advances by one.
    /// </summary>
    void PraticeSongInfo(JsonData data)
    {
        isLoading = false;
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            sumPage = int.Parse(data["sumPage"].ToString());
            JsonData info = data["praticeSongInfo"];
            Singleton<GameManager>.Instance.praticeSongInfo =
                JsonMapper.ToObject<List<PraticeSongInfo>>(info.ToJson());
            if (Singleton<GameManager>.Instance.praticeSongInfo.Count > 0)
            {
                for (int i = 0; i < Singleton<GameManager>.Instance.praticeSongInfo.Count; i++)
                {
                    // The row's own song for the click handlers, so a later page replacing the
                    // shared list does not change which song a row opens.
                    PraticeSongInfo praticeSong = Singleton<GameManager>.Instance.praticeSongInfo[i];
                    // If the prefab cannot be loaded, the row is skipped; page still advances for
                    // the whole reply.
                    GameObject song = Resources.Load<GameObject>("PrefabData/homeworkSongData");
                    if (song != null)
                    {
                        GameObject s = Instantiate(song,grid.transform);
                        s.name = Singleton<GameManager>.Instance.praticeSongInfo[i].songName;
                        MacroMethod.CheckNameCount(s.transform.Find("songName").GetComponent<Text>(),Singleton<GameManager>.Instance.praticeSongInfo[i].songName);
                        s.transform.Find("speed").GetComponent<Text>().text = Singleton<GameManager>.Instance.praticeSongInfo[i].speed.ToString();
                        // Picks the goal text: 1 is a minimum combo count, 2 a maximum miss count,
                        // 3 a minimum accuracy. For example, condition 3 with conditionNumber 90
                        // shows 正确率不低于90%. Other values keep the prefab's text.
                        switch (Singleton<GameManager>.Instance.praticeSongInfo[i].condition)
                        {
                            case 1:
                                s.transform.Find("condition").GetComponent<Text>().text ="连击数不少于"+ Singleton<GameManager>.Instance.praticeSongInfo[i].conditionNumber+"";
                                break;
                            case 2:
                                s.transform.Find("condition").GetComponent<Text>().text = "miss数不超过" + Singleton<GameManager>.Instance.praticeSongInfo[i].conditionNumber + "";
                                break;
                            case 3:
                                s.transform.Find("condition").GetComponent<Text>().text = "正确率不低于" + Singleton<GameManager>.Instance.praticeSongInfo[i].conditionNumber+ "%";
                                break;
                        }
                        // Modes 2, 3 and 4 get the fruit, professional and advanced mode labels;
                        // any other value keeps the prefab's text.
                        switch (Singleton<GameManager>.Instance.praticeSongInfo[i].studyMode)
                        {
                            case 2:
                                s.transform.Find("type").GetComponent<Text>().text ="水果模式";
                                break;
                            case 3:
                                s.transform.Find("type").GetComponent<Text>().text = "专业模式";
                                break;
                            case 4:
                                s.transform.Find("type").GetComponent<Text>().text = "进阶模式";
                                break;
                        }

                        Image iscomplete = s.transform.Find("isComplete").GetComponent<Image>();
                        // isComplete 1 and 2 each show their own badge sprite; any other value
                        // hides the badge.
                        if (Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete == 1)
                        {
                            iscomplete.gameObject.Show();
                            iscomplete.sprite = Resources.Load<Sprite>("Image/Homework/yyes");
                        }
                        else if (Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete == 2)
                        {
                            iscomplete.gameObject.Show();
                            iscomplete.sprite = Resources.Load<Sprite>("Image/Homework/xno");
                        }
                        else
                        {
                            iscomplete.gameObject.Hide();
                        }
                        // Sized after the sprite is chosen so each badge shows at its own pixel
                        // size.
                        iscomplete.SetNativeSize();
                        GameObject start = s.transform.Find("start").gameObject;
                        EventTriggerListener.Get(start).onUp = (go) =>
                        {
                            // Status 3 on the homework itself, the same value that selects the
                            // third header sprite, blocks starting any of its songs and only
                            // flashes the tip.
                            if (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 3)
                            {
                                StartCoroutine("ShowTip");
                            }
                            else
                            {
                                Singleton<GameManager>.Instance.praticeSong = praticeSong;
                                OpenUIWindow(WindowName.HomeworkStartWindow.ToString());
                            }
                        };
                        GameObject detail = s.transform.Find("detail").gameObject;
                        // The detail button opens for every homework status, unlike the start
                        // button above.
                        EventTriggerListener.Get(detail).onUp = (go) =>
                        {
                            Singleton<GameManager>.Instance.praticeSong = praticeSong;
                            OpenUIWindow(WindowName.HomeworkDetailWindow.ToString());
                        };
                    }
                }
            }
            // Advances even when the page came back empty, so the sumPage check still ends paging.
            page++;
        }
    }

    /// <summary>
    /// Shows the tip for two seconds. It is started and stopped by name from the start buttons and
    /// OnDisable.
    /// </summary>
    IEnumerator ShowTip()
    {
        tip.Show();
        yield return new WaitForSeconds(2);
        tip.Hide();
    }
}
