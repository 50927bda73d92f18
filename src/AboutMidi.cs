using System.Collections.Generic;
using UnityEngine;

public static class AboutMidi
{
    public static EMidiState Midi_State = EMidiState.Stop;                                        //Midi the play state.
    public static bool MidiCurTime_isPlay = false;
    public static bool isReady_Audio = false;

    public static double Pause_Time = 0;                                                    //Pause the time.
    public static double Pause_Totle_Time = 0;                                                  //The total time that the game has been suspended.
    public static bool isReadyBegin_Midi = false;
    public static bool isOver_Midi = false;

    public static List<DrumMidiData> List_MidiData = new List<DrumMidiData>();                     //All obtained data lists.

    public static List<MusicProObject> List_AllProObj = new List<MusicProObject>();                //All music objects.
    public static List<BarObject> List_AllBarLineObj = new List<BarObject>();                //List of all palm segments.

    public static List<BarObject> List_ShowBarLineObj = new List<BarObject>();               //Displays the list of palm segments.
    

    public static List<BarObject> List_ABDanBarLineObj = new List<BarObject>();              //A list of all palm segments of class B.
    public static List<BarObject> List_ABShowBarLineObj = new List<BarObject>();             //A list of type B bars that need to be displayed.

    public static List<MidiGameObject> List_AllMidiObj = new List<MidiGameObject>();               //List of all  objects.
    public static List<MidiGameObject> List_ShowedMidiObj = new List<MidiGameObject>();            //List of displayed drum kit objects.
    
    public static List<MidiGameObject> List_ABDanMidiObj = new List<MidiGameObject>();             //All type B drum object lists.
    public static List<MidiGameObject> List_ABDanShowedMidiObj = new List<MidiGameObject>();       //List of drum objects of type B that have been displayed.

    public static List<Transform> MidiObj_StartPos = new List<Transform>();                  //Animal mode, the generating location of the drum kit.
    public static List<Transform> MidiObj_EndPos = new List<Transform>();                    //Animal mode, the position of the drum loop.

    public static List<Transform> MidiObj_ClickDrum = new List<Transform>();                 //Drum up position.

    public static List<Vector2> List_MidiEleStartPos = new List<Vector2>();                 //Saves the start of all palm segment objects.

    public static List<Vector2> List_MidiEleMissEndPos = new List<Vector2>();               //Saves the end of all palm objects of the type missed.

    public static int Cur_MidiIndex = 0;                                                  //The current playing drum.

    public static int ABDan_TotleScore = 0;                                                  //Type B, the total score of a game.
    public static int ABDan_Count = 0;                                                  //Type B, the number of a game.
    public static int ABDan_Perfect = 0;                                                  //Type B, the number of Perfect Hit once.
    public static int ABDan_Miss = 0;                                                  //Type B, Miss number of a game.

    public static int Game_GetScore = 0;                                                    //Score the game.
   
    public static int ComboCount_100 = 0;                                                  //Combo has acheived the specified number.
    public static int ComboCount_200 = 0;                                                  //Combo has acheived the specified number.
    public static int ComboCount_300 = 0;                                                  //Combo has acheived the specified number.
    public static int Max_Combo = 0;                                                  //Maximum number of combo.

    public static int GameOve_MissCount = 0;                                                  //End of the game : the number of missing.
    public static int GameOve_PerfectCount = 0;                                                  //End of the game : the number of perfecthit.

    public static int FruitMode_Level = 0;                                                  //The result of the game, the division of the drum fruit pattern: fast, normal, slow
    public static int FruitMode_CurStar = 0;                                                  //The number of stars obtained in the interface of the drum fruit model.


    /// <summary>
    /// Returns the game to its idle state between songs: stops queued audio and MIDI playback,
    /// zeroes every timer, flag, score and combo counter, then destroys and empties all object
    /// lists.
    /// </summary>
    public static void ReSet_MIDI()
    {
        AudioManager.GetInstance().StopOrder();

        // Playback is stopped and the state set to Stop before the lists are cleared, because
        // per-frame code on the drum objects only acts while the state is Play.
        UnityMidi.MidiPlayer.GetInstance().StopPlayMidi();
        Midi_State = EMidiState.Stop;

        // The float literal is widened to double; both pause timers become exactly zero.
        Pause_Time = Pause_Totle_Time = 0.00f;
        isReadyBegin_Midi = isOver_Midi = MidiCurTime_isPlay = false;

        // Cur_MidiIndex goes back to zero here because hits and misses both advance it, so a stale
        // value would offset the next song.
        ABDan_Perfect = ABDan_Miss = ABDan_TotleScore = ABDan_Count = Game_GetScore = Cur_MidiIndex = 0;
        GameOve_MissCount = GameOve_PerfectCount = FruitMode_Level = FruitMode_CurStar = 0;
        ComboCount_300 = ComboCount_200 = ComboCount_100 = Max_Combo = 0;
        Clean_List();
    }


    /// <summary>
    /// Destroys the GameObject behind every entry of each list, then clears the list. An object may
    /// appear in both an "all" list and a "shown" list, so one GameObject can be destroyed twice;
    /// destroying the same object twice is harmless in Unity.
    /// </summary>
    private static void Clean_List()
    {
        //Empty.
        List_MidiData.Clear();

        foreach (var item in List_AllBarLineObj)
        {
            // Entries whose GameObject was already destroyed compare equal to null under Unity's
            // overloaded equality, so they are skipped here.
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_AllBarLineObj.Clear();


        foreach (var item in List_ShowBarLineObj)

        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_ShowBarLineObj.Clear();


        foreach (var item in List_AllProObj)
        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_AllProObj.Clear();


        // Shown drum objects are usually also in List_AllMidiObj. The null check in that later
        // loop skips any GameObject that Unity already reports as destroyed.
        foreach (var item in List_ShowedMidiObj)
        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_ShowedMidiObj.Clear();

        foreach (var item in List_AllMidiObj)
        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_AllMidiObj.Clear();

        foreach (var item in List_ABDanMidiObj)
        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_ABDanMidiObj.Clear();

        foreach (var item in List_ABDanShowedMidiObj)
        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_ABDanShowedMidiObj.Clear();

        foreach (var item in List_ABDanBarLineObj)
        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_ABDanBarLineObj.Clear();

        foreach (var item in List_ABShowBarLineObj)

        {
            if (item != null)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        List_ABShowBarLineObj.Clear();
    }
}
