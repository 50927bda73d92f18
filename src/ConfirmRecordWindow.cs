using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's challenge records, one row per played level, ten a page; opened from
/// ConfirmWindow.
/// </summary>
public class ConfirmRecordWindow : ConfirmListWindow
{
    protected override void Request(int page)
    {
        MusicGameNet.GetInstance().GetRecordInfo(page, OnPage);
    }

    protected override void AddRows(JsonData data)
    {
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
    }
}
