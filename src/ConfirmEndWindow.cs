/*
 * Shows the result screen after a confirm run, reading GameManager.Instance.confirmSongInfo. On
 * enable it picks the win or lose sound and animation; a callback registered through
 * SetPlayingEvent then calls ShowGameOver to fill in the score, rank, combo and miss texts and the
 * buttons. On a pass with a gift flag, ShowGameOver requests gift data. GetGiftServer builds one
 * grid item per gift, then loads the gift images one after another through chained LoadImage
 * coroutines, and shows the gift-get panel only after the last one loads. Exit clears all of this
 * state and runs both on disable and on ResetWindow.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmEndWindow : BaseUIWindow
{
    private GameObject Win;
    private GameObject Lose;
    private GameObject Again;
    private GameObject Share;
    private GameObject Next;
    private GameObject Back;
    private GameObject ShareWindow;
    private GameObject GiftGetWindow;
    private GameObject GiftWindow;
    private GameObject Get;
    private GameObject Line1;
    private GameObject Line2;
    private GameObject GiftOK;
    private GameObject GetImage;
    private GameObject moreSelf;
    private GameObject lessSelf;
    private GameObject shareClose;

    private Image Over;
    private Image Record;
    private Image Gift;

    private Text Score;
    private Text TotleScore;
    private Text self;
    private Text moreOther;
    private Text combo;
    private Text miss;
    private Text prize;
    private Text loseCombo;
    private Text loseMiss;

    private Transform Giftgrid;
    BaseAnimation WinAnim;
    BaseAnimation LoseAnim;
    BaseAnimation GiftAnim;

    /// <summary>
    /// Builds all references once, so later handlers and OnEnable rely on Init having found every
    /// child path; a missing child makes Find return null and the chained call throws.
    /// </summary>
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        Init();
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            // On the 1080 screen ratio the Back button is shifted by pos1080, once per Awake.
            Back.transform.localPosition -= WindowManager.Instance.pos1080;
        }
    }

    private void Init()
    {
        Win = transform.Find("Win").gameObject;
        Lose = transform.Find("Lose").gameObject;
        Again = transform.Find("Again").gameObject;
        Share = transform.Find("Share").gameObject;
        Next = transform.Find("Next").gameObject;
        Back = transform.Find("Back").gameObject;
        ShareWindow = transform.Find("ShareWindow").gameObject;
        GiftGetWindow = transform.Find("GiftGetWindow").gameObject;
        GiftWindow = transform.Find("GiftWindow").gameObject;
        Get = transform.Find("GiftGetWindow/Get").gameObject;
        Line1 = transform.Find("GiftWindow/Line/1").gameObject;
        Line2 = transform.Find("GiftWindow/Line/2").gameObject;
        GiftOK = transform.Find("GiftWindow/OK").gameObject;
        GetImage = transform.Find("GiftWindow/Get").gameObject;
        moreSelf = transform.Find("Win/moreSelf").gameObject;
        lessSelf = transform.Find("Win/lessSelf").gameObject;
        shareClose = transform.Find("ShareWindow/Close").gameObject;

        Over = transform.Find("Over").GetComponent<Image>();
        Record = transform.Find("ShareWindow/Record").GetComponent<Image>();
        Gift = transform.Find("GiftGetWindow/Gift").GetComponent<Image>();

        Score = transform.Find("Over/Score").GetComponent<Text>();
        TotleScore = transform.Find("Over/TotleScore").GetComponent<Text>();
        self = transform.Find("Win/self").GetComponent<Text>();
        moreOther = transform.Find("Win/moreOther").GetComponent<Text>();
        combo = transform.Find("Win/combo").GetComponent<Text>();
        miss = transform.Find("Win/miss").GetComponent<Text>();
        prize = transform.Find("Win/prize").GetComponent<Text>();
        loseCombo = transform.Find("Lose/combo").GetComponent<Text>();
        loseMiss = transform.Find("Lose/miss").GetComponent<Text>();


        Giftgrid = transform.Find("GiftWindow/grid");
        // The win and lose animations both draw into the Over image, and the gift animation draws
        // into Gift, so only one of the first two should play at a time.
        WinAnim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.MissionWin);
        WinAnim.InitImage(Over);
        LoseAnim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.MissionLose);
        LoseAnim.InitImage(Over);
        GiftAnim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.MissionGift);
        GiftAnim.InitImage(Gift);
        RegisterEventClick(Back, (x) =>
        {
            OpenUIWindow(WindowName.ConfirmWindow.ToString());
        }, false);
        RegisterEventClick(Share, (x) =>
        {
            ShareWindow.Show();
        }, true);
        RegisterEventClick(shareClose, (x) =>
        {
            ShareWindow.Hide();
        }, true);
        RegisterEventClick(Again, (x) =>
        {
            MusicGameNet.GetInstance().StartCorfirmRecord(GameInterface.GetInstance().SaveConfirmStart);
        }, true);
        RegisterEventClick(Next, (x) =>
        {
            OpenUIWindow(WindowName.ConfirmConditionWindow.ToString());
        }, true);
        // Shows the Get child while the gift animation plays, and opens GiftWindow only when the
        // animation's completion callback fires.
        RegisterEventClick(Get, (x) =>
        {
            Get.transform.GetChild(0).gameObject.Show();
            Get.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Mission/Gift");
            Get.GetComponent<AudioSource>().Play();
            GiftAnim.SetOnComplete(() =>
            {
                GiftWindow.Show();
                Get.transform.GetChild(0).gameObject.Hide();
                GiftGetWindow.Hide();
            })
            .AnimationPlay();
        }, true);
        // Shows the Get image, then hides it and the gift window through DelayDo with a delay
        // argument of 2.
        RegisterEventClick(GiftOK, (x) =>
        {
            GetImage.Show();
            GameInterface.GetInstance().DelayDo(() =>
            {
                GetImage.Hide();
                GiftWindow.Hide();
            }, 2);
        }, true);
    }

    /// <summary>
    /// Runs on every activation, so the result display is rebuilt from the current confirmSongInfo
    /// each time the window is shown.
    /// </summary>
    private void OnEnable()
    {
        AboutMidi.Midi_State = EMidiState.Stop;
        GameInterface.GetInstance().isGetConfirmEnd = false;
        // The pass flag chooses both the sound clip and the animation; the texts stay empty until
        // the animation reaches the point given to SetPlayingEvent (8 for a win, 12 for a loss).
        if (GameManager.Instance.confirmSongInfo.isPass)
        {
            transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Mission/Win");
            WinAnim.SetPlayingEvent(8, () =>
            {
                ShowGameOver(GameManager.Instance.confirmSongInfo);
            })
            .AnimationPlay();
        }
        else
        {
            transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Mission/Lose");
            LoseAnim.SetPlayingEvent(12, () =>
            {
                ShowGameOver(GameManager.Instance.confirmSongInfo);
            })
            .AnimationPlay();
        }
        // The clip is always assigned but only played when sound effects are open.
        if (GameManager.Instance.SoundEffect == SetVoice.open)
        {
            transform.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Fills both shared texts first, then only the Win or Lose branch, so the other panel stays
    /// hidden from the last Exit.
    /// </summary>
    private void ShowGameOver(ConfirmSongInfo songInfo)
    {
        Score.text = songInfo.score.ToString();
        TotleScore.text = songInfo.totleScore.ToString();
        if (songInfo.isPass)
        {
            Win.Show(); self.text = songInfo.myRank.ToString();
            // excessNum -1 shows lessSelf, 0 shows moreSelf, and any other value, e.g. 3, shows
            // moreOther with the text "3".
            switch (songInfo.excessNum)
            {
                case -1: lessSelf.Show(); break;
                case 0: moreSelf.Show(); break;
                default: moreOther.gameObject.Show(); moreOther.text = songInfo.excessNum.ToString(); break;
            }
            combo.text = songInfo.maxCombo.ToString();
            miss.text = songInfo.miss.ToString();

            if (songInfo.isGetPrize)
            {
                prize.gameObject.Show();
                prize.text = songInfo.isExistence.ToString();
            }

            Again.Show();
            Share.Show();
            Next.Show();

            // The share panel's Record image gets a QR sprite built from songInfo.url, even though
            // the panel opens only when Share is clicked.
            Record.sprite = MacroMethod.CreatQrSprite(songInfo.url);

            if (songInfo.isGetGift)
            {
                MusicGameNet.GetInstance().GetGiftInfo(GetGiftServer);
            }
        }
        else
        {
            Lose.Show();
            loseCombo.text = songInfo.maxCombo.ToString();
            loseMiss.text = songInfo.miss.ToString();
            Again.Show();
        }
    }

    /// <summary>
    /// Server callback for the gift request; it acts only when code is "200" and message is
    /// "success", and does nothing otherwise.
    /// </summary>
    private void GetGiftServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData jdata = data["getGiftInfo"];
            if (jdata.Count > 0)
            {
                // Grid items are created in server order, so the sprite path at list index i
                // belongs to grid child i, which LoadImage relies on.
                List<string> spriteList = new List<string>();
                for (int i = 0; i < jdata.Count; i++)
                {
                    JsonData gift = jdata[i];
                    string sprite = gift["giftSprite"].ToString();
                    string text = gift["giftText"].ToString();
                    GameObject giftPrefab = Resources.Load("Ele/giftEle") as GameObject;
                    GameObject item = Instantiate(giftPrefab, Giftgrid);
                    item.transform.Find("Text").GetComponent<Text>().text = text;
                    spriteList.Add(sprite);
                }
                // The gift-get panel opens only after every image in spriteList has loaded.
                Load(spriteList, () =>
                {
                    Gift.sprite = Resources.Load<Sprite>("Image/gift");
                    // Integer division makes every component 1, so this is opaque white.
                    Gift.color = new Color(255 / 255, 255 / 255, 255 / 255, 255 / 255);
                    GiftGetWindow.Show();
                });


                // The divider lines depend on the gift count: 1 hides both, 2 shows Line1, 3 shows
                // Line2. Any other count leaves them as they were.
                if (jdata.Count == 1)
                {
                    Line1.Hide();
                    Line2.Hide();
                }
                else if (jdata.Count == 2)
                {
                    Line1.Show();
                    Line2.Hide();
                }
                else if (jdata.Count == 3)
                {
                    Line2.Show();
                    Line1.Hide();
                }
            }
            // The coin values are updated on any successful response, even when the gift list is
            // empty; a negative sum such as -5 is stored as 0.
            GameManager.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            int coin = int.Parse(data["sum"].ToString());
            if (coin < 0)
            {
                coin = 0;
            }
            GameManager.Instance.userInfo.practiceCoin = coin;
        }
    }

    //图片加载
    void Load(List<string> path, Action action = null)
    {
        // Starts the chain at index 0, and each LoadImage starts the next one itself.
        StartCoroutine(LoadImage(path, action, 0));
    }

    /// <summary>
    /// Loads one image per call and recurses by starting a new coroutine for index + 1, so images
    /// load strictly in order.
    /// </summary>
    IEnumerator LoadImage(List<string> pathList, Action action = null, int index = 0)
    {
        WWW image = new WWW(pathList[index]);
        yield return image;

        if (image != null && string.IsNullOrEmpty(image.error))
        {
            Texture2D texture = image.texture;
            Rect rect;
            // Crops the largest centered square. For a 300x200 texture, x = (300-200)/2 = 50,
            // giving rect (50, 0, 200, 200); an odd difference is halved with integer division, so
            // 301 wide also gives 50.
            if (texture.width > texture.height)
            {
                float x = (texture.width - texture.height) / 2;
                rect = new Rect(x, 0, texture.height, texture.height);
            }
            else
            {
                float y = (texture.height - texture.width) / 2;
                rect = new Rect(0, y, texture.width, texture.width);
            }
            Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
            // Writes the sprite into the Image child of the grid item at the same index as the
            // path.
            if (Giftgrid.GetChild(index) != null)
            {
                Giftgrid.GetChild(index).Find("Image").GetComponent<Image>().sprite = sprite;
            }
            index++;
            // After the last path, index equals Count and the completion action runs, if one was
            // given.
            if (index < pathList.Count)
            {
                StartCoroutine(LoadImage(pathList, action, index));
            }
            else if (index == pathList.Count && action != null)
            {
                action();
            }
        }
        else
        {
            // On a load error the chain stops here. Later images stay unloaded and the completion
            // action never runs, so the gift-get panel is not shown.
            Debug.LogError("NULL");
        }
    }

    /// <summary>
    /// Leaving the window resets isNormalOver, restarts the mission background music and clears the
    /// display through Exit.
    /// </summary>
    private void OnDisable()
    {
        MacroPara.isNormalOver = false;
        AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
        Exit();
    }

    public override void ResetWindow()
    {
        Exit();
    }

    /// <summary>
    /// Restores the state that ShowGameOver and GetGiftServer build, so the next OnEnable starts
    /// from hidden panels and empty texts.
    /// </summary>
    private void Exit()
    {
        Score.text = string.Empty;
        TotleScore.text = string.Empty;
        self.text = string.Empty;
        moreOther.text = string.Empty;
        lessSelf.Hide();
        moreSelf.Hide();
        moreOther.gameObject.Hide();
        combo.text = string.Empty;
        miss.text = string.Empty;
        prize.text = string.Empty;
        prize.gameObject.Hide();
        Win.Hide();
        Lose.Hide();
        ShareWindow.Hide();
        GiftGetWindow.Hide();
        GiftWindow.Hide();
        Next.Hide();
        Share.Hide();
        Again.Hide();
        Line1.Hide();
        Line2.Hide();
        // Destroy only takes effect at the end of the frame, so childCount and GetChild(i) stay
        // stable while this loop walks the grid.
        for (int i = 0; i < Giftgrid.childCount; i++)
        {
            Destroy(Giftgrid.GetChild(i).gameObject);
        }
        // Stops all three animations so a callback from a run that is still playing does not fire
        // after the window closes, then resets MIDI.
        WinAnim.AnimationStop();
        LoseAnim.AnimationStop();
        GiftAnim.AnimationStop();
        AboutMidi.ReSet_MIDI();
    }
}
