/*
 * Turns drum hits into gameplay for the active mode. HitDrumSignal dispatches on MGMode. Pro and
 * animal modes test the first pro-mode object of that drum. Fruit, animal and hand modes play a
 * drum animation and then test the first shown note of that drum, taken from the AB list or the
 * normal list as GameManager.Instance.isAB says. A hit counts when the note time minus the
 * player's current time falls inside the window set by hit_early_time and hit_later_time, and
 * scoring goes to the matching game window's PerfectHit or ABDanPerfectHit.
 */
using DG.Tweening;
using UnityEngine;

public class MusicGameManager : Singleton<MusicGameManager>, IMsgReceiver, IMsgSender
{
    /// <summary>
    /// A note can be hit up to 50 units before its time and up to 550 after it, in the units of
    /// MidiPlayer.CurrentTime. The late bound is stored as a negative offset.
    /// </summary>
    float hit_early_time = 50;
    float hit_later_time = -550;

    public Sprite[] GoldCoin;
    public Sprite[] ComboNumber;
    public Sprite[] GameOverNumber;
    public Sprite[] RoleNum;
    public EGameMode MGMode = EGameMode.None;

    public void Init(Transform root)
    {
        GoldCoin = Resources.LoadAll<Sprite>("Image/Coin");
        ComboNumber = Resources.LoadAll<Sprite>("Image/Num");
        GameOverNumber = Resources.LoadAll<Sprite>("Image/Score");

        RoleNum = Resources.LoadAll<Sprite>("Image/gold");
    }

    public void HitDrumSignal(DrumSignal drum)
    {
        // EGameMode.None and any mode not listed here ignore the hit.
        switch (MGMode)
        {
            case EGameMode.ProMode:
                ProModeHitDrum(drum);
                break;
            case EGameMode.AnimalMode:
                HitDrum(drum,EGameMode.AnimalMode);
                ProModeHitDrum(drum);
                break;
            case EGameMode.FruitMode:
                HitDrum(drum,EGameMode.FruitMode);
                break;
            case EGameMode.HandMode:
                HitDrum(drum,EGameMode.HandMode);
                break;
        }
    }

    /// <summary>
    /// Only the first object in List_AllProObj with the same drum is tested. If its timing misses,
    /// later objects of that drum are not tried.
    /// </summary>
    private void ProModeHitDrum(DrumSignal drum)
    {
        for (int i = 0; i < AboutMidi.List_AllProObj.Count; i++)
        {
            if (AboutMidi.List_AllProObj[i]._Drum == drum)
            {
                ProMode_CompareInputTime(AboutMidi.List_AllProObj[i]);
                break;
            }
        }
    }

    private void ProMode_CompareInputTime(MusicProObject midi)
    {
        // Worked example: a note at 1000 with the player at 970 gives 30, below 50, so the object
        // is changed. At 1400 the offset is -400, above -550, which also counts as a hit. At 1600
        // it is -600 and nothing happens, while an offset of exactly 0 falls into the late branch
        // and counts.
        float offsetTime = (float)(midi._MidiInfo.BeginTime - UnityMidi.MidiPlayer.GetInstance().CurrentTime);
        if (offsetTime > 0) // early
        {
            if (offsetTime < hit_early_time){
                midi.ChangeThisObj(true);
            }
        }
        else // later
        {
            if (offsetTime > hit_later_time)
            {
                midi.ChangeThisObj(true);
            }
        }
    }

