/*
 * Shows the result of one scored note in the pro mode view. Init keeps the note data and folds
 * open and closed hi-hat into HIHAT for _Drum. A hit from a caller, or a miss from FixedUpdate
 * once playback is 500 ms past the note's start, reaches ChangeThisObj. It lays a coloured note
 * prefab over _Root, updates the AboutMidi counters and ProGameWindow unless NotRecord was called,
 * and removes the object from AboutMidi.List_AllProObj.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MusicProObject : MonoBehaviour, IMsgSender, IMsgReceiver
{
    public Transform _Root;

    public MidiInfo _MidiInfo;

    public DrumSignal _Drum;

    /// <summary>
    /// Set by ChangeThisObj so the automatic miss check in FixedUpdate fires at most once.
    /// </summary>
    private bool isEnd = false;//The end mark is completed.

    /// <summary>
    /// Cleared by NotRecord; the result then only changes the look, with no counter updates or
    /// window calls.
    /// </summary>
    private bool IsRecord = true;//Statistics record or not.

    /// <summary>
    /// RGB 0, 180, 240 out of 255 for hits; MissColor below is 240, 100, 0.
    /// </summary>
    private Color HittedColor = new Color(0, 180 / 255f, 240 / 255f, 1);

    private Color MissColor = new Color(240 / 255f, 100 / 255f, 0, 1);
 
    //Initialization:
    public void Init(Transform root, MidiInfo data )
    {
        _Root = root;
        _MidiInfo = data;
        if (data.MidiSignal == DrumSignal.OPENHIHAT || data.MidiSignal == DrumSignal.CLOSEHIHAT)
        {
            _Drum = DrumSignal.HIHAT;
        }
        else
        {
            _Drum = data.MidiSignal;
        }
    }
    public void NotRecord()
    {
        IsRecord = false;
    }

    void FixedUpdate()
    {
        if (AboutMidi.Midi_State == EMidiState.Play && !isEnd)
        {
            // Both times are in milliseconds, so a note not resolved 500 ms after its BeginTime
            // counts as missed.
            if (UnityMidi.MidiPlayer.GetInstance().CurrentTime >= _MidiInfo.BeginTime + 500)
            {
                ChangeThisObj(false);
            }
        }
    }

    /// <summary>
    /// Move to the perfectHit boundary and change the drum sound type, miss is miss.
    /// </summary>
    /// <param name="isHit">Hit it or not.</param>
    public void ChangeThisObj(bool isHit)
    {
        isEnd = true;

        // Keeps the note prefab path up to its last slash, so a path a/b/c becomes the folder a/b.
        string prefabPath = _MidiInfo.prefabPath.Substring(0, _MidiInfo.prefabPath.LastIndexOf("/"));

        // Kick, toms and snare switch to a fixed note head chosen by note type, and in pointPart
        // the kick uses the down-voice heads. Other drums use the prefab named 1 in their own
        // folder.
        if (_MidiInfo.MidiSignal == DrumSignal.KICK || _MidiInfo.MidiSignal == DrumSignal.TOM1 || _MidiInfo.MidiSignal == DrumSignal.TOM2 || _MidiInfo.MidiSignal == DrumSignal.TOM3 || _MidiInfo.MidiSignal == DrumSignal.SNARE)
        {
            if (Singleton<MusicScoreAnalysis>.Instance.pointPart == true && _MidiInfo.MidiSignal == DrumSignal.KICK)
            {
                if (_MidiInfo.NoteType == NoteType.WholeNote)
                    prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + ResPath.Note + "kick" + "/" + "1";
                else if (_MidiInfo.NoteType == NoteType.HalfNote)
                    prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + ResPath.Note + "other/" + "downhalf";
                else
                    prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + ResPath.Note + "other/" + "downNoteHead";
            }

            else
            {
                if (_MidiInfo.NoteType == NoteType.WholeNote)
                    prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + ResPath.Note + "tom123" + "/" + "1";
                else if (_MidiInfo.NoteType == NoteType.HalfNote)
                    prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + ResPath.Note + "other/" + "half";
                else
                    prefabPath = Singleton<MusicScoreAnalysis>.Instance.resPath + ResPath.Note + "other/" + "noteHead";
            }
        }
        else
            prefabPath += "/1";

        // The new object sits at _Root's origin at unit scale and is tinted below, which needs an
        // Image component on the prefab.
        var proObj = Resources.Load(prefabPath, typeof(GameObject));
        GameObject game_obj = GameObject.Instantiate((GameObject)proObj);
        game_obj.transform.SetParent(_Root);
        game_obj.transform.localScale = Vector3.one;
        game_obj.transform.localPosition = Vector3.zero;

        if (isHit)
        {
            game_obj.GetComponent<Image>().color = HittedColor;
            // A recorded hit adds to the index, the perfect count and the score; in type B mode
            // the window also gets the drum signal as an int.
            if (IsRecord)
            {
                AboutMidi.Cur_MidiIndex++;
                AboutMidi.GameOve_PerfectCount++;
                AboutMidi.Game_GetScore++;
                ProGameWindow prowindow = (ProGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.ProGameWindow.ToString());
                if (prowindow != null)
                {
                    if (Singleton<GameManager>.Instance.isAB)
                        prowindow.ABDanPerfectHit((int)_MidiInfo.MidiSignal);
                    else
                        prowindow.PerfectHit();
                }
            }
        }
        else
        {
            game_obj.GetComponent<Image>().color = MissColor;
            // A recorded miss adds to the index and miss count only.
            if (IsRecord)
            {
                AboutMidi.Cur_MidiIndex++;
                AboutMidi.GameOve_MissCount++;
                ProGameWindow prowindow = (ProGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.ProGameWindow.ToString());
                if (prowindow != null)
                {
                    if (Singleton<GameManager>.Instance.isAB)
                        prowindow.ABDanMissHit();
                    else
                        prowindow.MissHit();
                }
                if (MacroPara.isMission)
                {
                    MissionHeadWindow missionhead = (MissionHeadWindow)UIManager.GetInstance().GetWindowByName(WindowName.MissionHeadWindow.ToString());
                    if (missionhead != null)
                    {
                        missionhead.ShowMiss();
                    }
                }
            }   
        }
        // The object is removed whether or not the result was recorded.
        AboutMidi.List_AllProObj.Remove(this);
    }
}
