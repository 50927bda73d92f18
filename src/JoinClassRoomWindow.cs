/*
 * Lists classrooms from MusicGameNet.ClassRoomInfo page by page and lets the player join one.
 * OnEnable clears two flags and requests page 1, Refresh clears the rows and does the same, and a
 * drag ending at the bottom requests the current page. ClassRoomInfoServer appends rows only when
 * the reply's currentPage is not behind page, so a reply for a page already shown is dropped. Join
 * copies the room's class number and ipAdd into GameManager.classRoomInfo and calls
 * EnterOrQuitClassRoom with GameInterface.EnterClassRoom as its callback. Back fetches the coin
 * balance first and opens MainWindow only from its successful reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class JoinClassRoomWindow : BaseUIWindow
{
    GameObject window;
    GameObject scrollbar;
    GameObject grid;
    GameObject noClassRoom;
    GameObject back;
    int sumPage;
    /// <summary>
    /// currentPage from the last successful reply, compared with page to drop replies for pages
    /// already added.
    /// </summary>
    int getPage;
    int page = 1; 
    
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        window = transform.Find("Window").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        noClassRoom = transform.Find("NoClassRoom").gameObject;
        back = transform.Find("Back").gameObject;

        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        Singleton<GameManager>.Instance.isOneMore = false;
        SocketUnity.GetInstance().isClassSong = false;
        
        page = 1;
        MusicGameNet.GetInstance().ClassRoomInfo(page,  ClassRoomInfoServer);
        
        scrollbar.GetComponent<Scrollbar>().value = 1;
    }

    void Start()
    {
        // MainWindow opens only after GetMoney's successful reply has stored the coins; a failed
        // reply leaves this window open.
        RegisterEventClick("Back", go =>
        {
            if (Singleton<GameManager>.Instance.BGM == SetVoice.open)
            {
                AudioManager.GetInstance().ReSetBGMVolume();
            }
            
            Singleton<GameManager>.Instance.isOneMore = false;
            MusicGameNet.GetInstance().GetMoney(GetMoney);
        }, false);
        
        RegisterEventClick("Record", go =>
        {
            OpenUIWindow(WindowName.ClassRoomRecordWindow.ToString());
        }, true);
        
        RegisterEventClick("Refresh", go =>
        {
            // Starts again from page 1 after the old rows are destroyed; the destroyed rows
            // disappear at the end of the frame.
            page = 1;
            if (grid.transform.childCount > 0)
            {
                
                for (int i = 0; i < grid.transform.childCount; i++)
                {
                    Destroy(grid.transform.GetChild(i).gameObject);
                }
            }
            MusicGameNet.GetInstance().ClassRoomInfo(page,  ClassRoomInfoServer);
            
        }, true);
        EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (go) =>
        {
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page<=sumPage)
            {
                // Repeated drag ends before a reply can send the same page more than once; the
                // currentPage check in ClassRoomInfoServer drops the later replies.
                MusicGameNet.GetInstance().ClassRoomInfo(page,  ClassRoomInfoServer);
            }
        };
    }

    void ClassRoomInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData info = data["classRoomInfo"];
            sumPage = int.Parse(data["sumPage"].ToString());
            getPage = int.Parse(data["currentPage"].ToString());
            // Example: page is 2, and a reply with currentPage 2 is appended and moves page to 3.
            // A repeat reply for page 2 then fails 3 <= 2 and is ignored.
            if (page <= getPage)
            {
                List<ClassRoomInfo> classRoomInfo = JsonMapper.ToObject<List<ClassRoomInfo>>(info.ToJson());
                Debug.LogError("教室数量=="+classRoomInfo.Count);
                if (classRoomInfo.Count > 0)
                {
                    window.Show();
                    noClassRoom.Hide();
                    // Two or fewer rooms set the grid's alignment to upper left; larger lists
                    // leave the alignment as it was.
                    if (classRoomInfo.Count <= 2)
                    {
                        grid.transform.GetComponent<GridLayoutGroup>().childAlignment = TextAnchor.UpperLeft;
                    }
                    for (int i = 0; i < classRoomInfo.Count; i++)
                    {
                        // Per-iteration copy, so each join handler keeps its own room.
                        ClassRoomInfo classroomInfo = classRoomInfo[i];
                        GameObject room = Resources.Load<GameObject>("PrefabData/classRoomData");
                        if (room != null)
                        {
                            Debug.LogError("1111page==="+page);
                            GameObject r = Instantiate(room, grid.transform);
                            r.name = classroomInfo.teacherName;
                            r.transform.Find("number").GetComponent<Text>().text = classroomInfo.classNumber;
                            r.transform.Find("teacher").GetComponent<Text>().text = classroomInfo.teacherName;
                            GameObject join = r.transform.Find("join").gameObject;
                            EventTriggerListener.Get(join).onUp = (go) =>
                            {
                                Singleton<GameManager>.Instance.classRoomInfo.classNumber = classroomInfo.classNumber;
                                Singleton<GameManager>.Instance.classRoomInfo.ipAdd =
                                    classroomInfo.ipAdd;

                                // The second argument is 1; the rest of joining happens in
                                // GameInterface.EnterClassRoom.
                                MusicGameNet.GetInstance().EnterOrQuitClassRoom(
                                    Singleton<GameManager>.Instance.classRoomInfo.classNumber, 1,
                                    GameInterface.GetInstance().EnterClassRoom);
                            };
                        }
                    }
                }
                else if (page == 1)
                {
                    window.Hide();
                    noClassRoom.Show();
                }

                // Advances only for a reply that was not dropped by the currentPage check.
                page++;
            }
        }
    }
    /// <summary>
    /// Reads practiceCoin and gameCoin from moneyInfo into GameManager.userInfo; int.Parse throws
    /// if either value is not a whole number, and MainWindow is then not opened.
    /// </summary>
    void GetMoney(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData info = data["moneyInfo"];
            //记录金币
            Singleton<GameManager>.Instance.userInfo.practiceCoin = int.Parse(info["practiceCoin"].ToString());
            Singleton<GameManager>.Instance.userInfo.gameCoin = int.Parse(info["gameCoin"].ToString()); 
            OpenUIWindow(WindowName.MainWindow.ToString());
        }
    }
    
    /// <summary>
    /// Rows are destroyed on disable, so every OnEnable rebuilds the list from page 1.
    /// </summary>
    void OnDisable()
    {
        if (grid.transform.childCount > 0)
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
    }
}
