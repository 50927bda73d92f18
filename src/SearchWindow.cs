/*
 * Lets the user search songs by keyword and start a study mode for the song they pick. Keys under
 * "Num" build the search text, and the Search button either uses results already cached in
 * manager.searchInfo or asks the server, whose reply SearchSongServer merges into that cache and
 * turns into list rows. Dragging the list to the scrollbar's zero end requests further pages for
 * the current keyword. Picking a row runs ClickCtrl, which stores the song in
 * manager.chooseSongInfo and enables each mode button only when the needed local files exist. A
 * mode button then sets studyType and starts the study record; songId -1 means no song is picked,
 * and all mode buttons ignore clicks in that state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
/// <summary>
/// 歌曲搜索界面
/// </summary>
public class SearchWindow : BaseUIWindow
{
    #region 组件
    private GameManager manager;
    private Transform windowGrid;
    private Transform inputNum;
    private Transform modeBtn;
    private GameObject back;
    private GameObject search;
    private GameObject video;
    private GameObject fruit;
    private GameObject animal;
    private GameObject pro;
    private GameObject textImage;
    private GameObject noWindow;
    private GameObject btn_hand;
    private Text searchText;
    private Scrollbar bar;
    /// <summary>
    /// The keyword whose results are in the grid; it blocks repeat searches for the same text and
    /// lets replies for an older keyword be dropped.
    /// </summary>
    private string searchtxt;
    /// <summary>
    /// True from sending a search request until its reply is handled; paging requests are not sent
    /// while it is set, but the Search button does not check it.
    /// </summary>
    private bool isLoading;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        manager = Singleton<GameManager>.Instance;
        // Init must run first, because the ratio adjustment below uses the back field it sets.
        Init();
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    /// <summary>
    /// 获取组件
    /// </summary>
    private void Init()
    {
        windowGrid = transform.Find("Window/grid");
        inputNum = transform.Find("Num");
        modeBtn = transform.Find("ModeBtn");
        back = transform.Find("Btn_Back").gameObject;
        search = transform.Find("Search").gameObject;

        video = transform.Find("ModeBtn/video").gameObject;
        fruit = transform.Find("ModeBtn/fruit").gameObject;
        animal = transform.Find("ModeBtn/animal").gameObject;
        btn_hand = transform.Find("ModeBtn/hand").gameObject;
        pro = transform.Find("ModeBtn/pro").gameObject;

        textImage = transform.Find("Text").gameObject;
        noWindow = transform.Find("NoWindow").gameObject;
        searchText = transform.Find("Text/Text").GetComponent<Text>();
        bar = transform.Find("Window/bar").GetComponent<Scrollbar>();
        InputInit();
    }

    /// <summary>
    /// 输入框初始化
    /// </summary>
    private void InputInit()
    {
        // Each child of Num is a key whose GameObject name is the text it types, except BACK
        // (delete one character) and NULL (clear). The button variable is declared inside the
        // loop, so each handler captures its own key.
        for (int i = 0; i < inputNum.childCount; i++)
        {
            GameObject button = inputNum.GetChild(i).gameObject;
            EventTriggerListener.Get(button).onClick = (GameObject go) =>
            {
                if (button.name == "BACK")
                {
                    if (searchText.text != string.Empty && searchText.text != "请输入关键字：")
                    {
                        // The empty and placeholder checks stop Substring from getting a length of
                        // -1 and stop the prompt text from being cut.
                        searchText.text = searchText.text.Substring(0, searchText.text.Length - 1);
                    }
                }
                else if (button.name == "NULL")
                {
                    // Clears typed text to empty but does not bring the placeholder back; only
                    // ResetSearch restores it.
                    if (searchText.text != "请输入关键字：")
                        searchText.text = string.Empty;
                }
                else
                {
                    // The first key typed over the placeholder clears it and switches from the
                    // gray italic prompt style to black normal text.
                    if (searchText.text == "请输入关键字：")
                    {
                        searchText.text = string.Empty;
                        searchText.color = Color.black;
                        searchText.fontStyle = FontStyle.Normal;
                    }
                    // Appends the key's name, so "ab" followed by key "c" gives "ab" + "c" =
                    // "abc".
                    searchText.text += button.name;
                }
            };
        }
    }

    private void OnEnable()
    {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.SearchWindow;
        // isReset is set by the back button; when it is false, the window comes back with the
        // previous results and selection unchanged.
        if (manager.isReset)
        {
            ResetSearch();
            for (int i = 0; i < modeBtn.childCount; i++)
            {
                // Each mode toggle goes back to its default state: shadow hidden, clickable and
                // off.
                modeBtn.GetChild(i).Find("shadow").gameObject.Hide();
                modeBtn.GetChild(i).GetComponent<Toggle>().interactable = true;
                modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
        }
    }

    private void ResetSearch()
    {
        manager.chooseSongInfo.songId = -1;
        searchtxt = string.Empty;
        noWindow.Hide();
        for (int i = 0; i < windowGrid.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and indexing by i reaches every row.
            Destroy(windowGrid.GetChild(i).gameObject);
        }
        searchText.text = "请输入关键字：";
        searchText.color = Color.gray;
        searchText.fontStyle = FontStyle.Italic;
        // Hides the marker that clicking the search box shows.
        textImage.transform.Find("Image").gameObject.Hide();
    }

    // Use this for initialization
    void Start()
    {
        // Clears the selection and sets isReset, so the next OnEnable starts with an empty search.
        RegisterEventClick(back, (GameObject go) =>
        {
            manager.chooseSongInfo.songId = -1;
            manager.isReset = true;
            OpenUIWindow(WindowName.MagicLibraryWindow.ToString());
        });

        //点击歌曲搜索框
        RegisterEventClick(textImage, (GameObject go) =>
        {
            textImage.transform.Find("Image").gameObject.Show();
            if (searchText.text == "请输入关键字：")
                searchText.text = string.Empty;
        });

        //点击search按钮 在服务器中搜索
        RegisterEventClick(search, (GameObject go) =>
         {
             // Runs only for real typed text that differs from the last searched keyword; pressing
             // Search again with the same text does nothing.
             if (searchText.text != string.Empty && searchText.text != "请输入关键字：" && searchText.text != searchtxt)
             {
                 manager.chooseSongInfo.songId = -1;
                 if (windowGrid.childCount > 0)
                 {
                     for (int i = 0; i < windowGrid.childCount; i++)
                     {
                         Destroy(windowGrid.GetChild(i).gameObject);
                     }
                 }

                 searchtxt = searchText.text;
                 //先查本地字典，没有的话再到服务器查
                 if (manager.searchInfo.ContainsKey(searchtxt))
                 {
                     noWindow.Hide();
                     // On a cache hit, rows are rebuilt from every page stored so far for this
                     // keyword, and no request is sent.
                     CreatPrefab(manager.searchInfo[searchtxt].songInfoList);
                 }
                 else
                 {
                     // The keyword is copied to a local variable so the reply stays tied to the
                     // text it was requested for, even if searchtxt changes before it arrives.
                     string keyword = searchtxt;
                     isLoading = true;
                     MusicGameNet.GetInstance().SearchSong(keyword, (data) => SearchSongServer(data, keyword));
                 }
                 GameInterface.GetInstance().SearchText = searchtxt;
             }
         },isChange: true);

        EventTriggerListener.Get(windowGrid.parent.gameObject).my_DragEnd = (GameObject go) =>
        {
            // Paging only continues keywords that already have a cached entry; a keyword's first
            // request always comes from the Search button.
            if (bar.value == 0 && searchtxt != null && manager.searchInfo.ContainsKey(searchtxt))
            {
                ProxySongInfo songRecord = manager.searchInfo[searchtxt];
                // page is the next page to ask for; it is raised after each non-empty reply, so
                // loading ends once it passes SumPage. No page is asked for while a reply is on its
                // way.
                if (songRecord.page <= songRecord.SumPage && !isLoading)
                {
                    string keyword = searchtxt;
                    isLoading = true;
                    MusicGameNet.GetInstance().SearchSong(keyword, (data) => SearchSongServer(data, keyword));
                }
            }


        };

        //点击视频模式
        EventTriggerListener.Get(video).SetScaleChange(false).onClick = (GameObject go) =>
        {
            // The mode handlers differ only in studyType: video 1, fruit 2, professional 3, animal
            // 4, hand 6. Each needs the toggle to be interactable (ClickCtrl turns this off when
            // files are missing) and a chosen song. songSpeed is reset to -1 before the study
            // record is started.
            if (video.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
            {
                manager.chooseSongInfo.studyType = 1;
                manager.chooseSongInfo.songSpeed = -1;
                MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);
            }
        };

        //点击蔬果模式
        EventTriggerListener.Get(fruit).SetScaleChange(false).onClick = (GameObject go) =>
        {
            if (fruit.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
            {
                manager.chooseSongInfo.studyType = 2;
                manager.chooseSongInfo.songSpeed = -1;
                MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);
            }
        };

        //点击动物模式
        EventTriggerListener.Get(animal).SetScaleChange(false).onClick = (GameObject go) =>
        {
            if (animal.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
            {
                manager.chooseSongInfo.studyType = 4;
                manager.chooseSongInfo.songSpeed = -1;
                MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);
            }
        };

        EventTriggerListener.Get(pro).SetScaleChange(false).onClick = (GameObject go) =>
        {
            if (pro.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
            {
                manager.chooseSongInfo.studyType = 3;
                manager.chooseSongInfo.songSpeed = -1;
                MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);
            }
        };
        // Unlike the other mode buttons, the hand button gets its handler only if it has no
        // EventTriggerListener yet.
        if (btn_hand.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_hand).SetScaleChange(false).onClick = (GameObject go) =>
            {
                if (btn_hand.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
                {
                    manager.chooseSongInfo.studyType = 6;
                    manager.chooseSongInfo.songSpeed = -1;
                    MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);
                }
            };
        }
    }

    #endregion

    #region 流程
    //搜索
    private void SearchSongServer(JsonData data, string keyword)
    {
        // Cleared first, so a failed or empty reply also allows the next page request.
        isLoading = false;
        ProxySongInfo proxy = new ProxySongInfo();
        

        string code = data["code"].ToString();
        string msg = data["message"].ToString();
        if (code == "200" && msg == "success")
        {
            // sumPage is parsed with int.Parse, which throws if the value is not a plain integer.
            proxy.SumPage = int.Parse(data["sumPage"].ToString());
            JsonData songInfo = data["songInfo"];
            List<SongInfoNet> songs = JsonMapper.ToObject<List<SongInfoNet>>(songInfo.ToJson());
            proxy.songInfoList = songs;

            if (songInfo.Count > 0)
            {
                noWindow.Hide();

                // For a keyword already cached, only the new songs are appended; the new proxy,
                // with its SumPage, is discarded, so the first reply's SumPage stays in use.
                if (manager.searchInfo.ContainsKey(keyword))
                {
                    manager.searchInfo[keyword].songInfoList.AddRange(proxy.songInfoList);
                }
                else
                {
                    manager.searchInfo.Add(keyword, proxy);
                }
                // Any page value below 1 is raised to 1 and then incremented. With SumPage 3, the
                // first reply leaves page at 2, paging raises it to 3 and then 4, and at 4 > 3
                // paging stops after three non-empty replies.
                if (manager.searchInfo[keyword].page < 1)
                {
                    manager.searchInfo[keyword].page = 1;
                }
                manager.searchInfo[keyword].page += 1;
                // Only the newly received songs are added as rows, because earlier pages' rows are
                // already in the grid; none when another keyword was searched since.
                if (keyword == searchtxt)
                {
                    CreatPrefab(songs);
                }
            }
            else
            {
                // The "no results" panel appears only when the keyword has never had results and
                // is still current; an empty later page leaves the existing rows in place.
                if (!manager.searchInfo.ContainsKey(keyword) && keyword == searchtxt)
                {
                    noWindow.Show();
                }
            }
        }
    }
    private void CreatPrefab(List<SongInfoNet> songList)
    {
        for (int i = 0; i < songList.Count; i++)
        {
            SongInfoNet song = songList[i];

            // A row is created from the Resources prefab Ele/searchEle and parented under the
            // grid.
            GameObject itemGo = Resources.Load("Ele/searchEle") as GameObject;
            GameObject go = Instantiate(itemGo, windowGrid);
            go.name = song.songName;
            Text text = go.transform.Find("nameMask/name").GetComponent<Text>();

            text.text = song.songName;

            // The click components are added only when the prefab does not already have them, so a
            // row never gets two of each.
            if (text.GetComponent<SongClickMove>() == null)
                text.gameObject.AddComponent<SongClickMove>();

            Transform collect = go.transform.Find("collect");
            if (collect.GetComponent<CollectClick>() == null)
                collect.gameObject.AddComponent<CollectClick>();

            // Sharing the grid's ToggleGroup keeps at most one row on, and turning a row on runs
            // ClickCtrl through the listener below.
            go.GetComponent<Toggle>().group = windowGrid.GetComponent<ToggleGroup>();

            //判断是否收藏
            if (bool.Parse(song.isCollect))
            {
                // isCollect arrives as a string; bool.Parse accepts only "true" or "false", in any
                // letter case, and throws on anything else. A collected song gets the red sprite.
                go.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
            }
            else
            {
                go.transform.Find("collect").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/white");
            }


            //点击歌曲，其学练场次按钮给他开启
            go.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                {

                    ClickCtrl(go, song);
                }
            });
        }
        // A pivot at the top centre anchors the grid at its top edge, so new rows extend it
        // downward.
        windowGrid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
    }
    
    /// <summary>
    /// ClickCtrl turns every mode toggle off, stores the song as the current choice and resets the
    /// previously selected name before remembering the new one in manager.mask. It then enables all
    /// five mode buttons and disables those whose files or mode flags are missing. For a songState
    /// other than 1 or 2, all five stay enabled and their shadows are left as they were.
    /// </summary>
    private void ClickCtrl(GameObject obj,SongInfoNet song)
    {
        //先把场次按钮关闭
        for (int i = 0; i < modeBtn.childCount; i++)
        {
            modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        manager.chooseSongInfo.songId = song.songId;
        manager.chooseSongInfo.songName = song.songName;

        // Starts false and becomes true only when a professional-capable MIDI file is found below.
        Singleton<GameManager>.Instance.isBarLine = false;

        if (Singleton<GameManager>.Instance.mask != null)
            Singleton<GameManager>.Instance.mask.GetComponent<SongClickMove>().ResetSongEle();
        Singleton<GameManager>.Instance.mask = obj.transform.Find("nameMask/name").gameObject;

        video.GetComponent<Toggle>().interactable = true;
        fruit.GetComponent<Toggle>().interactable = true;
        animal.GetComponent<Toggle>().interactable = true;
        pro.GetComponent<Toggle>().interactable = true;
        btn_hand.GetComponent<Toggle>().interactable = true;
        if (song.songState == 1)
        {
            if (Singleton<AliYunDownload>.Instance.CheckVideoExist())
            {
                video.transform.Find("shadow").gameObject.Hide();
            }
            else
            {
                video.transform.Find("shadow").gameObject.Show();
                video.GetComponent<Toggle>().interactable = false;
            }
            // MIDI modes look for the file named songId plus ".mid", so songId 42 is checked as
            // "42.mid".
            if (Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                fruit.transform.Find("shadow").gameObject.Hide();
                animal.transform.Find("shadow").gameObject.Hide();
                pro.transform.Find("shadow").gameObject.Hide();
                btn_hand.transform.Find("shadow").gameObject.Hide();
                Singleton<GameManager>.Instance.isBarLine = true;
            }
            else
            {
                fruit.transform.Find("shadow").gameObject.Show();
                fruit.GetComponent<Toggle>().interactable = false;
                animal.transform.Find("shadow").gameObject.Show();
                animal.GetComponent<Toggle>().interactable = false;
                pro.transform.Find("shadow").gameObject.Show();
                pro.GetComponent<Toggle>().interactable = false;
                btn_hand.transform.Find("shadow").gameObject.Show();
                btn_hand.GetComponent<Toggle>().interactable = false;
            }
        }
        else if (song.songState == 2)
        {
            //前面已经预加载好所有模式的文件，只要有文件，就可以开启.
            if (song.videoModeState == 1 && Singleton<AliYunDownload>.Instance.CheckVideoExist())
            {
                video.transform.Find("shadow").gameObject.Hide();
            }
            else
            {
                video.transform.Find("shadow").gameObject.Show();
                video.GetComponent<Toggle>().interactable = false;
            }
            // For songState 2, each mode's flag must be 1 as well as its file existing. The hand
            // button follows the fruit flag.
            if (song.fruitModeState == 1 && Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                fruit.transform.Find("shadow").gameObject.Hide();
                btn_hand.transform.Find("shadow").gameObject.Hide();
            }
            else
            {
                fruit.transform.Find("shadow").gameObject.Show();
                fruit.GetComponent<Toggle>().interactable = false;
                btn_hand.transform.Find("shadow").gameObject.Show();
                btn_hand.GetComponent<Toggle>().interactable = false;
            }

            // Animal mode needs both the animal flag and the professional flag set to 1.
            if (song.animalModeState == 1 && song.professModeState == 1 && Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                animal.transform.Find("shadow").gameObject.Hide();
            }
            else
            {
                animal.transform.Find("shadow").gameObject.Show();
                animal.GetComponent<Toggle>().interactable = false;
            }
            if (song.professModeState == 1 && Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                pro.transform.Find("shadow").gameObject.Hide();
                // For songState 2, isBarLine follows the professional mode's availability.
                Singleton<GameManager>.Instance.isBarLine = true;
            }
            else
            {
                pro.transform.Find("shadow").gameObject.Show();
                Singleton<GameManager>.Instance.isBarLine = false;
                pro.GetComponent<Toggle>().interactable = false;
            }

        }
    }

    private void OnDisable()
    {
    }
    #endregion


}
