/*
 * Sets up a drum-game scene in one of four modes taken from MusicGameManager: it shows that mode's
 * canvas and hides the others. Awake caches the mode's UI transforms, and 0.1 s later GameInit
 * builds the scene. In Fruit, Animal and Hand modes it spawns hidden note and bar-line objects
 * under numbered spawn points. In Pro and Animal modes it draws the first lines of a printed
 * score. While MIDI plays, FixedUpdate reveals objects as their time nears and moves a cursor
 * along score marks, refilling score rows as lines are crossed; in AB-repeat mode it rebuilds for
 * a bar range. The static score lists must first be filled by LoadAndAnalysisMidi (Pro positions)
 * or LoadAndProAnalysisMidi (Ani positions).
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityMidi;
using UnityEngine.Rendering;

public class GameModeManager : MonoBehaviour, IMsgReceiver, IMsgSender
{
    /// <summary>
    /// Read from MusicGameManager in Awake; every mode switch in this class branches on it, except
    /// CreatProABPractice and InitDrumData, which re-read MusicGameManager.
    /// </summary>
    public EGameMode _Mode;
    /// <summary>
    /// Set to this transform in Fruit, Animal and Hand modes only; Pro mode leaves it as it was.
    /// </summary>
    public static Transform _Root;
    /// <summary>
    /// Spawn point "9" under the mode's start-position object; every bar-line object is parented
    /// here.
    /// </summary>
    private Transform barlinePar;
    /// <summary>
    /// Scratch list reused by ShowTimeFruits to collect revealed notes, so they are removed only
    /// after the loop. Removing inside the forward loop would shift indices and skip items.
    /// </summary>
    List<MidiGameObject> shownNotes;

    /// <summary>
    /// Maps each mode to its canvas; filled once in Awake, so only one visible canvas remains after
    /// the loop there.
    /// </summary>
    private Dictionary<EGameMode, Transform> canvas = new Dictionary<EGameMode, Transform>();
    public Transform FruitCanvas;
    public Transform AnimalCanvas;
    public Transform ProCanvas;
    public Transform HandCanvas;
    public Transform AnimalWindowCavas;

    public static GameModeManager gameModeManager;//单例
    private Text speedDisplay;
    /// <summary>
    /// Parent of the upper score row in Pro mode; in Animal mode GameInit repoints it to
    /// ProShow/noteLeft of AnimalGameWindow.
    /// </summary>
    private Transform noteUp;
    /// <summary>
    /// Parent of the lower score row; in Animal mode it becomes ProShow/noteRight.
    /// </summary>
    private Transform noteDown;
    private Transform MoveCursor;
    private Transform animalBg;
    /// <summary>
    /// Static so that the static HitDrumAnime can reach these without an instance; they are set
    /// only in Animal and Hand modes.
    /// </summary>
    private static Transform end;
    private static Transform hitLight;
    /// <summary>
    /// Holds the Image of each hitLight child at the same index as the child, so a drum signal
    /// indexes both.
    /// </summary>
    private static List<Image> List_HitDrumLightCross = new List<Image>();

    /// <summary>
    /// Index into cursor_info of the next mark to act on; each handled mark advances it by one, and
    /// CirculateProAB resets it to 0.
    /// </summary>
    private int cursor_now;

    /// <summary>
    /// Score lines, addressed by CloneNote with 1-based line numbers: line n is midiInfoList[n -
    /// 1].
    /// </summary>
    private static List<SortLine> midiInfoList;
    private static List<MarkInfo> cursor_info;//鼠标移动
    private static List<BarMidiInfo> barMidiInfoList;//水果

    /// <summary>
    /// 1-based number of the score line the cursor is on; it starts at 1 and rises by one per line
    /// change.
    /// </summary>
    private int nowLine = 1;

    private void Awake()
    {
        // Cleared first, so Update cannot start playback before GameInit has built the scene and
        // set it again.
        AboutMidi.isReadyBegin_Midi = false;
        gameModeManager = gameObject.GetComponent<GameModeManager>();
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().GetDeviceCount();
            AndroidInterface.GetInstance().OpenMidiDevice();
        }
        // The mode must be chosen before the canvas loop, because the loop keeps only the canvas
        // whose key equals _Mode.
        _Mode = Singleton<MusicGameManager>.Instance.MGMode;
        canvas.Add(EGameMode.FruitMode, FruitCanvas);
        canvas.Add(EGameMode.AnimalMode, AnimalCanvas);
        canvas.Add(EGameMode.ProMode, ProCanvas);
        canvas.Add(EGameMode.HandMode, HandCanvas);
        shownNotes = new List<MidiGameObject>();
        foreach (var item in canvas.Keys)
        {
            if (item == _Mode)
            {
                canvas[item].gameObject.Show();
            }
            else
            {
                canvas[item].gameObject.Hide();
            }
        }
        switch (_Mode)
        {
            case EGameMode.FruitMode:
                {
                    // Hides every background child, then shows one named "BG_n". Integer
                    // Random.Range excludes its maximum, so with 4 children n is 0 to 3. The
                    // children must be named BG_0 up to BG_(count-1).
                    Transform bg = FruitCanvas.Find("BG");
                    for (int i = 0; i < bg.childCount; i++)
                    {
                        bg.GetChild(i).gameObject.Hide();
                    }
                    bg.Find("BG_" + UnityEngine.Random.Range(0, bg.childCount)).gameObject.Show();
                    break;
                }
            case EGameMode.AnimalMode:
                {
                    animalBg = AnimalCanvas.Find("Background");
                    end = AnimalCanvas.Find("BG/End");
                    hitLight = AnimalCanvas.Find("BG/HitEffect");
                    // Random.Range(0, 6) yields 0 to 5, so sprites Image/BG/0 to Image/BG/5 must
                    // exist.
                    animalBg.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/BG/" + UnityEngine.Random.Range(0, 6));
                    // The list is static and outlives this object, so it is emptied before
                    // refilling; otherwise indices would point at images from an earlier scene.
                    List_HitDrumLightCross.Clear();
                    for (int j = 0; j < hitLight.childCount; j++)
                    {
                        hitLight.GetChild(j).gameObject.Hide();
                        // Each light starts hidden, and its Image is stored at the index matching
                        // its child position.
                        List_HitDrumLightCross.Add(hitLight.GetChild(j).GetComponent<Image>());
                    }
                    break;
                }
            case EGameMode.ProMode:
                {
                    speedDisplay = ProCanvas.Find("Book/Speed/Number").GetComponent<Text>();
                    noteUp = ProCanvas.Find("noteUp");
                    noteDown = ProCanvas.Find("noteDown");
                    MoveCursor = ProCanvas.Find("mark");
                    break;
                }
            case EGameMode.HandMode:
                {
                    animalBg = HandCanvas.Find("Background");
                    end = HandCanvas.Find("BG/End");
                    hitLight = HandCanvas.Find("BG/HitEffect");
                    animalBg.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/BG/" + UnityEngine.Random.Range(0, 6));
                    // Same light setup as Animal mode, but read from HandCanvas.
                    List_HitDrumLightCross.Clear();
                    for (int j = 0; j < hitLight.childCount; j++)
                    {
                        hitLight.GetChild(j).gameObject.Hide();
                        List_HitDrumLightCross.Add(hitLight.GetChild(j).GetComponent<Image>());
                    }
                    break;
                }
        }
        // Scene building runs 0.1 s later through DelayDo, not inside Awake.
        GameInterface.GetInstance().DelayDo(() =>
        {
            GameInit();
        }, 0.1f);
    }

    /// <summary>
    /// Stops device MIDI sending on Android, undoes any pause, and stops audio and MIDI playback,
    /// leaving Midi_State at Stop.
    /// </summary>
    private void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().StopSendMidi();
        }
        Time.timeScale = 1;//停止暂停状态
        AudioManager.GetInstance().StopOrder();
        MidiPlayer.GetInstance().StopPlayMidi();
        AboutMidi.Midi_State = EMidiState.Stop;
    }
    private void GameInit()
    {
        if (_Mode == EGameMode.AnimalMode)
        {
            // Animal mode draws its score inside AnimalGameWindow, found through UIManager, not
            // inside its canvas.
            AnimalWindowCavas = UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString()).gameObject.transform;
            noteUp = AnimalWindowCavas.Find("ProShow/noteLeft");
            noteDown = AnimalWindowCavas.Find("ProShow/noteRight");
            MoveCursor = AnimalWindowCavas.Find("ProShow/Mark");
        }
        switch (_Mode)
        {
            case EGameMode.FruitMode:
                {
                    _Root = transform;
                    // Spins this transform by -720 degrees about world X every 1.2 s, looping
                    // forever with linear easing, ticked on the fixed timestep.
                    transform.DORotate(new Vector3(-720, 0, 0), 1.2f, RotateMode.WorldAxisAdd).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
                    Transform startfruit = GameObject.Find("FruitStartPos").transform;
                    // Children "0" to "8" are appended as the nine lane spawn points, indexed by
                    // the lane CreateObj computes; child "9" is the bar-line parent.
                    for (int j = 0; j < 9; j++)
                    {
                        AboutMidi.MidiObj_StartPos.Add(startfruit.Find(j.ToString()));
                    }
                    barlinePar = startfruit.Find(9.ToString()).transform;
                    break;
                }
            case EGameMode.AnimalMode:
                {
                    _Root = transform;
                    transform.DORotate(new Vector3(-720, 0, 0), 1.2f, RotateMode.WorldAxisAdd).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
                    Transform startfruit = GameObject.Find("AnimalStartPos").transform;
                    for (int j = 0; j < 9; j++)
                    {
                        AboutMidi.MidiObj_StartPos.Add(startfruit.Find(j.ToString()));
                    }
                    barlinePar = startfruit.Find(9.ToString()).transform;

                    if (midiInfoList.Count < 2)
                    {
                        CloneNote(1, 1, noteUp);
                    }
                    else
                    {
                        CloneNote(1, 1, noteUp);
                        CloneNote(2, 2, noteDown);
                    }
                    break;
                }
            case EGameMode.ProMode:
                {
                    // Shows the speed of the first bar of the first line, truncated to int; this
                    // needs at least one line with one bar.
                    speedDisplay.text = ((int)midiInfoList[0].info[0].speed).ToString();
                    if (midiInfoList.Count < 3)
                    {
                        //一行
                        CloneNote(1, midiInfoList.Count, noteUp);
                    }
                    else if (midiInfoList.Count < 5)
                    {
                        //两行
                        CloneNote(1, 2, noteUp);
                        CloneNote(3, midiInfoList.Count, noteDown);
                    }
                    else
                    {
                        CloneNote(1, 2, noteUp);
                        CloneNote(3, 4, noteDown);
                    }
                    // Pro mode spawns no falling objects, so it is ready as soon as the score is
                    // drawn.
                    AboutMidi.isReadyBegin_Midi = true;
                    break;
                }
            case EGameMode.HandMode:
                {
                    _Root = transform;
                    transform.DORotate(new Vector3(-720, 0, 0), 1.2f, RotateMode.WorldAxisAdd).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
                    Transform startfruit = GameObject.Find("HandStartPos").transform;
                    for (int j = 0; j < 9; j++)
                    {
                        AboutMidi.MidiObj_StartPos.Add(startfruit.Find(j.ToString()));
                    }
                    barlinePar = startfruit.Find(9.ToString()).transform;
                    break;
                }
        }
        // Fruit, Animal and Hand modes spawn one object per MIDI entry and, when isBarLine is set,
        // one per bar line.
        if (_Mode != EGameMode.ProMode)
        {
            if (AboutMidi.MidiObj_StartPos.Count != 0)
            {
                for (int i = 0; i < AboutMidi.List_MidiData.Count; i++)
                {
                    CreateObj(AboutMidi.List_MidiData[i], AboutMidi.List_AllMidiObj, i);
                }
                if (Singleton<GameManager>.Instance.isBarLine)
                {
                    for (int i = 0; i < Singleton<MusicScoreAnalysis>.Instance.barLineInfoList.Count; i++)
                    {
                        CreatBarLine(Singleton<MusicScoreAnalysis>.Instance.barLineInfoList[i], AboutMidi.List_AllBarLineObj);
                    }
                }
                AboutMidi.isReadyBegin_Midi = true;
            }
            else
            {
                // Without spawn points, isReadyBegin_Midi stays false, so Update never starts
                // playback.
                Debug.LogError("Bug! No Obj Start Pos!!");
                return;
            }
        }
    }

    public void CreatBarLine(BarInfo data, List<BarObject> list)
    {
        string barLineNote = "BarLine/BarLine";
        // Spawns the bar-line prefab inactive and named by its bar index; BarObject.Init receives
        // the bar data and mode, and ShowTimeFruits later reveals it.
        GameObject obj = Instantiate(Resources.Load(barLineNote) as GameObject);
        obj.SetActive(false);
        obj.name = data.index.ToString();
        obj.transform.SetParent(barlinePar);
        BarObject mobj = obj.AddComponent<BarObject>();
        mobj.Init(obj.transform, data, _Mode);
        list.Add(mobj);
        if (_Mode == EGameMode.FruitMode || _Mode == EGameMode.AnimalMode || _Mode == EGameMode.HandMode)
        {
            // Layer 8 is applied to the whole hierarchy through ChangeLayer, not just to the root.
            ChangeLayer(obj.transform, 8);
        }
    }

    public void CreateObj(DrumMidiData data, List<MidiGameObject> list, int index)
    {
        // Maps the MIDI note to a lane; -1 means the note has no lane, and it is skipped with no
        // object created.
        int note = (int)DrumSignalGet.FromSignal_Note(data.noteId);
        if (note == -1)
            return;
        string noteUrl = string.Empty;
        switch (_Mode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                {
                    // All three falling modes use the same prefab, "Fruit/<lane>".
                    noteUrl = "Fruit/" + note;
                    break;
                }
        }
        GameObject obj = Instantiate(Resources.Load(noteUrl) as GameObject);
        obj.Hide();
        // Named by its index in List_MidiData, so skipped notes leave gaps in the names.
        obj.name = index.ToString();
        // The lane also indexes MidiObj_StartPos, so it must be 0 to 8, matching the nine spawn
        // points.
        obj.transform.SetParent(AboutMidi.MidiObj_StartPos[(int)DrumSignalGet.FromSignal_Note(data.noteId)]);
        MidiGameObject mobj = obj.AddComponent<MidiGameObject>();
        mobj.Init(obj.transform, data, _Mode);
        list.Add(mobj);
        if (_Mode == EGameMode.FruitMode || _Mode == EGameMode.AnimalMode || _Mode == EGameMode.HandMode)
        {
            ChangeLayer(obj.transform, 8);
        }
    }

    /// <summary>
    /// Recurses depth-first, so every descendant gets the layer, not only direct children.
    /// </summary>
    void ChangeLayer(Transform obj, int layer)
    {
        obj.gameObject.layer = layer;
        foreach (Transform child in obj.transform)
        {
            ChangeLayer(child, layer);
        }
    }

    /// <summary>
    /// Both lists must be sorted by time. Each call reveals every object whose start time minus
    /// Fruit_MoveTime has passed and stops at the first one not yet due. Revealed items are
    /// removed, so each is shown once and the next call starts at the front.
    /// </summary>
    private void ShowTimeFruits(List<MidiGameObject> midiList, List<BarObject> barList)
    {

        if (midiList.Count > 0)
        {
            double cur = MidiPlayer.GetInstance().CurrentTime / 1000f;
            for (int i = 0; i < midiList.Count; i++)
            {
                // Times are in ms and Fruit_MoveTime in seconds. With a note at 5000 ms and a move
                // time of 2 s, the note shows once CurrentTime reaches 3000 ms.
                if (cur < midiList[i]._MidiData.time / 1000d - ResPath.Fruit_MoveTime)
                {
                    break;
                }
                midiList[i].ShowMidiObj();
                shownNotes.Add(midiList[i]);
            }
            for (int i = 0; i < shownNotes.Count; i++)
            {
                midiList.Remove(shownNotes[i]);
            }

            shownNotes.Clear();
        }

        if (barList.Count > 0)
        {
            // Bar lines use the same look-ahead as notes, keyed on each bar's beginTime.
            double cur = MidiPlayer.GetInstance().CurrentTime / 1000f;
            List<BarObject> shownBars = new List<BarObject>();
            for (int i = 0; i < barList.Count; i++)
            {
                if (cur < barList[i].barInfo.beginTime / 1000d - ResPath.Fruit_MoveTime)
                {
                    break;
                }
                if (barList[i].barInfo.index == 30)
                {
                    Debug.Log(MidiPlayer.GetInstance().CurrentTime / 1000f);
                }
                barList[i].ShowMidiObj();
                shownBars.Add(barList[i]);
            }
            for (int i = 0; i < shownBars.Count; i++)
            {
                barList.Remove(shownBars[i]);
            }
        }
    }

    /// <summary>
    /// Flashes the hit light for a drum signal: it shows the child, fades its Image from alpha 0 to
    /// 1 over 0.15 s, then hides it. This needs Animal or Hand setup from Awake.
    /// </summary>
    public static void HitDrumAnime(int signal)
    {
        hitLight.GetChild(signal).gameObject.Show();
        // Kills any running fade on this light, so a repeated hit restarts from alpha 0 instead of
        // stacking tweens.
        List_HitDrumLightCross[signal].DOKill(false);
        List_HitDrumLightCross[signal].color = new Color(1, 1, 1, 0);
        List_HitDrumLightCross[signal].DOFade(1, 0.15f).SetUpdate(UpdateType.Fixed)
            .OnComplete(() =>
            {
                hitLight.GetChild(signal).gameObject.Hide();
            });
    }

    //乐谱
    public void CloneNote(int beginNumber, int endNumber, Transform par)
    {
        // Line numbers are 1-based and inclusive. A start past the last line clears only the lower
        // row and leaves the upper row as it is.
        if (beginNumber > midiInfoList.Count)
        {
            if (par == noteDown)
            {
                ClearNote(par);
            }
            return;
        }
        if (endNumber > midiInfoList.Count)
        {
            endNumber = midiInfoList.Count;
        }
        // Removes the row's old content before redrawing, so the row holds only the requested
        // lines.
        ClearNote(par);
        for (int i = beginNumber - 1; i < endNumber; i++)
        {
            SortLine lineInfo = midiInfoList[i];
            // Bar-number label placed 50 left of the line's bar start and 50 above the line, at
            // two-thirds scale.
            CreateNumber(lineInfo.barNumber.ToString(), new Vector3(lineInfo.disPlayBarX - 50f, lineInfo.lineY + 50, 0), Vector3.one / 1.5f, par);
            // The end mark is drawn only for the last line of the whole list, whichever row it
            // lands in.
            if (i == midiInfoList.Count - 1)
            {
                CreateEndNote(lineInfo, par);
            }
            for (int j = 0; j < lineInfo.info.Count; j++)
            {
                BarMidiInfo barInfo = lineInfo.info[j];

                CreateBarLine(barInfo, lineInfo, par);
                // A meterX of -1 means the bar has no time signature to show.
                if (barInfo.meterX != -1f)
                {
                    float x = 0;
                    if (j == 0)
                    {
                        // The time signature sits 3 line-ratio units left of the bar position,
                        // plus 12 for a line's first bar and 11 for later bars.
                        x = barInfo.pos.x - 3f * lineInfo.lineRatio + 12f;
                    }
                    else
                    {
                        x = barInfo.pos.x - 3f * lineInfo.lineRatio + 11f;
                    }
                    CreatePatInfo(barInfo.unitPat, barInfo.unitNumber, new Vector3(x, lineInfo.lineY), par);
                }
                for (int k = 0; k < barInfo.infoList.Count; k++)
                {
                    BeatMidiInfo beatMidiInfo = barInfo.infoList[k];
                    //音符
                    CreateNote(beatMidiInfo.upInfoList, par);
                    CreateNote(beatMidiInfo.downInfoList, par);
                    CreateRest(beatMidiInfo.upRestInfoList, par);
                    CreateRest(beatMidiInfo.downRestInfoList, par);
                    CreateLine(beatMidiInfo.upLineInfo, par);
                    CreateLine(beatMidiInfo.downLineInfo, par);
                    CreateLegatoLine(beatMidiInfo, lineInfo, par);
                }
            }
        }
    }



    /// <summary>
    /// Lays out the score with the Pro Y and X ranges; the Ani variant is LoadAndProAnalysisMidi.
    /// One of the two must run before GameInit in Pro or Animal mode.
    /// </summary>
    public static void LoadAndAnalysisMidi()
    {
        midiInfoList = Singleton<MusicScoreAnalysis>.Instance.HandleMidiInfo(MidiPos.YPositionPro, MidiPos.XStartPositionPro, MidiPos.XEndPositionPro);
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        barMidiInfoList = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList;
    }
    public static void LoadAndProAnalysisMidi()
    {
        // Same as LoadAndAnalysisMidi, but using the Ani positions.
        midiInfoList = Singleton<MusicScoreAnalysis>.Instance.HandleMidiInfo(MidiPos.YPositionAni, MidiPos.XStartPositionAni, MidiPos.XEndPositionAni);
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        barMidiInfoList = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList;

    }

    private void ClearNote(Transform par)
    {
        // Destroy is deferred to the end of the frame, so childCount and child indices stay stable
        // during this loop.
        for (int i = 0; i < par.childCount; i++)
        {
            Destroy(par.GetChild(i).gameObject);
        }
    }

    private void CreateNote(List<MidiInfo> midiInfo, Transform par)
    {
        for (int i = 0; i < midiInfo.Count; i++)
        {
            // Notes are drawn at half scale and tinted black.
            Vector3 scale = Vector3.one / 2f;
            GameObject game = CloneGameObject(midiInfo[i].prefabPath, midiInfo[i].Position, scale, par);
            game.GetComponent<Image>().color = UnityEngine.Color.black;
            // A prefab whose height is not 18 takes its height from the MidiInfo and keeps its
            // width.
            if (game.GetComponent<RectTransform>().sizeDelta.y != 18)
            {
                Vector2 size = new Vector2(game.GetComponent<RectTransform>().sizeDelta.x, midiInfo[i].sizeDelta.y);
                game.GetComponent<RectTransform>().sizeDelta = size;
            }
            MusicProObject mobj = game.AddComponent<MusicProObject>();
            if (_Mode == EGameMode.AnimalMode)
            {
                // In Animal mode, each score note gets NotRecord before Init.
                mobj.NotRecord();
            }
            mobj.Init(game.transform, midiInfo[i]);
            // Every drawn score note is collected in List_AllProObj, which CreatProABPractice
            // empties before a rebuild.
            AboutMidi.List_AllProObj.Add(mobj);
        }
    }
    private void CreateRest(List<RestInfo> restInfo, Transform par)
    {
        for (int i = 0; i < restInfo.Count; i++)
        {
            Vector3 scale = Vector3.one / 2f;
            CloneGameObject(restInfo[i].prefabPath, restInfo[i].position, scale, par);
        }
    }

    private void CreateBarLine(BarMidiInfo info, SortLine lineInfo, Transform par)
    {
        // A barLine of -1 means the bar has no line to draw.
        if (info.barLine == -1)
            return;
        Vector3 pos;
        pos = new Vector3();
        // barLine is scaled by the line ratio from the bar start. With disPlayBarX 100, barLine 40
        // and lineRatio 1.5, x is 160.
        pos.x = lineInfo.disPlayBarX + info.barLine * lineInfo.lineRatio;
        pos.y = lineInfo.lineY;
        pos.z = 0;
        string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/barLine";
        Vector3 scale = Vector3.one / 2f;
        CloneGameObject(path, pos, scale, par);
    }
    private void CreateLine(List<LineInfo> info, Transform par)
    {
        if (info.Count > 0)
        {
            for (int i = 0; i < info.Count; i++)
            {
                object prefab = Resources.Load(info[i].linepath, typeof(GameObject));
                GameObject noteobj = Instantiate((GameObject)prefab);
                noteobj.transform.SetParent(par);
                noteobj.transform.localPosition = info[i].pos;
                // The left and right beam end pieces keep full scale, and every other line piece
                // is halved.
                if (info[i].linepath != Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/left" && info[i].linepath != Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/right")
                {
                    noteobj.transform.localScale = Vector3.one / 2f;
                }
                else
                {
                    noteobj.transform.localScale = Vector3.one;
                }

                // Width becomes the real width plus 2, and height becomes the prefab height plus
                // 3.
                float y = noteobj.GetComponent<RectTransform>().sizeDelta.y + 3;
                noteobj.GetComponent<RectTransform>().sizeDelta = new Vector2(info[i].realWidth + 2f, y);
            }
        }
    }
    private void CreateLegatoLine(BeatMidiInfo beatMidiInfo, SortLine lineInfo, Transform par)
    {
        if (beatMidiInfo.legatoLineInfo.Count > 0)
        {
            // Only the first legato entry of a beat is drawn. Its digit prefab sits at one of two
            // fixed x offsets, depending on whether basicPos.y is below zero.
            LegatoLineInfo legatoInfo = beatMidiInfo.legatoLineInfo[0];
            Vector3 pos;
            pos = new Vector3();
            if (legatoInfo.basicPos.y < 0)
            {
                pos.x = beatMidiInfo.Pos.x + legatoInfo.basicPos.x * lineInfo.lineRatio + 20.238096f;
            }
            else
            {
                pos.x = beatMidiInfo.Pos.x + legatoInfo.basicPos.x * lineInfo.lineRatio + 28.333334f;
            }

            // Lifted 5 above the line plus the legato's own y offset.
            pos.y = lineInfo.lineY + legatoInfo.basicPos.y + 5f;
            pos.z = 0;
            string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/number/" + legatoInfo.legatoDigit;
            CloneGameObject(path, pos, new Vector3(0.5f, 0.5f, 1), par);
        }
    }

    private void CreateNumber(string number, Vector3 pos, Vector3 scale, Transform par)
    {
        string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/number";
        var number_obj = CloneGameObject(path, pos, scale, par);
        // The prefab must carry a Text component, which receives the label.
        number_obj.GetComponent<Text>().text = number;
    }

    private void CreatePatInfo(int unitPat, int unitNumber, Vector3 pos, Transform par)
    {
        string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/number/";
        string unitPatPath = path + unitPat;
        string unitNumberPath = path + unitNumber;

        // The two time-signature digits share x: unitPat goes 16 below pos and unitNumber 16
        // above. With pos.y 200, they sit at 184 and 216.
        Vector3 pos1 = new Vector3(pos.x, pos.y - 16, 0);
        Vector3 pos2 = new Vector3(pos.x, pos.y + 16, 0);

        CloneGameObject(unitPatPath, pos1, Vector3.one / 2f, par);
        CloneGameObject(unitNumberPath, pos2, Vector3.one / 2f, par);

    }
    private void CreateEndNote(SortLine lineInfo, Transform par)
    {
        string path = Singleton<MusicScoreAnalysis>.Instance.resPath + "note/other/end";
        // In Animal mode the end mark is placed at y 0, ignoring lineY; elsewhere it sits on the
        // line. It is always 10 left of the line end, at z 1.
        if (_Mode == EGameMode.AnimalMode)
        {
            CloneGameObject(path, new Vector3(lineInfo.lineXEndPos - 10f, 0, 1), Vector3.one, par);
        }
        else
        {
            CloneGameObject(path, new Vector3(lineInfo.lineXEndPos - 10f, lineInfo.lineY, 1), Vector3.one, par);
        }
    }

    /// <summary>
    /// Loads the prefab from Resources on every call and logs the path. It parents first, then sets
    /// local scale and position, so both are relative to par.
    /// </summary>
    private GameObject CloneGameObject(string path, Vector3 pos, Vector3 scale, Transform par)
    {
        Debug.Log(path);
        object obj = Resources.Load(path, typeof(GameObject));
        GameObject noteobj = Instantiate((GameObject)obj);
        noteobj.transform.SetParent(par);
        noteobj.transform.localScale = scale;
        noteobj.transform.localPosition = pos;
        return noteobj;
    }

    private void MyPingPongY(float from, float to, float moveTime, int moveCount)
    {
        // Each leg tweens to "to", and on completion calls itself with the ends swapped. Called
        // with moveCount 0, it goes up (count 1), then back down (count 2), and the third call
        // does nothing.
        if (moveCount < 2)
        {
            moveCount += 1;
            MoveCursor.DOLocalMoveY(to, moveTime).SetEase(Ease.Linear).OnComplete(() =>
            {
                MyPingPongY(to, from, moveTime, moveCount);
            });
        }
    }

    private void XMove(float from, float to, float moveTime)
    {
        // Linear tween of the cursor's local x; the from argument is not read.
        MoveCursor.DOLocalMoveX(to, moveTime).SetEase(Ease.Linear);
    }

    #region 音乐手谱更新
    private void CursorBeginMove()
    {
        // Handles at most one mark per call. When playback reaches the mark's time, NowLineChange
        // acts on it and advances cursor_now. The second argument is 4 for Pro and 2 for Animal,
        // the number of lines on screen.
        if (cursor_now <= cursor_info.Count - 1)
        {
            if (MidiPlayer.GetInstance().CurrentTime >= cursor_info[cursor_now].time)
            {
                if (_Mode == EGameMode.ProMode)
                {
                    NowLineChange(cursor_info[cursor_now], 4);
                }
                else if (_Mode == EGameMode.AnimalMode)
                {
                    NowLineChange(cursor_info[cursor_now], 2);
                }
            }
        }
    }
    private void NowLineChange(MarkInfo objInfo, int number)
    {
        // Rows are refilled only when the score has more lines than fit on screen. A line change
        // is a mark whose lineIndex differs from the previous mark's.
        if (midiInfoList.Count > number)
        {
            if (_Mode == EGameMode.ProMode)
            {
                if (cursor_now > 0 && cursor_info[cursor_now - 1].lineIndex != cursor_info[cursor_now].lineIndex)
                {
                    Debug.LogError("CurrentTime" + MidiPlayer.GetInstance().CurrentTime + "       ======" + cursor_info[cursor_now].time);
                    nowLine++;
                    // In Pro mode, MusicUpdate runs 2 s after nowLine advances and refills the row
                    // the cursor has left.
                    Invoke("MusicUpdate", 2);
                }
            }
            else if (_Mode == EGameMode.AnimalMode)
            {
                if (cursor_now > 0 && cursor_info[cursor_now - 1].lineIndex != cursor_info[cursor_now].lineIndex)
                {
                    // Animal mode slides out the row just finished over 1.5 s: the upper row to
                    // (-1200, -150) when nowLine is odd, the lower row to (1200, -150) when even.
                    // MusicAniUpdate then redraws that row.
                    if (nowLine % 2 == 1 && nowLine < midiInfoList.Count - 1)
                    {
                        for (int i = 0; i < noteUp.childCount; i++)
                        {
                            noteUp.GetChild(i).DOLocalMove(new Vector3(-1200, -150, 0), 1.5f).SetEase(Ease.Linear);
                        }
                    }
                    else if (nowLine % 2 == 0 && nowLine < midiInfoList.Count)
                    {
                        for (int i = 0; i < noteDown.childCount; i++)
                        {
                            noteDown.GetChild(i).DOLocalMove(new Vector3(1200, -150, 0), 1.5f).SetEase(Ease.Linear);
                        }
                    }
                    nowLine++;
                    Invoke("MusicAniUpdate", 1.5f);
                }
            }
        }
        // The cursor snaps to the mark even when no tween follows.
        MoveCursor.localPosition = cursor_info[cursor_now].pos;
        if (Singleton<GameManager>.Instance.voiceSetInfo.cursorSet == 1)
        {
            if (cursor_now < cursor_info.Count - 1)
            {
                // With cursorSet 1, the cursor glides to the next mark. t is the gap in seconds:
                // marks at 2000 and 2500 ms give t = 0.5, two bounce legs of 0.24 s, and a 0.5 s x
                // tween.
                double t = (cursor_info[cursor_now + 1].time - cursor_info[cursor_now].time) / 1000d;
                float posX = cursor_info[cursor_now + 1].pos.x;
                // When the next mark is on another line, the cursor runs to this line's end
                // instead, 0.05 s sooner. Pro mode always does this; Animal mode does it only when
                // the next lineIndex is odd.
                if (cursor_info[cursor_now + 1].lineIndex != cursor_info[cursor_now].lineIndex)
                {
                    if (_Mode == EGameMode.AnimalMode)
                    {
                        if (cursor_info[cursor_now + 1].lineIndex % 2 == 1)
                        {
                            posX = cursor_info[cursor_now].xEndPosition;
                            t = t - 0.05f;
                        }
                    }
                    else
                    {
                        posX = cursor_info[cursor_now].xEndPosition;
                        t = t - 0.05f;
                    }
                }
                // Cancels the previous glide and bounce, so the new tweens don't fight over the
                // position.
                MoveCursor.DOKill(false);
                MyPingPongY(MoveCursor.localPosition.y, MoveCursor.localPosition.y + 30, (float)t / 2 - 0.01f, 0);
                XMove(MoveCursor.localPosition.x, posX, (float)t);
            }
        }

        cursor_now += 1;
    }

    private void MusicUpdate()
    {
        if (nowLine % 4 == 3)
        {
            CloneNote(nowLine + 2, nowLine + 3, noteUp);
        }
        else if (nowLine % 4 == 1)
        {
            CloneNote(nowLine + 2, nowLine + 3, noteDown);
        }
    }
    private void MusicAniUpdate()
    {
        if (nowLine % 2 == 1)
        {
            CloneNote(nowLine + 1, nowLine + 1, noteDown);
        }
        else if (nowLine % 2 == 0)
        {
            CloneNote(nowLine + 1, nowLine + 1, noteUp);
        }
    }
    #endregion


    #region AB反复纠节应创建的水果为AB之间内容
    /// <summary>
    /// 乐谱A与B段之间纠节复现
    /// </summary>
    /// <param name="beginBar"></param>
    /// <param name="endBar"></param>
    /// <param name="gameMode"></param>
    public void CreatProABPractice(int beginBar, int endBar, EGameMode gameMode)
    {
        // Only Animal mode counts the repeat. Both rows and List_AllProObj are emptied before
        // rebuilding. CirculateProAB must run before InitDrumData, because it replaces
        // midiInfoList.
        if (Singleton<MusicGameManager>.Instance.MGMode == EGameMode.AnimalMode)
        {
            AboutMidi.ABDan_Count++;
        }
        Debug.LogError("ABDan_Count===" + AboutMidi.ABDan_Count);
        GameInterface.GetInstance().SetSomething();
        ClearNote(noteUp);
        ClearNote(noteDown);
        AboutMidi.List_AllProObj.Clear();
        CirculateProAB(beginBar, endBar);
        InitDrumData();
    }
    /// <summary>
    /// 处理乐谱AB段数据
    /// </summary>
    /// <param name="beginBar"></param>
    /// <param name="endBar"></param>
    private void CirculateProAB(int beginBar, int endBar)
    {
        // Rebuilds the lines for bars beginBar to endBar with the mode's positions; other modes
        // leave the list empty.
        midiInfoList.Clear();
        List<BarMidiInfo> barInfo = Singleton<MusicScoreAnalysis>.Instance.GetBarInfo(beginBar, endBar);
        switch (_Mode)
        {
            case EGameMode.ProMode:
                {
                    midiInfoList = Singleton<MusicScoreAnalysis>.Instance.CalculateLineMidiInfo(barInfo, MidiPos.YPositionPro, MidiPos.XStartPositionPro, MidiPos.XEndPositionPro);
                    break;
                }
            case EGameMode.AnimalMode:
                {
                    midiInfoList = Singleton<MusicScoreAnalysis>.Instance.CalculateLineMidiInfo(barInfo, MidiPos.YPositionAni, MidiPos.XStartPositionAni, MidiPos.XEndPositionAni);
                    break;
                }
        }
        // cursor_info is re-read after the recalculation, and the cursor restarts at the first
        // mark, which must exist.
        cursor_info = Singleton<MusicScoreAnalysis>.Instance.markInfo;
        cursor_now = 0;
        nowLine = 1;
        MoveCursor.DOKill(false);
        MoveCursor.localPosition = cursor_info[cursor_now].pos;
    }
    private void InitDrumData()
    {
        // Same row layout as GameInit, branching on MusicGameManager's mode rather than _Mode.
        if (Singleton<MusicGameManager>.Instance.MGMode == EGameMode.AnimalMode)
        {
            if (midiInfoList.Count < 2)
            {
                CloneNote(1, 1, noteUp);
            }
            else
            {
                CloneNote(1, 1, noteUp);
                CloneNote(2, 2, noteDown);
            }
        }
        else
        {
            if (midiInfoList.Count < 3)
            {
                //一行
                CloneNote(1, midiInfoList.Count, noteUp);
            }
            else if (midiInfoList.Count < 5)
            {
                //两行
                CloneNote(1, 2, noteUp);
                CloneNote(3, midiInfoList.Count, noteDown);
            }
            else
            {
                CloneNote(1, 2, noteUp);
                CloneNote(3, 4, noteDown);
            }
        }
    }
    #endregion
    private void FixedUpdate()
    {
        // Does nothing until MIDI is playing and past 200 ms.
        if (AboutMidi.Midi_State == EMidiState.Play)
        {
            if (MidiPlayer.GetInstance().CurrentTime > 200)
            {
                //AB反复情况
                if (Singleton<GameManager>.Instance.isAB)
                {
                    // Once playback is more than 1000 ms past the AB end, the section is rebuilt.
                    // Pro rebuilds only the score, Fruit and Hand only call GameInterface, and
                    // Animal does both.
                    if (MidiPlayer.GetInstance().CurrentTime > ResPath.ABEndTime + 1000)
                    {
                        //播放延迟1s后调用
                        switch (_Mode)
                        {
                            case EGameMode.FruitMode:
                                {
                                    GameInterface.GetInstance().CreatABPractice();
                                    break;
                                }
                            case EGameMode.AnimalMode:
                                {
                                    CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.AnimalMode);
                                    GameInterface.GetInstance().CreatABPractice();
                                    break;
                                }
                            case EGameMode.ProMode:
                                {
                                    CreatProABPractice(ResPath.ABStart, ResPath.ABEnd, EGameMode.ProMode);
                                    break;
                                }
                            case EGameMode.HandMode:
                                {
                                    GameInterface.GetInstance().CreatABPractice();
                                    break;
                                }
                        }
                    }
                    else
                    {
                        switch (_Mode)
                        {
                            case EGameMode.FruitMode:
                                {
                                    // Inside the AB section, the AB-only object lists are revealed
                                    // instead of the whole-song lists.
                                    ShowTimeFruits(AboutMidi.List_ABDanMidiObj, AboutMidi.List_ABDanBarLineObj);
                                    break;
                                }
                            case EGameMode.AnimalMode:
                                {
                                    ShowTimeFruits(AboutMidi.List_ABDanMidiObj, AboutMidi.List_ABDanBarLineObj);
                                    CursorBeginMove();
                                    break;
                                }
                            case EGameMode.ProMode:
                                {
                                    CursorBeginMove();
                                    break;
                                }
                            case EGameMode.HandMode:
                                {
                                    ShowTimeFruits(AboutMidi.List_ABDanMidiObj, AboutMidi.List_ABDanBarLineObj);
                                    break;
                                }
                        }
                    }
                }
                //整首playwo
                else
                {
                    switch (_Mode)
                    {
                        case EGameMode.FruitMode:
                            {
                                ShowTimeFruits(AboutMidi.List_AllMidiObj, AboutMidi.List_AllBarLineObj);
                                break;
                            }
                        case EGameMode.AnimalMode:
                            {
                                ShowTimeFruits(AboutMidi.List_AllMidiObj, AboutMidi.List_AllBarLineObj);
                                CursorBeginMove();
                                break;
                            }
                        case EGameMode.ProMode:
                            {
                                CursorBeginMove();
                                break;
                            }
                        case EGameMode.HandMode:
                            {
                                ShowTimeFruits(AboutMidi.List_AllMidiObj, AboutMidi.List_AllBarLineObj);
                                break;
                            }
                    }
                }
            }
        }
    }
    private void Update()
    {
        // Both flags are cleared first, so this start-up block runs once each time the scene and
        // audio become ready.
        if (AboutMidi.isReadyBegin_Midi && AboutMidi.isReady_Audio)
        {
            AboutMidi.isReadyBegin_Midi = false;
            AboutMidi.isReady_Audio = false;
            switch (_Mode)
            {
                case EGameMode.FruitMode:
                    MsgDispatcher.SendEvent(this, WindowName.FruitGameWindow, "CloseLoading");
                    break;
                case EGameMode.AnimalMode:
                    MsgDispatcher.SendEvent(this, WindowName.AnimalGameWindow, "CloseLoading");
                    break;
                case EGameMode.ProMode:
                    MsgDispatcher.SendEvent(this, WindowName.ProGameWindow, "CloseLoading");
                    break;
                case EGameMode.HandMode:
                    MsgDispatcher.SendEvent(this, WindowName.HandGameWindow, "CloseLoading");
                    break;
            }
            // Playback starts after the mode's window is told to close its loading screen.
            GameInterface.GetInstance().PlayMidiAndAudio();
            if (Singleton<GameManager>.Instance.isFocus && Singleton<GameManager>.Instance.isLogin && Singleton<GameManager>.Instance.isSendHeart)
            {
                GameInterface.GetInstance().OnBackGround();
            }
            // With isOneMore, playback pauses at once, and SendPrepare runs 0.5 s later.
            if (Singleton<GameManager>.Instance.isOneMore)
            {
                GameInterface.GetInstance().PauseMidi();
                GameInterface.GetInstance().DelayDo(() =>
                {
                    SendPrepare();
                }, 0.5f);
            }
        }
        #region USB断开
        // Scaled deltaTime stops advancing while timeScale is 0. Otherwise, the Android MIDI
        // device is reopened every 5 s.
        deviceCheckTime += Time.deltaTime;
        if (deviceCheckTime > 5)
        {
            deviceCheckTime = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidInterface.GetInstance().OpenMidiDevice();
            }
        }
        #endregion
    }

    #region 发送prepare状态
    private void SendPrepare()
    {
        // prepareOk is sent only if playback is still paused when the delayed call fires.
        if (AboutMidi.Midi_State == EMidiState.Pause)
        {
            SocketUnity.GetInstance().SendMsg(SendMgsEnum.prepareOk, Singleton<GameManager>.Instance.socketClassInfo);
        }
    }
    #endregion
    GameObject tempLight;
    int tempCount;
    /// <summary>
    /// Seconds since the last device poll; Update resets it to 0 after passing 5.
    /// </summary>
    float deviceCheckTime;
}