    private void HitDrum(DrumSignal drum,EGameMode mode)
    {
        int signal = (int)drum;
        // Open and closed hi-hat collapse to HIHAT only for the animation index. The list search
        // below still compares against the original drum value.
        if (signal == (int)DrumSignal.OPENHIHAT || signal == (int)DrumSignal.CLOSEHIHAT)
        {
            signal = (int)DrumSignal.HIHAT;
        }
        GetDrumChange(signal,mode);
        if (GameManager.Instance.isAB)
        {
            for (int i = 0; i < AboutMidi.List_ABDanShowedMidiObj.Count; i++)
            {
                if (AboutMidi.List_ABDanShowedMidiObj[i]._Drum == drum)
                {
                    CompareInputTime(AboutMidi.List_ABDanShowedMidiObj[i], mode);
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < AboutMidi.List_ShowedMidiObj.Count; i++)
            {
                if (AboutMidi.List_ShowedMidiObj[i]._Drum == drum)
                {
                    CompareInputTime(AboutMidi.List_ShowedMidiObj[i], mode);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// signal indexes MidiObj_ClickDrum directly, so that collection needs an entry for every drum
    /// value seen in fruit mode. Fruit mode kills any running tween and replays a press, scaling
    /// from 0.85 back to 1 over 0.2 seconds on the fixed update. Animal and hand modes leave the
    /// animation to GameModeManager.
    /// </summary>
    private void GetDrumChange(int signal,EGameMode mode)
    {
        switch (mode)
        {
            case EGameMode.FruitMode:
                AboutMidi.MidiObj_ClickDrum[signal].DOKill();
                AboutMidi.MidiObj_ClickDrum[signal].localScale = new Vector3(0.85f, 0.85f, 0.85f);
                AboutMidi.MidiObj_ClickDrum[signal].DOScale(Vector3.one, 0.2f).SetUpdate(UpdateType.Fixed);
                FruitGameWindow fgw = ((UIManager.GetInstance().GetWindowByName(WindowName.FruitGameWindow.ToString()) as FruitGameWindow));
                if (fgw != null)
                {
                    fgw.HitDrumAnime(signal);
                }
                break;
            case EGameMode.AnimalMode:
                GameModeManager.HitDrumAnime(signal);
                break;
            case EGameMode.HandMode:
                GameModeManager.HitDrumAnime(signal);
                break;

        }
    }

    /// <summary>
    /// Same window test as ProMode_CompareInputTime, applied to the note's _MidiData.time.
    /// </summary>
    private void CompareInputTime(MidiGameObject midi_obj,EGameMode mode)
    {
        float offsetTime = (float)(midi_obj._MidiData.time - UnityMidi.MidiPlayer.GetInstance().CurrentTime);
        if (offsetTime > 0) // early
        {
            if (offsetTime < hit_early_time)
            {
                HittedGetGoal(midi_obj,mode);
            }
        }
        else // later
        {
            if (offsetTime > hit_later_time)
            {
                HittedGetGoal(midi_obj,mode);
            }
        }
    }

    private void HittedGetGoal(MidiGameObject midi_obj,EGameMode mode)
    {
        Debug.LogError("isAB====="+ GameManager.Instance.isAB);
        // The window receives the signal derived from the note's own id through the score table,
        // so open and closed hi-hat stay distinct here even though device input arrives as plain
        // HIHAT.
        int signal = (int)DrumSignalGet.FromSignal_Note(midi_obj._MidiData.noteId);
        midi_obj.HitFruitObj();
        switch (mode)
        {
            case EGameMode.FruitMode:
                // Each mode looks its window up by name. When that window is not open the cast
                // gives null, and only the note object's own hit effect runs.
                FruitGameWindow fgw = ((UIManager.GetInstance().GetWindowByName(WindowName.FruitGameWindow.ToString()) as FruitGameWindow));
                if (fgw != null)
                {
                    Debug.LogError("GameManager.Instance.isAB====="+ GameManager.Instance.isAB);
                    if (GameManager.Instance.isAB)
                    {
                        fgw.ABDanPerfectHit(signal);

                    }
                    else {
                        fgw.PerfectHit(signal);
                    }
                }
                break;
            case EGameMode.AnimalMode:
                AnimalGameWindow agw = ((UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString()) as AnimalGameWindow));
                if (agw != null)
                {
                    if (GameManager.Instance.isAB)
                    {
                        agw.ABDanPerfectHit(signal);
                    }
                    else {
                        agw.PerfectHit(signal);
                    }
                }
                break;
            case EGameMode.HandMode:
                HandGameWindow hgw = ((UIManager.GetInstance().GetWindowByName(WindowName.HandGameWindow.ToString()) as HandGameWindow));
                if (hgw != null)
                {
                    if (GameManager.Instance.isAB)
                    {
                        hgw.ABDanPerfectHit(signal);
                    }
                    else
                    {
                        hgw.PerfectHit(signal);
                    }
                }
                break;

        }
    }
}
