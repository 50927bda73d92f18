/*
 * Holds one rest: its type, start time, bar-relative basicPos and the screen position that
 * MusicScoreAnalysis.CalculateRestInfo derives from it. Both constructors build prefabPath from
 * the MusicScoreAnalysis singleton's resPath.
 */
using UnityEngine;

public class RestInfo
//存储休止符
{
    public RestType restType;
    public double beginTime; //记录休止符的开始时间
    public Vector3 position; //记录休止符位置（相对于小节线的位置）
    public string prefabPath; //资源路径
    public Vector3 basicPos; //休止符basicPos
    public float basicLength; //休止符基础长度

    public RestInfo()
    {
        prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/rest/";
    }
    public RestInfo(RestType type, float basicPos, double beginTime)
    {

        prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/rest/";
        this.restType = type;
        // Only x is set; y stays 0, so CalculateRestInfo places the rest at its beat's y.
        this.basicPos = new Vector3(basicPos, 0, 0);
        this.beginTime = beginTime;

    }
}
