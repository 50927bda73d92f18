/*
 * Turns drum MIDI events into laid-out bars and rows. Time-signature events, section markers,
 * note-ons and note-offs are first fed in through the Add methods. HandleMidiInfo then cuts the
 * note-ons into bars by tempo and meter, letting BarAnalysis fill each bar, and packs the bars
 * into rows that fit the given row positions. It then converts each beat, note, rest and line from
 * bar-relative basic units into screen coordinates, filling markInfo with timed positions and
 * barLineInfoList with bar-line data. The input lists, including threeInfo, are emptied after each
 * analysis, so they must be refilled before the next call.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class MusicScoreAnalysis : Singleton<MusicScoreAnalysis>
{
    /// <summary>
    /// 分析谱类
    /// </summary>
    private int unitPat = 4; //默认拍号
    private int unitNumber = 4; //默认节拍
    public bool pointPart; //标页类曲子作为分段标记
    /// <summary>
    /// Tolerance in milliseconds: a note starting less than this before the bar's computed end is
    /// pushed into the next bar.
    /// </summary>
    public double permissibleError = 8; ////允许midi误差1000/120
    public string resPath = "Pro/";
    private List<DrumMidiData> unitInfo = new List<DrumMidiData>(); ////存节拍数据
    private List<DrumMidiData> partInfo = new List<DrumMidiData>(); ////存节拍数据
    public List<DrumMidiData> threeInfo = new List<DrumMidiData>(); ////存3连音 
    private List<DrumMidiData> beginMidiData = new List<DrumMidiData>();  ////存起始midi节点
    private List<DrumMidiData> endMidiData = new List<DrumMidiData>(); ////存结束midi节点
    public List<MarkInfo> markInfo = new List<MarkInfo>();////存小节线UI显示的时间
    public List<BarInfo> barLineInfoList = new List<BarInfo>();  ////存小节线UI实例信息
    public List<BarMidiInfo> barMidiInfoList = new List<BarMidiInfo>(); ////动画谱使用的List,其他的是SortLine
    private BarAnalysis barAnalysis = Singleton<BarAnalysis>.Instance;

    /// <summary>
    /// Expects beginMidiData in time order and cuts it into consecutive bars. Each pass takes the
    /// meter in force at the bar's start and the tempo of the bar's first remaining note. It
    /// collects every following note that starts before the bar end minus permissibleError, then
    /// hands the group to BarAnalysis.AnalysisBar and appends the result to barMidiInfoList.
    /// </summary>
    private void AnalysisMusicScore()
    {
        //判断是否是标页的
        pointPart = false;
        unitPat = 4;
        unitNumber = 4;
        // Any section marker at all switches pointPart on for the whole piece.
        if (partInfo.Count > 0)
        {
            pointPart = true;
        }
        // With no note-ons no bars are produced, but the input lists are still emptied.
        if (beginMidiData.Count == 0)
        {
            ClearMidiData();
            return;
        }
        int index = 0;
        double barTime;
        double barBeginTime = 0;
        #region 遍历midi数据，每四个拍子分为一个小节
        float changeSpeed = (float)beginMidiData[0].speed;
        int changeUnitPat = -1;
        int changeUnitNumber = -1;
        int barIndex = 1;
        while (true)
        {
            if (index >= beginMidiData.Count)
                break;
            //计算当前时间节拍拍号
            JudgmentTime(barBeginTime);
            // Bar length in milliseconds. At 120 bpm in 4/4 it is 60/120*1000*4 = 2000. In
            // eighth-based meters the count is halved, so 6/8 at 120 bpm gives 500*6/2 = 1500.
            if (unitPat == 8)
            {
                barTime = 60 / (beginMidiData[index].speed) * 1000 * unitNumber / 2;
            }
            else
            {
                barTime = 60 / (beginMidiData[index].speed) * 1000 * unitNumber;
            }

            //存取单个小节的数据
            BarMidiInfo barMidiInfo = new BarMidiInfo();
            barMidiInfo.speed = (float)beginMidiData[index].speed;
            barMidiInfo.unitNumber = unitNumber;
            barMidiInfo.unitPat = unitPat;
            barMidiInfo.beginTime = barBeginTime;
            barMidiInfo.index = barIndex;
            // speedX and meterX are set only on the first bar and on bars where tempo or meter
            // changes, marking where a new marking is needed.
            if (barMidiInfo.speed != changeSpeed || barIndex == 1)
            {
                barMidiInfo.speedX = 1f;
                changeSpeed = barMidiInfo.speed;
            }
            if (unitPat != changeUnitPat || unitNumber != changeUnitNumber)
            {
                barMidiInfo.meterX = 1f;
                changeUnitPat = unitPat;
                changeUnitNumber = unitNumber;
            }
            List<DrumMidiData> drumMidiDatas = new List<DrumMidiData>(); //一个小节的midi数据

            for (int i = index; i < beginMidiData.Count; i++)
            {
                // Example: for a bar starting at 0 and lasting 2000, a note at 1995 is not below
                // 1992, so it opens the next bar.
                if (beginMidiData[i].time < barBeginTime + barTime - permissibleError)//存midi数据
                {
                    //在结束节点数据中根据ID查询midi数据
                    int endIndex = GetMidiEndTime(i);
                    // existTime is the gap from this note-on to the note-off that GetMidiEndTime
                    // picks.
                    beginMidiData[i].existTime = endMidiData[endIndex].time - beginMidiData[i].time;
                    drumMidiDatas.Add(beginMidiData[i]);
                    index = i + 1;
                    // The last note closes the final bar here, because the else branch is never
                    // reached after it.
                    if (index >= beginMidiData.Count)
                    {
                        //剩余midi数据分析写入
                        barMidiInfo = barAnalysis.AnalysisBar(drumMidiDatas, barMidiInfo);
                        barMidiInfoList.Add(barMidiInfo);
                    }
                }
                else
                {
                    // The note that fails the test is not consumed: index still points at it, so
                    // the next outer pass starts with it. If a gap spans a whole bar, an empty bar
                    // is added and barBeginTime still advances.
                    barMidiInfo = barAnalysis.AnalysisBar(drumMidiDatas, barMidiInfo);//分析并存储该小节数据
                    barMidiInfoList.Add(barMidiInfo);
                    barBeginTime += barTime;
                    break;
                }
            }
            barIndex++;
        }
        #endregion
        //清理数据
        ClearMidiData();
    }
    /// <summary>
    /// Returns the bars whose 1-based index lies between beginBar and endBar inclusive, in list
    /// order; the result is empty when none match.
    /// </summary>
    public List<BarMidiInfo> GetBarInfo(int beginBar, int endBar)
    {
        List<BarMidiInfo> beginBarInfo = new List<BarMidiInfo>();
        for (int i = 0; i < barMidiInfoList.Count; i++)
        {
            if (barMidiInfoList[i].index >= beginBar
                && barMidiInfoList[i].index <= endBar)
            {
                beginBarInfo.Add(barMidiInfoList[i]);
            }
        }
        return beginBarInfo;
    }
    /// <summary>
    /// 划分谱的结构数量以及位置
    /// </summary>
    public List<SortLine> HandleMidiInfo(float[] YPosition, float[] XStartPosition, float[] XEndPosition)
    {
        // Cleared first because AnalysisMusicScore only appends to this list.
        barMidiInfoList.Clear();

        // This also empties the input lists, so a second call without new Add calls yields no
        // rows.
        AnalysisMusicScore();

        //计算该种类型的每一行信息  该方法中可能会影响原midi数据的文件
        List<SortLine> rowInfo = CalculateLineMidiInfo(barMidiInfoList, YPosition, XStartPosition, XEndPosition);
        return rowInfo;
    }
    /// <summary>
    /// 计算每一行的midi信息
    /// </summary>
    public List<SortLine> CalculateLineMidiInfo(List<BarMidiInfo> infoBar, float[] yPosition, float[] xStartPosition, float[] xEndPosition)
    {
        // Bars are packed greedily. barLine starts at 2 and grows by each bar's basicLength plus 8
        // units of start and end spacing. A row closes once lineWidth / barLine falls below
        // minRatio + permissError (16) or the last bar is reached. For example, a 1540-wide row
        // closes when barLine passes 1540 / 16 = 96.25.
        markInfo.Clear();
        barLineInfoList.Clear();
        List<SortLine> rowInfo = new List<SortLine>();
        List<BarMidiInfo> tempMidiInfos = new List<BarMidiInfo>();//临时存放按比例折算后的小节
        float barLine = 2f;
        int lineIndex = 1;
        for (int i = 0; i < infoBar.Count; i++)
        {
            // Because barLine starts at 2, the first bar of each row gets -1 (2 - 3 is not
            // positive); later bars get their start minus 3.
            if (barLine - MidiPos.barBeginDistance > 0)
            {
                infoBar[i].barLine = barLine - MidiPos.barBeginDistance;
            }
            else
            {
                infoBar[i].barLine = -1;

            }
            // basicPos is the bar's start in row units; CalculateRealPosition multiplies it by
            // lineRatio.
            infoBar[i].basicPos = barLine;
            barLine += infoBar[i].basicLength + MidiPos.barEndDistance + MidiPos.barBeginDistance; //小节线坐标
            tempMidiInfos.Add(infoBar[i]);
            float lineXStartPos;
            float lineXEndPos;
            float lineWidth;
            float lineY;
            // Row geometry is taken by lineIndex from the caller's arrays, wrapping around when
            // there are more rows than entries.
            lineXStartPos = GetLineXYPos(lineIndex, xStartPosition);
            lineXEndPos = GetLineXYPos(lineIndex, xEndPosition);
            lineWidth = Mathf.Abs(lineXEndPos - lineXStartPos);
            lineY = GetLineXYPos(lineIndex, yPosition);
            if ((lineWidth / barLine - MidiPos.minRatio < MidiPos.permissError) || (i == infoBar.Count - 1))
            {
                //该行可以容纳这些小节
                SortLine tempOneRow = new SortLine();
                tempOneRow.barNumber = tempMidiInfos[0].index;
                tempOneRow.beginTime = tempMidiInfos[0].beginTime;
                tempOneRow.disPlayBarX = lineXStartPos;
                tempOneRow.lineXEndPos = lineXEndPos;
                tempOneRow.lineY = lineY;
                tempOneRow.index = lineIndex;
                // lineRatio stretches the packed bars to fill the row width; it is below 16 for
                // every row that closed before the last bar.
                tempOneRow.lineRatio = lineWidth / barLine;
                for (int j = 0; j < tempMidiInfos.Count; j++)
                {
                    tempOneRow.info.Add(tempMidiInfos[j]);
                }
                rowInfo.Add(tempOneRow);
                tempMidiInfos.Clear();
                // Reset so that the next row again starts counting from 2.
                barLine = 2f;
                lineIndex++;
            }
        }
        //计算该小节所有节拍的真实坐标
        rowInfo = CalculateRealPosition(rowInfo);
        return rowInfo;
    }

    /// <summary>
    /// Converts basic units to screen positions. Each beat's x is the row start plus (bar basicPos
    /// + beat basicPos) * lineRatio, and its y is the row Y. Notes, rests and lines are then placed
    /// relative to their beat. Each beat also adds a MarkInfo, and each bar except bar 1 adds a
    /// BarInfo for its bar line.
    /// </summary>
    private List<SortLine> CalculateRealPosition(List<SortLine> rowInfo)
    {
        // Holds the time from the current row's start to the next row's start; every MarkInfo of
        // the row receives it.
        double oneLineBarLineTime = 0;

        for (int i = 0; i < rowInfo.Count; i++)
        {
            SortLine onerow = rowInfo[i];
            for (int cont = 0; cont < onerow.info.Count; cont++)
            {
                BarMidiInfo oneBarInfo = onerow.info[cont];
                #region 计算一个小节内数据
                BarInfo barInfo = new BarInfo();
                barInfo.beginTime = oneBarInfo.beginTime;
                barInfo.index = oneBarInfo.index;
                barInfo.speed = oneBarInfo.speed;
                if (oneBarInfo.index != 1)
                {
                    barLineInfoList.Add(barInfo);
                }
                // Example: in a row starting at -740 with lineRatio 15, a bar at basicPos 20 lands
                // at -740 + 20 * 15 = -440.
                oneBarInfo.pos.x = onerow.disPlayBarX + oneBarInfo.basicPos * onerow.lineRatio;
                oneBarInfo.pos.y = onerow.lineY;
                oneBarInfo.pos.z = 0;
                for (int i2 = 0; i2 < oneBarInfo.infoList.Count; i2++)
                {
                    BeatMidiInfo oneBeatInfo = oneBarInfo.infoList[i2];
                    float tempBasicBeatPos = oneBeatInfo.basicPos + oneBarInfo.basicPos;
                    oneBeatInfo.Pos.x = onerow.disPlayBarX + tempBasicBeatPos * onerow.lineRatio;
                    oneBeatInfo.Pos.y = onerow.lineY;
                    oneBeatInfo.Pos.z = 0;
                    // Only rows with a row after them update the row duration; the last row reuses
                    // the previous value.
                    if (i < rowInfo.Count - 1)
                    {
                        oneLineBarLineTime = rowInfo[i + 1].beginTime - onerow.beginTime;
                    }
                    // The mark sits 2 units right of the beat position.
                    MarkInfo info = new MarkInfo(oneBeatInfo.beginTime, oneBeatInfo.Pos + new Vector3(2, 0, 0), onerow.index, onerow.lineXEndPos, oneLineBarLineTime);
                    markInfo.Add(info);
                    CalculateNoteInfo(oneBeatInfo.upInfoList, oneBeatInfo.Pos, onerow.lineRatio);
                    CalculateNoteInfo(oneBeatInfo.downInfoList, oneBeatInfo.Pos, onerow.lineRatio);
                    CalculateRestInfo(oneBeatInfo.upRestInfoList, "upRest", oneBeatInfo.Pos, onerow.lineRatio);
                    CalculateRestInfo(oneBeatInfo.downRestInfoList, "downRest", oneBeatInfo.Pos, onerow.lineRatio);
                    CalculateLinePos(oneBeatInfo.upLineInfo, oneBeatInfo.Pos, onerow.lineRatio, 1);
                    CalculateLinePos(oneBeatInfo.downLineInfo, oneBeatInfo.Pos, onerow.lineRatio, 2);
                    #endregion
                }
            }

        }
        //添加最后一行最后小节线的时间
        if (rowInfo.Count == 0)
        {
            return rowInfo;
        }
        SortLine lastInfo;
        if (rowInfo.Count > 1)
        {
            lastInfo = rowInfo[rowInfo.Count - 1];
        }
        else
        {
            // Throws when the last bar holds no beats.
            lastInfo = rowInfo[0];
        }
        Vector3 barEndPos = new Vector3(lastInfo.lineXEndPos - 20, lastInfo.lineY, 0);
        BarMidiInfo tempSpeedInfo = lastInfo.info[lastInfo.info.Count - 1];
        double endTime = tempSpeedInfo.infoList[tempSpeedInfo.infoList.Count - 1].beginTime + tempSpeedInfo.infoList[tempSpeedInfo.infoList.Count - 1].existTime;
        MarkInfo lastMark = new MarkInfo(endTime, barEndPos, lastInfo.index, lastInfo.lineXEndPos, oneLineBarLineTime);
        markInfo.Add(lastMark);
        return rowInfo;

    }
    #region 分析谱
    /// <summary>
    /// Finds the note-off for note-on i. It takes the first endMidiData entry with the same noteId
    /// and a later time, scanning from index i - 4 (or from 0 when i is 4 or less), and returns 0
    /// when nothing matches.
    /// </summary>
    private int GetMidiEndTime(int i)
    {
        int index = 0;
        int j = 0;

        if (i - 4 > 0)
        {
            j = i - 4;
        }
        for (; j < endMidiData.Count; j++)  ////一个鼓给一个结束信号，所以noteId是不一样的,因为正常的beginTime要在endTime之前，可以通过这个条件优化遍历（从MidiBeginDatas的IndexObj开始遍历）
        {
            //beginMidiData[i].noteId == endMidiData[j].noteId这是同一个鼓捶的起始点和结束点
            if (beginMidiData[i].noteId == endMidiData[j].noteId && beginMidiData[i].time < endMidiData[j].time)
            {
                ////这一行之后接着进行笔数存储分析的话，就会多存储
                index = j;
                break;
            }
        }
        return index;
    }
    /// <summary>
    /// Maps a 1-based row number onto the array cyclically: with 4 entries, row 4 gives index 3 and
    /// row 5 gives index 0.
    /// </summary>
    private float GetLineXYPos(int lineIndex, float[] objPosition)
    {
        int len = objPosition.Length;
        int index = lineIndex % len;
        if (index == 0)
        {
            index = len;
        }
        return objPosition[index - 1];
    }
    /// <summary>
    /// Applies the last unitInfo event in list order whose time is at most 10 ms after the given
    /// time, so an event at 2005 affects a bar starting at 2000. With no such event the meter is
    /// unchanged.
    /// </summary>
    private void JudgmentTime(double time)
    {
        int temp = -1;
        for (int i = 0; i < unitInfo.Count; i++)
        {
            if (unitInfo[i].time - 10 <= time)
            {
                temp = i;

            }
        }
        if (temp > -1)
        {
            CalculateUnit(unitInfo[temp].noteId);
        }
    }
    #endregion

    #region 数据接收（数据中clear列表的范围+方法）

    /// <summary>
    /// Only the input lists are emptied; markInfo, barLineInfoList and barMidiInfoList keep the
    /// results.
    /// </summary>
    public void ClearMidiData()
    {
        partInfo.Clear();
        unitInfo.Clear();
        beginMidiData.Clear();
        endMidiData.Clear();
        threeInfo.Clear();
    }
    public void AddUnitInfo(DrumMidiData data)
    {
        unitInfo.Add(data);
    }

    public void AddPartInfo(DrumMidiData data)
    {
        partInfo.Add(data);
    }
    public void AddBeginMidiData(DrumMidiData data)
    {
        beginMidiData.Add(data);
    }

    public void AddEndMidiData(DrumMidiData data)
    {
        endMidiData.Add(data);
    }
    /// <summary>
    /// A time-signature event's noteId from 0 to 7 selects the meter; any other value leaves
    /// unitPat and unitNumber as they were.
    /// </summary>
    private void CalculateUnit(int note)
    {
        //跟midi表格相吻合
        switch (note)
        {
            case 0://2/4
                unitPat = 4;
                unitNumber = 2;
                break;
            case 1://3/4
                unitPat = 4;
                unitNumber = 3;
                break;
            case 2://4/4
                unitPat = 4;
                unitNumber = 4;
                break;
            case 3://5/4
                unitPat = 4;
                unitNumber = 5;
                break;
            case 4://3/8
                unitPat = 8;
                unitNumber = 3;
                break;
            case 5://6/8
                unitPat = 8;
                unitNumber = 6;
                break;
            case 6://9/8
                unitPat = 8;
                unitNumber = 9;
                break;
            case 7://12/8
                unitPat = 8;
                unitNumber = 12;
                break;
        }
    }
    #endregion
    #region 计算小节midi数据真实坐标
    /// <summary>
    /// x is scaled by the row ratio from the beat's position, while y is an unscaled offset added
    /// to the beat's y.
    /// </summary>
    private void CalculateNoteInfo(List<MidiInfo> objInfo, Vector3 pos, float ratio)//MidiInfo是节点
    {
        if (objInfo.Count > 0)
        {
            for (int i = 0; i < objInfo.Count; i++)
            {
                float basicPos = objInfo[i].BasicPos.x;
                objInfo[i].Position.x = basicPos * ratio + pos.x;
                objInfo[i].Position.y = objInfo[i].BasicPos.y + pos.y;
                objInfo[i].Position.z = pos.z;
            }
        }
    }

    private void CalculateRestInfo(List<RestInfo> objInfo, string type, Vector3 pos, float ratio)
    {
        if (objInfo.Count > 0)
        {
            for (int i = 0; i < objInfo.Count; i++)
            {
                float basicPos = objInfo[i].basicPos.x;
                objInfo[i].position.x = basicPos * ratio + pos.x;
                objInfo[i].position.y = objInfo[i].basicPos.y + pos.y;
                objInfo[i].position.z = pos.z;
            }
        }
    }

    /// <summary>
    /// Type 1 shifts x by 29 and type 2 by 13.25 after scaling. Width becomes width * 2 * ratio +
    /// 3, and entries with the left or right line path are also raised by 5 in y.
    /// </summary>
    private void CalculateLinePos(List<LineInfo> objInfo, Vector3 pos, float ratio, int type)
    {
        if (objInfo.Count > 0)
        {
            for (int i = 0; i < objInfo.Count; i++)
            {
                float basicPos = objInfo[i].basicPos.x;
                if (type == 1)
                {
                    objInfo[i].pos.x = basicPos * ratio + pos.x + 29f;
                }
                if (type == 2)
                {
                    objInfo[i].pos.x = basicPos * ratio + pos.x + 13.25f;
                }

                objInfo[i].pos.y = objInfo[i].basicPos.y + pos.y;
                objInfo[i].pos.z = pos.z;
                if (objInfo[i].linepath != resPath + "note/other/left" && objInfo[i].linepath != resPath + "note/other/right")
                {
                    objInfo[i].realWidth = objInfo[i].width * 2 * ratio + 3;
                }
                else
                {
                    objInfo[i].realWidth = objInfo[i].width * 2 * ratio + 3;
                    objInfo[i].pos.y += 5;
                }
            }
        }
    }
    #endregion
}
