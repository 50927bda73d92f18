/*
 * Shows the paged list of homework returned by MusicGameNet.HomeworkList, one prefab row per
 * entry, using the same drag-to-bottom paging and isLoading guard as the song list.
 * GameManager.isChange decides what OnEnable does. When it is true, the list is rebuilt from page
 * 1; when it is false, the rows are kept and only the completion sprite of the last opened
 * homework is refreshed. Tapping a row's status image sets isChange to false, stores that entry in
 * GameManager.homeworkListInfo and opens HomeWorkSongWindow. Back sets isChange to true, clears
 * isHomework and opens MainWindow.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class HomeworkWindow : BaseUIWindow
{
    GameObject scrollbar;
    GameObject window;
    GameObject grid;
    GameObject back;
    GameObject noHomework;
    int page;
    int sumPage;
    bool isLoading;
    
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        scrollbar = transform.Find("Scrollbar").gameObject;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        back = transform.Find("Back").gameObject;
        noHomework = transform.Find("No").gameObject;
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }
    
    void OnEnable()
    {
        if (Singleton<GameManager>.Instance.isChange)
        {
            page = 1;
            if (grid.transform.childCount > 0)
            {
                // Destroy takes effect at the end of the frame, so childCount stays fixed and
                // every old row is reached.
                for (int i = 0; i < grid.transform.childCount; i++)
                {
                    Destroy(grid.transform.GetChild(i).gameObject);
                }
            }
            isLoading = true;
            MusicGameNet.GetInstance().HomeworkList(page,HomeworkList);
            scrollbar.GetComponent<Scrollbar>().value = 1;
        }
        else
        {
            // HomeworkList names each row by its classNumber, which is how the homework just
            // returned from is found here; only a completed status (1) swaps its sprite.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                if (Singleton<GameManager>.Instance.homeworkListInfo.classNumber == grid.transform.GetChild(i).name &&
                    Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 1)
                {
                    grid.transform.GetChild(i).Find("complete").GetComponent<Image>().sprite= Resources.Load<Sprite>("Image/Homework/yes");
                }
            }
        }
        
    }

    void Start()
    {
        EventTriggerListener.Get(window).my_DragEnd = (go) =>
        {
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page<=sumPage && !isLoading)
            {
                isLoading = true;
                MusicGameNet.GetInstance().HomeworkList(page,HomeworkList);
            }
        };
        EventTriggerListener.Get(back).SetScaleChange(false).onUp = (go) =>
        {
            Singleton<GameManager>.Instance.isChange = true;
            Singleton<GameManager>.Instance.isHomework = false;
            OpenUIWindow(WindowName.MainWindow.ToString());
        };
    }
    
    /// <summary>
    /// isLoading is cleared first, so a failed reply lets the next drag retry the same page.
    /// </summary>
    public void HomeworkList(JsonData data)
    {
        isLoading = false;
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            sumPage = int.Parse(data["sumPage"].ToString());
            JsonData info = data["homeworkList"];
            List<HomeworkListInfo> homeworkListInfo = JsonMapper.ToObject<List<HomeworkListInfo>>(info.ToJson());
            if (homeworkListInfo.Count > 0)
            {
                window.Show();
                noHomework.Hide();
                for (int i = 0; i < homeworkListInfo.Count; i++)
                {
                    // Copy of i for the lambda: the for variable is a single shared variable, so
                    // capturing i would give every row the loop's final value.
                    int temp = i;
                    GameObject homework = Resources.Load<GameObject>("PrefabData/homeworkListData");
                    if (homework != null)
                    {
                        GameObject h = Instantiate(homework,grid.transform);
                        h.name = homeworkListInfo[i].classNumber;
                        MacroMethod.CheckNameCount(h.transform.Find("teacherName").GetComponent<Text>(),homeworkListInfo[i].teacherName);
                        h.transform.Find("classNumber").GetComponent<Text>().text = homeworkListInfo[i].classNumber;
                        h.transform.Find("time").GetComponent<Text>().text = homeworkListInfo[i].completedTime;
                        GameObject complete = h.transform.Find("complete").gameObject;
                        // Statuses 1 and 2 pick their own sprites, and every other value falls to
                        // the third.
                        if (homeworkListInfo[i].isCompleted == 1)
                        {
                            complete.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Homework/yes");
                        }
                        else if (homeworkListInfo[i].isCompleted == 2)
                        {
                            complete.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Homework/no");
                        }
                        else
                        {
                            complete.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Homework/qi");
                        }
                        // The tap handler sits on the status image, not on the whole row.
                        EventTriggerListener.Get(complete).onUp = (go) =>
                        {
                            Singleton<GameManager>.Instance.isChange = false;
                            Singleton<GameManager>.Instance.isHomework = true;
                            Singleton<GameManager>.Instance.homeworkListInfo = homeworkListInfo[temp];
                            OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
                        };
                    }
                }
            }  
            else if(page==1)
            {
                window.Hide();
                noHomework.Show();
            }
            // Advances on every successful reply, including an empty one.
            page++;
        }
    }
}
