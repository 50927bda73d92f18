/*
 * One laid-out staff row, built by MusicScoreAnalysis.CalculateLineMidiInfo. It holds the first
 * bar's number and start time, the row index, X range and Y, the lineRatio that scales bar units
 * to screen units, and the bars placed on the row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SortLine
{
    /// <summary>
    /// 谱表的每行解析后信息的基础类
    /// </summary>
    public int barNumber;//小节号
    public int index;//对应这每行行序列号
    public float lineRatio;//每行ui坐标与小节信息的比例系数 
    public float lineY; 
    public float disPlayBarX;//开始位置展示小节线的坐标
    public float lineXEndPos; 
    public double beginTime;
    public List<BarMidiInfo> info = new List<BarMidiInfo>();


    public SortLine CopySelf()
    {
        SortLine sl = new SortLine();
        // Only the list reference is copied, so bars added to or changed through either row's info
        // are seen by both.
        sl.info = info;
        sl.barNumber = barNumber;
        sl.index = index;
        sl.lineRatio = lineRatio;
        sl.lineY = lineY;
        sl.disPlayBarX = disPlayBarX;
        sl.beginTime = beginTime;
        sl.lineXEndPos = lineXEndPos;


        return sl;
    }
}
