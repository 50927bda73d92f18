/*
 * Layout constants and per-row position tables for drawing drum notation. They cover the bar's
 * horizontal extent, note glyph sizes, the Y offset of each drum and rest, per-note-value
 * constants, and the start, end and Y coordinates of each staff row. MusicScoreAnalysis reads
 * barBeginDistance, barEndDistance, minRatio and permissError when it packs bars into rows. The
 * Pro tables describe four rows and the Ani tables two, in the array shape that HandleMidiInfo's
 * position parameters take.
 */
using UnityEngine;

/// <summary>
/// 该类中的参数是判断一小节中各个乐器的位置
/// </summary>
public class MidiPos
{
    /// <summary>
    /// Equals barEndPosX minus barBeginPosX: 800 - (-740) = 1540.
    /// </summary>
    public const float totalLineDistance = 1540f; ////单行直线总距离
    public const float barBeginPosX = -740f; ////小节开始点
    public const float barEndPosX = 800f;   ////小节结束点  与最后五线傪结尾一致
    ////音符宽高
    public const float noteHeight = 58f;
    public const float noteWidth = 42.5f;
    public const float numberHeight = 32f;

    ////以下是matrix中info数组中每个乐器的Y轴打击点
    public const float snareY = -10;
    public const float tom1Y = 17;
    public const float tom2Y = 0;
    public const float tom3Y = -26;
    public const float kickY = -25;
    public const float oneKickY = -43;
    public const float oneHihatY = -60;
    public const float openHihatY = 34;
    public const float closeHihatY = 34;
    public const float hihatY = -40;
    public const float crashY = 50;
    public const float crash2Y = 50;
    public const float rideY = 34;

    ////休止符位置
    public const float wholeRestY = 8f;
    public const float upHalfRestY = 0f;
    public const float upQuarterAfterRestY = 5f;

    public const float downHalfRestY = -33.5f;
    public const float downQuarterAfterResY = -50;

    ////该类所用三个参数
    public const float barBeginDistance = 3;  ////第一小节小节线和开始五线谱的距离
    public const float barEndDistance = 5;   ////最后小节小和结束五线谱的距离
    public const float minRatio = 11;       ////一小节能容纳的最少节拍数
    public const float permissError = 5f;  ////ratio允许误差

    ////noteId                               noteTpye
    public const float note1 = 20;       //        1                     
    public const float note2 = 12; //                2  
    public const float note4 = 8;//                  4
    public const float note8 = 5;  //                 8
    public const float note16 = 3;
    public const float note32 = 2;
    public const float noteB3 = 6;
    public const float note3 = 4;
    public const float note5 = 3;
    public const float note6 = 2;
    public const float note7 = 2;
    /// <summary>
    /// These arrays are indexed by row number through GetLineXYPos, which wraps modulo the length,
    /// so with four entries row 5 reuses the first entry.
    /// </summary>
    public static float[] XStartPositionPro = new float[] { -740f, -740f, -740f, -740f };
    public static float[] XEndPositionPro = new float[] { 800f, 800f, 800f, 800f };
    public static float[] YPositionPro = new float[] { 316f, 80f, -210f, -446 };
    /// <summary>
    /// With two entries, successive rows alternate between the left span (-830 to -36) and the
    /// right span (100 to 880), both at the same Y.
    /// </summary>
    public static float[] XStartPositionAni = new float[] { -830F, 100F };
    public static float[] XEndPositionAni = new float[] { -36f, 880f };
    public static float[] YPositionAni = new float[] { -10f, -10f };  ////谱表中不同行的Y间隔
    /// <summary>
    /// These four values repeat the entries of YPositionPro.
    /// </summary>
    public static float firstLineY = 316f;
    public static float twoLineY = 80f;
    public static float threeLineY = -210f;
    public static float fourLineY = -446f;
    public static float setHeight = 2;  ////动画谱设置midi单位系数
}
