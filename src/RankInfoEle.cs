using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills one rank row ("Ele/rankEle": Name, Rank, Score) of GameOverWindow's rank lists.
/// </summary>
public class RankInfoEle
{
    public RankInfoEle(Transform row, SongRankInfo info)
    {
        MacroMethod.CheckNameCount(row.Find("Name").GetComponent<Text>(), info.userName);
        // isTrue "NO": the player has no real rank yet.
        row.Find("Rank").GetComponent<Text>().text = info.isTrue == "NO" ? "--" : info.rank.ToString();
        row.Find("Score").GetComponent<Text>().text = info.songScore.ToString();
    }
}
