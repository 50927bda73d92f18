/*
 * Drives one falling drum object in the fruit, animal and hand modes, from display until it is hit
 * or missed. Init stores the note and finds its drum, whose entry in AboutMidi.MidiObj_EndPos
 * gives the target point. ShowMidiObj then adds the object to the shown list chosen by
 * GameManager.isAB, places it on its path and tweens _Root so it arrives at the note's time.
 * HitFruitObj records a hit and plays the break animation, after which Update destroys _Root; if
 * the tween ends with no hit, physics takes over and Update counts a miss half a second later.
 */
using DG.Tweening;
using UnityEngine;

public class MidiGameObject : MonoBehaviour, IMsgReceiver, IMsgSender
{
    private Transform _Root;

    public DrumMidiData _MidiData;

    public EGameMode _GameMode;

    public DrumSignal _Drum;

    /// <summary>
    /// World point the tween aims at, taken from CalculationEnd.
    /// </summary>
    Vector3 end_position;
    /// <summary>
    /// Parent position at Init, the start of the path that SetFruitStartPos interpolates along.
    /// </summary>
    Vector3 startPos;
    /// <summary>
    /// Seconds elapsed since the tween ended without a hit.
    /// </summary>
    float end_time = 0;

    /// <summary>
    /// Set when the tween completes and cleared once the miss is counted, so each miss is counted
    /// only one time.
    /// </summary>
    private bool isEnd = false;
    private bool isHitted = false;

    //Initialization:
    public void Init(Transform root, DrumMidiData data, EGameMode mode)
    {
        _Root = root;
        _MidiData = data;
        _GameMode = mode;

        // The drum's enum value indexes AboutMidi.MidiObj_EndPos, so that list must be filled
        // before Init.
        _Drum = DrumSignalGet.FromSignal_Note(_MidiData.noteId);
        end_position = CalculationEnd();
        startPos = transform.parent.position;
        root.localScale = new Vector3(3.5f, 3.5f, 3.5f);
        switch (mode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                // The root starts at its parent's origin; SetFruitStartPos may move it later.
                _Root.localPosition = Vector3.zero;

                // Child 2 is the break effect, kept hidden until HitFruitObj shows it.
                transform.GetChild(2).gameObject.Hide();//part of explosion.
                break;
        }
    }

