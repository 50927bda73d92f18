/*
 * Shows update and event notices in a two-tab popup. Turning a tab on clears the item list,
 * switches between a text view and a poster-with-QR view, and requests that tab's notices.
 * NoticeInfoServer builds one toggle per notice. Selecting a notice loads its content from
 * GameManager's caches, or from the server through NoticeContentServer, which also lowers the
 * unread count for unread notices. LoadImage downloads event posters and caches each with its QR
 * sprite. RunUpfateOrActive, sent by message, picks the tab and frame, and ClearData on disable
 * resets everything so the next opening reloads.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoticeWindow : BaseUIWindow
{
    private GameObject btn_Update, btn_Active, window, content, grid, cont, btn_back;
    private GameObject noticeScrollbar, contentScrollbar, updateNotice, activeNotice, background, qrWindow, close;
    private GameManager gameManager;
    private Text nowVersion, u_content, version, date,updateNum,activeNum;
    /// <summary>
    /// shownNotice holds the selected notice's object name and shownTab the selected tab's object
    /// name; both stop a re-selection from reloading.
    /// </summary>
    private string shownNotice, shownTab;
    /// <summary>
    /// Holds the state of the notice last selected, which NoticeContentServer reads later. State 1
    /// marks a notice whose red dot starts hidden and whose reply leaves the unread count alone.
    /// </summary>
    private int status;
    private int type;
    /// <summary>
    /// infoImg shows an event poster and qrImg its QR code; the same two images are reused for
    /// every event notice.
    /// </summary>
    private Image infoImg,qrImg;
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        MsgDispatcher.RegisterEvent(this, WindowName.NoticeWindow, "RunUpfateOrActive", delegate (object[] obj) {
            RunUpfateOrActive(obj);
        });
        gameManager                 = Singleton<GameManager>.Instance;
        shownNotice                 = string.Empty;
        shownTab                    = string.Empty;
        btn_back                    = transform.Find("Btn_Back").gameObject;
        window                      = transform.Find("Window").gameObject;
        grid                        = window.transform.Find("grid").gameObject;
        content                     = transform.Find("Content").gameObject;
        cont                        = content.transform.Find("content").gameObject;
        noticeScrollbar             = transform.Find("NoticeScrollbar").gameObject;
        contentScrollbar            = transform.Find("ContentScrollbar").gameObject;
        btn_Update                  = transform.Find("Btn_Control/Btn_Update").gameObject;
        btn_Active                  = transform.Find("Btn_Control/Btn_Active").gameObject;
        updateNotice                = transform.Find("Btn_Control/Btn_Update/Update").gameObject;
        activeNotice                = transform.Find("Btn_Control/Btn_Active/Active").gameObject;
        nowVersion                  = transform.Find("NowVersion").gameObject.GetComponent<Text>();
        version                     = transform.Find("Content/content/cont/version").gameObject.GetComponent<Text>();
        u_content                   = transform.Find("Content/content/cont/info").gameObject.GetComponent<Text>();
        infoImg                     = transform.Find("Content/content/cont/infoImg").gameObject.GetComponent<Image>();
        updateNum                   = transform.Find("Btn_Control/Btn_Update/Update/num").GetComponent<Text>();
        activeNum                   = transform.Find("Btn_Control/Btn_Active/Active/num").GetComponent<Text>();
        background                  = transform.Find("backGround").gameObject;
        close                       = transform.Find("Close").gameObject;
        qrWindow                    = transform.Find("Qr").gameObject;
        qrImg                       = transform.Find("Qr/qr").GetComponent<Image>();
        // The update tab requests type 1 notices and the event tab type 2. The same numbers choose
        // the text or the poster layout in NoticeClick.
        NoticeClick(btn_Update, 1);
        NoticeClick(btn_Active, 2);
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    private void OnEnable()
    {
        // Badges are refreshed from GameManager on every opening, because NoticeContentServer
        // lowers the counts stored there.
        ShowNoticeCount();
    }

    private void Start()
    {
        RegisterEventClick("Btn_Back", delegate
        {
            // Both scrollbars are set back to value 1 before leaving, so the next opening starts
            // at that end rather than where the user stopped.
            noticeScrollbar.GetComponent<Scrollbar>().value = 1.0f;
            contentScrollbar.GetComponent<Scrollbar>().value = 1.0f;
            OpenUIWindow(WindowName.MainWindow.ToString());
        }, false);

        EventTriggerListener.Get(close).onClick = delegate
        {
            CloseUIWindow();
            MsgDispatcher.SendEvent(this, WindowName.MainWindow, "MainNoticeCount", 0);
        };
    }
    
    public void RunUpfateOrActive(object[] obj)
    {
        // obj[0] picks the tab: 1 is updates, any other value is events. An obj[1] of 1 shows the
        // background and close button and hides back, and any other value does the reverse. Both
        // must be boxed ints or the casts throw.
        int type = (int)obj[0];
        int showBackground = (int)obj[1];
        if (type == 1)
        {
            // Turning a toggle on from off fires the NoticeClick listener, which loads that tab's
            // list unless it is already shownTab.
            btn_Update.GetComponent<Toggle>().isOn = true;
            btn_Active.GetComponent<Toggle>().isOn = false;
        }
        else
        {
            btn_Update.GetComponent<Toggle>().isOn = false;
            btn_Active.GetComponent<Toggle>().isOn = true;
        }

        if (showBackground == 1)
        {
            background.SetActive(true);
            close.SetActive(true);
            btn_back.SetActive(false);
        }
        else
        {
            Debug.Log(1111);
            close.SetActive(false);
            background.SetActive(false);
            btn_back.SetActive(true);
        }
    }

    private void ShowNoticeCount()
    {
        // Both badges start hidden and only a positive count shows one. An updateCount of 3 shows
        // "3"; a count of 0 keeps the badge hidden.
        updateNotice.Hide();
        activeNotice.Hide();
        if (gameManager.updateCount > 0)
        {
            updateNotice.Show();
            updateNum.text = gameManager.updateCount.ToString();
        }
        else
        {
            updateNotice.Hide();
        }

        if (gameManager.activeCount > 0)
        {
            activeNotice.Show();
            activeNum.text = gameManager.activeCount.ToString();
        }
        else
        {
            activeNotice.Hide();
        }
    }

    private void NoticeClick(GameObject obj, int type)
    {
        obj.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
        {
            // Only a switch to on for a tab other than shownTab does any work. The off event from
            // the other tab and re-selecting the current tab are ignored.
            if (value && shownTab != obj.name)
            {
                // Destroy is deferred to the end of the frame, so childCount stays fixed here and
                // all old items go together.
                for (int i = 0; i < grid.transform.childCount; i++)
                {
                    Destroy(grid.transform.GetChild(i).gameObject);
                }
                if (type == 2)
                {
                    u_content.gameObject.SetActive(false);
                    qrWindow.SetActive(true);
                    infoImg.gameObject.SetActive(true);
                    version.gameObject.SetActive(false);
                }
                else
                {
                    infoImg.gameObject.SetActive(false);
                    qrWindow.SetActive(false);
                    u_content.gameObject.SetActive(true);
                    version.gameObject.SetActive(true);
                }
                // shownTab is set right after the request is sent, so a second click before the
                // reply arrives is ignored, and a reply for a tab left since is dropped.
                MusicGameNet.GetInstance().NoticeInfo(type, data => { if (shownTab == obj.name) NoticeInfoServer(data); });
                shownTab = obj.name;

            }
        });
    }

    private void NoticeCountShow(int count, GameObject obj)
    {
        // At zero the whole badge is deactivated instead of showing "0".
        if (count > 0)
        {
            obj.transform.Find("num").GetComponent<Text>().text = count.ToString();
        }
        else
        {
            obj.SetActive(false);
        }
    }

    public void NoticeInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string mess = data["message"].ToString();
        // The reply needs both code "200" and message "success"; any other reply leaves the list
        // empty.
        if (code == "200" && mess == "success")
        {
            JsonData noticeData = data["noticeInfo"];
            List<NoticeInfoNet> list = JsonMapper.ToObject<List<NoticeInfoNet>>(noticeData.ToJson());
            for (int i = 0; i < list.Count; i++)
            {
                GameObject noticePrefab = (GameObject)Resources.Load("PrefabData/NoticeData");
                GameObject block = Instantiate(noticePrefab, grid.transform);
                block.name = list[i].noticeName;
                block.transform.Find("Name").GetComponent<Text>().text = list[i].noticeName;
                MacroMethod.CheckNameCount(block.transform.Find("Name").GetComponent<Text>(), list[i].noticeName);
                // The header text always takes the first notice, however many items follow.
                // nowVersion is also taken from the first notice, but only when some item has type
                // 1.
                version.text = list[0].noticeName + " (" + list[0].noticeTime + ")";
                if (list[i].type == 1)
                {
                    nowVersion.text = list[0].noticeName + "(当前已是最新版本)";
                }

                // A notice with state 1 shows no red dot from the start.
                if (list[i].state == 1)
                {
                    block.transform.Find("Red").gameObject.SetActive(false);
                }
                // NoticeItemClick also turns on the first grid child. For the first item this
                // selects it and loads its content; later calls find it already on, so nothing
                // changes.
                NoticeItemClick(block, list[i]);
            }
        }

    }
    private void NoticeItemClick(GameObject obj, NoticeInfoNet info)
    {
        if (obj.GetComponent<Toggle>() == null)
        {
            obj.AddComponent<Toggle>();
        }
        // Sharing the grid's ToggleGroup keeps one notice selected at a time.
        obj.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
        obj.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                // The red dot is hidden on every selection, but only an uncached notice's server
                // reply can lower the unread count.
                obj.transform.Find("Red").gameObject.SetActive(false);
                // shownNotice holds the item name, which is the notice name, so two notices with
                // the same name count as the same one.
                if (shownNotice != obj.name)
                {
                    status = info.state;
                    // Cached content is shown at once without touching the counts. Uncached
                    // content is requested with the notice's type and handled in
                    // NoticeContentServer.
                    if (info.type == 1)
                    {
                        if (gameManager.updateNoticeDic.ContainsKey(info.noticeId))
                        {
                            CreateUpdateNotice(info.noticeId, gameManager.updateNoticeDic[info.noticeId]);
                        }
                        else
                        {
                            MusicGameNet.GetInstance().NoticeContentInfo(info.noticeId, 1, NoticeContentServer);
                        }
                    }
                    else
                    {
                        if (gameManager.activeNoticeDic.ContainsKey(info.noticeId))
                        {
                            CreateActiveNotice(info.noticeId, infoImg, qrImg);
                        }
                        else
                        {
                            MusicGameNet.GetInstance().NoticeContentInfo(info.noticeId, 2, NoticeContentServer);
                        }
                    }
                  
                    contentScrollbar.GetComponent<Scrollbar>().value = 1.0f;
                    shownNotice = obj.name;
                    version.text = obj.name + " (" + info.noticeTime + ")";
                }
            }
        });
        if (grid.transform.childCount != 0)
        {
            grid.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
        }
    }

    private void NoticeContentServer(JsonData data)
    {
        string code = data["code"].ToString();
        string mess = data["message"].ToString();
        if (code == "200" && mess == "success")
        {
            JsonData contentData = data["noticeContent"];
            // type and noticeId arrive as strings and are parsed; a non-numeric value makes
            // int.Parse throw.
            int noticeType = int.Parse(data["type"].ToString());
            int id = int.Parse(data["noticeId"].ToString());
            if (noticeType == 1)
            {
                // For an unread notice (status not 1) the count drops by one and the badge
                // updates. For example, updateCount 3 becomes 2, and when it reaches 0
                // NoticeCountShow hides the badge. For a read notice the label is only rewritten.
                if (status == 1)
                {
                    updateNum.text = gameManager.updateCount.ToString();
                }
                else
                {
                    gameManager.updateCount--;
                    NoticeCountShow(gameManager.updateCount, updateNotice);
                }
                List<NoticeInfoLocal> list = JsonMapper.ToObject<List<NoticeInfoLocal>>(contentData.ToJson());
                // A second reply for the same id (reselected before the first arrived) replaces the
                // cached entry.
                gameManager.updateNoticeDic[id] = list;
                UpdateNoticeContent(list);
            }
            else
            {
                if (status == 1)
                {
                    activeNum.text = gameManager.activeCount.ToString();
                }
                else
                {
                    gameManager.activeCount--;
                    NoticeCountShow(gameManager.activeCount, activeNotice);
                }
                // Event content is a single object: content is the poster address and url is the
                // QR source, both passed to LoadImage.
                NoticeInfoLocal notice = JsonMapper.ToObject<NoticeInfoLocal>(contentData.ToJson());
                // The previous poster is cleared so it is not shown while the new one downloads.
                if (infoImg.sprite != null)
                {
                    infoImg.sprite = null;
                }
                StartCoroutine(LoadImage(notice.content, id, notice.url));
            }

        }
    }
    private void CreateUpdateNotice(int id, List<NoticeInfoLocal> info)
    {
        // The caller has already checked that the key exists, so this loop finds it once and shows
        // the content once.
        foreach (int i in gameManager.updateNoticeDic.Keys)
        {
            if (i == id)
            {
                UpdateNoticeContent(info);
            }
        }
    }
    private void UpdateNoticeContent(List<NoticeInfoLocal> info)
    {
        string layout = string.Empty;
        for (int i = 0; i < info.Count; i++)
        {
            // Lines are joined with "\n" and no trailing newline, so ["a b", "c"] becomes "a b\nc"
            // before the space swap.
            if (i != info.Count - 1)
            {
                layout = layout + info[i].content + "\n";
            }
            else
            {
                layout = layout + info[i].content;
            }
            // Spaces become non-breaking spaces so Unity's Text does not break lines at them. The
            // replace runs over the whole string each pass, which leaves already swapped parts
            // unchanged.
            layout = layout.Replace(" ", "\u00A0");
        }
        u_content.text = layout;
        // The content box keeps width 703 and its height becomes 57 plus the text's preferred
        // height, so the scroll area covers the whole text.
        cont.GetComponent<RectTransform>().sizeDelta = new Vector2(703, 57 + u_content.preferredHeight);
    }

    private void CreateActiveNotice(int id, Image poster, Image qr)
    {
        foreach (int i in gameManager.activeNoticeDic.Keys)
        {
            if (i == id)
            {
                // Each cached entry maps one poster sprite to its QR sprite. LoadImage stores
                // exactly one pair, so this loop runs once.
                foreach (Sprite s in gameManager.activeNoticeDic[id].Keys)
                {
                    poster.sprite = s;
                    // SetNativeSize has to come before the height is read, so the box matches the
                    // poster's full pixel height.
                    poster.SetNativeSize();
                    cont.GetComponent<RectTransform>().sizeDelta = new Vector2(703, poster.preferredHeight);
                    qr.sprite = gameManager.activeNoticeDic[id][poster.sprite];
                }
            }
        }

    }
    IEnumerator LoadImage(string url, int noticeId, string qrUrl)
    {
        // The wait window stays open while the poster downloads and is closed when it ends; a
        // failed download also logs an error.
        MusicGameNet.GetInstance().SetIsClose(false);
        GameInterface.GetInstance().OpenWaitWindow();
        GameInterface.GetInstance().ResetWaitWindow();
        WWW www = new WWW(url);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Dictionary<Sprite, Sprite> spriteDic = new Dictionary<Sprite, Sprite>();
            Texture2D t2d = www.texture;
            Rect rect = new Rect(0, 0, t2d.width, t2d.height);
            Sprite s = Sprite.Create(t2d, rect, new Vector2(0.5f, 0.5f));
            infoImg.sprite = s;
            infoImg.SetNativeSize();
            cont.GetComponent<RectTransform>().sizeDelta = new Vector2(703, infoImg.preferredHeight);
            qrImg.sprite = MacroMethod.CreatQrSprite(qrUrl);
            spriteDic.Add(s, qrImg.sprite);
            // Indexer assignment replaces an earlier entry for the same notice instead of throwing
            // as Add would.
            gameManager.activeNoticeDic[noticeId] = spriteDic;
            UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
        }
        else
        {
            Debug.LogError("NULL");
            UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
        }
    }
    private void OnDisable()
    {
        ClearData();
    }

    /// <summary>
    /// Clearing shownTab and shownNotice and switching both tabs off makes the next
    /// RunUpfateOrActive load the list again.
    /// </summary>
    private void ClearData()
    {
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        u_content.text = string.Empty;
        version.text = string.Empty;
        infoImg.sprite = null;
        nowVersion.text = string.Empty;
        btn_Update.GetComponent<Toggle>().isOn = false;
        btn_Active.GetComponent<Toggle>().isOn = false;
        shownNotice = string.Empty;
        shownTab = string.Empty;
    }
}
