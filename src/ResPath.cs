/// <summary>
/// A–B section state of the running song and the fixed paths and times the note objects use.
/// </summary>
public static class ResPath
{
    /// <summary>
    /// A–B bar numbers; 0 = no section.
    /// </summary>
    public static int ABStart;
    public static int ABEnd;
    /// <summary>
    /// A–B range in ms.
    /// </summary>
    public static double ABStartTime;
    public static double ABEndTime;
    /// <summary>
    /// Ms of the A–B restart point, passed to MidiPlayer.ResetTime.
    /// </summary>
    public static int lastTime;
    /// <summary>
    /// Seconds a falling note or bar line travels to its hit point.
    /// </summary>
    public static float Fruit_MoveTime = 2f;
    /// <summary>
    /// Staff prefab folders under MusicScoreAnalysis.resPath.
    /// </summary>
    public static string Note = "note/";
    public static string Rest = "rest/";
}
