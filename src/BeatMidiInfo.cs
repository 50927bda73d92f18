/*
 * Plain data holders passed between the score analysis steps. BeatMidiInfo carries one measure's
 * notes, rests and beam lines for each voice; BeatAnalysis fills it in and returns it. LineInfo
 * describes a beam or mark by level, x, width and image path, while LegatoLineInfo and MarkInfo
 * only hold the values their constructors set.
 */
using System.Collections.Generic;
using UnityEngine;

//节信息
public class BeatMidiInfo
{
    public double minNote;                      //当前一节中，音符最小的时间
    /// <summary>
    /// Shortest type in the upper voice. minDownNoteType is the shortest across both voices, since
    /// BeatAnalysis does not reset its minimum between them.
    /// </summary>
    public NoteType minUpNoteType;
    public NoteType minDownNoteType;
    public Vector3 Pos;                         //位置信息
    public double beginTime;                    //开始播放时间
    public List<MidiInfo> upInfoList = new List<MidiInfo>();                    //节拍信息
    public List<MidiInfo> downInfoList = new List<MidiInfo>();                  //节拍信息
    public List<RestInfo> upRestInfoList = new List<RestInfo>();                //该节拍所对应的休止符信息(注意：休止符不需要索引位置)
    public List<RestInfo> downRestInfoList = new List<RestInfo>();              //该节拍所对应的休止符信息(注意：休止符不需要索引位置)
    public List<LineInfo> upLineInfo = new List<LineInfo>();                    //连线信息
    public List<LineInfo> downLineInfo = new List<LineInfo>();                  //连线信息
    public List<LegatoLineInfo> legatoLineInfo = new List<LegatoLineInfo>();
    public float basicPos;                      //捶节第一个音符的X轴坐标
    /// <summary>
    /// Starts at -50 and is only ever raised during alignment; downMaxY starts at 0 and is only
    /// ever lowered.
    /// </summary>
    public float upMaxY = -50;                  //第一捶列中音符Y轴最高坐标
    public float downMaxY;                      //第二捶列中音符Y轴最低坐标
    /// <summary>
    /// When this equals the analyser's unit count, trailing widths in the measure are set to 0.
    /// </summary>
    public int index;                           //第几节
    public float basicLength;                   //该节加上后面休止符的长度
    /// <summary>
    /// Clears a voice's notes and rests but keeps its beam lines.
    /// </summary>
    public void ClearUpInfoList()
    {
        upInfoList.Clear();
        upRestInfoList.Clear();
    }
    public void ClearDownInfoList()
    {
        downInfoList.Clear();
        downRestInfoList.Clear();
    }

    public double existTime;    //音符存在时间
    public float speed;         //节拍速度
}

/// <summary>
/// 连线记录信息结构
/// </summary>
public class LegatoLineInfo
{
    public Vector3 pos;         //记录连线的坐标
    public Vector3 basicPos;    //起始音符的X坐标值
    public int legatoDigit;     //各个索引位置的开始和结束位置

    public LegatoLineInfo()
    {
    }
    /// <param name="legatoDigit">记录连线索引位置</param>
    /// <param name="basicPos">起始音符的X坐标值</param>
    public LegatoLineInfo(int legatoDigit, Vector3 basicPos)
    {
        this.legatoDigit = legatoDigit;
        this.basicPos = basicPos;
    }
}

/// <summary>
/// 连线信息
/// </summary>
public class LineInfo
{
    public Vector3 pos;
    public int level;
    public Vector3 basicPos;
    public float width;
    public float realWidth;
    public string linepath;
    public int mark;    //换行标志位

    /// <summary>
    /// Both constructors point at the default line image. Level 1 is the main beam, and levels 2
    /// and 3 are the extra beams BeatAnalysis draws.
    /// </summary>
    public LineInfo()
    {
        linepath = MusicScoreAnalysis.Instance.resPath + "note/other/line";
    }

    /// <param name="level">第几层横线</param>
    /// <param name="x">坐标</param>
    public LineInfo(int level, float x)
    {
        linepath = MusicScoreAnalysis.Instance.resPath + "note/other/line";
        this.level = level;
        basicPos.x = x;
    }
}

public class MarkInfo
{
    public double time;
    public int lineIndex;
    public Vector3 pos;
    public float xEndPosition;
    public double existTime;

    public MarkInfo()
    {
    }
    public MarkInfo(double beginTime, Vector3 pos, int lineIndex, float xEndPosition, double existTime)
    {
        this.time = beginTime;
        this.pos = pos;
        this.lineIndex = lineIndex;
        this.xEndPosition = xEndPosition;
        this.existTime = existTime;
    }
}