    //the end point:
    Vector3 CalculationEnd()
    {
        Vector3 end = new Vector3();
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                // Target is the drum's end point raised by 0.04 in y; other modes get the zero
                // vector.
                end = new Vector3(AboutMidi.MidiObj_EndPos[(int)_Drum].position.x, AboutMidi.MidiObj_EndPos[(int)_Drum].position.y+0.04f,  AboutMidi.MidiObj_EndPos[(int)_Drum].position.z);
                break;
        }
        return end;
    }

    private void MidiObj_Move()
    {
        // Seconds left until the note's time, since note time and player time are in milliseconds.
        // Example: a note at 5000 ms with the player at 3000 ms gives a 2 s linear tween, run in
        // fixed update, that calls MidiObj_End when done.
        float time = (float)(_MidiData.time / 1000f - UnityMidi.MidiPlayer.GetInstance().CurrentTime / 1000f);
        _Root.DOMove(end_position, time).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).OnComplete(MidiObj_End);
    }

    void MidiObj_End()
    {
        isEnd = true;
        if (!isHitted)
        {
            switch (_GameMode)
            {
                case EGameMode.FruitMode:
                case EGameMode.AnimalMode:
                case EGameMode.HandMode:
                    //Fast Moving:
                    _Root.gameObject.AddComponent<Rigidbody>().drag = 20;
                    break;
            }
        }
    }

    void CheckFruit_Miss()
    {
        if (isEnd && !isHitted)
        {
            // This only accumulates while Update runs in the Play state, so a pause holds the
            // half-second wait.
            end_time += Time.deltaTime;
            if (end_time >= 0.5f)
            {
                isEnd = false;
                // A miss advances the drum index and miss count, then tells the current mode's
                // game window, using the type B handler when GameManager.isAB is set.
                AboutMidi.Cur_MidiIndex++;
                AboutMidi.GameOve_MissCount++;
                switch (_GameMode)
                {
                    case EGameMode.FruitMode:
                        FruitGameWindow fruitgame = (FruitGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.FruitGameWindow.ToString());
                        if (fruitgame != null)
                        {
                            if (Singleton<GameManager>.Instance.isAB)
                                fruitgame.ABDanMissHit();
                            else
                                fruitgame.MissHit();
                        }
                        break;
                    case EGameMode.AnimalMode:
                        AnimalGameWindow animalgame = (AnimalGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString());
                        if (animalgame != null)
                        {
                            if (Singleton<GameManager>.Instance.isAB)
                                animalgame.ABDanMissHit();
                            else
                                animalgame.MissHit();
                        }
                        break;
                    case EGameMode.HandMode:
                        HandGameWindow handgame = (HandGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.HandGameWindow.ToString());
                        if (handgame != null)
                        {
                            if (Singleton<GameManager>.Instance.isAB)
                                handgame.ABDanMissHit();
                            else
                                handgame.MissHit();
                        }
                        break;
                }

                // In mission mode the mission header also shows the miss.
                if (MacroPara.isMission)
                {
                    MissionHeadWindow missionhead = (MissionHeadWindow)UIManager.GetInstance().GetWindowByName(WindowName.MissionHeadWindow.ToString());
                    if (missionhead != null)
                    {
                        missionhead.ShowMiss();
                    }
                }
                // Removes the object from the same list ShowMidiObj added it to.
                if (Singleton<GameManager>.Instance.isAB)
                    AboutMidi.List_ABDanShowedMidiObj.Remove(this);
                else
                    AboutMidi.List_ShowedMidiObj.Remove(this);
            }
        }
    }

    private void FixedUpdate()
    {
        switch (_GameMode)
        {
            case EGameMode.FruitMode://Fruit mode drum fruit offset.
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                // Keeps the drum turned the same way as GameModeManager._Root on every fixed step.
                _Root.localRotation = GameModeManager._Root.rotation;

                DestroyFruitModel();
                break;
        }
    }

    void DestroyFruitModel()
    {
        // An unhit drum that falls to or below the y of the first click position is destroyed;
        // this needs at least one entry in MidiObj_ClickDrum.
        if (!isHitted && AboutMidi.MidiObj_ClickDrum.Count > 0)
        {
            if (_Root.position.y <= AboutMidi.MidiObj_ClickDrum[0].position.y)
            {
                Destroy(_Root.gameObject);
            }
        }
    }

    public void HitFruitObj()
    {
        // Setting isHitted stops both the miss timer and the below-the-drum destroy check.
        isHitted = true;//The hit.
        AboutMidi.Cur_MidiIndex++;//The next drum.
        AboutMidi.GameOve_PerfectCount++;
        if (Singleton<GameManager>.Instance.isAB)
            AboutMidi.List_ABDanShowedMidiObj.Remove(this);
        else
            AboutMidi.List_ShowedMidiObj.Remove(this);
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                //Breaking effect:
                transform.GetChild(2).gameObject.Show();
                //Stops moving:
                if (_Root.GetComponent<Rigidbody>())
                    _Root.GetComponent<Rigidbody>().useGravity = false;
                _Root.GetComponent<Animation>().Play();
                break;
        }
    }

    void Update()
    {
        if (AboutMidi.Midi_State == EMidiState.Play)
        {
            CheckFruit_Miss();
            switch (_GameMode)
            {
                case EGameMode.FruitMode:
                case EGameMode.AnimalMode:
                case EGameMode.HandMode:
                    CheckFruit_AnimeOver();
                    break;
            }
        }
    }

    /// <summary>
    /// Destroy the object after invoking the fruit animation.
    /// </summary>
    void CheckFruit_AnimeOver()
    {
        if (isHitted)
        {
            // Destroys the root once the break animation has stopped after a hit.
            if (!_Root.GetComponent<Animation>().isPlaying)
            {
                Destroy(_Root.gameObject);
            }
        }
    }

    /// <summary>
    /// Player to fruit mode drum object: just gameobject show , Model Initialization.
    /// </summary>
    public void ShowMidiObj()
    {
        //Add the drum, the display sequence.
        if (Singleton<GameManager>.Instance.isAB)
            AboutMidi.List_ABDanShowedMidiObj.Add(this);
        else
            AboutMidi.List_ShowedMidiObj.Add(this);

        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                SetFruitStartPos();
                _Root.gameObject.Show();
                MidiObj_Move();
                break;
        }
    }

    /// <summary>
    /// Correct the position of the fruit mode drum.
    /// </summary>
    void SetFruitStartPos()
    {
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                // If the note is due within Fruit_MoveTime seconds of ResPath.lastTime, the drum
                // starts part way along the path so it still arrives on time. Example: a 2 s move
                // time and a note 0.5 s after lastTime place it at end_position - distance * 0.25.
                // Later notes keep the local zero position set in Init.
                if ((_MidiData.time - ResPath.lastTime) / 1000f <= ResPath.Fruit_MoveTime)
                {
                    Vector3 distance = end_position - startPos;
                    float time = (float)((_MidiData.time - ResPath.lastTime) / 1000f) / ResPath.Fruit_MoveTime;
                    _Root.position = end_position - distance * time;
                }

                break;
        }
    }
}
