using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's challenge prizes, one row per prize, ten a page; opened from ConfirmWindow.
/// </summary>
public class ConfirmPrizeWindow : BaseUIWindow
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
                MusicGameNet.GetInstance().GetPrizeInfo(page, GetPrizeServer);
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
        MusicGameNet.GetInstance().GetPrizeInfo(page, GetPrizeServer);
    }

    private void GetPrizeServer(JsonData data)
    {
        if (data["code"].ToString() == "200" && data["message"].ToString() == "success")
        {
            sumPage = int.Parse(data["sumPage"].ToString());
            List<ConfirmPrizeInfo> prizeInfo = JsonMapper.ToObject<List<ConfirmPrizeInfo>>(data["prizeInfo"].ToJson());
            for (int i = 0; i < prizeInfo.Count; i++)
            {
                GameObject row = Instantiate(Resources.Load<GameObject>("Ele/PrizeData"), grid.transform);
                MacroMethod.CheckNameCount(row.transform.Find("name").GetComponent<Text>(), prizeInfo[i].prizeName);
                row.transform.Find("date").GetComponent<Text>().text = prizeInfo[i].prizeDate;
                row.transform.Find("state").GetComponent<Text>().text = prizeInfo[i].prizeState;
            }
            page++;
        }
    }
}
