/*
 * Builds and drives a song-picking screen: it fills a scrollable list of songs, wires the speed
 * and play-mode buttons, and starts a play session for the chosen song. GetSong stores the window
 * parts it is given and then runs three setup steps in order: speed buttons, mode buttons with
 * drag paging, and the list itself. Song pages are cached in GameManager's songInfo (defaultMode
 * 1) or newSongInfo (defaultMode 2), keyed by level id or difficulty. Uncached pages come from
 * MusicGameNet, or from a bundled file for key 6, and reach GetSongServer or
 * GetDifficultySongServer, which append to the cache and build rows. Picking a row runs ClickCtrl,
 * which records the song, fetches its tempo and enables only the playable modes. A mode click
 * either loads the game at once or, when logged in, waits for SaveStartServer's reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GetSongManager : MonoBehaviour, IMsgReceiver, IMsgSender
{
    /// <summary>
    /// Set by the first GetInstance call and returned by every later one.
    /// </summary>
    private static GetSongManager instance;

    private GameManager manager;

    private Transform windowGrid;//窗口容器
    private Transform speedWindow;//速度窗口
    private Transform modeBtn;//模式选项容器
    private Transform window;//窗口
    private string prefabName;
    private Scrollbar windowBar;
    private GameObject btn_add;
    private GameObject btn_down;
    private GameObject btn_one;
    private GameObject btn_five;
    private GameObject btn_ten;
    private GameObject speedShadow;//速度-阴影
    private GameObject btn_video;
    private GameObject btn_fruit;
    private GameObject btn_animal;
    private GameObject btn_pro;
    private GameObject noWindow;//空白窗口
    private GameObject btn_hand;//手框
    /// <summary>
    /// True from the moment a paging request is sent until either response handler runs; a drag
    /// while it is true sends nothing.
    /// </summary>
    private bool isLoading;
    private Image num_hundres;
    private Image num_decade;
    private Image num_theunit;
    private List<Image> speedList;

    /// <summary>
    /// Step used by the add and down buttons: one, five or ten.
    /// </summary>
    private NumType type;
    /// <summary>
    /// Speed shown in the three digit images and copied into chooseSongInfo.songSpeed when a mode
    /// starts; buttons keep it between 10 and 300, and ClickCtrl replaces it with the song's tempo.
    /// </summary>
    private int speed;
    private int difficulty;//难度，默认0，范围1-6

    public delegate void ProcessingDataOne(JsonData data);

    private Action songUseAction;//储存点击歌曲列表时的操作回调
    public Action saveComplete;//储存完成的动作回调

    /// <summary>
    /// On the first call a new GameObject carrying this component is made; par is applied only
    /// then, so later calls ignore it. Because UnityEngine.Object overloads ==, a destroyed
    /// instance also compares equal to null and causes a fresh object to be built.
    /// </summary>
    public static GetSongManager GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("GetSongManager");
            instance = go.AddComponent<GetSongManager>();
            if (par != null)
            {
                go.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// Unity runs Awake inside AddComponent, so manager and speedList already exist by the time
    /// GetInstance returns and GetSong can be called.
    /// </summary>
    private void Awake()
    {
        manager = GameManager.Instance;
        speedList = new List<Image>();
    }

    /// <summary>
    /// Meant to be called each time a list is opened; every field is overwritten, so the most
    /// recent call decides which window, grid and buttons all later callbacks touch. The window
    /// needs children named grid and bar, and bar needs a Scrollbar.
    /// </summary>
    public void GetSong(Transform _window, string _name, Transform _modeBtn, Transform _speed = null, int _difficulty = 0)
    {
        window = _window;
        windowGrid = _window.Find("grid");
        windowBar = _window.Find("bar").GetComponent<Scrollbar>();
        // noWindow is looked up only when the window has more than the grid and bar children;
        // otherwise it keeps whatever an earlier call stored.
        if (_window.childCount > 2)
        {
            noWindow = _window.Find("noWindow").gameObject;
            noWindow.Hide();
        }
        prefabName = _name;
        modeBtn = _modeBtn;
        // A null speed window leaves the speed buttons unwired, and speed keeps its previous
        // value.
        speedWindow = _speed;
        // Zero means the list is keyed by chooseSongInfo.levelId and fetched with GetSongInfo; any
        // other value serves as both the cache key and the request argument.
        difficulty = _difficulty;

        // Speed comes first so that speed is reset before the mode handlers can read it, and the
        // list is built last, once every button reference is current.
        AboutSpeed();
        AboutClickBtn();
        AboutGetSong();
    }

    /// <summary>
    /// 按钮-速度
    /// </summary>
    void AboutSpeed()
    {
        // Without a speed window none of the speed setup runs.
        if (speedWindow != null)
        {
            btn_add = speedWindow.Find("add").gameObject;
            btn_down = speedWindow.Find("down").gameObject;
            btn_one = speedWindow.Find("numBtn/one").gameObject;
            btn_five = speedWindow.Find("numBtn/five").gameObject;
            btn_ten = speedWindow.Find("numBtn/ten").gameObject;
            speedShadow = speedWindow.Find("shadow").gameObject;
            num_hundres = speedWindow.Find("num/hundres").GetComponent<Image>();
            num_decade = speedWindow.Find("num/decade").GetComponent<Image>();
            num_theunit = speedWindow.Find("num/theunit").GetComponent<Image>();

            // Rebuilt on every call so the digit images belong to the current speed window and not
            // to one from an earlier GetSong.
            speedList.Clear();
            speedList.Add(num_hundres);
            speedList.Add(num_decade);
            speedList.Add(num_theunit);

            // The absence check means each button gets its handler only once, on the first GetSong
            // that sees it; later calls reuse the existing listener.
            if (btn_add.GetComponent<EventTriggerListener>() == null)
            {
                // Adds the current step and caps at 300: with speed 296 and step ten, 306 becomes
                // 300 before the digits are redrawn.
                EventTriggerListener.Get(btn_add).onClick = obj =>
                {
                    switch (type)
                    {
                        case NumType.one:
                            ++speed;
                            break;
                        case NumType.five:
                            speed += 5;
                            break;
                        case NumType.ten:
                            speed += 10;
                            break;
                        default:
                            break;
                    }
                    if (speed >= 300)
                    {
                        speed = 300;
                    }
                    MacroMethod.SetSpriteNumber(speed, speedList, MusicGameManager.Instance.GameOverNumber);
                };
            }
            if (btn_down.GetComponent<EventTriggerListener>() == null)
            {
                // Subtracts the current step and floors at 10: with speed 14 and step five, 9
                // becomes 10.
                EventTriggerListener.Get(btn_down).onClick = go =>
                {
                    switch (type)
                    {
                        case NumType.one:
                            --speed;
                            break;
                        case NumType.five:
                            speed -= 5;
                            break;
                        case NumType.ten:
                            speed -= 10;
                            break;
                        default:
                            break;
                    }
                    if (speed <= 10)
                    {
                        speed = 10;
                    }
                    MacroMethod.SetSpriteNumber(speed, speedList, MusicGameManager.Instance.GameOverNumber);
                };
            }
            // The three step buttons only change type; the Toggle components show which one is
            // selected.
            if (btn_one.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_one).onClick = obj =>
                {
                    type = NumType.one;
                };
            }
            if (btn_five.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_five).onClick = obj =>
                {
                    type = NumType.five;
                };
            }
            if (btn_ten.GetComponent<EventTriggerListener>() == null)
            {
                EventTriggerListener.Get(btn_ten).onClick = obj =>
                {
                    type = NumType.ten;
                };
            }

            // Each GetSong resets the step to one and the speed to 80 and redraws the digits. Type
            // is set directly because these toggles change it only through their onClick handlers.
            btn_one.GetComponent<Toggle>().isOn = true;
            btn_five.GetComponent<Toggle>().isOn = false;
            btn_ten.GetComponent<Toggle>().isOn = false;
            type = NumType.one;
            speed = 80;
            MacroMethod.SetSpriteNumber(speed, speedList, MusicGameManager.Instance.GameOverNumber);
        }
    }

    /// <summary>
    /// 按钮-点击
    /// </summary>
    void AboutClickBtn()
    {
        // The drag handler is attached once per window object. Its lambda reads fields such as
        // difficulty and windowBar at drag time, so it follows the most recent GetSong.
        if (window.GetComponent<EventTriggerListener>() == null)
        {
            // Paging is triggered when a drag ends with the scrollbar at 0, the bottom of the
            // list, while more pages remain (page <= SumPage) and no page's reply is on its way.
            EventTriggerListener.Get(window.gameObject).my_DragEnd = obj =>
            {
                //bar的值为0时，拿数据
                if (windowBar.value == 0)
                {
                    // Picks the cache key the same way AboutGetSong does.
                    int levelID = -1;
                    if (difficulty == 0) // 难度选择
                    {
                        levelID = manager.chooseSongInfo.levelId;
                    }
                    else
                    {
                        levelID = difficulty;
                    }

                    // A key never cached in the mode's list (for example when the first request
                    // returned no songs) loads nothing.
                    ProxySongInfo proxy;
                    // TryGetValue sets proxy to null when the key is missing. In mode 2 the second
                    // lookup overwrites the first result, so only newSongInfo counts there.
                    manager.songInfo.TryGetValue(levelID, out proxy);
                    if (GameManager.Instance.defaultMode == 2)
                    {
                        manager.newSongInfo.TryGetValue(levelID, out proxy);
                    }
                    if (proxy != null && proxy.page <= proxy.SumPage && !isLoading)
                    {
                        // Set before the request goes out; both response handlers clear it as
                        // their first step, even when the reply reports failure.
                        isLoading = true;
                        if (difficulty == 0)
                        {
                            MusicGameNet.GetInstance().GetSongInfo(GetSongServer);
                        }
                        else
                        {
                            MusicGameNet.GetInstance().GetDifficultySongInfo(difficulty, GetDifficultySongServer);
                        }
                    }
                }
            };
        }

        // Mode buttons are found by child name. The hand button is optional, and btn_hand is
        // reassigned only when modeBtn has such a child.
        btn_video = modeBtn.Find("video").gameObject;
        btn_fruit = modeBtn.Find("fruit").gameObject;
        btn_animal = modeBtn.Find("animal").gameObject;
        btn_pro = modeBtn.Find("pro").gameObject;
        if (modeBtn.Find("hand"))
        {
            btn_hand = modeBtn.Find("hand").gameObject;
        }

        // Video mode is studyType 1. All mode buttons act only while their toggle is interactable
        // and a song is chosen, meaning songId is not -1. A guest goes straight to the video
        // window; a logged-in user asks the server to open a study record, and SaveStartServer
        // handles the reply.
        if (btn_video.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_video).SetScaleChange(false).onClick = obj =>
            {
                if (btn_video.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
                {
                    manager.chooseSongInfo.studyType = 1;
                    manager.chooseSongInfo.songSpeed = speed;
                    if (!GameManager.Instance.isLogin)
                    {
                        UIManager.GetInstance().ShowUIWindow(WindowName.VideoWindow.ToString());
                    }
                    else
                    {
                        MusicGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                    }
                }
            };
        }
        // Fruit mode is studyType 2. The study type is cast directly to EGameMode, so each number
        // set here is the mode passed to LoadGameFile.
        if (btn_fruit.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_fruit).SetScaleChange(false).onClick = obj =>
            {
                if (btn_fruit.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
                {
                    manager.chooseSongInfo.studyType = 2;
                    manager.chooseSongInfo.songSpeed = speed;
                    if (!GameManager.Instance.isLogin)
                    {
                        GameInterface.GetInstance().LoadGameFile(manager.chooseSongInfo.songName, manager.chooseSongInfo.songId.ToString(), speed, (EGameMode)manager.chooseSongInfo.studyType);
                    }
                    else
                    {
                        MusicGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                    }
                }
            };
        }
        // Animal mode is studyType 4; otherwise it follows the same guest or logged-in paths as
        // fruit.
        if (btn_animal.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_animal).SetScaleChange(false).onClick = obj =>
            {
                if (btn_animal.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
                {
                    manager.chooseSongInfo.studyType = 4;
                    manager.chooseSongInfo.songSpeed = speed;
                    if (!GameManager.Instance.isLogin)
                    {
                        GameInterface.GetInstance().LoadGameFile(manager.chooseSongInfo.songName, manager.chooseSongInfo.songId.ToString(), speed, (EGameMode)manager.chooseSongInfo.studyType);
                    }
                    else
                    {
                        MusicGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                    }
                }
            };
        }
        // Pro mode is studyType 3.
        if (btn_pro.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_pro).SetScaleChange(false).onClick = obj =>
            {
                if (btn_pro.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
                {
                    manager.chooseSongInfo.studyType = 3;
                    manager.chooseSongInfo.songSpeed = speed;
                    if (!GameManager.Instance.isLogin)
                    {
                        GameInterface.GetInstance().LoadGameFile(manager.chooseSongInfo.songName, manager.chooseSongInfo.songId.ToString(), speed, (EGameMode)manager.chooseSongInfo.studyType);
                    }
                    else
                    {
                        MusicGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                    }
                }
            };
        }
        // Hand mode is studyType 6 and is wired only when a hand button exists.
        if (btn_hand != null && btn_hand.GetComponent<EventTriggerListener>() == null)
        {
            EventTriggerListener.Get(btn_hand).SetScaleChange(false).onClick = obj =>
            {
                if (btn_hand.GetComponent<Toggle>().interactable && manager.chooseSongInfo.songId != -1)
                {
                    manager.chooseSongInfo.studyType = 6;
                    manager.chooseSongInfo.songSpeed = speed;
                    if (!GameManager.Instance.isLogin)
                    {
                        GameInterface.GetInstance().LoadGameFile(manager.chooseSongInfo.songName, manager.chooseSongInfo.songId.ToString(), speed, (EGameMode)manager.chooseSongInfo.studyType);
                    }
                    else
                    {
                        MusicGameNet.GetInstance().SaveStudyRecordStart(SaveStartServer);
                    }
                }
            };
        }

        // Every GetSong clears all mode selections, so no mode stays selected from an earlier
        // list.
        btn_video.GetComponent<Toggle>().isOn = false;
        btn_fruit.GetComponent<Toggle>().isOn = false;
        btn_animal.GetComponent<Toggle>().isOn = false;
        btn_pro.GetComponent<Toggle>().isOn = false;
        if (modeBtn.Find("hand"))
        {
            btn_hand.GetComponent<Toggle>().isOn = false;
        }
    }

    /// <summary>
    /// 获取歌曲列表
    /// </summary>
    void AboutGetSong()
    {
        // Resets the scrollbar to 1, the opposite end from the value 0 that triggers paging.
        windowBar.value = 1;

        //销毁对象
        for (int i = 0; i < windowGrid.childCount; ++i)
        {
            // Unity defers Destroy to the end of the frame, so childCount stays constant during
            // this loop and every old row is reached by index.
            Destroy(windowGrid.GetChild(i).gameObject);
        }

        // Entry 129 is dropped on each open, so that list is always fetched again instead of
        // coming from the cache.
        if (manager.songInfo.ContainsKey(129))
            manager.songInfo.Remove(129);

        int ID = -1;// 歌曲ID
        if (difficulty == 0) // 难度选择
        {
            ID = manager.chooseSongInfo.levelId;
        }
        else
        {
            ID = difficulty;
        }

        // Fetches the first page with the handler that matches how the list is keyed; it runs only
        // when the cache has no entry for ID.
        songUseAction = new Action(() =>
        {
            if (difficulty == 0) // 难度选择
            {
                MusicGameNet.GetInstance().GetSongInfo(GetSongServer);
            }
            else
            {
                MusicGameNet.GetInstance().GetDifficultySongInfo(difficulty, GetDifficultySongServer);
            }
        });
        // defaultMode 1 reads songInfo and 2 reads newSongInfo; any other mode builds no list and
        // sends no request.
        if (GameManager.Instance.defaultMode == 1)
        {
            if (manager.songInfo.ContainsKey(ID))
            {
                List<SongInfoNet> _songList = manager.songInfo[ID].songInfoList;
                CreatPrefab(_songList);
            }
            else
            {
                // In mode 1, key 6 is read from the bundled LoadData file instead of the network.
                if (ID == 6)//请求体验歌曲
                {
                    try
                    {
                        StartCoroutine(LoadData());
                    }
                    catch (Exception e)
                    {
                        ConnectCAndUnity.GetInstance().DisPlay(e.ToString());
                    }
                }
                else
                {
                    songUseAction();
                }
            }
        }
        else if (GameManager.Instance.defaultMode == 2)
        {
            if (manager.newSongInfo.ContainsKey(ID))
            {
                List<SongInfoNet> _songList = manager.newSongInfo[ID].songInfoList;
                CreatPrefab(_songList);
            }
            else
            {
                songUseAction();
            }
        }
    }

    /// <summary>
    /// Reads Experience.txt from StreamingAssets through WWW and hands the parsed JSON to
    /// GetSongServer. The file must therefore match a server reply, with code, message, sumPage and
    /// songInfo fields, and its list is cached under chooseSongInfo.levelId.
    /// </summary>
    private IEnumerator LoadData()// 从包中加载体验歌曲的信息
    {
        string filePath = Application.streamingAssetsPath + "/Experience.txt";
        WWW www = new WWW(filePath);
        yield return www;
        JsonData expInfo = null;
        // Skips the first three bytes, the UTF-8 byte order mark, so the file must begin with one
        // or its first three characters are lost.
        string tempString = Encoding.UTF8.GetString(www.bytes, 3, www.bytes.Length - 3);
        expInfo = JsonMapper.ToObject(tempString);

        // 处理歌曲基本信息
        if (expInfo != null)
            GetSongServer(expInfo);
    }

    /// <summary>
    /// 根据难度请求歌曲列表数据
    /// </summary>
    /// <param name="data"></param>返回服务器数据
    private void GetSongServer(JsonData data)
    {
        // Accepts a reply only when code is "200" and message is "success"; any other reply
        // changes nothing except clearing isLoading.
        isLoading = false;
        ProxySongInfo proxy = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // SumPage is kept only when this proxy becomes a new cache entry. For an existing
            // entry only the songs are appended, so the first page's SumPage stays in force.
            proxy.SumPage = int.Parse(data["sumPage"].ToString());
            JsonData songData = data["songInfo"];
            List<SongInfoNet> _newSongList = JsonMapper.ToObject<List<SongInfoNet>>(songData.ToJson());
            proxy.songInfoList = _newSongList;
            // An empty songInfo array caches and draws nothing.
            if (songData.Count > 0)
            {
                if (GameManager.Instance.defaultMode == 1)
                {
                    if (manager.songInfo.ContainsKey(manager.chooseSongInfo.levelId))
                    {
                        manager.songInfo[manager.chooseSongInfo.levelId].songInfoList.AddRange(proxy.songInfoList);
                    }
                    else
                    {
                        manager.songInfo.Add(manager.chooseSongInfo.levelId, proxy);
                    }
                    // Page counting: an entry whose page is below 1 is raised to 1 and then
                    // incremented, so it ends at 2 after the first page, then 3, and so on. With
                    // SumPage 3, the drag handler keeps paging while page is 2 or 3 and stops at
                    // 4.
                    if (manager.songInfo[manager.chooseSongInfo.levelId].page < 1)
                    {
                        manager.songInfo[manager.chooseSongInfo.levelId].page = 1;
                    }
                    manager.songInfo[manager.chooseSongInfo.levelId].page++;
                }
                else if (GameManager.Instance.defaultMode == 2)
                {
                    if (manager.newSongInfo.ContainsKey(manager.chooseSongInfo.levelId))
                    {
                        manager.newSongInfo[manager.chooseSongInfo.levelId].songInfoList.AddRange(proxy.songInfoList);
                    }
                    else
                    {
                        manager.newSongInfo.Add(manager.chooseSongInfo.levelId, proxy);
                    }
                    if (manager.newSongInfo[manager.chooseSongInfo.levelId].page < 1)
                    {
                        manager.newSongInfo[manager.chooseSongInfo.levelId].page = 1;
                    }
                    manager.newSongInfo[manager.chooseSongInfo.levelId].page++;
                }
                // Only the new songs are instantiated, so a later page appends rows below the ones
                // already in the grid.
                CreatPrefab(_newSongList);
            }
            else if (manager.chooseSongInfo.levelId == 129 && !manager.songInfo.ContainsKey(manager.chooseSongInfo.levelId))
            {
                // The empty-list notice is shown only for level 129 with no cached entry.
                noWindow.Show();
            }
        }
    }

    /// <summary>
    /// 根据具体歌曲数据
    /// </summary>
    /// <param name="data"></param>返回服务器数据 
    void GetDifficultySongServer(JsonData data)
    {
        // Works like GetSongServer but keys the cache by difficulty instead of
        // chooseSongInfo.levelId, and never shows the empty-list notice.
        isLoading = false;
        ProxySongInfo proxy = new ProxySongInfo();
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            proxy.SumPage = int.Parse(data["sumPage"].ToString());
            JsonData songData = data["songInfo"];
            List<SongInfoNet> _newSongList = JsonMapper.ToObject<List<SongInfoNet>>(songData.ToJson());
            proxy.songInfoList = _newSongList;
            if (songData.Count > 0)
            {
                if (GameManager.Instance.defaultMode == 1)
                {
                    if (manager.songInfo.ContainsKey(difficulty))
                    {
                        manager.songInfo[difficulty].songInfoList.AddRange(proxy.songInfoList);
                    }
                    else
                    {
                        manager.songInfo.Add(difficulty, proxy);
                    }
                    if (manager.songInfo[difficulty].page < 1)
                    {
                        manager.songInfo[difficulty].page = 1;
                    }
                    manager.songInfo[difficulty].page++;
                }
                else if (GameManager.Instance.defaultMode == 2)
                {
                    if (manager.newSongInfo.ContainsKey(difficulty))
                    {
                        manager.newSongInfo[difficulty].songInfoList.AddRange(proxy.songInfoList);
                    }
                    else
                    {
                        manager.newSongInfo.Add(difficulty, proxy);
                    }
                    if (manager.newSongInfo[difficulty].page < 1)
                    {
                        manager.newSongInfo[difficulty].page = 1;
                    }
                    manager.newSongInfo[difficulty].page++;
                }
                CreatPrefab(_newSongList);
            }
        }
    }

    /// <summary>
    /// 根据请求数据创建预制体
    /// </summary>
    /// <param name="songList"></param>歌曲列表
    void CreatPrefab(List<SongInfoNet> songList)
    {
        // Builds one row per song from the Resources prefab at "Ele/" plus prefabName. Each row is
        // named after the song and joins the grid's ToggleGroup, so selecting one row turns the
        // others off.
        for (int i = 0; i < songList.Count; ++i)
        {
            SongInfoNet song = songList[i];
            //创建预制体
            GameObject prefab = Resources.Load("Ele/" + prefabName) as GameObject;
            GameObject obj = Instantiate(prefab, windowGrid);
            obj.name = song.songName;
            Text songName = obj.transform.Find("nameMask/name").GetComponent<Text>();
            songName.text = song.songName;
            if (songName.GetComponent<SongClickMove>() == null)
            {
                songName.gameObject.AddComponent<SongClickMove>();
            }
            Transform collect = obj.transform.Find("collect");
            if (collect.GetComponent<CollectClick>() == null)
            {
                collect.gameObject.AddComponent<CollectClick>();
            }
            // Collect buttons are hidden for class type 6.
            if (manager.chooseSongInfo.classTypeId == 6)
            {
                collect.gameObject.Hide();
            }

            obj.GetComponent<Toggle>().group = windowGrid.GetComponent<ToggleGroup>();
            // The pass marker is optional in the prefab.
            if (obj.transform.Find("pass") != null)
            {
                // isPass and isCollect arrive as strings, and bool.Parse accepts only "true" or
                // "false" in any case; any other text throws a FormatException and stops the loop.
                if (bool.Parse(song.isPass))
                {
                    obj.transform.Find("pass").gameObject.Show();
                }
                else
                {
                    obj.transform.Find("pass").gameObject.Hide();
                }
            }

            if (bool.Parse(song.isCollect))
            {
                collect.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/red");
            }
            else
            {
                collect.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/white");
            }

            // The handler reacts only to a row turning on. song is declared inside the loop, so
            // each closure keeps its own row's data.
            obj.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    ClickCtrl(obj, song);
                }
            });
        }
        // With the pivot at the top edge, changes to the grid's height extend downward and the top
        // rows stay in place.
        windowGrid.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1f);
    }

    /// <summary>
    /// 控制点击后进行的操作
    /// </summary>
    /// <param name="obj">点击的对象</param>
    /// <param name="song">歌曲信息</param>
    private void ClickCtrl(GameObject obj, SongInfoNet song)
    {
        // Every child of modeBtn must carry a Toggle; each one is switched off, so a mode must be
        // picked again for the new song.
        for (int j = 0; j < modeBtn.childCount; j++)
        {
            modeBtn.GetChild(j).GetComponent<Toggle>().isOn = false;
        }
        manager.chooseSongInfo.songId = song.songId;
        manager.chooseSongInfo.songName = song.songName;

        // Only one name label at a time is the tracked mask: the previous one has its
        // SongClickMove reset before the new label replaces it.
        if (Singleton<GameManager>.Instance.mask != null)
        {
            Singleton<GameManager>.Instance.mask.GetComponent<SongClickMove>().ResetSongEle();
            Singleton<GameManager>.Instance.mask = null;
        }
        Singleton<GameManager>.Instance.mask = obj.transform.Find("nameMask/name").gameObject;
        // The tempo arrives through a callback and replaces whatever speed the user had set; the
        // digits and shadow update only when a speed window exists.
        GameInterface.GetInstance().GetSongTempo(song.songId.ToString(), (objSpeed) => {
            speed = objSpeed;
            if (speedWindow != null)
            {
                MacroMethod.SetSpriteNumber(speed, speedList, MusicGameManager.Instance.GameOverNumber);
                if (manager.CheckSpeedState(manager.chooseSongInfo.songId.ToString()))
                {
                    speedShadow.Show();
                }
                else
                {
                    speedShadow.Hide();
                }
            }
        });
        // All modes are enabled first, so each check below only has to switch off what this song
        // can't use.
        btn_video.GetComponent<Toggle>().interactable = true;
        btn_fruit.GetComponent<Toggle>().interactable = true;
        btn_animal.GetComponent<Toggle>().interactable = true;
        btn_pro.GetComponent<Toggle>().interactable = true;
        if (modeBtn.Find("hand"))
        {
            btn_hand.GetComponent<Toggle>().interactable = true;
        }
        // State 1 bases the modes on files alone: video on CheckVideoExist, and the other modes on
        // "<songId>.mid". Songs with any state other than 1 or 2 keep every mode enabled and leave
        // the shadows unchanged.
        if (song.songState == 1)
        {
            if (Singleton<AliYunDownload>.Instance.CheckVideoExist())
            {
                btn_video.transform.Find("shadow").gameObject.Hide();
            }
            else
            {
                btn_video.transform.Find("shadow").gameObject.Show();
                btn_video.GetComponent<Toggle>().interactable = false;
            }
            if (Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                btn_fruit.transform.Find("shadow").gameObject.Hide();
                btn_animal.transform.Find("shadow").gameObject.Hide();
                btn_pro.transform.Find("shadow").gameObject.Hide();
                if (btn_hand != null)
                {
                    btn_hand.transform.Find("shadow").gameObject.Hide();
                }
                // isBarLine is set to true here when the MIDI file exists; in state 1 without the
                // file it is left as it was.
                GameManager.Instance.isBarLine = true;
            }
            else
            {
                btn_fruit.transform.Find("shadow").gameObject.Show();
                btn_fruit.GetComponent<Toggle>().interactable = false;
                btn_animal.transform.Find("shadow").gameObject.Show();
                btn_animal.GetComponent<Toggle>().interactable = false;
                btn_pro.transform.Find("shadow").gameObject.Show();
                btn_pro.GetComponent<Toggle>().interactable = false;
                if (btn_hand != null)
                {
                    btn_hand.transform.Find("shadow").gameObject.Show();
                    btn_hand.GetComponent<Toggle>().interactable = false;
                }
            }
        }
        else if (song.songState == 2)
        {
            // State 2 also requires each mode's own server flag to equal 1, as well as the local
            // file.
            if (song.videoModeState == 1 && Singleton<AliYunDownload>.Instance.CheckVideoExist())
            {
                btn_video.transform.Find("shadow").gameObject.Hide();
            }
            else
            {
                btn_video.transform.Find("shadow").gameObject.Show();
                btn_video.GetComponent<Toggle>().interactable = false;
            }
            // In state 2 the hand button follows the fruit flag.
            if (song.fruitModeState == 1 && Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                btn_fruit.transform.Find("shadow").gameObject.Hide();
                if (btn_hand != null)
                {
                    btn_hand.transform.Find("shadow").gameObject.Hide();
                }
            }
            else
            {
                btn_fruit.transform.Find("shadow").gameObject.Show();
                btn_fruit.GetComponent<Toggle>().interactable = false;
                if (btn_hand != null)
                {
                    btn_hand.transform.Find("shadow").gameObject.Show();
                    btn_hand.GetComponent<Toggle>().interactable = false;
                }
            }
            // Animal mode needs both animalModeState and professModeState to be 1.
            if (song.animalModeState == 1 && song.professModeState == 1 && Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                btn_animal.transform.Find("shadow").gameObject.Hide();
            }
            else
            {
                btn_animal.transform.Find("shadow").gameObject.Show();
                btn_animal.GetComponent<Toggle>().interactable = false;
            }
            // In state 2, isBarLine follows the pro mode result in both directions.
            if (song.professModeState == 1 && Singleton<AliYunDownload>.Instance.IsExistSongFile(song.songId + ".mid"))
            {
                btn_pro.transform.Find("shadow").gameObject.Hide();
                GameManager.Instance.isBarLine = true;
            }
            else
            {
                btn_pro.transform.Find("shadow").gameObject.Show();
                btn_pro.GetComponent<Toggle>().interactable = false;
                GameManager.Instance.isBarLine = false;
            }
        }
    }

    #region 开始学习前服务器数据处理
    /// <summary>
    /// 开始学习前服务器数据处理
    /// </summary>
    public void SaveStartServer(JsonData data)
    {
        // Reply to SaveStudyRecordStart; anything other than "200" with "success" changes nothing.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            int sum = int.Parse(data["sum"].ToString());
            int state = int.Parse(data["state"].ToString());
            // A negative balance is stored as 0.
            if(sum < 0)
            {
                sum = 0;
            }
            manager.userInfo.practiceCoin = sum;
            // Play is allowed with state 1 and coins left, with state 2, for class type 6, or for
            // vipState 1. Example: state 1 with sum -3 becomes 0, fails the first test, and shows
            // the lessMoney tip unless class 6 or VIP applies.
            if ((state == 1 && sum > 0) || 
                state == 2 ||
                manager.chooseSongInfo.classTypeId == 6 ||
                manager.userInfo.vipState == 1)
            {
                manager.chooseSongInfo.studyRecordId = data["studyRecordInfo"].ToString();
                // Study types 1 and 5 open the video window and then run saveComplete once before
                // clearing it. Game modes load with the speed stored when the mode was clicked and
                // leave saveComplete set.
                if (manager.chooseSongInfo.studyType == 1 || manager.chooseSongInfo.studyType == 5)
                {
                    UIManager.GetInstance().ShowUIWindow(WindowName.VideoWindow.ToString());
                    if(saveComplete != null)
                    {
                        saveComplete();
                        saveComplete = null;
                    }
                }
                else
                {
                    GameInterface.GetInstance().LoadGameFile(manager.chooseSongInfo.songName, manager.chooseSongInfo.songId.ToString(), manager.chooseSongInfo.songSpeed, (EGameMode)manager.chooseSongInfo.studyType);
                }
            }
            else
            {
                GameInterface.GetInstance().OpenTips(TipName.lessMoney, null, null, null);
            }
        }
    }
    #endregion
}
