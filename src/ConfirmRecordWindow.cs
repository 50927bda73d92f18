using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's challenge records, one row per played level, ten a page; opened from
/// ConfirmWindow.
/// </summary>
public class ConfirmRecordWindow : BaseUIWindow
{
    private GameObject grid;
    private GameObject scrollbar;
    private int page;
    private int sumPage;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        grid = transform.Find("Window/grid").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        RegisterButtonClick("Back", () => OpenUIWindow(WindowName.ConfirmWindow.ToString()));
        // Dragging the list to its bottom loads the next page while pages remain.
        EventTriggerListener.Get(transform.Find("Window").gameObject).SetScaleChange(false).my_DragEnd = go =>
        {
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page <= sumPage)
            {
                MusicGameNet.GetInstance().GetRecordInfo(page, GetRecordServer);
            }
        };
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            transform.Find("Back").localPosition -= WindowManager.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        // Rows are cleared here rather than on hide, so a reply that came in after the window
        // closed does not stay in the list.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        page = 1;
        sumPage = 1;
        scrollbar.GetComponent<Scrollbar>().value = 1;
        MusicGameNet.GetInstance().GetRecordInfo(page, GetRecordServer);
    }

    private void GetRecordServer(JsonData data)
    {
        if (data["code"].ToString() == "200" && data["message"].ToString() == "success")
        {
            sumPage = int.Parse(data["sumPage"].ToString());
            List<ConfirmRecordInfo> recordInfo = JsonMapper.ToObject<List<ConfirmRecordInfo>>(data["recordInfo"].ToJson());
            for (int i = 0; i < recordInfo.Count; i++)
            {
                ConfirmRecordInfo info = recordInfo[i];
                GameObject row = Instantiate(Resources.Load<GameObject>("Ele/RecordData"), grid.transform);
                row.transform.Find("number").GetComponent<Text>().text = info.recordNum.ToString();
                MacroMethod.CheckNameCount(row.transform.Find("name").GetComponent<Text>(), info.recordName);
                row.transform.Find("date").GetComponent<Text>().text = info.recordDate;
                row.transform.Find("score").GetComponent<Text>().text = info.recordScore;
                row.transform.Find("perfect").GetComponent<Text>().text = info.perfect.ToString();
                row.transform.Find("miss").GetComponent<Text>().text = info.miss.ToString();
                row.transform.Find("pass").gameObject.SetActive(info.isPass == "true");
            }
            page++;
        }
    }
}
