/*
 * Shows the signed-in user's profile and VIP membership panel. Awake runs once: it caches the text
 * fields, avatar and VIP panels by child path, sends the back button to the main window, and
 * points every VIP panel button at the buy-VIP tip. OnEnable runs on each showing: it rewrites the
 * profile text and avatar from the user info, hides all four VIP panels, and then shows the one
 * that vipState selects.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PersonalWindow : BaseUIWindow
{
    private Text Name, Gender, data, Phone, Institution, City, Gold, Coin;

    private Image head;

    private GameObject back;

    /// <summary>
    /// Read from the GameManager singleton once, when this component is constructed, not at each
    /// OnEnable; the VIP switch below reads gameManager.userInfo instead.
    /// </summary>
    private UserInfo userInfo = Singleton<GameManager>.Instance.userInfo;

    private GameObject normalState, notOpenState, timeOutState, notUseTips, timeOutOther, normalBtn, notOpenbtn, timeOutBtn, vipMark;

    private GameManager gameManager;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        gameManager = Singleton<GameManager>.Instance;
        Name = transform.Find("BG/Name").GetComponent<Text>();
        Gender = transform.Find("BG/Gender").GetComponent<Text>();
        data = transform.Find("BG/data").GetComponent<Text>();
        Phone = transform.Find("BG/Phone").GetComponent<Text>();
        Institution = transform.Find("BG/Institution").GetComponent<Text>();
        City = transform.Find("BG/City").GetComponent<Text>();
        Gold = transform.Find("BG/Gold").GetComponent<Text>();
        Coin = transform.Find("BG/Coin").GetComponent<Text>();
        head = transform.Find("Head").GetComponent<Image>();
        back = transform.Find("Btn_Back").gameObject;
        // The back button opens the main window by the string form of its WindowName value.
        EventTriggerListener.Get(back).SetScaleChange(false).onClick = (o) => { OpenUIWindow(WindowName.MainWindow.ToString()); };
        normalState = transform.Find("UserTime").gameObject;
        vipMark = transform.Find("UserTime/VipPic").gameObject;
        notOpenState = transform.Find("NotOpen").gameObject;
        timeOutState = transform.Find("TimeOut").gameObject;
        notUseTips = normalState.transform.Find("NotUse").gameObject;
        timeOutOther = transform.Find("TimeOutOtner").gameObject;
        normalBtn = normalState.transform.Find("Btn").gameObject;
        notOpenbtn = notOpenState.transform.Find("Btn").gameObject;
        timeOutBtn = timeOutState.transform.Find("Btn").gameObject;
        // All three VIP panel buttons open the same buy-VIP tip, whichever panel is visible.
        EventTriggerListener.Get(normalBtn).onClick = (o) => { GameInterface.GetInstance().OpenVipTips(VipTipsName.buyVip); };
        EventTriggerListener.Get(notOpenbtn).onClick = (o) => { GameInterface.GetInstance().OpenVipTips(VipTipsName.buyVip); };
        EventTriggerListener.Get(timeOutBtn).onClick = (o) => { GameInterface.GetInstance().OpenVipTips(VipTipsName.buyVip); };
        // On the 1080 screen ratio the back button is moved by the window manager's pos1080
        // offset; Awake runs once per instance, so the shift is never stacked.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }
    private void OnEnable()
    {
        // Every profile field goes through MacroMethod.CheckNameCount rather than a direct text
        // assignment; the two coin counts are turned into strings first.
        MacroMethod.CheckNameCount(Name, userInfo.name);
        MacroMethod.CheckNameCount(Gender, userInfo.sex);
        MacroMethod.CheckNameCount(data, userInfo.birthday);
        MacroMethod.CheckNameCount(Phone, userInfo.phone);
        MacroMethod.CheckNameCount(Institution, userInfo.organization);
        MacroMethod.CheckNameCount(City, userInfo.city);
        MacroMethod.CheckNameCount(Gold, userInfo.practiceCoin.ToString());
        MacroMethod.CheckNameCount(Coin, userInfo.gameCoin.ToString());
        head.sprite = userInfo.headPic;
        // All VIP panels start hidden, so the switch alone decides what shows; a vipState outside
        // 1 to 4 leaves all four hidden.
        normalState.Hide();
        notOpenState.Hide();
        timeOutState.Hide();
        timeOutOther.Hide();
        switch (gameManager.userInfo.vipState)
        {
            // State 1 shows the expiry text with the buy button and the VIP badge, and hides the
            // NotUse tip.
            case 1: normalState.Show();
                normalState.GetComponent<Text>().text = "VIP：" + gameManager.userInfo.vipTime + "到期";
                normalBtn.Show();
                vipMark.Show();
                notUseTips.Hide();
                break;
            case 2: notOpenState.Show(); break;
            // State 3 has two cases. If vipTime equals the fixed expired marker string, only
            // timeOutOther shows. Otherwise the normal panel shows the expiry text but hides the
            // button and badge and shows the NotUse tip.
            case 3:
                if (gameManager.userInfo.vipTime == "已过期")
                {
                    timeOutOther.Show();
                }
                else
                {
                    normalState.Show();
                    normalState.GetComponent<Text>().text = "VIP：" + gameManager.userInfo.vipTime + "到期";
                    normalBtn.Hide();
                    vipMark.Hide();
                    notUseTips.Show();
                }
                break;
            case 4: timeOutState.Show(); break;
        }
    }
}
