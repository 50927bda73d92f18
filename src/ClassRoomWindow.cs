/*
 * Runs the live view of a class: it shows the class number, a list of students with masked
 * accounts and online state, and starts whatever study content the class sends. Awake registers
 * the two public handlers with MsgDispatcher under "ShowStudent" and "ClassSongInfo". Both read
 * their input from GameManager rather than from the object[] argument. ShowStudent rebuilds the
 * grid from GameManager.studentClassState on every dispatch. ClassSongInfo branches on
 * GameManager.classSongInfo.studyType to open a video window or load one of three game modes.
 * OnDisable clears the grid and all counter texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClassRoomWindow : BaseUIWindow
{
    private GameObject back;
    private GameObject window;
    private GameObject grid;
    private GameObject scrollbar;
    private Text classNumber;
    private Text allStudent;
    private Text onStudent;
    private Text offStudent;
    /// <summary>
    /// Counts of students with state 1 and state 2, recomputed from zero on every ShowStudent call.
    /// </summary>
    private int onPerson;
    private int offPerson;

    // Use this for initialization
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        // Registration sits in Awake, not OnEnable, so it happens once for the object's lifetime.
        MsgDispatcher.RegisterEvent(this, WindowName.ClassRoomWindow, "ShowStudent", ShowStudent);
        MsgDispatcher.RegisterEvent(this, WindowName.ClassRoomWindow, "ClassSongInfo", ClassSongInfo);
        classNumber = transform.Find("ClassRoomNumber").GetComponent<Text>();
        allStudent = transform.Find("AllStudent").GetComponent<Text>();
        onStudent = transform.Find("OnStudent").GetComponent<Text>();
        offStudent = transform.Find("ConnectStudent").GetComponent<Text>();
        back = transform.Find("Back").gameObject;
        window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/grid").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        classNumber.text = Singleton<GameManager>.Instance.classRoomInfo.classNumber;

        // NeverSleep keeps the device display from sleeping while this view is in use.
        if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    void Start()
    {
        RegisterEventClick("Back", (go) =>
        {
            // TipStyle.exit is stored on GameManager before OneMoreTipWindow opens.
            Singleton<GameManager>.Instance.tipStyle = TipStyle.exit;
            OpenUIWindow(WindowName.OneMoreTipWindow.ToString());
        }, false);

    }

    public void ShowStudent(object[] obj)
    {
        // Existing rows are queued for destruction first, so a repeated dispatch replaces the list
        // instead of appending to it.
        if (grid.transform.childCount > 0)
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
        onPerson = 0;
        offPerson = 0;
        // With an empty studentClassState nothing below runs, so the total, online and offline
        // texts keep their previous values.
        if (Singleton<GameManager>.Instance.studentClassState.Count > 0)
        {
            allStudent.text = Singleton<GameManager>.Instance.studentClassState.Count.ToString();
            for (int i = 0; i < Singleton<GameManager>.Instance.studentClassState.Count; i++)
            {
                GameObject prefab = Resources.Load<GameObject>("PrefabData/classStudentData");
                GameObject GO = Instantiate(prefab, grid.transform);
                // Each row object is named after its student.
                GO.name = Singleton<GameManager>.Instance.studentClassState[i].name;
                GO.transform.Find("name").GetComponent<Text>().text = Singleton<GameManager>.Instance.studentClassState[i].name;
                string account = Singleton<GameManager>.Instance.studentClassState[i].account;
                // Masks the account by length: "12" becomes "**", "1234" becomes "12**", "1234567"
                // becomes "1***567", "13812345678" becomes "138****5678".
                if (account.Length < 3)
                {
                    account = "**";
                }
                else if (account.Length >= 3 && account.Length < 5)
                {
                    account = account.Substring(0, account.Length - 2) + "**";
                }
                else if (account.Length >= 5 && account.Length < 11)
                {
                    // For lengths 5 to 10, the first character and everything from index 4 onward
                    // are kept, so exactly three characters are hidden.
                    account = account.Substring(0, 1) + "***" + account.Substring(4);
                }
                else
                {
                    // Length 11 or more keeps the first three characters and everything from index
                    // 7 onward, hiding four characters.
                    account = account.Substring(0, 3) + "****" + account.Substring(7);
                }
                GO.transform.Find("phone").GetComponent<Text>().text = account;
                Image image = GO.transform.Find("state").GetComponent<Image>();
                // States other than 1 and 2 keep the prefab's sprite and count toward neither
                // total, so online plus offline can be less than the total.
                switch (Singleton<GameManager>.Instance.studentClassState[i].state)
                {
                    case 1:
                        onPerson++;
                        image.sprite = Resources.Load<Sprite>("Image/on");
                        break;
                    case 2:
                        offPerson++;
                        image.sprite = Resources.Load<Sprite>("Image/off");
                        break;
                    default:
                        break;
                }
            }
            scrollbar.transform.GetComponent<Scrollbar>().value = 1;
            onStudent.text = onPerson.ToString();
            offStudent.text = offPerson.ToString();
        }
    }

    public void ClassSongInfo(object[] obj)
    {
        // songId -1 means no song is set, and the dispatch is ignored.
        if (Singleton<GameManager>.Instance.classSongInfo.songId != -1)
        {
            string songName = Singleton<GameManager>.Instance.classSongInfo.songName;
            string songId = Singleton<GameManager>.Instance.classSongInfo.songId.ToString();
            int songSpeed = Singleton<GameManager>.Instance.classSongInfo.songSpeed;
            // isProfess 1 turns GameManager.isBarLine on; any other value turns it off.
            if (Singleton<GameManager>.Instance.classSongInfo.isProfess == 1)
            {
                Singleton<GameManager>.Instance.isBarLine = true;

            }
            else
            {
                Singleton<GameManager>.Instance.isBarLine = false;
                
            }
            // Case numbers do not line up with ChooseMode: 2 maps to ChooseMode.one with
            // FruitMode, 3 to three with ProMode, and 4 to two with AnimalMode. Case 1 only opens
            // VideoWindow and leaves mode unchanged; other values do nothing.
            switch (Singleton<GameManager>.Instance.classSongInfo.studyType)
            {
                //视频讲解
                case 1:
                    UIManager.GetInstance().ShowUIWindow(WindowName.VideoWindow.ToString());
                    break;
                //游戏
                case 2:
                    Singleton<GameManager>.Instance.mode = ChooseMode.one;
                    GameInterface.GetInstance().LoadGameFile(songName, songId, songSpeed, EGameMode.FruitMode);
                    break;
                //专业模式
                case 3:
                    Singleton<GameManager>.Instance.mode = ChooseMode.three;
                    GameInterface.GetInstance().LoadGameFile(songName, songId, songSpeed, EGameMode.ProMode);
                    break;
                //动物模式
                case 4:
                    Singleton<GameManager>.Instance.mode = ChooseMode.two;
                    GameInterface.GetInstance().LoadGameFile(songName, songId, songSpeed, EGameMode.AnimalMode);
                    break;
                default:
                    break;
            }
        }
    }

    void OnDisable()
    {
        if (grid.transform.childCount > 0)
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
        // Texts are blanked so a later open shows no stale counts before ShowStudent runs;
        // OnEnable refills only the class number.
        allStudent.text = string.Empty;
        onStudent.text = string.Empty;
        offStudent.text = string.Empty;
        classNumber.text = string.Empty;
    }
}
