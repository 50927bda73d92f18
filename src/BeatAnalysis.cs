/*
 * Turns one measure of drum MIDI notes into score layout data. It works on the upper voice, and on
 * the lower voice too when MusicScoreAnalysis.pointPart is set, filling in rests, x positions,
 * widths, rows, prefab paths and beam segments. AnalysisBeat runs the steps in a fixed order:
 * AnalysisData walks each voice on a grid taken from its shortest note and fills gaps with rests.
 * CorrectLocationInfo then gives everything starting on one slot of the shared shortest grid the
 * same x. JudgeLine reads those settled x values to choose stems and beams. The fields carry state
 * between these steps, so the instance handles one measure at a time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 节分析 (结构体)
///     1、解析得出的每个节的信息（结构体）
///     2、音符：负责存储音符类型、音符在midi中的播放时间
///     3、休止符：负责存储休止符类型
///     4、一节内的音符排列有空位：
///         空位补休止符，一节为一行显示
///         
///         4.1、连音、附点--时值得推算
///         4.2、连音、附点--midi情况下不同之处，不考虑在内
///         
///     5、连音等连线的距离由最后一个确定
///     6、附点等倍数与休止符的倍数对应关系，休止符的倍数由间隙决定（暂时不考虑与其它音符相联的情况）
/// </summary>

public class BeatAnalysis : Singleton<BeatAnalysis>
{
    /// <summary>
    /// A measure whose index equals this value gets its trailing note and rest widths forced to 0.
    /// </summary>
    private int UnitNumber;                                         //总个数 1/2/4
    /// <summary>
    /// Cast straight to a RestType for an empty voice and also used as a width code. A value of 8
    /// gives eighth-note grids six slots instead of four, and a value of 4 gives 5-, 6- and
    /// 7-tuplets one extra beam instead of two.
    /// </summary>
    private int UnitPat;                                            //十六进制还是三十二进制
    private BeatMidiInfo beatMidiInfo;                              //返回的节信息体
    private float lineDistance = 10f;                               //节线之间的距离
    /// <summary>
    /// Shortest note duration seen across both voices in the current call; 0 means none yet.
    /// CorrectLocationInfo later divides it in place for the eighth and dotted-eighth grids.
    /// </summary>
    private double minNoteTime = 0;                                 //最小音符的时间
    /// <summary>
    /// Type paired with minNoteTime; it stays None while every voice analysed so far was empty.
    /// </summary>
    private NoteType minNoteType = NoteType.None;                   //最小音符类型
    /// <summary>
    /// Width of the element that GetMaxPos last chose as furthest right. GetMaxPos writes it as a
    /// side effect and CorrectLocationInfo reads it to get the measure length.
    /// </summary>
    private float endBasicLen = 0;                                  //这一节中最大的X坐标轴上的间隙
    /// <summary>
    /// Tolerance, in the same time units as BeginTime, for matching a note start to a grid slot. It
    /// is copied from MusicScoreAnalysis on every AnalysisBeat call.
    /// </summary>
    private double devDigit;                                        //两个音符的偏差值在该范围内，则判定为同一个音符
    /// <summary>
    /// End x of the last level-2 beam drawn by AddLineInfo; 0 means none yet in this JudgeLine
    /// call.
    /// </summary>
    private float twoLine = 0;                                      //节线2当前位置
    /// <summary>
    /// End x of the last level-3 beam, under the same rules as twoLine.
    /// </summary>
    private float threeLine = 0;                                    //节线3当前位置

    /// <summary>
    /// Returns the object it was given, changed in place. minNoteTime and minNoteType are not reset
    /// between the two voices. So minUpNoteType covers the upper voice alone, while minDownNoteType
    /// is the shortest type across both voices.
    /// </summary>
    public BeatMidiInfo AnalysisBeat(BeatMidiInfo info, int unitNumber, int unitPat, int index)
    {
        devDigit = MusicScoreAnalysis.Instance.permissibleError;
        minNoteTime = 0;
        minNoteType = NoteType.None;
        UnitNumber = unitNumber;
        UnitPat = unitPat;
        beatMidiInfo = info;

        AnalysisData(info.upInfoList, info.upRestInfoList, 1);
        beatMidiInfo.minUpNoteType = minNoteType;
        if (MusicScoreAnalysis.Instance.pointPart)
        {
            AnalysisData(info.downInfoList, info.downRestInfoList, 2);
            beatMidiInfo.minDownNoteType = minNoteType;
        }
        // Stored before CorrectLocationInfo divides minNoteTime, so minNote keeps the undivided
        // shortest duration.
        beatMidiInfo.minNote = minNoteTime;
        // Alignment must run after both voices have x positions and before JudgeLine, which
        // measures the gaps between the aligned x values.
        CorrectLocationInfo();
        JudgeLine(beatMidiInfo.upInfoList, beatMidiInfo.minUpNoteType, 1, beatMidiInfo.upMaxY);
        if (MusicScoreAnalysis.Instance.pointPart)
        {
            JudgeLine(beatMidiInfo.downInfoList, beatMidiInfo.minDownNoteType, 2, beatMidiInfo.downMaxY);
        }
        return beatMidiInfo;
    }

    /// <summary>
    /// Fills a voice that has no notes with a single rest at x 0, starting at the measure's begin
    /// time.
    /// </summary>
    private void DataEmpty(List<RestInfo> restInfoList, int type)
    {
        // The rest type is UnitPat taken as a number, except that 8 is replaced by QuarterRestDot.
        RestType restType = (RestType)UnitPat;
        if (UnitPat == 8)
        {
            restType = RestType.QuarterRestDot;
        }
        RestInfo tempRestInfo = new RestInfo(restType, 0, beatMidiInfo.beginTime);
        tempRestInfo.basicPos.y = GetRestBasicY(type, restType);
        tempRestInfo.basicLength = GetBasicLength(UnitPat);
        tempRestInfo.prefabPath = tempRestInfo.prefabPath + (int)restType;
        tempRestInfo.beginTime = beatMidiInfo.beginTime;
        // In the closing measure the rest takes no trailing width.
        if (beatMidiInfo.index == UnitNumber)
        {
            tempRestInfo.basicLength = 0;
        }
        restInfoList.Add(tempRestInfo);
        // If no voice has set a shortest duration yet, the whole measure length becomes it.
        // minNoteType stays None, so CorrectLocationInfo's grid has one slot: length / length +
        // 0.3 truncates to 1.
        if (minNoteTime == 0)
        {
            minNoteTime = beatMidiInfo.existTime;
        }
    }

    //将节信息解析成休止符、音符信息
    //      一个音符为一个节点，计算休止符，休止符累计到一个音符上，累计个数需要根据相邻的音符的节拍差，横线个数也是根据相邻音符节拍差来判定的
    private void AnalysisData(List<MidiInfo> midiInfoList, List<RestInfo> restInfoList, int type)
    {
        // An empty voice gets one full-measure rest and adds nothing to minNoteType.
        if (midiInfoList.Count == 0)
        {
            DataEmpty(restInfoList, type);
            return;
        }

        int listIndex = 0;                                  //节内部开始计算的位置                
        double minTime = midiInfoList[0].ExistTime;         //计算每一节内部，最小的音符时值
        NoteType mNoteType = midiInfoList[0].NoteType;

        // Finds the shortest duration in this voice. On a tie the first note wins, because the
        // comparison is strict.
        for (int i = 0; i < midiInfoList.Count; i++)
        {
            if (midiInfoList[i].ExistTime < minTime)
            {
                minTime = midiInfoList[i].ExistTime;
                mNoteType = midiInfoList[i].NoteType;
            }
        }

        // Merges this voice's minimum into the call-wide minimum it shares with the other voice.
        if (minNoteTime == 0)
        {
            minNoteTime = minTime;
            minNoteType = mNoteType;
        }
        else if (minNoteTime > minTime)
        {
            minNoteTime = minTime;
            minNoteType = mNoteType;
        }

        //计算一节内部可存在多个八分音符，四个十六分音符， 目前只支持最多6个
        int countNote = (int)((beatMidiInfo.existTime / minTime) + 0.3f);
        // Whole and half notes use one slot, and the types below ignore the division. BigTriplet
        // and EighthNote halve the step and use 4 slots, or 6 when UnitPat is 8. EighthNoteDot
        // uses a third of its duration with 4 slots, so a 750-unit dotted eighth gives a 250 step.
        if (mNoteType == NoteType.WholeNote || mNoteType == NoteType.HalfNote)
        {
            countNote = 1;
        }
        else if (mNoteType == NoteType.BigTriplet || mNoteType == NoteType.EighthNote)
        {
            minTime = minTime / 2;
            countNote = 4;
            if (UnitPat == 8)
            {
                countNote = 6;
            }
        }
        else if (mNoteType == NoteType.EighthNoteDot)
        {
            countNote = 4;
            minTime = minTime / 3;
        }

        // nowRestTime is the time already covered by notes and rests from the measure start.
        // upRestTime is a gap not yet written as a rest. markBasicLength is the running x where
        // the next element goes.
        double nowRestTime = 0;         //休止符当前所记录个数
        double upRestTime = 0;          //上一个休止符个数
        // Indexes of the notes found on slot 0. They decide whether a later gap can be folded into
        // a dotted note.
        List<int> listInfoIndex = new List<int>();
        float markBasicLength = 0;
        // Slot i sits at minTime * i after the measure's begin time.
        for (int i = 0; i < countNote; i++)
        {
            //判断这一拍上是否有音符
            double noteTime = 0;        //每一拍的音符时间
            int noteType = 0;
            // Resumes at listIndex, the first note not yet placed. Several notes on one slot (a
            // chord) all match in turn. The first note that misses closes the slot through the
            // break at the bottom.
            for (int j = listIndex; j < midiInfoList.Count; j++)
            {
                double digit = System.Math.Abs((midiInfoList[j].BeginTime - beatMidiInfo.beginTime) - minTime * i);
                if (digit < devDigit)
                {
                    if (i == 0)
                    {
                        listInfoIndex.Add(j);
                    }
                    noteTime = midiInfoList[j].ExistTime;
                    noteType = (int)midiInfoList[j].NoteType;

                    // A gap left open before this note is written out first, so the rest sits to
                    // the left of the note.
                    if (upRestTime != 0) //上一个休止符不为0时，先输出休止符
                    {
                        RestType restType = NoteAnalysis.Instance.GetRestType(upRestTime, beatMidiInfo.speed);
                        if (listInfoIndex.Count != 0)
                        {
                            int index = listInfoIndex[0];
                            // A sixteenth on slot 0 followed by an eighth-rest gap becomes a
                            // dotted eighth and the rest is dropped. The x cursor swaps one
                            // sixteenth width for the dotted width; code 81 maps to note8.
                            if (midiInfoList[index].NoteType == NoteType.SixteenthNote && restType == RestType.EighthRest)
                            {
                                markBasicLength -= GetBasicLength(16);
                                markBasicLength += GetBasicLength(81);

                                for (int k = 0; k < listInfoIndex.Count; k++)
                                {
                                    index = listInfoIndex[k];
                                    midiInfoList[index].NoteType = NoteType.EighthNoteDot;
                                    midiInfoList[index].BasicLength = GetBasicLength(81);
                                }
                                upRestTime = 0;
                            }
                            else if (midiInfoList[index].NoteType == NoteType.EighthNote && restType == RestType.SixteenthRest)
                            {
                                // An eighth on slot 0 followed by a sixteenth-rest gap also
                                // becomes a dotted eighth and the rest is dropped. The widths and
                                // the cursor stay as already set.
                                for (int k = 0; k < listInfoIndex.Count; k++)
                                {
                                    index = listInfoIndex[k];
                                    midiInfoList[index].NoteType = NoteType.EighthNoteDot;
                                }
                                upRestTime = 0;
                            }
                            else
                            {
                                // Otherwise the rest is recorded at the current x and the cursor
                                // moves on by its width.
                                AddRestInfo(nowRestTime, upRestTime, restType, markBasicLength, type, restInfoList, false, (int)restType);
                                markBasicLength += GetBasicLength((int)restType);
                                upRestTime = 0;
                            }
                        }
                        else
                        {
                            AddRestInfo(nowRestTime, upRestTime, restType, markBasicLength, type, restInfoList, false, (int)restType);
                            markBasicLength += GetBasicLength((int)restType);
                            upRestTime = 0;
                        }
                    }

                    Vector3 basicPos;
                    string prefabPath;
                    // All notes on one slot get the same x; the cursor only moves when the slot is
                    // left.
                    GetNoteInfo(midiInfoList[j].MidiSignal, out basicPos.y, out prefabPath);
                    midiInfoList[j].BasicPos = new Vector3(markBasicLength, basicPos.y, 0);
                    midiInfoList[j].BasicLength = GetBasicLength((int)midiInfoList[j].NoteType);
                    midiInfoList[j].prefabPath = prefabPath;

                    // temp is how far the note's end passes the measure end. In the closing
                    // measure, a note ending within tolerance of the end, or beyond it, gets a
                    // trailing width of 0.
                    double temp = (midiInfoList[j].BeginTime + midiInfoList[j].ExistTime) - beatMidiInfo.beginTime - beatMidiInfo.existTime;
                    if (temp > -devDigit && beatMidiInfo.index == UnitNumber)
                    {
                        midiInfoList[j].BasicLength = 0;
                    }

                    // Once the last note is reached the slot is closed here. No later note exists
                    // to trigger the mismatch branch that normally adds its duration and width.
                    if (listIndex == midiInfoList.Count - 1)
                    {
                        nowRestTime += noteTime;
                        //结束位置不用计算休止符
                        markBasicLength += GetBasicLength(noteType);
                        noteTime = 0;
                        //如果剩余的时间不足32休止符，则不用多余计算
                        if (beatMidiInfo.existTime - nowRestTime < 8)
                        {
                            // With fewer than 8 time units left, the scan stops and listIndex
                            // moves past the end, so later slots find no notes.
                            listIndex = j + 1;
                            break;
                        }
                    }
                    // listIndex is never moved past the last note here, so the next slot tests
                    // that note again. It no longer matches there, which sends that slot into the
                    // rest-filling branch.
                    if (listIndex < midiInfoList.Count - 1) //停止向下一个索引推移
                    {
                        listIndex = j + 1;
                    }
                }
                else
                {
                    // Reached on the first note that does not sit on slot i, or when the slot is
                    // empty. It closes the slot and then breaks to the next one.
                    nowRestTime += noteTime;
                    // If slot i held notes, the elapsed time and the cursor advance by the last
                    // matched note's duration and width.
                    if (noteTime != 0)
                    {
                        markBasicLength += GetBasicLength(noteType);
                    }
                    else
                    {
                        // An empty slot not yet covered by an earlier note's duration adds one
                        // grid step to the pending gap. With step 250, slot 2 at 500 and elapsed
                        // 500, a step is added. If elapsed were already 750, slot 2 is skipped.
                        if (nowRestTime - minTime * i < devDigit)
                        {
                            upRestTime += minTime;
                            nowRestTime += minTime;
                        }

                        // When the elapsed time reaches the measure length, the pending gap
                        // becomes the closing rest. Triplet grids get an eighth rest and 5-, 6-
                        // and 7-tuplet grids a sixteenth rest, both sized by the tuplet code.
                        // Other grids get whatever NoteAnalysis picks for the gap at this speed.
                        double temp = System.Math.Abs(nowRestTime - beatMidiInfo.existTime);
                        //最后剩下的空位全当做普通休止符计算
                        if (temp < devDigit)
                        {
                            if (upRestTime != 0)
                            {
                                RestType restType;
                                if (mNoteType == NoteType.Triplet)
                                {
                                    restType = RestType.EighthRest;
                                    AddRestInfo(nowRestTime, upRestTime, restType, markBasicLength, type, restInfoList, true, (int)mNoteType);
                                }
                                else if (mNoteType == NoteType.Quintuplet || mNoteType == NoteType.Sextuplet || mNoteType == NoteType.Septulet)
                                {
                                    restType = RestType.SixteenthRest;
                                    AddRestInfo(nowRestTime, upRestTime, restType, markBasicLength, type, restInfoList, true, (int)mNoteType);
                                }
                                else
                                {
                                    restType = NoteAnalysis.Instance.GetRestType(upRestTime, beatMidiInfo.speed);
                                    AddRestInfo(nowRestTime, upRestTime, restType, markBasicLength, type, restInfoList, true, (int)restType);
                                }
                                upRestTime = 0;
                            }
                        }
                        else if (upRestTime > 0)
                        {
                            // Mid-measure gaps are written out at once only on tuplet grids.
                            // BigTriplet gaps are thrown away. On other grids the gap keeps
                            // growing until the next note or the measure end.
                            if (mNoteType == NoteType.BigTriplet)
                            {
                                upRestTime = 0;
                            }
                            else if (mNoteType == NoteType.Triplet)
                            {
                                RestType restType = RestType.EighthRest;
                                AddRestInfo(nowRestTime, upRestTime, restType, markBasicLength, type, restInfoList, false, (int)mNoteType);
                                markBasicLength += GetBasicLength((int)mNoteType);
                                upRestTime = 0;
                            }
                            else if (mNoteType == NoteType.Quintuplet || mNoteType == NoteType.Sextuplet || mNoteType == NoteType.Septulet)
                            {
                                RestType restType = RestType.SixteenthRest;
                                AddRestInfo(nowRestTime, upRestTime, restType, markBasicLength, type, restInfoList, false, (int)mNoteType);
                                markBasicLength += GetBasicLength((int)mNoteType);
                                upRestTime = 0;
                            }
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Adds one rest starting where the pending gap began. Its width comes from basicLen, which can
    /// be a tuplet code rather than the rest's own type. The width is 0 when isEnd is set in the
    /// closing measure.
    /// </summary>
    private void AddRestInfo(double nowTime, double restTime, RestType restType, float markBasicLength, int type, List<RestInfo> restInfoList, bool isEnd, int basicLen)
    {
        // With measure begin 1000, elapsed 1500 and a 500 gap, the rest starts at 2000.
        double temp = beatMidiInfo.beginTime + nowTime - restTime; //增加一个休止符
        RestInfo info = new RestInfo(restType, markBasicLength, temp);
        info.basicPos.y = GetRestBasicY(type, restType);
        // The rest type's number is appended to the prefab folder path.
        info.prefabPath = info.prefabPath + (int)restType;
        info.basicLength = GetBasicLength(basicLen);

        if (isEnd && beatMidiInfo.index == UnitNumber)
        {
            info.basicLength = 0;
        }
        restInfoList.Add(info);
    }
    /// <summary>
    /// Maps a note or rest value code to a width from MidiPos. Codes 41, 81, 161 and 321 share the
    /// widths of 4, 8, 16 and 32, codes 1 and 2 both give 8, and any other code gives 0.
    /// </summary>
    private float GetBasicLength(int note)
    {
        float len = 0;
        switch (note)
        {
            case 1:
                len = 8f; break;
            case 2:
                len = 8f; break;
            case 3:
                len = MidiPos.note3; break;
            case 4:
            case 41:
                len = MidiPos.note4; break;
            case 5:
                len = MidiPos.note5; break;
            case 6:
                len = MidiPos.note6; break;
            case 7:
                len = MidiPos.note7; break;
            case 8:
            case 81:
                len = MidiPos.note8; break;
            case 13:
                len = MidiPos.noteB3; break;
            case 16:
            case 161:
                len = MidiPos.note16; break;
            case 32:
            case 321:
                len = MidiPos.note32; break;
        }
        return len;
    }

    //获取音符的UI信息
    private void GetNoteInfo(DrumSignal signal, out float y, out string prefabPath)
    {
        // A signal not listed below keeps y 0 and an empty prefab path.
        y = 0;
        prefabPath = string.Empty;
        switch (signal)
        {
            case DrumSignal.SNARE:
                y = MidiPos.snareY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/tom123/";
                break;
            case DrumSignal.TOM1:
                y = MidiPos.tom1Y; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/tom123/";
                break;
            case DrumSignal.TOM2:
                y = MidiPos.tom2Y; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/tom123/";
                break;
            case DrumSignal.TOM3:
                y = MidiPos.tom3Y; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/tom123/";
                break;
            case DrumSignal.KICK:
                // Kick and hi-hat change row and folder with pointPart, the same flag that turns
                // on the lower voice.
                if (MusicScoreAnalysis.Instance.pointPart)
                {
                    y = MidiPos.kickY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/kick/";
                }
                else
                {
                    y = MidiPos.oneKickY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/tom123/";
                }
                break;
            case DrumSignal.CLOSEHIHAT:
                y = MidiPos.closeHihatY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/closeHihat/";
                break;
            case DrumSignal.OPENHIHAT:
                y = MidiPos.openHihatY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/openHihat/";
                break;
            case DrumSignal.HIHAT:
                if (MusicScoreAnalysis.Instance.pointPart)
                {
                    y = MidiPos.hihatY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/hihat/";
                }
                else
                {
                    y = MidiPos.oneHihatY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/closeHihat/";
                }
                break;
            case DrumSignal.CRASH:
                y = MidiPos.crashY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/crash/";
                break;
            case DrumSignal.RIDE:
                y = MidiPos.rideY; prefabPath = MusicScoreAnalysis.Instance.resPath + "note/ride/";
                break;
            case DrumSignal.CRASH2:
                y = MidiPos.crash2Y;
                prefabPath = MusicScoreAnalysis.Instance.resPath + "note/crash2/";
                break;
            default:
                break;
        }
    }

    //获取静音符所在Y轴
    //白：1 4 8 16 32： -50（减）  节拍type为2
    //白：2：-33  节拍type为2
    //黑：1 4 8 16 32： +5（加）
    //黑：2：0   6类型才会有节拍type为1
    private float GetRestBasicY(int type, RestType restType)
    {
        // Only whole and half rests differ from the other rests. A voice type other than 1 or 2
        // leaves y at 0 for every rest except a whole rest.
        float restY = 0;
        if (restType == RestType.WholeRest)
        {
            restY = MidiPos.wholeRestY;
        }
        else if (restType == RestType.HalfRest)
        {
            if (type == 1)
            {
                restY = MidiPos.upHalfRestY;
            }
            else if (type == 2)
            {
                restY = MidiPos.downHalfRestY;
            }
        }
        else
        {
            if (type == 1)
            {
                restY = MidiPos.upQuarterAfterRestY;
            }
            else if (type == 2)
            {
                restY = MidiPos.downQuarterAfterResY;
            }
        }
        return restY;
    }


    /// <summary>
    /// Lines up both voices on the shortest grid of the call. On each slot, every note and rest
    /// starting there moves to one shared x, and later slots are pushed right to keep at least one
    /// shortest-note width from the previous slot. The measure's length and its highest and lowest
    /// note rows are recorded along the way.
    /// </summary>
    private void CorrectLocationInfo()
    {
        bool isDivisible = true;
        int upTypeValue = (int)beatMidiInfo.minUpNoteType;
        int downTypeValue = (int)beatMidiInfo.minDownNoteType;

        // Alignment runs only when the larger of the two minimum type values is a multiple of the
        // smaller: 16 and 8 pass, 16 and 6 fail. If either value is 0 the check is skipped and
        // alignment runs.
        if (upTypeValue != 0 && downTypeValue != 0)
        {
            if (upTypeValue > downTypeValue)
            {
                if (upTypeValue % downTypeValue != 0)
                {
                    isDivisible = false;
                }
            }
            else
            {
                if (downTypeValue % upTypeValue != 0)
                {
                    isDivisible = false;
                }
            }
        }

        List<int> upNoteIndexes = new List<int>();                //该记录上方，每个节点上的每个音符信息在节拍信息中连表中的索引
        List<int> downNoteIndexes = new List<int>();                //该记录下方，每个节点上的每个音符信息在节拍信息中连表中的索引
        List<int> upRestIndexes = new List<int>();               //该记录上方，每个节点上的每个休止符信息在节拍信息中连表中的索引
        List<int> downRestIndexes = new List<int>();               //该记录下方，每个节点上的每个休止符信息在节拍信息中连表中的索引

        int upStart = 0;                                 //上方开始查找哪一个索引
        int downStart = 0;                                 //下方开始查找哪一个索引
        int upRestStart = 0;                               //上方休止符查找哪一个索引
        int downRestStart = 0;                             //下方休止符查找哪一个索引
        float oldX = -1;                                //每次最大， 用于判断间隙是否需要加大
        // Minimum horizontal step between slots: the width of the call's shortest note type.
        float upBasicX = GetBasicLength((int)minNoteType);

        // Rebuilds the grid the way AnalysisData does, but from the call-wide minimum, and divides
        // the minNoteTime field itself.
        int countNote = (int)((beatMidiInfo.existTime / minNoteTime) + 0.3f);
        if (minNoteType == NoteType.WholeNote || minNoteType == NoteType.HalfNote)
        {
            countNote = 1;
        }
        else if (minNoteType == NoteType.BigTriplet || minNoteType == NoteType.EighthNote)
        {
            countNote = 4;
            if (UnitPat == 8)
            {
                countNote = 6;
            }
            minNoteTime = minNoteTime / 2;
        }
        else if (minNoteType == NoteType.EighthNoteDot)
        {
            countNote = 4;
            minNoteTime = minNoteTime / 3;
        }

        for (int i = 0; i < countNote; i++)
        {

            // maxY starts at -100 and downMaxY at 0, meaning no note seen yet. Upper notes keep
            // the highest y and lower notes the lowest.
            float maxY = -100;     //最大Y轴
            float downMaxY = 0;    //最小Y轴
            // Each search starts at the last index that matched, not after it, so a note is tested
            // again on the next slot, where it no longer matches.
            for (int j = upStart; j < beatMidiInfo.upInfoList.Count; j++)
            {
                if (isExist(beatMidiInfo.upInfoList[j].BeginTime, minNoteTime * i))
                {
                    upNoteIndexes.Add(j);
                    upStart = j;
                    if (maxY < beatMidiInfo.upInfoList[j].BasicPos.y)
                    {
                        maxY = beatMidiInfo.upInfoList[j].BasicPos.y;
                    }
                }
            }
            for (int j = downStart; j < beatMidiInfo.downInfoList.Count; j++)
            {
                if (isExist(beatMidiInfo.downInfoList[j].BeginTime, minNoteTime * i))
                {
                    downNoteIndexes.Add(j);
                    downStart = j;
                    if (downMaxY > beatMidiInfo.downInfoList[j].BasicPos.y)
                    {
                        downMaxY = beatMidiInfo.downInfoList[j].BasicPos.y;
                    }
                }
            }
            for (int j = upRestStart; j < beatMidiInfo.upRestInfoList.Count; j++)
            {
                if (isExist(beatMidiInfo.upRestInfoList[j].beginTime, minNoteTime * i))
                {
                    upRestIndexes.Add(j);
                    upRestStart = j;
                }
            }
            for (int j = downRestStart; j < beatMidiInfo.downRestInfoList.Count; j++)
            {
                if (isExist(beatMidiInfo.downRestInfoList[j].beginTime, minNoteTime * i))
                {
                    downRestIndexes.Add(j);
                    downRestStart = j;
                }
            }

            // The measure's extremes only move outward from their defaults, so they end as the
            // highest upper and lowest lower row over all slots.
            if (maxY != -100 && beatMidiInfo.upMaxY < maxY)
            {
                beatMidiInfo.upMaxY = maxY;
            }
            if (downMaxY != 0 && beatMidiInfo.downMaxY > downMaxY)
            {
                beatMidiInfo.downMaxY = downMaxY;
            }
            // maxX becomes the furthest-right x among the first note or rest of each group on this
            // slot. endBasicLen becomes the width of whichever group set it.
            float maxX = 0;
            endBasicLen = 0;
            maxX = GetMaxPos(upNoteIndexes, 1, maxX);
            maxX = GetMaxPos(downNoteIndexes, 2, maxX);
            maxX = GetMaxPos(upRestIndexes, 3, maxX);
            maxX = GetMaxPos(downRestIndexes, 4, maxX);
            if (isDivisible)
            {
                // With the previous slot at x 10, a step of 6 and this slot's furthest x at 12, 12
                // is under 16, so the slot moves to 16. A slot whose furthest x is 0 moves only
                // when the previous x is larger.
                if (oldX > maxX || (oldX + upBasicX > maxX && maxX != 0))
                {
                    maxX = oldX + upBasicX;
                }
                // The maxY given for notes becomes each note's maxY, which JudgeLine uses to
                // stretch stems; rests ignore it.
                SetMaxPos(upNoteIndexes, 1, maxX, maxY);
                SetMaxPos(downNoteIndexes, 2, maxX, downMaxY);
                SetMaxPos(upRestIndexes, 3, maxX, 0);
                SetMaxPos(downRestIndexes, 4, maxX, 0);
            }

            // Slots with nothing at x above 0 and no trailing width are skipped. Otherwise the
            // measure length becomes this slot's x plus its trailing width, so it ends up
            // reflecting the last occupied slot. This runs even when alignment was skipped.
            if (maxX > 0 || endBasicLen > 0)  //同一个坐标
            {
                oldX = maxX;
                beatMidiInfo.basicLength = maxX + endBasicLen;
                endBasicLen = 0;
                maxX = 0;
            }
            upNoteIndexes.Clear();
            downNoteIndexes.Clear();
            upRestIndexes.Clear();
            downRestIndexes.Clear();
        }
    }

    /// <summary>
    /// Compares only the first index in the group against the running maximum. On a tie the group
    /// wins and its width replaces endBasicLen, so the last group tested at the same x decides the
    /// trailing width. mark picks the list: 1 upper notes, 2 lower notes, 3 upper rests, 4 lower
    /// rests.
    /// </summary>
    private float GetMaxPos(List<int> info, int mark, float pos)
    {
        float maxPos = pos;
        if (info.Count != 0)
        {
            int index = info[0];
            if (mark == 1)
            {
                float newPos = beatMidiInfo.upInfoList[index].BasicPos.x;
                if (newPos >= pos)
                {
                    maxPos = newPos;
                    endBasicLen = beatMidiInfo.upInfoList[index].BasicLength;
                }
            }
            else if (mark == 2)
            {
                float newPos = beatMidiInfo.downInfoList[index].BasicPos.x;
                if (newPos >= pos)
                {
                    maxPos = newPos;
                    endBasicLen = beatMidiInfo.downInfoList[index].BasicLength;
                }
            }
            else if (mark == 3)
            {
                float newPos = beatMidiInfo.upRestInfoList[index].basicPos.x;
                if (newPos >= pos)
                {
                    maxPos = newPos;
                    endBasicLen = beatMidiInfo.upRestInfoList[index].basicLength;
                }
            }
            else if (mark == 4)
            {
                float newPos = beatMidiInfo.downRestInfoList[index].basicPos.x;
                if (newPos >= pos)
                {
                    maxPos = newPos;
                    endBasicLen = beatMidiInfo.downRestInfoList[index].basicLength;
                }
            }
        }
        return maxPos;
    }

    //通过音符的开始时间来确定该音符是否存在于连表中
    private bool isExist(double beginTime, double nowTime)
    {
        // True when a start time lies within devDigit of the given offset from the measure's begin
        // time.
        bool isExist = false;
        double result = System.Math.Abs(beginTime - beatMidiInfo.beginTime - nowTime);
        if (result < devDigit)
        {
            isExist = true;
        }
        return isExist;
    }
    //修正音符的坐标，统一成同一个
    private void SetMaxPos(List<int> info, int mark, float pos, float maxY)
    {
        // Writes the shared x into every listed element and keeps y and z. A maxY of -1 leaves a
        // note's stored maxY alone; rest groups never use maxY.
        if (info.Count != 0)
        {
            for (int i = 0; i < info.Count; i++)
            {
                int index = info[i];
                if (mark == 1)
                {
                    Vector3 temp = beatMidiInfo.upInfoList[index].BasicPos;
                    beatMidiInfo.upInfoList[index].BasicPos = new Vector3(pos, temp.y, temp.z);
                    if (maxY != -1)
                    {
                        beatMidiInfo.upInfoList[index].maxY = maxY;
                    }
                }
                else if (mark == 2)
                {
                    Vector3 temp = beatMidiInfo.downInfoList[index].BasicPos;
                    beatMidiInfo.downInfoList[index].BasicPos = new Vector3(pos, temp.y, temp.z);
                    if (maxY != -1)
                    {
                        beatMidiInfo.downInfoList[index].maxY = maxY;
                    }
                }
                else if (mark == 3)
                {
                    Vector3 temp = beatMidiInfo.upRestInfoList[index].basicPos;
                    beatMidiInfo.upRestInfoList[index].basicPos = new Vector3(pos, temp.y, temp.z);
                }
                else if (mark == 4)
                {
                    Vector3 temp = beatMidiInfo.downRestInfoList[index].basicPos;
                    beatMidiInfo.downRestInfoList[index].basicPos = new Vector3(pos, temp.y, temp.z);
                }
            }
        }
    }

    /// <summary>
    /// Builds the beams for one voice and completes each note's prefab path with a suffix and stem
    /// height. Beams are built only when the minimum type value is not 1, 2, 4 or 13 and the voice
    /// has more than one note. Otherwise each note gets its own suffix and chord stems are
    /// lengthened.
    /// </summary>
    private void JudgeLine(List<MidiInfo> info, NoteType minNoteType, int type, float maxY)
    {
        twoLine = 0;
        threeLine = 0;
        int min = (int)minNoteType;
        float lineDevDigit = 1;            //区分236分音符偏差
        bool isOk = false;

        if (min != 1 && min != 2 && min != 4 && min != 13 && info.Count > 1)
        {
            MidiInfo oldInfo = info[0];
            for (int i = 1; i < info.Count; i++)
            {
                // Notes less than 1 unit apart count as one chord. Only a larger gap moves the
                // comparison on to a new reference note.
                float chaPos = (info[i].BasicPos.x - oldInfo.BasicPos.x);

                // Once the main beam exists, each later note gets the beamed suffix: 82 for dotted
                // eighths, 4 otherwise. Its stem is stretched by its distance from the voice's
                // extreme row times setHeight, measured upward for the upper voice and downward
                // for the lower.
                if (isOk)
                {
                    if (info[i].NoteType == NoteType.EighthNoteDot)
                    {
                        info[i].prefabPath = info[i].prefabPath + 82;
                        float tempNum = 0;
                        if (type == 1)
                        {
                            tempNum = (maxY - info[i].BasicPos.y) * MidiPos.setHeight + info[i].sizeDelta.y;
                        }
                        else
                        {
                            tempNum = ((info[i].BasicPos.y - maxY) * MidiPos.setHeight) + info[i].sizeDelta.y;
                        }
                        info[i].sizeDelta = new Vector2(info[i].sizeDelta.x, tempNum);
                    }
                    else
                    {
                        info[i].prefabPath = info[i].prefabPath + 4;
                        float tempNum = 0;
                        if (type == 1)
                        {
                            tempNum = (maxY - info[i].BasicPos.y) * MidiPos.setHeight + info[i].sizeDelta.y;
                        }
                        else
                        {
                            tempNum = ((info[i].BasicPos.y - maxY) * MidiPos.setHeight) + info[i].sizeDelta.y;
                        }
                        info[i].sizeDelta = new Vector2(info[i].sizeDelta.x, tempNum);
                    }
                }

                if (chaPos > lineDevDigit)
                {
                    if (!isOk)
                    {
                        // The first real gap creates the main beam. Every note up to here, chord
                        // notes included, gets the same suffix and stem stretch. Then one level-1
                        // beam spans from the first note's x to the last, 58 units beyond the
                        // extreme row.
                        for (int j = 0; j <= i; j++)
                        {
                            if (info[j].NoteType == NoteType.EighthNoteDot)
                            {
                                info[j].prefabPath = info[j].prefabPath + 82;
                                float tempNum = 0;
                                if (type == 1)
                                {
                                    tempNum = (maxY - info[j].BasicPos.y) * MidiPos.setHeight + info[j].sizeDelta.y;
                                }
                                else
                                {
                                    tempNum = ((info[j].BasicPos.y - maxY) * MidiPos.setHeight) + info[j].sizeDelta.y;
                                }
                                info[j].sizeDelta = new Vector2(info[j].sizeDelta.x, tempNum);
                            }
                            else
                            {
                                info[j].prefabPath = info[j].prefabPath + 4;
                                float tempNum = 0;
                                if (type == 1)
                                {
                                    tempNum = (maxY - info[j].BasicPos.y) * MidiPos.setHeight + info[j].sizeDelta.y;
                                }
                                else
                                {
                                    tempNum = ((info[j].BasicPos.y - maxY) * MidiPos.setHeight) + info[j].sizeDelta.y;
                                }
                                info[j].sizeDelta = new Vector2(info[j].sizeDelta.x, tempNum);
                            }
                        }

                        LineInfo line = new LineInfo(1, info[0].BasicPos.x);
                        line.width = Mathf.Abs(info[0].BasicPos.x - info[info.Count - 1].BasicPos.x);
                        if (type == 1)
                        {
                            line.basicPos.y = maxY + 58;
                            beatMidiInfo.upLineInfo.Add(line);
                        }
                        if (type == 2)
                        {
                            line.basicPos.y = maxY - 58;
                            beatMidiInfo.downLineInfo.Add(line);
                        }
                        isOk = true;
                    }

                    // Extra beams follow the LineDigit counts. When the previous note has no more
                    // extra beams than this one, a segment joins the two at the previous note's
                    // count with both levels forced. A last note with more beams also gets a
                    // 1.5-wide stub ending at it.
                    if (oldInfo.NoteType != NoteType.Triplet && oldInfo.NoteType != NoteType.EighthNote && oldInfo.NoteType != NoteType.EighthNoteDot)
                    {
                        int oldLineDigit = LineDigit(oldInfo.NoteType);
                        int newLineDigit = LineDigit(info[i].NoteType);
                        if (oldLineDigit <= newLineDigit)
                        {
                            float chang = System.Math.Abs(oldInfo.BasicPos.x - info[i].BasicPos.x);
                            AddLineInfo(oldInfo.BasicPos.x, chang, type, maxY, oldLineDigit, true, true);
                            if (i == (info.Count - 1) && oldLineDigit < newLineDigit)
                            {
                                float pos = info[i].BasicPos.x - 1.5f;
                                AddLineInfo(pos, 1.5f, type, maxY, newLineDigit, false, false);
                            }
                        }
                        else
                        {
                            // When the beam count drops, a single-beam note is still joined at
                            // level 2. The previous note gets a 1.5-wide stub at its own count,
                            // drawn only where no beam already reaches its x.
                            if (newLineDigit == 1)
                            {
                                float chang = System.Math.Abs(oldInfo.BasicPos.x - info[i].BasicPos.x);
                                AddLineInfo(oldInfo.BasicPos.x, chang, type, maxY, newLineDigit, true, true);
                            }
                            float pos = oldInfo.BasicPos.x;
                            AddLineInfo(pos, 1.5f, type, maxY, oldLineDigit, false, false);
                        }
                    }
                    else if (i == (info.Count - 1) && (info[i].NoteType != NoteType.Triplet && info[i].NoteType != NoteType.EighthNote))
                    {
                        // After a triplet, eighth or dotted eighth, the last note still gets a
                        // stub of its own beam count, unless it is a triplet or a plain eighth.
                        int temp = LineDigit(info[i].NoteType);
                        float pos = info[i].BasicPos.x - 1.5f;
                        AddLineInfo(pos, 1.5f, type, maxY, temp, false, false);
                    }
                    else if (oldInfo.NoteType == NoteType.EighthNote || oldInfo.NoteType == NoteType.EighthNoteDot)
                    {
                        // After an eighth or dotted eighth, a stub is added before this note only
                        // when it is not last and every later note repeats its type and x, so the
                        // rest of the voice is one chord.
                        bool isEnd = true;
                        if (i != info.Count - 1)
                        {
                            for (int j = i; j <= info.Count - 2; j++)
                            {
                                if (info[j].NoteType != info[j + 1].NoteType || info[j].BasicPos.x != info[j + 1].BasicPos.x)
                                {
                                    isEnd = false;
                                    break;
                                }
                            }
                            int temp = LineDigit(info[i].NoteType);
                            if (isEnd && temp > 0)
                            {
                                float pos = info[i].BasicPos.x - 1.5f;
                                AddLineInfo(pos, 1.5f, type, maxY, temp, false, false);
                            }
                        }
                    }
                    // The reference note changes only on a real gap, so chord partners never
                    // become oldInfo.
                    oldInfo = info[i];
                }
            }

            // If no gap ever exceeded 1 unit, no beam is drawn. Notes whose stored maxY is above
            // their y get suffix 4 and a stretched stem, tuplets get suffix 4, and the rest use
            // their type number.
            if (!isOk)
            {
                for (int i = 0; i < info.Count; i++)
                {
                    if (info[i].maxY > info[i].BasicPos.y)
                    {
                        info[i].prefabPath = info[i].prefabPath + 4;
                        float tempNum = (info[i].maxY - info[i].BasicPos.y);
                        info[i].sizeDelta = info[i].sizeDelta + new Vector2(0, tempNum * MidiPos.setHeight);
                    }
                    else if (info[i].NoteType == NoteType.BigTriplet || info[i].NoteType == NoteType.Triplet || info[i].NoteType == NoteType.Quintuplet || info[i].NoteType == NoteType.Sextuplet || info[i].NoteType == NoteType.Septulet)
                    {
                        info[i].prefabPath = info[i].prefabPath + 4;
                    }
                    else
                    {
                        info[i].prefabPath = info[i].prefabPath + (int)info[i].NoteType;
                    }

                }
            }
        }
        else if (info.Count > 0)
        {
            // Unbeamed path: tuplets get suffix 4 and other notes their type number.
            MidiInfo oldInfo = info[0];
            for (int j = 0; j < info.Count; j++)
            {
                if (info[j].NoteType == NoteType.BigTriplet || info[j].NoteType == NoteType.Triplet || info[j].NoteType == NoteType.Quintuplet || info[j].NoteType == NoteType.Sextuplet || info[j].NoteType == NoteType.Septulet)
                {
                    info[j].prefabPath = info[j].prefabPath + 4;
                }
                else
                {
                    info[j].prefabPath = info[j].prefabPath + (int)info[j].NoteType;
                }
                // For two notes at the same x, the stem of the lower one is extended by the y
                // difference plus 2, times setHeight. This is skipped when the call's minimum is a
                // whole note.
                if (oldInfo.BasicPos.x == info[j].BasicPos.x && j != 0 && minNoteType != NoteType.WholeNote)
                {
                    if (oldInfo.BasicPos.y > info[j].BasicPos.y)
                    {
                        float temp = oldInfo.BasicPos.y - info[j].BasicPos.y + 2;
                        info[j].sizeDelta = info[j].sizeDelta + new Vector2(0, temp * MidiPos.setHeight);
                    }
                    else
                    {
                        float temp = (info[j].BasicPos.y - oldInfo.BasicPos.y) + 2;
                        info[j - 1].sizeDelta = info[j - 1].sizeDelta + new Vector2(0, temp * MidiPos.setHeight);
                    }
                }
                oldInfo = info[j];
            }

            // Type value 13 adds a 2-wide level-1 mark above the notes, always into the upper line
            // list. It uses the left image when the first and last notes start at different times,
            // otherwise the right one.
            if (min == 13)
            {
                LineInfo line = new LineInfo(1, info[0].BasicPos.x);
                line.width = 2;
                line.basicPos.y = maxY + 58;
                if (info.Count > 1)
                {
                    if (info[0].BeginTime != info[info.Count - 1].BeginTime)
                    {
                        line.linepath = MusicScoreAnalysis.Instance.resPath + "note/other/left";
                    }
                    else
                    {
                        line.linepath = MusicScoreAnalysis.Instance.resPath + "note/other/right";
                    }
                    beatMidiInfo.upLineInfo.Add(line);
                }
                else
                {
                    line.linepath = MusicScoreAnalysis.Instance.resPath + "note/other/right";
                    beatMidiInfo.upLineInfo.Add(line);
                }
            }
        }
    }


    /// <summary>
    /// Adds a level-2 beam, plus a level-3 beam when lastDigit is 2, from x with the given width. A
    /// level is skipped if its previous beam already reaches within 0.1 of x, unless that level is
    /// forced or has no beam yet. Each level sits lineDistance further inward from the level-1 row
    /// at maxY ± 58.
    /// </summary>
    private void AddLineInfo(float x, float width, int type, float maxY, int lastDigit, bool isClearTwo, bool isClearThree)
    {
        if (twoLine + 0.1f < x || isClearTwo || twoLine == 0)
        {
            LineInfo line = new LineInfo(2, x);
            line.width = width;
            // With twoLine at 20, a later stub at x 20.05 is skipped because 20.1 is not below
            // 20.05.
            twoLine = x + width;
            if (type == 1)
            {
                line.basicPos.y = maxY + 58 - lineDistance;
                beatMidiInfo.upLineInfo.Add(line);
            }
            else if (type == 2)
            {
                line.basicPos.y = maxY - 58 + lineDistance;
                beatMidiInfo.downLineInfo.Add(line);
            }
        }

        if (threeLine + 0.1f < x || isClearThree || threeLine == 0)
        {
            if (lastDigit == 2)
            {
                LineInfo line = new LineInfo(3, x);
                line.width = width;
                threeLine = x + width;
                if (type == 1)
                {
                    line.basicPos.y = maxY + 58 - lineDistance * 2;
                    beatMidiInfo.upLineInfo.Add(line);
                }
                else if (type == 2)
                {
                    line.basicPos.y = maxY - 58 + lineDistance * 2;
                    beatMidiInfo.downLineInfo.Add(line);
                }
            }
        }
    }


    /// <summary>
    /// Number of beams beyond the first: 1 for sixteenths and 2 for thirty-seconds. 5-, 6- and
    /// 7-tuplets get 1 when UnitPat is 4 and 2 otherwise, and every other type gets 0.
    /// </summary>
    private int LineDigit(NoteType noteType)
    {
        int lineDigit = 0;
        switch (noteType)
        {
            case NoteType.SixteenthNote:
                lineDigit = 1;
                break;
            case NoteType.Quintuplet:
            case NoteType.Sextuplet:
            case NoteType.Septulet:
                if (UnitPat == 4)
                {
                    lineDigit = 1;
                }
                else
                {
                    lineDigit = 2;
                }
                break;
            case NoteType.ThirtySecondNote:
                lineDigit = 2;
                break;
        }
        return lineDigit;
    }
}
