/*
 * Keeps the in-game header panel current during play. Four dispatcher messages drive it: coin
 * pickups raise the coin counter, perfect and miss hits refresh their totals and the progress bar,
 * and spawned coins are reparented under GoldCoin. Awake caches the widgets once, and OnEnable
 * fills the head image and song name from MacroPara. Exit runs on disable or ResetWindow; it
 * blanks the widgets and destroys the reparented coins so the next round starts empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class MissionHeadWindow : BaseUIWindow
{
    private Image head, slider;
    private Text coinNum, songName, perfect, miss;
    private GameObject end;
    private Transform GoldCoin;
    /// <summary>
    /// Coins shown in this panel. It rises once per ShowGold and Exit sets it back to zero, so it
    /// counts only the current round.
    /// </summary>
    private int CurUIScore;
    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene            = EGameScene.Game;
        
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "ShowMiss", delegate (object[] obj)
        {
            MissHitAction(obj);
        });
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "ShowPerfect", delegate (object[] obj)
        {
            PerfectHitAction(obj);
        });
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "ShowGold", delegate (object[] obj)
        {
            GetCoin(obj);
        });
        MsgDispatcher.RegisterEvent(this, WindowName.MissionHeadWindow, "SetCoinParent",delegate(object[] obj)
        {
            SetParent(obj);
        });

        Init();
    }

    private void MissHitAction(object[] obj)
    {
        ShowMiss();
    }

    private void PerfectHitAction(object[] obj)
    {
        ShowPerfect();
    }

    private void GetCoin(object[] obj)
    {
        ShowGold();
    }

    private void SetParent(object[] obj)
    {
        // The first argument must be a GameObject or the cast throws. Coins reparented here are
        // the ones Exit destroys.
        SetCoinParent((GameObject)obj[0]);
    }

    private void Init()
    {
        head            = transform.Find("Head/headmask/Image").GetComponent<Image>();
        slider          = transform.Find("Slider").GetComponent<Image>();
        coinNum         = transform.Find("Coin/Text").GetComponent<Text>();
        songName        = transform.Find("NameMask/SongName").GetComponent<Text>();
        songName.gameObject.AddComponent<SongClickMove>();
        perfect         = transform.Find("Perfect").GetComponent<Text>();
        miss            = transform.Find("Miss").GetComponent<Text>();
        end             = transform.Find("End").gameObject;
        GoldCoin        = transform.Find("GoldCoin").transform;
        // The click does not pause anything itself. It stores a callback in
        // GameInterface.openPauseWindow that would pause the MIDI and open PauseWindow, then asks
        // for score confirmation with the total note count and the fixed values 0, -1, -1.
        RegisterEventClick(end, delegate {
            GameInterface.openPauseWindow = delegate {
                GameInterface.GetInstance().PauseMidi();
                OpenUIWindow(WindowName.PauseWindow.ToString());
            };
            GameInterface.GetInstance().GetConfirmScores(AboutMidi.List_MidiData.Count, 0, -1, -1);
        },true);
    }

    private void OnEnable()
    {
        // Index 99 is past any normal child count, so the panel becomes the last sibling and is
        // drawn over the UI before it under the same parent.
        transform.SetSiblingIndex(99);
        Assign();
    }

    private void ShowSlider()
    {
        // The index is cast to float before dividing so the fraction is kept. For example, note 30
        // of 120 gives 0.25, where integer division would give 0.
        slider.fillAmount = (((float)AboutMidi.Cur_MidiIndex) / AboutMidi.List_MidiData.Count);
    }
    private void SetCoinParent(GameObject obj)
    {
        obj.transform.SetParent(GoldCoin);
    }
    public void ShowGold()
    {
        CurUIScore++;
        MacroMethod.SetTextNumber(CurUIScore, coinNum, 4);
    }
    public void ShowPerfect()
    {
        ShowSlider();
        MacroMethod.SetTextNumber(AboutMidi.GameOve_PerfectCount, perfect, 4);
    }
    public void ShowMiss()
    {
        ShowSlider();
        MacroMethod.SetTextNumber(AboutMidi.GameOve_MissCount, miss, 4);
    }
    private void Assign()
    {
        head.sprite     = MacroPara.head;
        songName.text   = MacroPara.songName;
        // A name wider than 440 units is anchored top-left and handed to
        // SongClickMove.ToggleClick. A shorter name is centred and ResetSongEle is called on it.
        if (songName.preferredWidth > 440)
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
            songName.GetComponent<SongClickMove>().ToggleClick();
        }
        else
        {
            songName.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            songName.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            songName.GetComponent<SongClickMove>().ResetSongEle();
        }
    }

    private void OnDisable()
    {
        Exit();
    }
    public override void ResetWindow()
    {
        Exit();
    }

    public void Exit()
    {
        head.sprite    = null;
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every coin is reached.
        for (int i = 0; i < GoldCoin.childCount; i++)
        {
            Destroy(GoldCoin.GetChild(i).gameObject);
        }
        coinNum.text    = "0000";
        slider.fillAmount= 0;
        songName.text   = string.Empty;
        perfect.text    = "0000";
        miss.text       = "0000";
        CurUIScore      = 0;
    }
}
