using UnityEngine;

//音符
public class MidiInfo
{
    public double BeginTime;    //开始时间
    public double ExistTime;    //持续时间
    public Vector3 Position;    //存放音符坐标
    public NoteType NoteType;   //音符类型
    public DrumSignal MidiSignal;//音符信息
    public Vector3 BasicPos;    //UI图坐标
    public float maxY;          //记录当前节中上方或下方Y轴最大值
    /// <summary>
    /// Set to 0 for the final note of the last bar so no trailing space follows it.
    /// </summary>
    public float BasicLength;   //第几个音符距离下一个音符的最小间距
    public string prefabPath;   //音符的预制体路径
    /// <summary>
    /// JudgeLine adds to the Y of this default to lengthen stems.
    /// </summary>
    public Vector2 sizeDelta = new Vector2(85, 116);    //音符sizeDelta属性
}
