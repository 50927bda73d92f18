/*
 * Translates integer note numbers into DrumSignal values. FromSignal serves live device input and
 * picks one of four note tables by the sound module set in GameManager's voice settings.
 * FromSignal_Note uses one fixed table for notes read from a score, and it alone tells open and
 * closed hi-hat apart. FromId and FromRandom go from a plain integer to an enum member. Unmapped
 * input yields DrumSignal.None.
 */
using System;

public class DrumSignalGet
{
    //根据音源模块把设备的音符转换为鼓
    public static DrumSignal FromSignal(int signal)
    {
        // Module values 1 to 4 select a table. Any other module value maps every note to None, so
        // device input is ignored until a module in that range is set.
        switch (GameManager.Instance.voiceSetInfo.soundModule)
        {
            case 1:
                // Several notes can name one drum: under module 1, notes 46, 42 and 44 all become
                // HIHAT, and both 38 and 37 become SNARE.
                switch (signal)
                {
                    case 38:
                    case 37:
                        return DrumSignal.SNARE;
                    case 50:
                        return DrumSignal.TOM1;
                    case 47:
                        return DrumSignal.TOM2;
                    case 43:
                        return DrumSignal.TOM3;
                    case 36:
                        return DrumSignal.KICK;
                    case 46:
                    case 42:
                    case 44:
                        return DrumSignal.HIHAT;
                    case 49:
                        return DrumSignal.CRASH;
                    case 52:
                    case 59:
                    case 51:
                        return DrumSignal.RIDE;
                    case 57:
                        return DrumSignal.CRASH2;
                    default:
                        return DrumSignal.None;
                }
            case 2:
                // Module 2 differs from module 1 in several ways: the first two toms come from 48
                // and 45 instead of 50 and 47, hi-hat also accepts 22 and 26, and 55 is a second
                // CRASH note. Note 52 becomes CRASH2 here rather than RIDE.
                switch (signal)
                {
                    case 38:
                    case 37:
                        return DrumSignal.SNARE;
                    case 48:
                        return DrumSignal.TOM1;
                    case 45:
                        return DrumSignal.TOM2;
                    case 43:
                        return DrumSignal.TOM3;
                    case 36:
                        return DrumSignal.KICK;
                    case 46:
                    case 22:
                    case 42:
                    case 26:
                    case 44:
                        return DrumSignal.HIHAT;
                    case 49:
                    case 55:
                        return DrumSignal.CRASH;
                    case 51:
                    case 59:
                        return DrumSignal.RIDE;
                    case 52:
                    case 57:
                        return DrumSignal.CRASH2;
                    default:
                        return DrumSignal.None;
                }
            case 3:
                // Module 3 matches module 1 except that 51 yields CRASH2, which leaves only 52 and
                // 59 for RIDE.
                switch (signal)
                {
                    case 38:
                    case 37:
                        return DrumSignal.SNARE;
                    case 50:
                        return DrumSignal.TOM1;
                    case 47:
                        return DrumSignal.TOM2;
                    case 43:
                        return DrumSignal.TOM3;
                    case 36:
                        return DrumSignal.KICK;
                    case 46:
                    case 42:
                    case 44:
                        return DrumSignal.HIHAT;
                    case 49:
                        return DrumSignal.CRASH;
                    case 52:
                    case 59:
                        return DrumSignal.RIDE;
                    case 51:
                        return DrumSignal.CRASH2;
                    default:
                        return DrumSignal.None;
                }
            case 4:
                // Module 4 takes 47 and 45 for the first two toms, sends 57 to RIDE, and sends 52
                // and 59 to CRASH2.
                switch (signal)
                {
                    case 38:
                    case 37:
                        return DrumSignal.SNARE;
                    case 47:
                        return DrumSignal.TOM1;
                    case 45:
                        return DrumSignal.TOM2;
                    case 43:
                        return DrumSignal.TOM3;
                    case 36:
                        return DrumSignal.KICK;
                    case 46:
                    case 42:
                    case 44:
                        return DrumSignal.HIHAT;
                    case 49:
                    case 55:
                        return DrumSignal.CRASH;
                    case 51:
                    case 57:
                        return DrumSignal.RIDE;
                    case 52:
                    case 59:
                        return DrumSignal.CRASH2;
                    default:
                        return DrumSignal.None;
                }
            default:
                return DrumSignal.None;
        }
    }

    //把曲谱中的音符转换为鼓
    public static DrumSignal FromSignal_Note(int signal)
    {
        // Unlike the device tables, 46 and 42 map here to separate open and closed hi-hat values,
        // and only 44 gives plain HIHAT. Note 53 also counts as RIDE.
        switch (signal)
        {
            case 38:
            case 37:
                return DrumSignal.SNARE;
            case 47:
                return DrumSignal.TOM1;
            case 45:
                return DrumSignal.TOM2;
            case 43:
                return DrumSignal.TOM3;
            case 36:
                return DrumSignal.KICK;
            case 46:
                return DrumSignal.OPENHIHAT;
            case 42:
                return DrumSignal.CLOSEHIHAT;
            case 44:
                return DrumSignal.HIHAT;
            case 49:
                return DrumSignal.CRASH;
            case 57:
                return DrumSignal.CRASH2;
            case 51:
            case 53:
                return DrumSignal.RIDE;
            default:
                return DrumSignal.None;
        }
    }

    /// <summary>
    /// Scans every declared member and compares its underlying integer with id, returning the first
    /// match. An id that matches no member gives None.
    /// </summary>
    public static DrumSignal FromId(int id)
    {
        foreach (DrumSignal drum in Enum.GetValues(typeof(DrumSignal)))
        {
            if ((int)drum == id)
            {
                return drum;
            }
        }
        return DrumSignal.None;
    }

    public static DrumSignal FromRandom()
    {
        // UnityEngine's integer Range excludes its upper bound, so the draw lies in 0 to count -
        // 2; with a count of 5, for example, the draw lies in 0 to 3. The draw passes through
        // FromId, so a value with no matching member becomes None.
        int count = Enum.GetValues(typeof(DrumSignal)).Length;
        return FromId(UnityEngine.Random.Range(0, count - 1));
    }
}
