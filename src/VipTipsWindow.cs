using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class VipTipsWindow : BaseUIWindow
{
    GameObject buyTips;
    GameObject limitTips;
    GameObject remianTips;
    Text vipDay;
    GameObject iKnowBtn;
    GameObject notTipBtn;

    /// <summary>
    /// The last notice type passed to OpenVipTip; the opt-out handler switches on it, so it is only
    /// meaningful after OpenVipTip has run.
    /// </summary>
    private VipTipsName vipTipsName;

    private Vector3 centerPos;
    private Vector3 rightPos;

    private GameManager gameManager;



    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;

        MsgDispatcher.RegisterEvent(this, WindowName.VipTipsWindow, "OpenVipTip", OpenVipTip);

        gameManager = Singleton<GameManager>.Instance;

        buyTips = transform.Find("buy/buytip").gameObject;
        limitTips = transform.Find("buy/limittip").gameObject;
        remianTips = transform.Find("buy/remaintip").gameObject;
        vipDay = remianTips.transform.Find("day").GetComponent<Text>();
        iKnowBtn = transform.Find("buy/iknow").gameObject;
        notTipBtn = transform.Find("buy/notTips").gameObject;

        centerPos = new Vector3(0, -200, 0);
        rightPos = new Vector3(149, -200, 0);
        InitBtnFunc();
    }


    /// <summary>
    /// Hides the parts an earlier OpenVipTip showed, so they are not carried into the next opening.
    /// </summary>
    void OnEnable()
    {
        buyTips.Hide();
        limitTips.Hide();
        remianTips.Hide();
        iKnowBtn.Hide();
        notTipBtn.Hide();
    }


    private void InitBtnFunc()
    {
        EventTriggerListener.Get(iKnowBtn).onClick = (go) =>
        {
            CloseUIWindow();
        };

        EventTriggerListener.Get(notTipBtn).onClick = (go) =>
        {
            string jsonInfo = string.Empty;
            switch (vipTipsName)
            {
                case VipTipsName.buyVip:
                    CloseUIWindow();
                    break;
                case VipTipsName.limitUse:
                    // The token is recorded so that other code can read this opt-out; the whole
                    // settings object is saved again, not only this list.
                    gameManager.localSetInfo.vipUserPermission.Add(gameManager.userInfo.token);
                    jsonInfo =
                    JsonMapper.ToJson(gameManager.localSetInfo);

                    FileTool.EncryptCreateFile(Singleton<AliYunDownload>.Instance.userInfoPath, jsonInfo);
                    CloseUIWindow();

                    break;
                case VipTipsName.remainTime:
                    gameManager.localSetInfo.vipUserTime.Add(gameManager.userInfo.token);

                    jsonInfo =
                    JsonMapper.ToJson(gameManager.localSetInfo);

                    FileTool.EncryptCreateFile(Singleton<AliYunDownload>.Instance.userInfoPath, jsonInfo);
                    CloseUIWindow();
                    break;
            }
        };
    }


    /// <summary>
    /// 接受参数
    /// </summary>
    public void OpenVipTip(object[] param)
    {
        // param[0] must be a boxed VipTipsName, or the unboxing cast throws. A value with no
        // matching case leaves everything hidden.
        VipTipsName vipTipsName = (VipTipsName)param[0];

        this.vipTipsName = vipTipsName;
        switch (vipTipsName)
        {
            case VipTipsName.buyVip:
                buyTips.Show();
                iKnowBtn.Show();
                iKnowBtn.transform.localPosition = centerPos;
                break;
            case VipTipsName.limitUse:
                limitTips.Show();
                iKnowBtn.Show();
                notTipBtn.Show();
                iKnowBtn.transform.localPosition = rightPos;

                break;
            case VipTipsName.remainTime:

                remianTips.Show();
                // Concatenating with an empty string converts the remaining VIP time to text.
                vipDay.text = string.Empty + Singleton<GameManager>.Instance.userInfo.vipResidueTime;
                iKnowBtn.Show();
                notTipBtn.Show();
                iKnowBtn.transform.localPosition = rightPos;
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
