/*
 * Shows the signed-in user's report card, a set of study totals, ranks and percentages. Awake
 * looks up every label once by its child path and wires the back button, which returns to
 * MyResultWindow. Each time the window is enabled it asks the server for the report card again,
 * and ResultListServer fills in the labels when the reply arrives. Awake runs before the first
 * OnEnable, so the labels are already found when the first reply comes in.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
///
///这是成绩单界面
///
public class ResultListWindow : BaseUIWindow
{
    #region 成绩单组件
    /// <summary>
    /// Labels are found by child path in Awake and written only by ResultListServer; each label
    /// keeps its last text until a successful reply replaces it.
    /// </summary>
    private Text names,
                NameText,
                joinTime,
                firstSong,
                songName,
                dayNum,

                songNum,
                timeNum,
                practiceNum,
                confirmNum,
                pkNum,
                fullSongNum,

                coin,
                certificate,
                orization,
                orization_num,
                world,
                world_num,
                confirm,
                confirm_num,
                pk,
                pk_num;

    private GameObject btn_back;


    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        // These paths must match the window's child hierarchy exactly; if one is renamed, Find
        // returns null and GetComponent throws during Awake.
        names = transform.Find("Title/Name").GetComponent<Text>();
        NameText = transform.Find("Title/Name/Text").GetComponent<Text>();
        joinTime = transform.Find("Title/JoinTime").GetComponent<Text>();
        firstSong = transform.Find("Title/FirstSong").GetComponent<Text>();
        dayNum = transform.Find("Title/DayNum").GetComponent<Text>();

        songNum = transform.Find("Record/SongNum").GetComponent<Text>();
        timeNum = transform.Find("Record/TimeNum").GetComponent<Text>();
        practiceNum = transform.Find("Record/PracticeNum").GetComponent<Text>();
        confirmNum = transform.Find("Record/ConfirmNum").GetComponent<Text>();
        pkNum = transform.Find("Record/PkNum").GetComponent<Text>();
        fullSongNum = transform.Find("Record/FullSongNum").GetComponent<Text>();

        coin = transform.Find("Prove/Coin").GetComponent<Text>();
        certificate = transform.Find("Prove/Certificate").GetComponent<Text>();

        orization = transform.Find("Prove/Orization").GetComponent<Text>();
        orization_num = transform.Find("Prove/Orization/Num").GetComponent<Text>();
        world = transform.Find("Prove/World").GetComponent<Text>();
        world_num = transform.Find("Prove/World/Num").GetComponent<Text>();

        confirm = transform.Find("Prove/Confirm").GetComponent<Text>();
        confirm_num = transform.Find("Prove/Confirm/Num").GetComponent<Text>();
        pk = transform.Find("Prove/Pk").GetComponent<Text>();
        pk_num = transform.Find("Prove/Pk/Num").GetComponent<Text>();

        btn_back = transform.Find("Btn_Back").gameObject;
        //返回成绩总览界面
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onUp = (GameObject go) =>
        {
            OpenUIWindow(WindowName.MyResultWindow.ToString());
        };

        // The 1080 offset is applied once, in Awake, so reopening the window never shifts the
        // button a second time.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }

    }
    #endregion

    //请求网络更新数据
    private void OnEnable()
    {
        // A new request goes out each time the window is shown, and the labels fill in
        // asynchronously, so the previous figures stay visible until the reply arrives.
        MusicGameNet.GetInstance(null).GetReportCardInfo(ResultListServer);
    }


    #region 网络
    /// <summary>
    /// 网络连接
    /// </summary>
    /// <param name="data"></param>
    public void ResultListServer(JsonData data)
    {
        // Both the code "200" and the message "success" must match; any other reply leaves every
        // label unchanged.
        string code = data["code"].ToString();
        string msg = data["message"].ToString();


        if (code == "200" && msg == "success")
        {
            JsonData reportCardInfo = data["reportCardInfo"];
            // The sub-object is turned back into a JSON string and mapped onto ReportCardInfo, so
            // its field names must match the JSON keys.
            ReportCardInfo info = JsonMapper.ToObject<ReportCardInfo>(reportCardInfo.ToJson());

            //标题
            MacroMethod.CheckNameCount(NameText, Singleton<GameManager>.Instance.userInfo.name);
            // This line must follow the previous one because the title reads NameText.text as
            // CheckNameCount left it, not the raw user name.
            MacroMethod.CheckNameCount(names, NameText.text + "的成绩单");

            joinTime.text = info.joinTime + "加入麦德魔方机构爵士鼓教程";

            //标题
            // An empty firstTime means no first song is on record; the first-song line is hidden
            // and the day count moves up to fill its place.
            if (info.firstTime == string.Empty)
            {
                firstSong.gameObject.SetActive(false);
                dayNum.transform.localPosition = new Vector3(107.8f, 173.0f, 0.0f);
            }
            else
            {
                firstSong.gameObject.SetActive(true);
                firstSong.text = info.firstTime + "练习第一首曲目“" + info.firstSong + "”";
                // With the first-song line shown, the day count sits at y 144.6, which is 28.4
                // below the 173.0 it takes when that line is hidden.
                dayNum.transform.localPosition = new Vector3(107.8f, 144.6f, 0.0f);
            }

            dayNum.text = "截至今日，麦德魔方已经陪伴您" + info.studyTotalDay.ToString() + "天啦";

            //记录


            songNum.text = info.studySongCount.ToString() + "首曲目";
            timeNum.text = info.studyTime.ToString() + "分钟";
            practiceNum.text = info.practiceCount.ToString() + "次";
            confirmNum.text = info.advanceCount.ToString() + "关";
            pkNum.text = info.pkCount.ToString() + "次";
            fullSongNum.text = info.fullMarkSong.ToString() + "首";

            //证书

            coin.text = info.integral.ToString() + "个";
            certificate.text = info.ipaCount.ToString() + "张";
            // Ranks are integers converted to text, and the matching percentage fields arrive as
            // strings that are shown unchanged, with nothing appended.
            orization.text = info.organizationRank.ToString();
            orization_num.text = info.organizationPercent;


            world.text = info.countryRank.ToString();
            world_num.text = info.countryPercent;
            confirm.text = info.advanceRank.ToString();
            confirm_num.text = info.advancePercent;
            pk.text = info.pkRank.ToString();
            pk_num.text = info.pkPercent;


        }
    }
    #endregion 网络
}
