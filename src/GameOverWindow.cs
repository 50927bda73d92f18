/*
 * Runs the results screen shown after a song. Each activation reads the finished game's counters
 * from AboutMidi, rolls random digits in the score displays for two seconds, then writes the real
 * values and fills the ranking panels when the player is logged in. Stars play one after another
 * up to the level JudgeFruitModeLevel picks. If MacroPara.isGetSeal is set the seal tween follows,
 * and its end starts the certificate animation when MacroPara.isGetBook is set. Init caches UI
 * references once in Awake, and Exit, run on disable or reset, restores the starting state and
 * clears the shared flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 游戏结束的表彰界面
/// </summary>
public class GameOverWindow : BaseUIWindow
{
    //曲目成绩界面
    private List<Image> MaxCombo = new List<Image>();
    private List<Image> Number_Perfect = new List<Image>();
    private List<Image> Number_Miss = new List<Image>();
    private List<Image> Number_Totle = new List<Image>();
    private List<Image> Number_OverGet = new List<Image>();
    private List<Image> Combo100_SingleCount = new List<Image>();
    private List<Image> Combo100_TenCount = new List<Image>();
    private List<Image> Combo200_SingleCount = new List<Image>();
    private List<Image> Combo200_TenCount = new List<Image>();
    private List<Image> Combo300_SingleCount = new List<Image>();
    private List<Image> Combo300_TenCount = new List<Image>();
    /// <summary>
    /// Combo100, Combo200 and Combo300 point at either the single-digit or the two-digit list of
    /// their tier, as chosen in CheckCombo; Update and Exit write through these, so only the set
    /// that is shown gets changed.
    /// </summary>
    private List<Image> Combo100 = new List<Image>();
    private List<Image> Combo200 = new List<Image>();
    private List<Image> Combo300 = new List<Image>();
    /// <summary>
    /// Exclusive upper bounds for the random rolls in Update: 9 when one digit image is shown, 99
    /// when two are.
    /// </summary>
    private int rollMax100;
    private int rollMax200;
    private int rollMax300;

    /// <summary>
    /// Seconds accumulated from Time.deltaTime since OnEnable reset it; compared with
    /// all_time_numberAnime to end the rolling phase.
    /// </summary>
    private float cur_time_numberAnime;//数字动画所用的时间
    private int all_time_numberAnime = 2;//积分数字滚动的时长
    /// <summary>
    /// Cleared in OnEnable and set once the real values are written, so Update stops touching the
    /// digits after that single final write.
    /// </summary>
    private bool isScoreAnimeOver;

    private Transform Seal;
    private Transform Seal_Obj;
    /// <summary>
    /// Scale of the seal taken from the scene in Init, before any tween runs, so Exit can put the
    /// seal back to its starting size.
    /// </summary>
    private Vector3 Seal_Scale;
    private Transform Rank_Self;
    private Transform Self_All;
    private Transform Self_Organization;
    private Transform Rank_Other;
    private Transform Other_All;
    private Transform Other_Organization;
    private Transform Book_seal;
    private Text Self_All_Name;
    private Text Self_All_Rank;
    private Text Self_All_Score;
    private Text Self_Org_Name;
    private Text Self_Org_Rank;
    private Text Self_Org_Score;
    private Image Book_Cong;
    private Image Book_Flash;
    private Image Book;
    private Image Book_Seal;
    private Text Book_Name;
    private Text Book_eName;
    private Text Book_Sex;
    private Text Book_eSex;
    private Text Book_Time;
    private Text Book_BookNumber;
    private Image QRcode_Image;

    /// <summary>
    /// Text positions and colours for each certificate layout, filled once by SetIPAPos and looked
    /// up through SetIPABook.
    /// </summary>
    private Dictionary<BookPos, IPABookPos> bookPos;

    private GameObject back;
    private GameObject noRank;

    /// <summary>
    /// Background animation of the certificate; its frame-16 event is what fills in the certificate
    /// data.
    /// </summary>
    private BaseAnimation BookBgAnim;

    public GameOverWindow(){}

	void Awake ()
    {
        // Init runs here, once, because OnEnable and Exit depend on every reference it caches;
        // Unity calls Awake before the first OnEnable.
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        Init();

        // In the 1080 screen ratio the back button is moved by the offset the window manager keeps
        // for that ratio.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition = back.transform.localPosition - Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        // Each time the window becomes active the whole result sequence restarts: MIDI playback is
        // set to stop, stars, combo digits, rating and ranking are prepared again, and the timer
        // and flag that drive Update are reset.
        AboutMidi.Midi_State = EMidiState.Stop;

        if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open)
        {
            this.transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/GameOverBg");
            this.transform.GetComponent<AudioSource>().Play();
        }
        
        // InitStar binds each star animation to its image before JudgeFruitModeLevel starts
        // playing the first one, and CheckCombo picks the combo lists that Update then writes
        // into.
        InitStar();
        CheckCombo();

        cur_time_numberAnime = 0;

        JudgeFruitModeLevel();

        // Only logged-in players get the ranking lists; otherwise the noRank object is shown in
        // their place.
        if (Singleton<GameManager>.Instance.isLogin)
        {
            GetRankInfo();

            noRank.Hide();
        }
        else
        {
            noRank.Show();
        }
        
        isScoreAnimeOver = false;
    }

    /// <summary>
    /// 初始化各种UI对象
    /// </summary>
    private void Init()
    {
        // Seal_Obj is the moving seal and Seal the image it turns into at the end of
        // SealAnimation.
        Seal_Obj = transform.Find("SealObj/Obj");
        Seal_Scale = Seal_Obj.localScale;
        Seal = transform.Find("SealObj/Image");

        Rank_Self = transform.Find("Rank/Self");
        Self_All = Rank_Self.Find("All");
        Self_Organization = Rank_Self.Find("Organization");

        Self_All_Name = Self_All.Find("Name").GetComponent<Text>();
        Self_All_Rank = Self_All.Find("Rank").GetComponent<Text>();
        Self_All_Score = Self_All.Find("Score").GetComponent<Text>();

        Self_Org_Name = Self_Organization.Find("Name").GetComponent<Text>();
        Self_Org_Rank = Self_Organization.Find("Rank").GetComponent<Text>();
        Self_Org_Score = Self_Organization.Find("Score").GetComponent<Text>();

        Rank_Other = transform.Find("Rank/Other");
        Other_All = Rank_Other.Find("All");
        Other_Organization = Rank_Other.Find("Organization");


        // InitBook must run before BookBgAnim is bound, since it assigns the Book_Cong image that
        // the animation draws on.
        InitNumberList();
        InitBook();
        BookBgAnim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.BookBgAnim);
        BookBgAnim.InitImage(Book_Cong);

        // The dictionary is created here and filled once by SetIPAPos; Init only runs from Awake,
        // so its Add calls never see the keys twice.
        bookPos = new Dictionary<BookPos, IPABookPos>();
        SetIPAPos();
        
        back = transform.Find("back").gameObject;
        noRank = transform.Find("noRank").gameObject;

        // The back button opens whichever window GameManager names in ChooseWindowName, which is
        // read at click time, not at registration.
        RegisterEventClick(back, (go) =>
        {
            OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
        }, false);
    }
    /// <summary>
    /// 初始化倍数的List数组
    /// </summary>
    private void InitNumberList()
    {
        //Num_MaxCombo
        Image maxCombo_K = transform.Find("Score/MaxCombo/K").GetComponent<Image>();
        Image maxCombo_H = transform.Find("Score/MaxCombo/H").GetComponent<Image>();
        Image maxCombo_D = transform.Find("Score/MaxCombo/D").GetComponent<Image>();
        Image maxCombo_S = transform.Find("Score/MaxCombo/S").GetComponent<Image>();
        // Each four-image list is filled in K, H, D, S order, and that index order is what
        // MacroMethod.SetSpriteNumber receives together with the list.
        MaxCombo.Add(maxCombo_K);
        MaxCombo.Add(maxCombo_H);
        MaxCombo.Add(maxCombo_D);
        MaxCombo.Add(maxCombo_S);
        //Num_Perfect
        Image perfect_K = transform.Find("Score/Perfect/K").GetComponent<Image>();
        Image perfect_H = transform.Find("Score/Perfect/H").GetComponent<Image>();
        Image perfect_D = transform.Find("Score/Perfect/D").GetComponent<Image>();
        Image perfect_S = transform.Find("Score/Perfect/S").GetComponent<Image>();
        Number_Perfect.Add(perfect_K);
        Number_Perfect.Add(perfect_H);
        Number_Perfect.Add(perfect_D);
        Number_Perfect.Add(perfect_S);
        //Num_Miss
        Image miss_K = transform.Find("Score/Miss/K").GetComponent<Image>();
        Image miss_H = transform.Find("Score/Miss/H").GetComponent<Image>();
        Image miss_D = transform.Find("Score/Miss/D").GetComponent<Image>();
        Image miss_S = transform.Find("Score/Miss/S").GetComponent<Image>();
        Number_Miss.Add(miss_K);
        Number_Miss.Add(miss_H);
        Number_Miss.Add(miss_D);
        Number_Miss.Add(miss_S);
        //Num_Totle
        Image totle_K = transform.Find("Score/Totle/K").GetComponent<Image>();
        Image totle_H = transform.Find("Score/Totle/H").GetComponent<Image>();
        Image totle_D = transform.Find("Score/Totle/D").GetComponent<Image>();
        Image totle_S = transform.Find("Score/Totle/S").GetComponent<Image>();
        Number_Totle.Add(totle_K);
        Number_Totle.Add(totle_H);
        Number_Totle.Add(totle_D);
        Number_Totle.Add(totle_S);
        //Num_Score
        Image num_OverGet_K = transform.Find("Score/Over/K").GetComponent<Image>();
        Image num_OverGet_H = transform.Find("Score/Over/H").GetComponent<Image>();
        Image num_OverGet_D = transform.Find("Score/Over/D").GetComponent<Image>();
        Image num_OverGet_S = transform.Find("Score/Over/S").GetComponent<Image>();
        Number_OverGet.Add(num_OverGet_K);
        Number_OverGet.Add(num_OverGet_H);
        Number_OverGet.Add(num_OverGet_D);
        Number_OverGet.Add(num_OverGet_S);
        //ComboCount_Single
        Image Single_100_S = transform.Find("Score/ComboCount/1/100/S").GetComponent<Image>();
        // Each combo tier has two alternative displays, a single S image under ComboCount/1 and a
        // D, S pair under ComboCount/2; only one of them is shown, depending on the count.
        Combo100_SingleCount.Add(Single_100_S);
        Image Ten_100_D = transform.Find("Score/ComboCount/2/100/D").GetComponent<Image>();
        Image Ten_100_S = transform.Find("Score/ComboCount/2/100/S").GetComponent<Image>();
        Combo100_TenCount.Add(Ten_100_D);
        Combo100_TenCount.Add(Ten_100_S);

        Image Single_200_S = transform.Find("Score/ComboCount/1/200/S").GetComponent<Image>();
        Combo200_SingleCount.Add(Single_200_S);
        Image Ten_200_D = transform.Find("Score/ComboCount/2/200/D").GetComponent<Image>();
        Image Ten_200_S = transform.Find("Score/ComboCount/2/200/S").GetComponent<Image>();
        Combo200_TenCount.Add(Ten_200_D);
        Combo200_TenCount.Add(Ten_200_S);

        Image Single_300_S = transform.Find("Score/ComboCount/1/300/S").GetComponent<Image>();
        Combo300_SingleCount.Add(Single_300_S);
        Image Ten_300_D = transform.Find("Score/ComboCount/2/300/D").GetComponent<Image>();
        Image Ten_300_S = transform.Find("Score/ComboCount/2/300/S").GetComponent<Image>();
        Combo300_TenCount.Add(Ten_300_D);
        Combo300_TenCount.Add(Ten_300_S);
    }
    /// <summary>
    /// 初始化评分的五个星星动画
    /// </summary>
    private void InitStar()
    {
        // Stars 0 to 4 are paired with the animations OverStar1 to OverStar1 + 4 by adding the
        // loop index to the enum value, so those enum members must be consecutive.
        for (int i = 0; i < 5; i++)
        {
            Image starImage = transform.Find("Star/" + i + "/Anim").GetComponent<Image>();
            BaseAnimation starAnimation = AnimationManager.GetInstance().GetAnimationByName(AnimationName.OverStar1 + i);
            starAnimation.InitImage(starImage);
        }
    }

    /// <summary>
    /// 初始化证书对象
    /// </summary>
    private void InitBook()
    {
        Book_Cong = transform.Find("BookBg").GetComponent<Image>();
        Book_Flash = transform.Find("BookBg/BookFlash").GetComponent<Image>();
        Book = transform.Find("BookBg/Book").GetComponent<Image>();
        Book_Seal = Book.transform.Find("seal").GetComponent<Image>();
        Book_Name = Book.transform.Find("name").GetComponent<Text>();
        Book_eName = Book.transform.Find("eName").GetComponent<Text>();
        Book_Sex = Book.transform.Find("sex").GetComponent<Text>();
        Book_eSex = Book.transform.Find("eSex").GetComponent<Text>();
        Book_Time = Book.transform.Find("time").GetComponent<Text>();
        Book_BookNumber = Book.transform.Find("bookNum").GetComponent<Text>();
        // Book_seal holds the Transform of the same "seal" child whose Image is kept in Book_Seal.
        Book_seal = Book.transform.Find("seal");

        QRcode_Image = transform.Find("BookBg/QRecode").GetComponent<Image>();
    }

    /// <summary>
    /// 判断最新的连击数，来刷新动画
    /// </summary>
    private void CheckCombo()
    {
        // Both displays of every tier are hidden first, so a display shown after a previous game
        // does not stay visible when the count now fits the other one.
        HideSomething(Combo100_SingleCount);
        HideSomething(Combo100_TenCount);
        HideSomething(Combo200_SingleCount);
        HideSomething(Combo200_TenCount);
        HideSomething(Combo300_SingleCount);
        HideSomething(Combo300_TenCount);

        // A count above 9 selects the two-digit list; for example ComboCount_100 = 12 shows the D,
        // S pair, while 7 shows only the single S image.
        Combo100 = AboutMidi.ComboCount_100 > 9 ? Combo100_TenCount : Combo100_SingleCount;
        for (int i = 0; i < Combo100.Count; i++)
        {
            Combo100[i].gameObject.Show();
        }
        Combo200 = AboutMidi.ComboCount_200 > 9 ? Combo200_TenCount : Combo200_SingleCount;
        for (int i = 0; i < Combo200.Count; i++)
        {
            Combo200[i].gameObject.Show();
        }
        Combo300 = AboutMidi.ComboCount_300 > 9 ? Combo300_TenCount : Combo300_SingleCount;
        for (int i = 0; i < Combo300.Count; i++)
        {
            Combo300[i].gameObject.Show();
        }

        // The roll limit follows the chosen list: two images give Random.Range(0, 99) in Update,
        // one image gives Random.Range(0, 9).
        rollMax100 = Combo100.Count > 1 ? 99 : 9;
        rollMax200 = Combo200.Count > 1 ? 99 : 9;
        rollMax300 = Combo300.Count > 1 ? 99 : 9;
    }

    /// <summary>
    /// 判断FruitModeLevel
    /// </summary>
    private void JudgeFruitModeLevel()
    {
        // The rating uses the ratio of Game_GetScore to the number of MIDI notes; for example 85
        // of 100 gives 0.85, level 2, which plays three stars. With no notes and a score of 0 the
        // ratio is NaN, no branch matches and FruitMode_Level keeps its earlier value.
        float getRate = (float)AboutMidi.Game_GetScore / AboutMidi.List_MidiData.Count;

        // Bands: up to 0.6 is level 0, up to 0.8 level 1, up to 0.9 level 2, below 0.95 level 3,
        // and 0.95 or more level 4.
        if (getRate >= 0f && getRate <= 0.6f)
        {
            AboutMidi.FruitMode_Level = 0;
        }
        else if (getRate > 0.6f && getRate <= 0.8f)
        {
            AboutMidi.FruitMode_Level = 1;
        }
        else if (getRate > 0.8f && getRate <= 0.9f)
        {
            AboutMidi.FruitMode_Level = 2;
        }
        else if (getRate > 0.9f && getRate < 0.95f)
        {
            AboutMidi.FruitMode_Level = 3;
        }
        else if (getRate >= 0.95f)
        {
            AboutMidi.FruitMode_Level = 4;
        }

        // The star chain starts with star 0 here; every later star is started from the completion
        // callback of the one before it.
        OverStarAnime(0);
    }

    /// <summary>
    /// 在animation完成后显示完整星星的图片
    /// </summary>
    /// <param name="n">星星animation的编号</param>
    private void OverStarAnime(int n)
    {
        // At frame 8 of star n's animation the full-star image for n is shown and, with sound
        // effects on, its own AudioSource plays the star clip at half volume.
        AnimationManager.GetInstance().GetAnimationByName(AnimationName.OverStar1 + n).SetPlayingEvent(8, 
                                       () => {
                                           transform.Find("Star/" + n + "/Anim/Full").gameObject.Show();
                                           if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open)
                                           {
                                               transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/StarOver");
                                               transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().volume = 0.5f;
                                               transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().Play();
                                           }
                                       }
            ).SetOnComplete(() =>
            {
                // The level is compared with the star index, so level L plays stars 0 to L, which
                // is L + 1 stars; for level 4, stars 0 to 4 play.
                if (n < AboutMidi.FruitMode_Level)
                {
                    n++;
                    OverStarAnime(n);
                }
                else if (MacroPara.isGetSeal)
                {
                    // The seal animation starts only after the last star completes, and only when
                    // the shared seal flag is set.
                    SealAnimation();
                }
            }).AnimationPlay();
    }

    private void GetRankInfo()
    {
        // Object.Destroy takes effect at the end of the frame, so childCount stays the same during
        // the loop and every old row is removed.
        for (int i = 0; i < Other_All.childCount; i++)
        {
            Object.Destroy(Other_All.GetChild(i).gameObject);
        }

        for (int i = 0; i < Other_Organization.childCount; i++)
        {
            Object.Destroy(Other_Organization.GetChild(i).gameObject);
        }


        // songRankDic entries are cast by key: 3 and 4 become the player's own records for the All
        // and Organization panels, 1 and 2 the lists of other players' rows.
        UserSongRankInfo self_All = (UserSongRankInfo)Singleton<GameManager>.Instance.songRankDic[3];
        UserSongRankInfo self_Organization = (UserSongRankInfo)Singleton<GameManager>.Instance.songRankDic[4];
        List<SongRankInfo> other_All = (List<SongRankInfo>)Singleton<GameManager>.Instance.songRankDic[1];
        List<SongRankInfo> other_Organization = (List<SongRankInfo>)Singleton<GameManager>.Instance.songRankDic[2];

        // Each section is filled only when its entry is not null; otherwise its texts keep what
        // Exit left, which is empty.
        if(self_All != null)
        {
            MacroMethod.CheckNameCount(Self_All_Name, self_All.userName);
            Self_All_Rank.text = self_All.rank.ToString();
            Self_All_Score.text = self_All.songScore.ToString();
        }

        if(self_Organization != null)
        {
            MacroMethod.CheckNameCount(Self_Org_Name, self_Organization.userName);
            Self_Org_Rank.text = self_Organization.rank.ToString();
            Self_Org_Score.text = self_Organization.songScore.ToString();
        }

        if (other_All != null)
        {
            for (int i = 0; i < other_All.Count; i++)
            {
                CreateRankInfoEle(Other_All, other_All[i]);
            }
        }

        if (other_Organization != null)
        {
            for (int i = 0; i < other_Organization.Count; i++)
            {
                CreateRankInfoEle(Other_Organization, other_Organization[i]);
            }
        }
    }

    private void CreateRankInfoEle(Transform root, SongRankInfo info)
    {
        // A new row is instantiated from the "Ele/rankEle" prefab in Resources for each entry.
        GameObject rankEle_go = GameObject.Instantiate(Resources.Load("Ele/rankEle") as GameObject);
        // SetParent keeps the world transform by default, so local scale and position are reset
        // afterwards to place the row in the parent's own space.
        rankEle_go.transform.SetParent(root);
        rankEle_go.transform.localScale = Vector3.one;
        rankEle_go.transform.localPosition = Vector3.zero;
        RankInfoEle rankEle = new RankInfoEle(rankEle_go.transform, info);
    }

    /// <summary>
    /// 印章动画
    /// </summary>
    public void SealAnimation()
    {
        // The flag is cleared at the start, so a second call cannot be triggered by the star chain
        // once the seal has been started.
        MacroPara.isGetSeal = false;

        // Move and scale both run for one second with InExpo easing, carrying the seal onto the
        // world position of the Seal image.
        Seal_Obj.DOMove(Seal.transform.position, 1f).SetEase(Ease.InExpo);
        // Only the scale tween has the completion callback, so SealObj_MoveOver runs once and not
        // once per tween.
        Seal_Obj.DOScale(1f, 1f).SetEase(Ease.InExpo).OnComplete(SealObj_MoveOver);
    }
    private void SealObj_MoveOver()
    {
        // The moving seal is replaced by the static Seal image at its landing point.
        Seal_Obj.gameObject.Hide();
        Seal.gameObject.Show();

        if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open)
        {
            Seal.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Seal");
            Seal.GetComponent<AudioSource>().Play();
        }

        // The certificate animation follows the seal only when the shared book flag is set.
        if (MacroPara.isGetBook)
        {
            BookAnimation();
        }
    }

    /// <summary>
    /// 证书动画
    /// </summary>
    private void BookAnimation()
    {
        // The background object is shown first, because BookBgAnim draws into its image.
        Book_Cong.gameObject.Show();
        // The certificate data is filled in at frame 16 of the background animation, not when it
        // starts.
        BookBgAnim.SetPlayingEvent(16, () =>
        {
            SetBookData();
        }).AnimationPlay();

        if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open)
        {
            Book_Cong.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/SongPass");
            Book_Cong.GetComponent<AudioSource>().Play();
        }
    }
    public void SetBookData()
    {
        // The certificate sprite is loaded from the androidipa asset bundle under the certificate
        // id, the same id SetIPABook parses to pick the text layout.
        Book.sprite = ResourceLoadManager.GetInstance().LoadSpriteOfBundle(AssetBundleName.androidipa, MacroPara.Book_Info.certificateId, false);

        Book.color = new Color(1, 1, 1, 0);//初始透明度为 0

        //设置坐标位置
        Book_Name.transform.localPosition = bookPos[SetIPABook()].name;
        Book_eName.transform.localPosition = bookPos[SetIPABook()].ename;
        Book_Sex.transform.localPosition = bookPos[SetIPABook()].sex;
        Book_eSex.transform.localPosition = bookPos[SetIPABook()].esex;
        Book_Time.transform.localPosition = bookPos[SetIPABook()].time;
        Book_BookNumber.transform.localPosition = bookPos[SetIPABook()].bookNumber;
        Book_Seal.transform.localPosition = bookPos[SetIPABook()].seal;

        Book_Time.color = bookPos[SetIPABook()].time_Color;
        Book_BookNumber.color = bookPos[SetIPABook()].bookNumber_Color;

        // Name and sex come from the logged-in user's info in GameManager; time and number come
        // from MacroPara.Book_Info.
        Book_Name.text = Singleton<GameManager>.Instance.userInfo.name;
        Book_eName.text = Singleton<GameManager>.Instance.userInfo.englishName;
        Book_Sex.text = Singleton<GameManager>.Instance.userInfo.sex;
        Book_eSex.text = Singleton<GameManager>.Instance.userInfo.englishSex;
        Book_Time.text = MacroPara.Book_Info.getTime;
        Book_BookNumber.text = MacroPara.Book_Info.certificateNumber;

        // The QR sprite is generated from the url held by GameInterface at this moment.
        QRcode_Image.sprite = MacroMethod.CreatQrSprite(GameInterface.GetInstance().url);

        ShowBook();
    }
    public void ShowBook()
    {
        Book.gameObject.Show();
        // The certificate starts fully transparent in SetBookData and fades to full opacity over
        // one second.
        Book.DOFade(1f, 1f);

        QRcode_Image.gameObject.Show();

        // The book flag is cleared once the certificate is shown, so the seal sequence does not
        // start the certificate again in the same round.
        MacroPara.isGetBook = false;
    }

	void Update ()
    {
        // For the first two seconds after OnEnable every display shows random digits each frame;
        // after that the real results are written once and the flag stops further updates.
        if (!isScoreAnimeOver)
        {
            cur_time_numberAnime += Time.deltaTime;
            if (cur_time_numberAnime < all_time_numberAnime)
            {
                // Random.Range with int bounds excludes the upper one, so the four-image counters
                // roll values from 0 to 9998.
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                // Combo rolls use the per-tier limit from CheckCombo, so a random value always
                // fits the images currently shown.
                MacroMethod.SetSpriteNumber(Random.Range(0, rollMax100), Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, rollMax200), Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, rollMax300), Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            }
            else
            {
                // The flag is set before the final values are written, so this branch runs exactly
                // once per activation.
                isScoreAnimeOver = true;
               
                // Total shows the number of MIDI notes, the same divisor JudgeFruitModeLevel uses
                // for the rating.
                MacroMethod.SetSpriteNumber(AboutMidi.List_MidiData.Count, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.Game_GetScore, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.Max_Combo, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.ComboCount_100, Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.ComboCount_200, Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.ComboCount_300, Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.GameOve_PerfectCount, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.GameOve_MissCount, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            }
        }
    }

    /// <summary>
    /// 设置不同段位证书的坐标.
    /// </summary>
    private void SetIPAPos()
    {
        // Four fixed layouts are built: positions and colours of the certificate texts and seal
        // for each BookPos, with white time and number texts in the Init layout and black in the
        // other three.
        IPABookPos pos_init = new IPABookPos();
        pos_init.name = new Vector3(-50f, 120f, 0);
        pos_init.ename = new Vector3(-50f, 84, 0);
        pos_init.sex = new Vector3(115f, 120f, 0);
        pos_init.esex = new Vector3(122.5f, 84f, 0);
        pos_init.time = new Vector3(170, -200f, 0);
        pos_init.bookNumber = new Vector3(169, -232f, 0);
        pos_init.seal = new Vector3(150f, -165f, 0);
        pos_init.time_Color = Color.white;
        pos_init.bookNumber_Color = Color.white;
        
        IPABookPos pos_junOne = new IPABookPos();
        pos_junOne.name = new Vector3(-60f, 65f, 0);
        pos_junOne.ename = new Vector3(-60f, 30f, 0);
        pos_junOne.sex = new Vector3(105f, 65f, 0);
        pos_junOne.esex = new Vector3(110f, 30f, 0);
        pos_junOne.time = new Vector3(170, -194, 0);
        pos_junOne.bookNumber = new Vector3(169, -227, 0);
        pos_junOne.seal = new Vector3(150f, -165f, 0);
        pos_junOne.time_Color = Color.black;
        pos_junOne.bookNumber_Color = Color.black;

        IPABookPos pos_senOne = new IPABookPos();
        pos_senOne.name = new Vector3(-60f, 65f, 0);
        pos_senOne.ename = new Vector3(-60f, 30f, 0);
        pos_senOne.sex = new Vector3(105f, 65f, 0);
        pos_senOne.esex = new Vector3(110f, 30f, 0);
        pos_senOne.time = new Vector3(170f, -180f, 0);
        pos_senOne.bookNumber = new Vector3(172, -216, 0);
        pos_senOne.seal = new Vector3(148, -148, 0);
        pos_senOne.time_Color = Color.black;
        pos_senOne.bookNumber_Color = Color.black;

        IPABookPos pos_highThree = new IPABookPos();
        pos_highThree.name = new Vector3(-37f, 50f, 0);
        pos_highThree.ename = new Vector3(-37f, 25f, 0);
        pos_highThree.sex = new Vector3(127f, 50f, 0);
        pos_highThree.esex = new Vector3(135f, 25f, 0);
        pos_highThree.time = new Vector3(-80f, -203, 0);
        pos_highThree.bookNumber = new Vector3(72f, -202f, 0);
        pos_highThree.seal = new Vector3(138f, -175f, 0);
        pos_highThree.time_Color = Color.black;
        pos_highThree.bookNumber_Color = Color.black;

        // Dictionary.Add throws if a key is already present, so this method must run only once;
        // Init calls it from Awake.
        bookPos.Add(BookPos.Init, pos_init);
        bookPos.Add(BookPos.Jun, pos_junOne);
        bookPos.Add(BookPos.Sen, pos_senOne);
        bookPos.Add(BookPos.High, pos_highThree);
    }
    private BookPos SetIPABook()
    {
        // The id is parsed as an integer: 20 or less selects Init, 21 to 40 Jun, 41 to 60 Sen,
        // anything higher High; for example "35" gives Jun. int.Parse throws a FormatException for
        // text that is not a number.
        if (int.Parse(MacroPara.Book_Info.certificateId) <= 20)
        {
            return BookPos.Init;
        }
        else if (int.Parse(MacroPara.Book_Info.certificateId) <= 40)
        {
            return BookPos.Jun;
        }
        else if (int.Parse(MacroPara.Book_Info.certificateId) <= 60)
        {
            return BookPos.Sen;
        }
        return BookPos.High;
    }

    void OnDisable()
    {
        // Exit does the same cleanup as ResetWindow; afterwards the normal-end flag is cleared and
        // the short background music starts.
        Exit();
        
        MacroPara.isNormalOver = false;

        AudioManager.GetInstance().PlayBGM("Audio/BGM-Short");
    }

    private void HideSomething(List<Image> image)
    {
        // Only the GameObjects are deactivated; the lists keep their images so CheckCombo can show
        // them again.
        for (int i = 0; i < image.Count; i++)
        {
            image[i].gameObject.Hide();
        }
    }

    public override void ResetWindow()
    {
        // Resetting the window uses the same cleanup as disabling it.
        Exit();
    }
    private void Exit()
    {
        // Every digit display is set to 0, including the combo lists last chosen by CheckCombo, so
        // the next activation starts from zeros.
        MacroMethod.SetSpriteNumber(0, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);

        // Full-star images are hidden and all five star animations stopped, so a chain still
        // running cannot show stars after the window closes.
        for (int i = 0; i < 5; i++)
        {
            transform.Find("Star/" + i + "/Anim/Full").gameObject.Hide();
            AnimationManager.GetInstance().GetAnimationByName(AnimationName.OverStar1 + i).AnimationStop();
        }
        // Stopping the background animation keeps its frame-16 event from filling in the
        // certificate after the window closes.
        BookBgAnim.AnimationStop();

        // Ranking rows are removed here as well as in GetRankInfo, so a player who is not logged
        // in next time sees no old rows.
        for (int i = 0; i < Other_All.childCount; i++)
        {
            Object.Destroy(Other_All.GetChild(i).gameObject);
        }

        for (int i = 0; i < Other_Organization.childCount; i++)
        {
            Object.Destroy(Other_Organization.GetChild(i).gameObject);
        }

        Self_All_Name.text = string.Empty;
        Self_All_Rank.text = string.Empty;
        Self_All_Score.text = string.Empty;
        Self_Org_Name.text = string.Empty;
        Self_Org_Rank.text = string.Empty;
        Self_Org_Score.text = string.Empty;

        Seal_Obj.gameObject.Show();
        Seal.gameObject.Hide();
        // DOKill(false) stops the seal tweens without completing them, so SealObj_MoveOver is not
        // called during cleanup.
        Seal_Obj.DOKill(false);
        // The seal starts 800 units above the centre, the point it drops from in SealAnimation,
        // at the size it shrinks from.
        Seal_Obj.localPosition = new Vector3(0, 800, 0);
        Seal_Obj.localScale = Seal_Scale;

        Book_Cong.gameObject.Hide();
        Book.gameObject.Hide();
        Book_Flash.gameObject.Hide();
        QRcode_Image.gameObject.Hide();

        // The cached ranking data is cleared through GameInterface, after the rows built from it
        // are gone.
        GameInterface.GetInstance().ClearRankInfo();

        // The game counters read by this window are reset after all displays have been cleared.
        AboutMidi.ReSet_MIDI();

        // Both flags are cleared, so a seal or certificate from this game does not play on the
        // next activation.
        MacroPara.isGetSeal = false;
        MacroPara.isGetBook = false;
    }
}
