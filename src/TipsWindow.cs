/*
 * Pop-up that shows tips raised through the OpenTip event from MsgDispatcher. OpenTip fills one of
 * four sections: a plain tip closed by its sure button, a toast that Update closes after 3
 * seconds, an error dialog that pauses play and saves or leaves the session, or a class invitation
 * with join and cancel buttons. The error dialog's confirm button acts on tempName, which OpenTip
 * stores, while the invitation buttons use the class number and address it stores. OnEnable hides
 * every section and resets the timer, so each opening starts from a blank window.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
public class TipsWindow : BaseUIWindow
{
    private GameObject bG;
    private GameObject noBG;
    private GameObject toastBg;
    private GameObject certain;
    private Image bGtip;
    private Image noBGtip;
    private GameObject classTips;
    private Text classNumber;
    private Text teacherName;
    private GameObject joinBtn;
    private GameObject cancelBtn;
    private GameObject btn_sure;
    private string recordClassNumber;
    private Text coin;
    private Text gold;
    private string serverIpAdd;
    /// <summary>
    /// The error tip last shown in the dialog; the certain button decides what to do from it.
    /// </summary>
    private TipName tempName;
    /// <summary>
    /// When true, Update closes the window once closeTime reaches 3 seconds.
    /// </summary>
    private bool isClose;
    private float closeTime;
    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        bG = transform.Find("BG").gameObject;
        certain = transform.Find("BG/certain").gameObject;
        bGtip = transform.Find("BG/tip").GetComponent<Image>();
        noBG = transform.Find("NoBG").gameObject;
        toastBg = transform.Find("ToastBG").gameObject;
        noBGtip = transform.Find("NoBG/tip").GetComponent<Image>();
        classTips = transform.Find("ClassTips").gameObject;
        classNumber = transform.Find("ClassTips/classNumber").GetComponent<Text>();
        teacherName = transform.Find("ClassTips/teacherName").GetComponent<Text>();
        joinBtn = transform.Find("ClassTips/certain").gameObject;
        cancelBtn = transform.Find("ClassTips/cancel").gameObject;
        btn_sure = noBG.transform.Find("sure").gameObject;
        coin = transform.Find("coin").GetComponent<Text>();
        gold = transform.Find("gold").GetComponent<Text>();
        MsgDispatcher.RegisterEvent(this, WindowName.TipsWindow, EventDefineEnum.OpenTip.ToString(), OpenTip);
        RegisterButtonClick(certain, () =>
        {
            // closeTime is not reset for the dialog, so if it has been open 3 seconds or more,
            // this lets Update close the window on the next frame as well.
            isClose = true;
            if (GameManager.Instance.isLogin)
            {
                // Low money or a timed-out request just closes the tip. Unless isReset is set, it
                // arranges for the chosen window to reopen and saves the study record.
                if (tempName == TipName.lessMoney || tempName == TipName.requestTimeout)
                {
                    CloseUIWindow();
                    if (!GameManager.Instance.isReset)
                    {
                        GameInterface.openPauseWindow = () => {
                            OpenUIWindow(GameManager.Instance.ChooseWindowName.ToString());
                        };
                        //保存数据记录
                        MusicGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);
                    }
                }
                else if (tempName == TipName.otherLogin)
                {
                    GameManager.Instance.isLogin = false;
                    UIManager.GetInstance().ResetAllWindow();
                    UIManager.GetInstance().CloseAllWindow();
                    Debug.LogError("hahah");
                    OpenUIWindow(WindowName.LoginWindow.ToString());
                }
                else
                {
                    GameManager.Instance.isLogin = false;
                    UIManager.GetInstance().ResetAllWindow();
                    UIManager.GetInstance().CloseAllWindow();
                    OpenUIWindow(WindowName.LoginWindow.ToString());
                }
            }
            else
            {
                // Before login, confirming an error tip quits the application.
                Application.Quit();
            }
        });
       
        RegisterButtonClick(joinBtn, () =>
        {
            // Uses the number and address stored by OpenTip for classTips. The reply goes to
            // GameInterface.EnterClassRoom.
            GameManager.Instance.classRoomInfo.classNumber = recordClassNumber;
            GameManager.Instance.classRoomInfo.ipAdd = serverIpAdd;
            MusicGameNet.GetInstance().EnterOrQuitClassRoom(GameManager.Instance.classRoomInfo.classNumber, 1, GameInterface.GetInstance().EnterClassRoom);
        });

        RegisterButtonClick(cancelBtn, () => {
            // Declining clears isOneMore and sends the cancel request. CancelEnterClassRoom closes
            // the window on code "200".
            GameManager.Instance.isOneMore = false;
            GameManager.Instance.classRoomInfo.classNumber = recordClassNumber;
            MusicGameNet.GetInstance().CancelEnterClassRoom(2, CancelEnterClassRoom);
        });
        RegisterButtonClick(btn_sure, () => { CloseUIWindow(); });
    }
    void CancelEnterClassRoom(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Only the code is checked; on any other code the invitation stays open.
        if (code == "200")
        {
            CloseUIWindow();
        }
    }
    private void OnEnable()
    {
        noBG.gameObject.Hide();
        bG.gameObject.Hide();
        toastBg.Hide();
        classTips.Hide();
        closeTime = 0;
        gold.gameObject.Hide();
        coin.gameObject.Hide();
    }
    public void OpenTip(object[] param)
    {
        isClose = false;
        // param[0] must be a TipName; the classTips case also reads strings from param[1] to
        // param[3]. Names not listed in the switch leave every section hidden.
        TipName name = (TipName)param[0];
        switch (name)
        {
            case TipName.deviceNotAdd:
            case TipName.deviceTimeout:
            case TipName.coin:
            case TipName.gold:
            case TipName.register:
            case TipName.active:
            case TipName.formalStudent:
            case TipName.success:
            case TipName.faile:
                isClose = false;
                // The sprite path is "PopTips/" plus the enum name; for example, TipName.coin
                // loads "PopTips/coin".
                noBGtip.sprite = Resources.Load<Sprite>("PopTips/" + name);
                noBGtip.SetNativeSize();
                noBG.gameObject.Show();
                // Coin and gold tips also show the matching balance from userInfo and hide the
                // other one.
                if (name == TipName.coin)
                {
                    gold.gameObject.Hide();
                    coin.gameObject.Show();
                    coin.text = GameManager.Instance.userInfo.gameCoin.ToString();
                }
                if (name == TipName.gold)
                {
                    coin.gameObject.Hide();
                    gold.gameObject.Show();
                    gold.text = GameManager.Instance.userInfo.practiceCoin.ToString();
                }

                break;
            case TipName.accountError:
            case TipName.deviceClose:
            case TipName.deviceNotActive:
            case TipName.organizationError:
            case TipName.specialAccount:
            case TipName.teacherAccount:
                isClose = true;
                // A toast shown while the window is already open gets its own 3 seconds.
                closeTime = 0;
                toastBg.GetComponent<Image>().sprite = Resources.Load<Sprite>("PopTips/" + name);
                toastBg.GetComponent<Image>().SetNativeSize();
                toastBg.gameObject.Show();
                break;
            case TipName.internetExp:
            case TipName.lessMoney:
            case TipName.otherLogin:
            case TipName.requestTimeout:
            case TipName.serverExp:
                //心跳包
                if (name == TipName.serverExp || name == TipName.internetExp || name == TipName.otherLogin)
                {
                    // Server errors, network errors and logins elsewhere stop the heartbeat.
                    GameManager.Instance.isSendHeart = false;
                }
                isClose = false;
                //提示文件
                tempName = name;
                bGtip.sprite = Resources.Load<Sprite>("PopTips/" + name);
                bGtip.SetNativeSize();

                // In a class session (isOneMore), any running game window is closed, the socket is
                // dropped and the class-join window is opened.
                if (GameManager.Instance.isOneMore)
                {
                    if (AboutMidi.Midi_State == EMidiState.Play)
                    {
                        UIManager.GetInstance().CloseUIWindows(WindowName.AnimalGameWindow.ToString());
                        UIManager.GetInstance().CloseUIWindows(WindowName.ProGameWindow.ToString());
                        UIManager.GetInstance().CloseUIWindows(WindowName.FruitGameWindow.ToString());
                    }
                    //断开连接服务器
                    SocketUnity.GetInstance().Disconnect();
                    OpenUIWindow(WindowName.JoinClassRoomWindow.ToString());
                }
                else
                {
                    //如果游戏正在进行中 关闭游戏则代表保存数据
                    if (AboutMidi.Midi_State == EMidiState.Play)
                    {
                        // A game in play has its result sent before pausing: mission scores,
                        // homework scores, or otherwise the feel record with no window to reopen.
                        if (MacroPara.isMission)
                        {
                            GameInterface.GetInstance().GetConfirmScores(AboutMidi.List_MidiData.Count, 0, -1, -1);
                        }
                        else if (GameManager.Instance.isHomework)
                        {
                            GameInterface.GetInstance().GetHomeworkScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo);
                        }
                        else
                        {
                            GameInterface.openPauseWindow = null;
                            //保存感受记录
                            MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance().GetFeeEndServer);
                        }
                       
                    }
                }
                // All five error tips pause the MIDI and show the dialog, whichever branch ran
                // above.
                GameInterface.GetInstance().PauseMidi();
                bG.gameObject.Show();
                break;
            case TipName.classTips:
                isClose = false;
                string number = (string)param[1];
                string teacher = (string)param[2];
                serverIpAdd = (string)param[3];
                recordClassNumber = number;
                classNumber.text = number;
                teacherName.text = teacher;
                classTips.Show();
                break;
        }
    }
    private void Update()
    {
        // Unscaled time keeps the timer running even when Time.timeScale is 0.
        closeTime += Time.unscaledDeltaTime;
        if (closeTime >= 3 && isClose)
        {
            CloseUIWindow();
        }
    }
    private void OnDisable()
    {
        // Cleared so a later opening does not show the previous balance before OpenTip fills it.
        coin.text = string.Empty;
        gold.text = string.Empty;
    }

}
