/// <summary>
/// Holds a mutable static MIDI volume shared by all callers, starting at 10.
/// </summary>
public class MidiConfig
{
    public static int MidiVolume = 10;
}
