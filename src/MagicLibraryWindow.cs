/*
 * Shows a song library as three collapsible sections (ranking labels, level labels and song-style
 * labels) in a scrolling content area. Choosing a label asks GetSongManager to fill the song
 * window for that choice. Awake looks up the child objects by path and wires every handler.
 * OnEnable rebuilds the window when GameManager.isReset is set or no style labels exist. It builds
 * the style labels from the cached GameManager.songbook, or first fetches it from the server
 * through GetSongBookServer. loadedName, currentName and contentSize carry state between the
 * handlers, and the search and back buttons destroy the style labels and set isReset so the next
 * opening rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public class MagicLibraryWindow : BaseUIWindow
{
    /// <summary>
    /// rank, songNan and songStyle are section headers: each has a Toggle, a label list as its
    /// first child and a "switch" child Image that shows whether it is open.
    /// </summary>
    GameObject rank;
    GameObject songLevel;
    GameObject childRank;

    GameObject songNan;
    GameObject songStyle;
    GameObject content;
    GameObject scrollbar;
    GameObject style;

    GameObject btn_search;
    GameObject btn_back;

    GameObject hotRank;
    GameObject nearUpdate;
    GameObject grid;
    GameObject btn_style;
    GameObject btn_new;
    GameObject btn_default;

    Transform window;
    Transform modeBtn;
    /// <summary>
    /// The label last picked; DefaultOrNew reads its name to repeat the request with another mode,
    /// so a label must be picked before a mode button is clicked.
    /// </summary>
    GameObject currentName;

    /// <summary>
    /// Name of the label whose songs were last requested; LableClick ignores a label with this
    /// name, and OnDisable and SongClick clear it.
    /// </summary>
    string loadedName;
    /// <summary>
    /// Cached content size; ChangePosition adds to or subtracts from this value instead of reading
    /// the RectTransform, so CreatLable or GetSongBookServer must set it first.
    /// </summary>
    Vector2 contentSize;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        loadedName = string.Empty;
        rank = transform.Find("Window/content/Rank").gameObject;
        childRank =  transform.Find("Window/content/Rank/ChildRank").gameObject;

        songNan = transform.Find("Window/content/SongNan").gameObject;
        songLevel = transform.Find("Window/content/SongNan/Level").gameObject;

        songStyle = transform.Find("Window/content/SongStyle").gameObject;
        content = transform.Find("Window/content").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        style = transform.Find("Window/content/SongStyle/Style").gameObject;

        hotRank =  childRank.transform.Find("130").gameObject;
        nearUpdate =  childRank.transform.Find("131").gameObject;
        window = transform.Find("SongWindow");
        modeBtn = transform.Find("ModeBtn");
        btn_search = transform.Find("Btn_Serach").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_style = transform.Find("BtnStyleChange").gameObject;
        btn_new = transform.Find("BtnStyleChange/Btn_new").gameObject;
        btn_default = transform.Find("BtnStyleChange/Btn_default").gameObject;

        BackClick();
        // Destroy only takes effect at the end of the frame, so the index loop still reaches every
        // style label; isReset makes OnEnable rebuild the labels when this window is shown again.
        RegisterEventClick(btn_search, (go) =>
        {
            Singleton<GameManager>.Instance.isReset = true;
            for (int i = 0; i < style.transform.childCount; i++)
            {
                Destroy(style.transform.GetChild(i).gameObject);
            }
            ClearData(songLevel);
            ClearData(childRank);
            OpenUIWindow(WindowName.SearchWindow.ToString());
        }, true);
        LableClick(childRank);
        LableClick(songLevel);
        // rank shifts both lower sections, songNan shifts only songStyle, and songStyle (index 3)
        // shifts nothing but still resizes the content and refreshes the arrows.
        ChangePosition(rank, songNan, songStyle, 1);
        ChangePosition(songNan, rank, songStyle, 2);
        ChangePosition(songStyle, songNan, rank, 3);


        // On the 1080 ratio the back button is moved by the offset that WindowManager supplies.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.MagicLibraryWindow;
        // Runs on the first opening (no style labels yet) and after search or back has set
        // isReset.
        if (Singleton<GameManager>.Instance.isReset || style.transform.childCount == 0)
        {
            // Switching the first rank label off here and back on at the end changes its value, so
            // its LableClick listener fires; loadedName was cleared in OnDisable, so the request
            // goes out.
            childRank.transform.GetChild(0).GetComponent<Toggle>().isOn = false;
           
            for (int i = 0; i < modeBtn.childCount; i++)
            {
                modeBtn.GetChild(i).Find("shadow").gameObject.Hide();
                modeBtn.GetChild(i).GetComponent<Toggle>().interactable = true;
                modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
            scrollbar.GetComponent<Scrollbar>().value = 1;

            // Opening the sections may fire ChangePosition shifts, but the fixed positions set
            // just after override them.
            rank.GetComponent<Toggle>().isOn = true;
            songNan.GetComponent<Toggle>().isOn = true;
            songStyle.GetComponent<Toggle>().isOn = true;
            songNan.transform.localPosition = new Vector3(0,-315,0);
            songStyle.transform.localPosition = new Vector3(0,-719,0);

            // Both branches build the style labels and set contentSize; the server path does it
            // later, in the callback.
            if (Singleton<GameManager>.Instance.songbook.Count == 0)
            {
                MusicGameNet.GetInstance().GetSongBookInfo(14,GetSongBookServer);
            }
            else
            {
                CreatLable();
            }
            
            childRank.transform.GetChild(0).GetComponent<Toggle>().isOn = true;

            // Every fresh opening starts in default mode.
            btn_default.GetComponent<Toggle>().isOn = true;
            btn_new.GetComponent<Toggle>().isOn = false;

        }
    }

    void Start()
    {
        // Type 1 sets default mode and type 2 sets new mode.
        DefaultOrNew(btn_default, 1);
        DefaultOrNew(btn_new, 2);
    }

    void OnDisable()
    {
        // Switching the mode buttons off and clearing loadedName lets the same label request its
        // songs again the next time the window opens.
        for (int i = 0; i < modeBtn.transform.childCount; i++)
        {
            modeBtn.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        loadedName = string.Empty;
    }

    /// <summary>
    /// Turns off every child toggle; every child of obj must have a Toggle component.
    /// </summary>
    void ClearData(GameObject obj)
    {
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
    }

    /// <summary>
    /// Wires one collapsible section header. When it opens or closes, it shows or hides its first
    /// child (the label list) and moves the sections below it by 65 units per label; sectionIndex 1
    /// moves both targets, sectionIndex 2 moves only target2, and any other value moves neither.
    /// Example: opening a list with 4 labels pushes the lower sections down 4 * 65 = 260 and grows
    /// the content height by 260.
    /// </summary>
    void ChangePosition(GameObject self, GameObject target1, GameObject target2,int sectionIndex)
    {
        self.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
        {
            GameObject obj = self.transform.GetChild(0).gameObject;
            if (isOn)
            {
                obj.SetActive(true);
                self.transform.Find("switch").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/xia");
                // Every label in a newly opened list starts switched off.
                for (int i = 0; i < obj.transform.childCount; i++)
                {
                    obj.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
                }
                if (sectionIndex==1)
                {
                    target1.transform.localPosition = new Vector3(0, target1.transform.localPosition.y - obj.transform.childCount * 65, 0);
                    target2.transform.localPosition = new Vector3(0, target2.transform.localPosition.y - obj.transform.childCount * 65, 0);
                }
                if (sectionIndex==2)
                {
                    target2.transform.localPosition = new Vector3(0, target2.transform.localPosition.y - obj.transform.childCount * 65, 0);
                }
                // The width stays at 248 and only the height changes, starting from the cached
                // contentSize.
                content.GetComponent<RectTransform>().sizeDelta = new Vector2(248, contentSize.y + obj.transform.childCount * 65);
                contentSize = content.GetComponent<RectTransform>().sizeDelta;
            }
            else
            {
                obj.SetActive(false);
                self.transform.Find("switch").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/shang"); 
                if (sectionIndex==1)
                {
                    target1.transform.localPosition = new Vector3(0, target1.transform.localPosition.y + obj.transform.childCount * 65, 0);
                    target2.transform.localPosition = new Vector3(0, target2.transform.localPosition.y + obj.transform.childCount * 65, 0);
                }
                if (sectionIndex==2)
                {
                    target2.transform.localPosition = new Vector3(0, target2.transform.localPosition.y + obj.transform.childCount * 65, 0);
                }
                content.GetComponent<RectTransform>().sizeDelta = new Vector2(248, contentSize.y - obj.transform.childCount * 65);
                contentSize = content.GetComponent<RectTransform>().sizeDelta;
            }
            // The arrows on the other two sections are reset to match their own toggle state, xia
            // when open and shang when closed.
            if (target1.GetComponent<Toggle>().isOn)
            {
                target1.transform.Find("switch").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/xia");
            }
            else
            {
                target1.transform.Find("switch").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/shang");
                
            }
            if (target2.GetComponent<Toggle>().isOn)
            {
                target2.transform.Find("switch").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/xia");
            }
            else
            {
                target2.transform.Find("switch").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/shang");
            }
        });
    }

    void BackClick()
    {
        // Back does the same cleanup as search, then opens MainWindow.
        RegisterEventClick("Btn_Back", (go) =>
        {
            ClearData(songLevel);

            ClearData(childRank);
            for (int i = 0; i < style.transform.childCount; i++)
            {
                Destroy(style.transform.GetChild(i).gameObject);
            }
            Singleton<GameManager>.Instance.isReset = true;
            OpenUIWindow(WindowName.MainWindow.ToString());
        }, false);
    }


    void LableClick(GameObject lable)
    {
        for (int i = 0; i < lable.transform.childCount; i++)
        {
            // obj is declared inside the loop, so each listener captures its own label.
            GameObject obj = lable.transform.GetChild(i).gameObject;
            obj.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
            {
                // Only a label turning on and differing from loadedName triggers a request, so
                // picking the same label again sends nothing.
                if (value&&loadedName != obj.name)
                {
                    currentName = obj;
                    btn_default.GetComponent<Toggle>().isOn = true;
                    btn_new.GetComponent<Toggle>().isOn = false;
                   
                    Singleton<GameManager>.Instance.defaultMode = 1;
                    // Both branches pass the parsed name to SetChooseSongInfo; only names "1" to
                    // "5" also pass their number to GetSong. Example: label "3" gives GetSong(...,
                    // 3), and label "130" gives SetChooseSongInfo(2, 130) with GetSong(..., 0).
                    // Every label name must parse as an int, or int.Parse throws.
                    if (obj.name == "1" || obj.name =="2" || obj.name == "3" || obj.name == "4" || obj.name == "5")
                    {
                        Singleton<GameManager>.Instance.SetChooseSongInfo(2, int.Parse(obj.name));
                        GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, null,int.Parse(obj.name));
                    }
                    else
                    {
                        Singleton<GameManager>.Instance.SetChooseSongInfo(2, int.Parse(obj.name));
                        GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, null,0);
                    }
                   
                    loadedName = obj.name;
                }
               
            });
           
        }
    }

    void DefaultOrNew(GameObject obj, int type)
    {
        // Sets the mode, then repeats the LableClick request for currentName without checking
        // loadedName; a type other than 1 or 2 leaves defaultMode unchanged.
        EventTriggerListener.Get(obj).onClick = (go) =>
        {
            if (type==1)
            {
                Singleton<GameManager>.Instance.defaultMode = 1;
            }
            else if(type == 2)
            {
                Singleton<GameManager>.Instance.defaultMode = 2;
            }
            if (currentName.name == "1" || currentName.name == "2" || currentName.name == "3" || currentName.name == "4" || currentName.name == "5")
            {
                Singleton<GameManager>.Instance.SetChooseSongInfo(2, int.Parse(currentName.name));
                GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, null, int.Parse(currentName.name));
            }
            else
            {
                Singleton<GameManager>.Instance.SetChooseSongInfo(2, int.Parse(currentName.name));
                GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, null, 0);
            }
        };
    }

    public void GetSongBookServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Any other code or message leaves the window without style labels and leaves contentSize
        // unchanged.
        if (code == "200" && message == "success")
        {
            JsonData SongJson = data["songBookInfo"];
            List<SongBookInfo> songBook = JsonMapper.ToObject<List<SongBookInfo>>(SongJson.ToJson());
            List<int> typeId = new List<int>();
            if (songBook.Count > 0)
            {
                SongBookInfo obj = new SongBookInfo();
                // Every entry is added to GameManager.songbook, and each distinct songTypeId is
                // recorded in the order it first appears.
                for (int i = 0; i < songBook.Count; i++)
                {
                    obj = songBook[i];
                   
                    if (!typeId.Contains(obj.songTypeId))
                    {
                        typeId.Add(obj.songTypeId);
                    }
                    Singleton<GameManager>.Instance.songbook.Add(obj);
                }
                // Reversing puts the last type seen first. Example: ids 5, 7, 5, 9 collect as [5,
                // 7, 9] and become [9, 7, 5].
                typeId.Reverse();
                for (int i = 0; i < typeId.Count; i++)
                {
                    // These four type ids never get a style label.
                    if (typeId[i] == 110 || typeId[i] == 130 || typeId[i] == 131 || typeId[i] == 187)
                    {
                        continue;
                    }
                    // The prefab path is "androidbuttonlist/" plus the id; a type without a prefab
                    // is skipped.
                    GameObject go = ResourceLoadManager.GetInstance().LoadAssetOfResource("androidbuttonlist/" + typeId[i], false);
                    if (go!=null)
                    {
                        go.transform.SetParent(style.transform);
                        go.transform.localScale = Vector3.one;
                        go.name = typeId[i].ToString();
                        SongClick(go, typeId[i]);
                    }
                }
            }
            // Content height is three header heights plus 65 per label. Example: a header 80 high
            // with 2 rank, 5 level and 6 style labels gives 240 + 13 * 65 = 1085.
            int lableChild =  childRank.transform.childCount + songLevel.transform.childCount + style.transform.childCount;
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(248, rank.GetComponent<RectTransform>().sizeDelta.y*3 + lableChild * 65);
            contentSize = content.GetComponent<RectTransform>().sizeDelta;
        }
    }

    /// <summary>
    /// Builds the style labels like GetSongBookServer but from the cached songbook, and adds
    /// nothing to it.
    /// </summary>
    void CreatLable()
    {
        List<SongBookInfo> songBook = Singleton<GameManager>.Instance.songbook;
        List<int> typeId = new List<int>();
        for (int i = 0; i < songBook.Count; i++)
        {
            // Only songTypeId is copied, because only the distinct type ids are needed here.
            SongBookInfo obj = new SongBookInfo();
            obj.songTypeId = songBook[i].songTypeId;
            if (!typeId.Contains(obj.songTypeId))
            {
                typeId.Add(obj.songTypeId);
            }
        }
        typeId.Reverse();
        for (int i = 0; i < typeId.Count; i++)
        {
            if (typeId[i] == 110 || typeId[i] == 130 || typeId[i] == 131 || typeId[i] == 187)
            {
                continue;
            }
            GameObject go = ResourceLoadManager.GetInstance().LoadAssetOfResource("androidbuttonlist/" + typeId[i], false);
            if (go != null)
            {
                go.transform.SetParent(style.transform);
                go.transform.localScale = Vector3.one;
                go.name = typeId[i].ToString();
                SongClick(go, typeId[i]);
            }
        }
        int lableChild = childRank.transform.childCount + songLevel.transform.childCount + style.transform.childCount;
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(248, rank.GetComponent<RectTransform>().sizeDelta.y * 3 + lableChild * 65);
        contentSize = content.GetComponent<RectTransform>().sizeDelta;
    }

    void SongClick(GameObject obj,int ID)
    {
        // A prefab without a Toggle gets one, so the listener below can attach.
        if (obj.GetComponent<Toggle>() == null)
        {
            obj.AddComponent<Toggle>();
        }
        // Joining the ranking labels' ToggleGroup means a style label and a ranking label are not
        // both on at once.
        obj.GetComponent<Toggle>().group = childRank.GetComponent<ToggleGroup>();
        obj.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                // Clearing loadedName lets the same level or ranking label fire again after a style
                // was chosen, since LableClick ignores a label whose name equals loadedName.
                loadedName = string.Empty;
                currentName = obj;
                btn_default.GetComponent<Toggle>().isOn = true;
                btn_new.GetComponent<Toggle>().isOn = false;
                           
                Singleton<GameManager>.Instance.defaultMode = 1;
                Singleton<GameManager>.Instance.SetChooseSongInfo(2, ID);
                // Style labels always pass their type id to SetChooseSongInfo and 0 to GetSong.
                GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, null, 0);
            }
        });
    }

    /// <summary>
    /// Turns off the level and ranking labels but keeps the style labels and leaves isReset
    /// unchanged.
    /// </summary>
    public override void ResetWindow()
    {
        ClearData(songLevel);
        ClearData(childRank);
    }
}
