using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's challenge prizes, one row per prize, ten a page; opened from ConfirmWindow.
/// </summary>
public class ConfirmPrizeWindow : ConfirmListWindow
{
    protected override void Request(int page)
    {
        MusicGameNet.GetInstance().GetPrizeInfo(page, OnPage);
    }

    protected override void AddRows(JsonData data)
    {
        List<ConfirmPrizeInfo> prizeInfo = JsonMapper.ToObject<List<ConfirmPrizeInfo>>(data["prizeInfo"].ToJson());
        for (int i = 0; i < prizeInfo.Count; i++)
        {
            GameObject row = Instantiate(Resources.Load<GameObject>("Ele/PrizeData"), grid.transform);
            MacroMethod.CheckNameCount(row.transform.Find("name").GetComponent<Text>(), prizeInfo[i].prizeName);
            row.transform.Find("date").GetComponent<Text>().text = prizeInfo[i].prizeDate;
            row.transform.Find("state").GetComponent<Text>().text = prizeInfo[i].prizeState;
        }
    }
}
