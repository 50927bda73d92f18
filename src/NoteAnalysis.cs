/*
 * Classifies a duration in milliseconds, at a tempo in bpm, into a note or rest value.
 * AnalysisMidiData first trims a note that runs past its bar's end, unless the note lies within 1
 * ms of a start time in MusicScoreAnalysis.threeInfo. It then calls GetNoteType and adds the drum
 * signal and start time. GetRestType matches a rest length against a fixed list of rest durations.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteAnalysis : Singleton<NoteAnalysis>
{
    /// <summary>
    /// 分析midi数据的类 1.需要提供几个基础数据midi，signal，time，noteid，speed，noteId , existtime
    /// </summary>
    //分析midi 数据    

    /// <param name="beginMidiData">一个midi节点</param>
    /// <returns></returns>
    public MidiInfo AnalysisMidiData(DrumMidiData beginMidiData,double noteExistTime, int unitPat,double patEndTime,double patTime)
    {
        //存储的mididata数据
        //此处patEndTime为该小节的理论结束时间，当该小节mididata数据的时间midiData.time存在于[0,patEndTime]内，但是drumData.existTime + drumData.time > patEndTime ， 设置midi数据的existTime 为 patEndTime - drumData.time
        double existTime = noteExistTime;
        // Example: with patEndTime 2000, a note at 1800 lasting 500 is trimmed to 200. Notes as
        // long as the whole bar (patTime) or longer are left untouched.
        if (beginMidiData.time + noteExistTime > patEndTime && noteExistTime < patTime)
        {
            bool isToClip = true;
            for (int i = 0; i < Singleton<MusicScoreAnalysis>.Instance.threeInfo.Count; i++)
            {
                if(Mathf.Abs((float)(Singleton<MusicScoreAnalysis>.Instance.threeInfo[i].time - beginMidiData.time)) < 1)
                {
                    isToClip = false;
                    break;
                }
            }
            if(isToClip)
                existTime = patEndTime - beginMidiData.time;
        }
        MidiInfo midiInfo = GetNoteType(existTime, (float)beginMidiData.speed, unitPat);  ////需要分析赋值的属性
        midiInfo.MidiSignal = DrumSignalGet.FromSignal_Note(beginMidiData.noteId);
        midiInfo.BeginTime = beginMidiData.time;
        return midiInfo;
    }


    /// <summary>
    /// 计算出nottype 第一个临时选取(noteAnalysis)
    /// </summary>
    /// <param name="midiExistTime">相当于签子的长度</param>
    /// <param name="midiSpeed">相当于百分比</param>
    /// <returns></returns>
    public MidiInfo GetNoteType(double midiExistTime, float midiSpeed, int unitPat)
    {
        
        MidiInfo midiInfo = new MidiInfo();  ////节点

        

        //得到一个节点
        NoteType noteType;

        // Milliseconds per quarter note: 120 bpm gives 500.
        var quarterTime = 60d / midiSpeed * 1000;
        double existTime;
        var note = 0;

        // The unitPat argument is overwritten, so durations are always classed against a quarter
        // beat.
        unitPat = 4;

        float tolerance = 0.2f;

        if (midiExistTime >= quarterTime)
        {
            ////先把四分休止以上单位计算剔除
            var relaRatios = (int)(midiExistTime / quarterTime);

            for (int m = 1; m < 10; m++)
            {
                // Longer than a quarter: find m within 20% of m quarters; 1000 ms at 120 bpm gives
                // m = 2, note = 4 / 2 = 2. No match in 1 to 9 keeps the whole quarters it holds, so
                // a dotted quarter (750 ms) gives m = 1, a quarter note.
                if (Mathf.Abs((float)(1 - quarterTime * m / midiExistTime)) < tolerance)
                {
                    relaRatios = m;
                    break;
                }
            }
            existTime = relaRatios * quarterTime;

            if (relaRatios != 0)
            {
                // Three quarters (a dotted half) is a half note; 4 / 3 would make it a whole note.
                note = unitPat / (relaRatios == 3 ? 2 : relaRatios);
            }
        }
        else if ((midiExistTime / quarterTime < 0.85f) && (0.66f < midiExistTime / quarterTime))
        {
            // Durations strictly between 0.66 and 0.85 of a quarter, such as 375 ms at 120 bpm,
            // get code 81 and snap to 3/4 of a quarter.
            note = 81;
            existTime = quarterTime * 3 / 4;

        }
        else if ((midiExistTime / quarterTime < 0.66f) && (0.53f < midiExistTime / quarterTime))
        {
            // Durations strictly between 0.53 and 0.66 of a quarter get code 13 and snap to 2/3 of
            // a quarter.
            note = 13;
            existTime = quarterTime * 2 / 3;
        }
        else
        {
            // Shorter durations search for the m where quarter/m lies within 20% of the duration,
            // tightened to 10% once m passes 4. The search stops at m = 8 whether or not it
            // matched, so m is 1 to 8. Example: 125 ms at 120 bpm fails for m = 1 to 3 and matches
            // at m = 4.
            var relaRatios = 0;

            ////节点的32分刺激过小 导致32分休止符在最后的slot执行过长的问题

            for (int m = 1; m < 12; m++)
            {
                if (m > 4)
                {
                    tolerance = 0.1f;
                }
                if (Mathf.Abs((float)(1 - (quarterTime / (m * midiExistTime)))) < tolerance)
                {
                    relaRatios = m;
                    break;
                }
                if (m == 8)
                {
                    relaRatios = 8;
                    break;
                }
            }

            ////得到m对应的xml中voice刺激最准确的值

            //节奏表现和现在的是有差距的
            if (relaRatios == 1 || relaRatios == 2 || relaRatios == 4 || relaRatios == 8)
            {
                // Powers of two give codes 4, 8, 16 and 32 (4 * m); m = 3, 5, 6 or 7 is used
                // directly as the code.
                note = relaRatios * unitPat;
            }
            else
            {
                note = relaRatios;
            }

            // The duration snaps to quarter / m, for example 500 / 4 = 125.
            existTime = quarterTime / relaRatios;
        }

        noteType = (NoteType)note;
        midiInfo.NoteType = noteType;
        midiInfo.ExistTime = existTime;

        return midiInfo;
    }

    /// <summary>
    /// 得到休止符的类型
    /// </summary>
    /// <param name="restExistTime"></param>
    /// <param name="midiSpeed"></param>
    /// <returns></returns>
    public RestType GetRestType(double restExistTime, float midiSpeed)
    {
        ////该节拍是计算出的结果 需要diy 但是数据精度也需要控制

        RestType type = RestType.None;
        // The first list entry within 10% relative error picks the type. Example: 375 ms at 120
        // bpm is far from 2000, 1000, 500, 250, 125 and 62.5 but matches eightDot exactly, giving
        // EighthRestDot. If nothing is within 10%, index stays 0 and the result is WholeRest.
        double quarterTime = 60d / midiSpeed * 1000; //获得四分休止符的时间        
        float minError = 0.1f;
        List<double> timelist = new List<double>();
        double wholeRestTime = quarterTime * 4;
        timelist.Add(wholeRestTime); //全休止符
        double halfRestTime = quarterTime * 2;
        timelist.Add(halfRestTime); //二分休止符
        double quarterRestTime = quarterTime * 1;
        timelist.Add(quarterRestTime); //四分休止符       从四分休止符起，可以附点
        double eighthRestTime = quarterTime * 0.5;
        timelist.Add(eighthRestTime); //八分休止符
        double sixteen = quarterTime * 0.25;
        timelist.Add(sixteen); //十六分
        double thirty = quarterTime * 0.125;
        timelist.Add(thirty); //三十二分
        double eightDot = sixteen * 3;
        timelist.Add(eightDot); //八分休止符-附点
        double sixteenDot = thirty * 3;
        timelist.Add(sixteenDot);  //十六分休止符附点
        double thirtyDot = quarterTime * 0.0625 * 3;
        timelist.Add(thirtyDot); //三十二分休止符-附点

        //需要保存该节拍的用于后续的计算
        int index = 0;
        for (int i = 0; i < timelist.Count; i++)
        {
            double tempError = System.Math.Abs(restExistTime / (timelist[i]) - 1);
            if (tempError < minError)
            {
                index = i;
                break;
            }
        }
        switch (index)
        {
            case 0:
                type = RestType.WholeRest;
                break;
            case 1:
                type = RestType.HalfRest;
                break;
            case 2:
                type = RestType.QuarterRest;
                break;
            case 3:
                type = RestType.EighthRest;
                break;
            case 4:
                type = RestType.SixteenthRest;
                break;
            case 5:
                type = RestType.ThirtySecondRest;
                break;
            case 6:
                type = RestType.EighthRestDot;
                break;
            case 7:
                type = RestType.SixteenthRestDot;
                break;
            case 8:
                type = RestType.ThirtySecondRestDot;
                break;
        }
        return type;
    }
}
