/*
 * Shows the user's earned certificates, fetched again each time the window is enabled.
 * CertificateServer receives the reply and splits the entries into two shared GameManager lists:
 * certificateType 1 goes to baseInfoDic and every other value goes to songInfoDic. It then fills
 * the preview from the first entry of the larger list and adds one grid row per distinct
 * certificate name. Clicking a row stores its name in selectName, and the category toggle that is
 * on picks the list to search; BasicClickByName or SongClickByName finds the match and
 * ShowChooseContent redraws the preview in the layout for the certificate's type. Disabling the
 * window clears the texts and destroys the rows, so the next enable rebuilds everything from the
 * server.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CertificateWindow : BaseUIWindow
{
    GameObject btn_skill;
    GameObject btn_pricatice;
    GameObject btn_back;

    GameObject window;
    GameObject grid;
    GameObject scrollbar;
    GameObject BtnData;

    GameObject btn_big;
    GameObject b_certificate;
    GameObject noCertificate;
    GameObject noIpa;
    GameObject btn_Prove;

    Text names;
    Text gender;
    Text engName;
    Text engGender;
    Text timer;
    Text number;
    Image prove;
    Image seal;

    Image b_seal;
    Text b_name;
    Text b_gender;
    Text b_ename;
    Text b_engender;
    Text b_data;
    Text b_number;

    /// <summary>
    /// Layout code copied from the first server entry; CertificateServer and CreatCertificateInfo
    /// use it to choose a layout, while ShowChooseContent uses each certificate's own type instead.
    /// </summary>
    int type;
    int chooseBookType;//1 技法 2 乐理
    /// <summary>
    /// Name of the row last switched on. It stays null until a row toggle fires, so a lookup made
    /// before then only matches an entry whose name is null.
    /// </summary>
    string selectName;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        btn_back = transform.Find("Btn_Back").gameObject;

        scrollbar = transform.Find("Scrollbar").gameObject;
        window = transform.Find("Window").gameObject;

        grid = window.transform.Find("grid").gameObject;
        //skill part
        btn_skill = transform.Find("Prove/Btn_Skill").gameObject;
        btn_pricatice = transform.Find("Prove/Btn_Pricatice").gameObject;
        //prove part
        btn_big = transform.Find("Btn_Big").gameObject;
        names = transform.Find("ProveImg/name").GetComponent<Text>();
        gender = transform.Find("ProveImg/gender").GetComponent<Text>();
        engName = transform.Find("ProveImg/englishName").GetComponent<Text>();
        engGender = transform.Find("ProveImg/englishGender").GetComponent<Text>();
        timer = transform.Find("ProveImg/time").GetComponent<Text>();
        number = transform.Find("ProveImg/number").GetComponent<Text>();
        seal = transform.Find("ProveImg/seal").GetComponent<Image>();
        prove = transform.Find("ProveImg").GetComponent<Image>();

        b_certificate = transform.Find("Certificate").gameObject;


        // transform.Find is case-sensitive, so "noIpa" and "NoIpa" are two different children: the
        // first is shown when a category has no certificate under the selected name, the second
        // when the user has no certificates at all.
        noCertificate = transform.Find("noIpa").gameObject;//没有技法章节
        noIpa = transform.Find("NoIpa").gameObject;//没有Ipa
        btn_Prove= transform.Find("NoIpa").gameObject;
        // On the 1080 screen ratio the back button is shifted by the shared pos1080 offset.
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition = btn_back.transform.localPosition - WindowManager.Instance.pos1080;
        }
    }
    void OnEnable()
    {
        // Runs on every enable, unlike Start, so the list and preview are refilled from the server
        // each time the window is shown.
        MusicGameNet.GetInstance().GetCertificateInfo(CertificateServer);
    }
    // Use this for initialization
    void Start()
    {
        // Start runs once per component, so each click handler is registered only once even though
        // the window is enabled and disabled many times.
        SkillClick();
        SongClick();
        BackClick();
        BigClick();
        MinClick();
    }
    void OnDisable()
    {
        ClearData();

        // Destroy only takes effect at the end of the frame, so childCount stays the same during
        // this loop and every row is reached.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
    }

    void BackClick()
    {
        RegisterEventClick("Btn_Back", (go) =>
        {
            // Resets the scrollbar to value 1 so the list starts at the same position the next
            // time the window is opened.
            scrollbar.GetComponent<Scrollbar>().value = 1;
            OpenUIWindow(WindowName.MyResultWindow.ToString());
        });
    }

    void BigClick()
    {
        RegisterEventClick("Btn_Big", (go) =>
        {
            b_certificate.SetActive(true);
            // Enlarges the preview by 1.7 and moves it to the centre over half a second;
            // SetUpdate(true) runs the tween on unscaled time, so it still plays when
            // Time.timeScale is 0.
            prove.rectTransform.DOScale(new Vector3(1.7f, 1.7f), 0.5f).SetEase(Ease.Linear).SetUpdate(true);
            prove.rectTransform.DOAnchorPos3D(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.Linear).SetUpdate(true);
        }, true);
    }
    void MinClick()
    {
        RegisterEventClick("Certificate", (go) =>
        {
            b_certificate.SetActive(false);
            prove.rectTransform.DOScale(new Vector3(1, 1), 0.5f).SetEase(Ease.Linear).SetUpdate(true);
            // Undoes the enlargement by returning the preview to scale 1 at anchored position
            // (399, 47), its resting place in the window.
            prove.rectTransform.DOAnchorPos3D(new Vector3(399f, 47f, 0), 0.5f).SetEase(Ease.Linear).SetUpdate(true);
        });
    }

    /// <summary>
    /// Layout for certificate type 0. Because it sets offsetMin/offsetMax, the text boxes resize
    /// with their stretch anchors; the timer and number are drawn in white here.
    /// </summary>
    void SetQimengInfo()
    {
        names.rectTransform.offsetMin = new Vector2(126f, 441f);
        names.rectTransform.offsetMax = new Vector2(-232f, -168f);

        gender.rectTransform.offsetMin = new Vector2(305f, 441f);
        gender.rectTransform.offsetMax = new Vector2(-64f, -168f);

        engName.rectTransform.offsetMin = new Vector2(129f, 400f);
        engName.rectTransform.offsetMax = new Vector2(-225f, -211f);

        engGender.rectTransform.offsetMin = new Vector2(314, 400f);
        engGender.rectTransform.offsetMax = new Vector2(-53, -211f);

        timer.rectTransform.offsetMin = new Vector2(349f, 103f);
        timer.rectTransform.offsetMax = new Vector2(-3f, -511f);

        number.rectTransform.offsetMin = new Vector2(349f, 68f);
        number.rectTransform.offsetMax = new Vector2(-3, -547f);

        seal.rectTransform.offsetMin = new Vector2(343f, 112f);
        seal.rectTransform.offsetMax = new Vector2(-27, -442f);

        names.color = Color.black;
        gender.color = Color.black;
        engName.color = Color.black;
        engGender.color = Color.black;

        names.color = Color.black;
        gender.color = Color.black;
        engName.color = Color.black;
        engGender.color = Color.black;

        timer.color = Color.white;
        number.color = Color.white;
    }

    /// <summary>
    /// Layout for certificate type 1. It uses the same offset approach as type 0, with different
    /// values and black timer and number text.
    /// </summary>
    void SetPrimaryPos()
    {
        names.rectTransform.offsetMin = new Vector2(117f, 385f);
        names.rectTransform.offsetMax = new Vector2(-245f, -222f);

        gender.rectTransform.offsetMin = new Vector2(293f, 385f);
        gender.rectTransform.offsetMax = new Vector2(-74f, -222f);

        engName.rectTransform.offsetMin = new Vector2(117f, 345f);
        engName.rectTransform.offsetMax = new Vector2(-237f, -265f);

        engGender.rectTransform.offsetMin = new Vector2(314, 345f);
        engGender.rectTransform.offsetMax = new Vector2(-62, -265f);

        timer.rectTransform.offsetMin = new Vector2(345f, 107f);
        timer.rectTransform.offsetMax = new Vector2(-3, -506f);

        number.rectTransform.offsetMin = new Vector2(345f, 72f);
        number.rectTransform.offsetMax = new Vector2(-3, -542f);

        seal.rectTransform.offsetMin = new Vector2(343f, 112f);
        seal.rectTransform.offsetMax = new Vector2(-27, -442f);

        names.color = Color.black;
        gender.color = Color.black;
        engName.color = Color.black;
        engGender.color = Color.black;

        names.color = Color.black;
        gender.color = Color.black;
        engName.color = Color.black;
        engGender.color = Color.black;

        timer.color = Color.black;
        number.color = Color.black;
    }

    /// <summary>
    /// Layout for type 2. It moves fields by localPosition instead of offsets and leaves the name
    /// and gender colours as the previous layout set them.
    /// </summary>
    void SetMidPos()
    {
        names.rectTransform.localPosition = new Vector3(336, 122, 0);
        gender.rectTransform.localPosition = new Vector3(514, 122, 0);

        engName.rectTransform.localPosition = new Vector3(336, 83, 0);
        engGender.rectTransform.localPosition = new Vector3(514, 83, 0);

        timer.rectTransform.localPosition = new Vector3(575, -139, 0);
        number.rectTransform.localPosition = new Vector3(575, -175, 0);
        seal.rectTransform.localPosition = new Vector3(558, -100, 0);

        timer.color = Color.black;
        number.color = Color.black;
    }

    /// <summary>
    /// Layout for type 3. It positions every text field but leaves the seal wherever the previous
    /// layout put it, and switches all text to white.
    /// </summary>
    void SetHighPos()
    {
        names.rectTransform.localPosition = new Vector3(344, 75, 0);
        gender.rectTransform.localPosition = new Vector3(534, 95, 0);

        engName.rectTransform.localPosition = new Vector3(344, 45, 0);
        engGender.rectTransform.localPosition = new Vector3(546, 45, 0);

        timer.rectTransform.localPosition = new Vector3(296, -215, 0);
        number.rectTransform.localPosition = new Vector3(466, -215, 0);

        names.color = Color.white;
        gender.color = Color.white;
        engName.color = Color.white;
        engGender.color = Color.white;

        timer.color = Color.white;
        number.color = Color.white;
    }

    void SkillClick()//基本
    {
        RegisterEventClick("Btn_Skill", (go) =>
        {
            BasicClickByName();
        }, true);
    }
    void SongClick()//练习
    {
        RegisterEventClick("Btn_Pricatice", (go) =>
        {
            SongClickByName();
        }, true);
    }
    /// <summary>
    /// Callback for the certificate request. Any reply whose code is not "200" or whose message is
    /// not "success" is ignored, so the shared lists keep their old contents.
    /// </summary>
    public void CertificateServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData json = data["userCertificateInfo"];
            // The array is serialised back to JSON so LitJson can map it straight onto a typed
            // list.
            List<CertificateInfo> infos = JsonMapper.ToObject<List<CertificateInfo>>(json.ToJson());

            // Both lists live on GameManager, so they are emptied before refilling; otherwise
            // repeated enables would add every certificate again.
            GameManager.Instance.baseInfoDic.Clear();
            GameManager.Instance.songInfoDic.Clear();

            if (infos.Count > 0)
            {
                prove.gameObject.SetActive(true);
                btn_Prove.SetActive(true);
                btn_big.SetActive(true);
                noIpa.SetActive(false);
                //存储所拥有的证书
                for (int i = 0; i < infos.Count; i++)
                {
                    if (i == 0)
                    {
                        type = infos[i].type;
                    }
                    if (infos[i].certificateType == 1)//技法
                    {
                        GameManager.Instance.baseInfoDic.Add(infos[i]);
                    }
                    else//乐理
                    {
                        GameManager.Instance.songInfoDic.Add(infos[i]);
                    }

                    // The counts are recomputed after each entry, so the preview is redrawn on
                    // every pass and the last pass decides it. For example, with entries [type 2,
                    // type 1], pass 0 draws from songInfoDic (0 < 1) and pass 1 draws from
                    // baseInfoDic because 1 >= 1 gives ties to the technique list.
                    int baseNum = GameManager.Instance.baseInfoDic.Count;
                    int songNum = GameManager.Instance.songInfoDic.Count;
                    //证书默认
                    if (baseNum >= songNum)
                    {
                        prove.sprite = ResourceLoadManager.GetInstance().LoadSpriteOfBundle(AssetBundleName.androidipa, GameManager.Instance.baseInfoDic[0].certificateId);

                        if (type == 0)
                        {
                            timer.text = GameManager.Instance.baseInfoDic[0].getDate;
                            number.text = GameManager.Instance.baseInfoDic[0].certificateNumber;
                        }
                        else if (type == 1)
                        {
                            timer.text = GameManager.Instance.baseInfoDic[0].getDate;
                            number.text = GameManager.Instance.baseInfoDic[0].certificateNumber;
                        }

                        btn_skill.GetComponent<Toggle>().isOn = true;
                        btn_pricatice.GetComponent<Toggle>().isOn = false;

                        // The category toggles are set before any row is created, so the first
                        // row's listener knows which list to search.
                        chooseBookType = 1;
                    }
                    else
                    {
                        prove.sprite = ResourceLoadManager.GetInstance().LoadSpriteOfBundle(AssetBundleName.androidipa, GameManager.Instance.songInfoDic[0].certificateId);

                        if (type == 0)
                        {
                            timer.text = GameManager.Instance.songInfoDic[0].getDate;
                            number.text = GameManager.Instance.songInfoDic[0].certificateNumber;
                        }
                        else if (type == 1)
                        {
                            timer.text = GameManager.Instance.songInfoDic[0].getDate;
                            number.text = GameManager.Instance.songInfoDic[0].certificateNumber;
                        }
                        btn_skill.GetComponent<Toggle>().isOn = false;
                        btn_pricatice.GetComponent<Toggle>().isOn = true;

                        chooseBookType = 2;
                    }

                    if (type == 0)
                    {
                        SetQimengInfo();
                    }

                    if (type == 1)
                    {
                        SetPrimaryPos();
                    }
                    seal.gameObject.SetActive(true);

                    //新创建一个对象
                    // A grade's two certificates come one after the other under one name and share a row.
                    if (i == 0 || infos[i].certificateName != infos[i - 1].certificateName)
                    {
                        BtnData = (GameObject)Resources.Load("PrefabData/content");
                        GameObject obj = Instantiate(BtnData, grid.transform);
                        // ContentClick switches on the first grid row. When that row was off, its
                        // listener fires at once and selects the first certificate name.
                        ContentClick(obj, infos[i]);

                    }
                }

                // Personal fields are filled once after the loop from the shared user info; name
                // and English name go through MacroMethod.CheckName with 106, the same argument
                // ShowChooseContent uses.
                names.text = GameManager.Instance.userInfo.name;
                MacroMethod.CheckName(names, 106, GameManager.Instance.userInfo.name);
                gender.text = GameManager.Instance.userInfo.sex;
                engName.text = GameManager.Instance.userInfo.englishName;
                MacroMethod.CheckName(engName, 106, GameManager.Instance.userInfo.englishName);
                engGender.text = GameManager.Instance.userInfo.englishSex;
            }
            else
            {
                // With an empty list, the preview and enlarge button are hidden and the "NoIpa"
                // object is shown instead.
                prove.gameObject.SetActive(false);
                btn_Prove.SetActive(false);
                btn_big.SetActive(false);
                noIpa.SetActive(true);
            }
        }
    }

    //点击技法完成之曲目判断
    void BasicClickByName()
    {
        // Forces the technique toggle on and the other off before searching, so the category
        // buttons and chooseBookType stay in step.
        btn_skill.GetComponent<Toggle>().isOn = true;
        btn_pricatice.GetComponent<Toggle>().isOn = false;
        chooseBookType = 1;
        CertificateInfo certificate;
        if (GetBookInfoByName(chooseBookType, selectName, out certificate))
        {
            prove.gameObject.SetActive(true);
            btn_big.SetActive(true);
            noCertificate.SetActive(false);
            ShowChooseContent(type, certificate);
        }
        else
        {
            prove.gameObject.SetActive(false);
            btn_big.SetActive(false);
            noCertificate.SetActive(true);
            // On a miss the old texts are cleared, though the sprite and seal stay as they were,
            // hidden with the preview.
            ClearData();
        }
    }

    //点击锤炼完成之曲目判断
    void SongClickByName()
    {
        btn_skill.GetComponent<Toggle>().isOn = false;
        btn_pricatice.GetComponent<Toggle>().isOn = true;
        // Mirror of BasicClickByName for songInfoDic.
        chooseBookType = 2;
        CertificateInfo certificate;
        if (GetBookInfoByName(chooseBookType, selectName, out certificate))
        {
            prove.gameObject.SetActive(true);
            btn_big.SetActive(true);
            noCertificate.SetActive(false);
            ShowChooseContent(type, certificate);
        }
        else
        {
            prove.gameObject.SetActive(false);
            btn_big.SetActive(false);
            noCertificate.SetActive(true);
            ClearData();
        }
    }


    /// <summary>
    /// The type parameter is not read; the layout follows certificate.type.
    /// </summary>
    void ShowChooseContent(int type, CertificateInfo certificate)
    {
        // The sprite is loaded from the androidipa bundle, using certificateId as the asset name.
        prove.sprite = ResourceLoadManager.GetInstance().LoadSpriteOfBundle(AssetBundleName.androidipa, certificate.certificateId);

        MacroMethod.CheckName(names, 106, GameManager.Instance.userInfo.name);
        gender.text = GameManager.Instance.userInfo.sex;
        engName.text = GameManager.Instance.userInfo.englishName;
        MacroMethod.CheckName(engName, 106, GameManager.Instance.userInfo.englishName);
        engGender.text = GameManager.Instance.userInfo.englishSex;

        timer.text = certificate.getDate;
        number.text = certificate.certificateNumber;
        // Types 0 to 3 each have a layout; any other value leaves the layout from the previous
        // certificate in place.
        if (certificate.type == 0)
        {
            SetQimengInfo();
        }

        if (certificate.type == 1)
        {
            SetPrimaryPos();
        }


        if (certificate.type == 2)
        {
            SetMidPos();
        }

        if (certificate.type == 3)
        {
            SetHighPos();
        }
    }

    /// <summary>
    /// Scans the list picked by types for an exact name match. The loop never breaks, so with
    /// duplicate names the last match is returned. On no match it returns false with an empty new
    /// CertificateInfo; for a types value other than 1 or 2 it returns false with null. The shown
    /// callers only pass 1 or 2.
    /// </summary>
    bool GetBookInfoByName(int types, string name, out CertificateInfo bookInfo)
    {
        bool found = false;
        bookInfo = new CertificateInfo();

        if (types == 1)
        {
            for (int i = 0; i < GameManager.Instance.baseInfoDic.Count; i++)
            {
                if (GameManager.Instance.baseInfoDic[i].certificateName == name)
                {
                    bookInfo = GameManager.Instance.baseInfoDic[i];
                    found = true;
                }
            }
        }
        else if (types == 2)
        {
            for (int i = 0; i < GameManager.Instance.songInfoDic.Count; i++)
            {
                if (GameManager.Instance.songInfoDic[i].certificateName == name)
                {
                    bookInfo = GameManager.Instance.songInfoDic[i];
                    found = true;
                }
            }
        }
        else
        {
            found = false;
            bookInfo = null;
        }
        return found;
    }

    /// <summary>
    /// Picks the larger list, with ties going to technique as in CertificateServer, sets the
    /// category toggles to match, and builds rows from that list.
    /// </summary>
    void CreatCacheObj()
    {
        int baseNum = GameManager.Instance.baseInfoDic.Count;
        int songNum = GameManager.Instance.songInfoDic.Count;

        if (baseNum >= songNum)
        {
            btn_skill.GetComponent<Toggle>().isOn = true;
            btn_pricatice.GetComponent<Toggle>().isOn = false;
            chooseBookType = 1;
            CreatCertificateInfo(GameManager.Instance.baseInfoDic);
        }
        else
        {
            btn_skill.GetComponent<Toggle>().isOn = false;
            btn_pricatice.GetComponent<Toggle>().isOn = true;
            chooseBookType = 2;
            CreatCertificateInfo(GameManager.Instance.songInfoDic);
        }
    }

    //证书赋值
    void CreatCertificateInfo(List<CertificateInfo> info)
    {
        // Reads info[0], so the list must not be empty.
        prove.sprite = ResourceLoadManager.GetInstance().LoadSpriteOfBundle(AssetBundleName.androidipa, info[0].certificateId);

        if (type == 0)
        {
            timer.text = info[0].getDate;
            number.text = info[0].certificateNumber;
        }
        else if (type == 1)
        {
            timer.text = info[0].getDate;
            number.text = info[0].certificateNumber;
        }

        seal.gameObject.SetActive(true);

        for (int i = 0; i < info.Count; i++)
        {
            // Each row gets a new CertificateInfo holding only the name and time; that is enough
            // because the row listener looks certificates up by name alone.
            CertificateInfo rowInfo = new CertificateInfo();
            rowInfo.certificateName = info[i].certificateName;
            rowInfo.getTime = info[i].getTime;

            //新创建一个对象
            BtnData = (GameObject)Resources.Load("PrefabData/content");
            GameObject obj = Instantiate(BtnData, grid.transform);
            ContentClick(obj, rowInfo);

            names.text = GameManager.Instance.userInfo.name;
            gender.text = GameManager.Instance.userInfo.sex;
            engName.text = GameManager.Instance.userInfo.englishName;
            engGender.text = GameManager.Instance.userInfo.englishSex;
        }
    }
    /// <summary>
    /// Sets up one grid row. A Toggle is added if the prefab has none, and joining the grid's
    /// ToggleGroup keeps at most one row on at a time, as long as the group does not allow all
    /// toggles to be off. The row shows the certificate name and time and is renamed to the
    /// certificate name.
    /// </summary>
    void ContentClick(GameObject obj, CertificateInfo info)
    {
        if (obj.GetComponent<Toggle>() == null)
        {
            obj.AddComponent<Toggle>();
        }
        obj.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
        obj.transform.Find("Ipa").GetComponent<Text>().text = info.certificateName;
        obj.transform.Find("IpaTime").GetComponent<Text>().text = info.getTime;
        obj.name = info.certificateName;

        obj.GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
        {
            // The listener reads the category toggles when it fires, not when it is added, so the
            // same row searches whichever list is selected at that moment.
            if (isOn && btn_skill.GetComponent<Toggle>().isOn)
            {
                selectName = info.certificateName;
                BasicClickByName();
            }

            if (isOn && btn_pricatice.GetComponent<Toggle>().isOn)
            {
                selectName = info.certificateName;
                SongClickByName();
            }

        });
        // A Toggle only notifies listeners when its value changes, so this selects the first row
        // once; later calls find it already on and fire nothing.
        grid.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// Only the text fields are emptied; the sprite, seal and layout keep their last values.
    /// </summary>
    void ClearData()
    {
        names.text = string.Empty;
        gender.text = string.Empty;
        engName.text = string.Empty;
        engGender.text = string.Empty;
        timer.text = string.Empty;
        number.text = string.Empty;
    }
}
