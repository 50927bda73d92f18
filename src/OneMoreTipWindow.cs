/*
 * Pops up a message whose picture and buttons depend on GameManager.tipStyle, which the caller
 * sets before opening the window. OnEnable clears the class-song flag and calls ShowTip. Know
 * disconnects the socket and returns to JoinClassRoomWindow, while the sure and cancle clicks
 * serve the exit style.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class OneMoreTipWindow : BaseUIWindow
{
    private Image bg;
    private GameObject know;
    private GameObject btn;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        bg = transform.Find("bg").GetComponent<Image>();
        know = transform.Find("Know").gameObject;
        btn = transform.Find("Btn").gameObject;
    }

    void Start()
    {
        // Know closes this popup, disconnects the socket and closes every other window before
        // opening JoinClassRoomWindow, so no game window stays open behind the join screen.
        EventTriggerListener.Get(know).onUp = delegate (GameObject go)
        {
            CloseUIWindow();
            SocketUnity.GetInstance().Disconnect();
            UIManager.GetInstance().CloseAllWindow();
            OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
        };
        // sure opens JoinClassRoomWindow, then sends EnterOrQuitClassRoom with the class number
        // and 2, passing QuitClassRoom as the callback. Unlike Know, it leaves the socket
        // connected.
        RegisterEventClick("sure",delegate (GameObject go) {
            UIManager.GetInstance().CloseAllWindow();
            OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
            MusicGameNet.GetInstance().EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber,2, GameInterface.GetInstance().QuitClassRoom);
        },true);
        RegisterEventClick("cancle", delegate (GameObject go) {
            CloseUIWindow();
        }, true);
    }

    void OnEnable()
    {
        SocketUnity.GetInstance().isClassSong = false;
        ShowTip();
    }

    public void ShowTip()
    {
        // Only the exit style shows Btn and hides Know. Every other listed style shows Know with
        // its own picture, and scatterd and abNormal share one. A style not listed changes nothing
        // and keeps the previous layout.
        switch (Singleton<GameManager>.Instance.tipStyle)
        {
            case TipStyle.kick:
                {
                    know.Show();
                    btn.Hide();
                    ShowTipContent("kict");
                }
                break;
            case TipStyle.scatterd:
            case TipStyle.abNormal:
                {
                    know.Show();
                    btn.Hide();
                    ShowTipContent("end");
                }
                break;
            case TipStyle.exit:
                {
                    know.Hide();
                    btn.Show();
                    ShowTipContent("exit");
                }
                break;
            case TipStyle.noCoin:
                {
                    know.Show();
                    btn.Hide();
                    ShowTipContent("noCoin");
                }
                break;
            case TipStyle.socketExp:
                {
                    know.Show();
                    btn.Hide();
                    ShowTipContent("socketExp");
                }
                break;
            case TipStyle.connectTimeOut:
                {
                    know.Show();
                    btn.Hide();
                    ShowTipContent("timeOut");
                }
                break;
        }
    }

    /// <summary>
    /// Loads the picture from Image/OneMore/ and resizes bg to the sprite's native size, so each
    /// message keeps its own dimensions.
    /// </summary>
    private void ShowTipContent(string name)
    {
        bg.sprite = Resources.Load<Sprite>("Image/OneMore/" + name);
        bg.SetNativeSize();
    }
}
