/*
 * Shows the end-of-song result screen for the class mode. When enabled, it stops MIDI playback and
 * grades the run into a level that decides how many stars animate. It then rolls random digits on
 * every score counter for two seconds before settling on the real counts from AboutMidi. Init
 * caches the digit Image groups once in Awake, and CheckCombo picks, on each enable, whether each
 * combo counter uses its one-digit or two-digit slot group; Update and Exit then write into that
 * group. NormalEndGame is reached through the dispatcher event registered in Awake and fills the
 * Rank panel with one row per student plus a teacher row. Disabling the window zeroes the
 * counters, stops the stars, resets the MIDI state and destroys the rank rows, so the next showing
 * starts clean.
 */
using System.Collections.Generic;

using LitJson;

using UnityEngine;
using UnityEngine.UI;


using UnityMidi;

/// <summary>
/// Awake, OnEnable, Start, Update and OnDisable are Unity messages, so apart from the NormalEndGame
/// callback everything here runs from the window's activation cycle.
/// </summary>
public class OneMoreEndWindow : BaseUIWindow
{
    private GameObject back;
    /// <summary>
    /// Parent for the instantiated score rows that NormalEndGame adds; Exit destroys its children
    /// when the window is disabled.
    /// </summary>
    private GameObject rank;

    /// <summary>
    /// Each total counter holds four Images in the order Init adds them, and
    /// MacroMethod.SetSpriteNumber writes a whole number into such a group using the GameOverNumber
    /// sprites.
    /// </summary>
    private List<Image> MaxCombo = new List<Image>();
    private List<Image> Number_Perfect = new List<Image>();
    private List<Image> Number_Miss = new List<Image>();
    private List<Image> Number_Totle = new List<Image>();
    private List<Image> Number_OverGet = new List<Image>();
    /// <summary>
    /// Alternative slot groups per combo tier: each single-count list holds one Image and each
    /// ten-count list holds two. CheckCombo leaves only one group of each pair visible.
    /// </summary>
    private List<Image> Combo100_SingleCount = new List<Image>();
    private List<Image> Combo100_TenCount = new List<Image>();
    private List<Image> Combo200_SingleCount = new List<Image>();
    private List<Image> Combo200_TenCount = new List<Image>();
    private List<Image> Combo300_SingleCount = new List<Image>();
    private List<Image> Combo300_TenCount = new List<Image>();

    /// <summary>
    /// These point at whichever single- or ten-count list CheckCombo chose, so Update and Exit
    /// write into the visible slots. They are reassigned rather than filled, and the empty lists
    /// created here are replaced in Awake before any use.
    /// </summary>
    private List<Image> Combo100 = new List<Image>();
    private List<Image> Combo200 = new List<Image>();
    private List<Image> Combo300 = new List<Image>();

    /// <summary>
    /// Exclusive upper bounds for the combo rolls, 9 for one slot and 99 for two, set by
    /// CheckCombo.
    /// </summary>
    private int rollMax100;
    private int rollMax200;
    private int rollMax300;

    /// <summary>
    /// Seconds elapsed in the digit roll, compared against all_time_numberAnime so the roll lasts
    /// two seconds. OnEnable resets it together with isScoreAnimeOver, so every showing rolls
    /// again.
    /// </summary>
    private float cur_time_numberAnime;
    private int all_time_numberAnime = 2;
    private bool isScoreAnimeOver;

    /// <summary>
    /// Init runs first because it assigns back, which the 1080 ratio shift below moves, and rank,
    /// which NormalEndGame fills.
    /// </summary>
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        Init();

        MsgDispatcher.RegisterEvent(this, WindowName.OneMoreEndWindow, "NormalEndGame", NormalEndGame);

        // On the 1080 screen ratio the back button is offset by WindowManager.pos1080. Awake runs
        // once per instance, so the offset is applied only once.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        // Stops any MIDI still sounding before the game-over clip starts.
        AboutMidi.Midi_State = EMidiState.Stop;
        MidiPlayer.GetInstance().StopPlayMidi();
        if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open)
        {
            transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/GameOverBg");
            transform.GetComponent<AudioSource>().Play();
        }
        // Binds each of the five star Images to its animation, OverStar1 plus the index, before
        // JudgeFruitModeLevel starts playing the first one.
        for (int i = 0; i < 5; i++)
        {
            Image star = transform.Find("Star/" + i + "/Anim").GetComponent<Image>();
            BaseAnimation anim = AnimationManager.GetInstance().GetAnimationByName(AnimationName.OverStar1 + i);
            anim.InitImage(star);
        }

        JudgeFruitModeLevel();

        // Time.deltaTime is scaled by timeScale, so resetting it to 1 keeps the two-second roll in
        // Update advancing even if gameplay left time paused or scaled.
        Time.timeScale = 1;

        cur_time_numberAnime = 0;
        isScoreAnimeOver = false;
        // Runs before Update's first frame, so the rolls already use the right rollMax bounds and
        // slot lists.
        CheckCombo();
    }

    void Start()
    {
        // Releasing the back button sets tipStyle to exit before opening the tip window, because
        // OneMoreTipWindow reads tipStyle in its OnEnable and then shows Btn instead of Know.
        EventTriggerListener.Get(back).SetScaleChange(false).onUp = delegate (GameObject go)
        {
            Singleton<GameManager>.Instance.tipStyle = TipStyle.exit;
            OpenUIWindow(WindowName.OneMoreTipWindow.ToString());
        };
    }

    void Update()
    {
        // After the real values are written, Update does nothing until OnEnable clears
        // isScoreAnimeOver.
        if (!isScoreAnimeOver)
        {
            cur_time_numberAnime += Time.deltaTime;
            if (cur_time_numberAnime < all_time_numberAnime)
            {
                // Every frame during the roll writes fresh random values. Random.Range with int
                // arguments excludes the upper bound, so the four-slot counters show 0 to 9998.
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                // Combo rolls are limited to 8 or 98 by rollMax100..rollMax300, so they stay
                // within the one or two digit slots currently shown.
                MacroMethod.SetSpriteNumber(Random.Range(0, rollMax100), Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, rollMax200), Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, rollMax300), Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            }
            else
            {
                // The real values are written once, on the first frame at or after two seconds.
                // Number_Totle gets the note count, Number_OverGet the score, and each combo list
                // its tier count.
                isScoreAnimeOver = true;
                Debug.Log(AboutMidi.List_MidiData.Count);
                MacroMethod.SetSpriteNumber(AboutMidi.List_MidiData.Count, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.Game_GetScore, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.Max_Combo, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.ComboCount_100, Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.ComboCount_200, Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.ComboCount_300, Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.GameOve_PerfectCount, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.GameOve_MissCount, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            }
        }
    }

    /// <summary>
    /// Looks up every digit Image by a fixed child path under Score. If a path is absent, Find
    /// returns null and the GetComponent call on it throws, so the prefab hierarchy must match
    /// these names. The order of the Add calls is the order SetSpriteNumber receives.
    /// </summary>
    void Init()
    {
        Image maxCombo_K = transform.Find("Score/MaxCombo/K").GetComponent<Image>();
        Image maxCombo_H = transform.Find("Score/MaxCombo/H").GetComponent<Image>();
        Image maxCombo_D = transform.Find("Score/MaxCombo/D").GetComponent<Image>();
        Image maxCombo_S = transform.Find("Score/MaxCombo/S").GetComponent<Image>();
        MaxCombo.Add(maxCombo_K);
        MaxCombo.Add(maxCombo_H);
        MaxCombo.Add(maxCombo_D);
        MaxCombo.Add(maxCombo_S);

        Image perfect_K = transform.Find("Score/Perfect/K").GetComponent<Image>();
        Image perfect_H = transform.Find("Score/Perfect/H").GetComponent<Image>();
        Image perfect_D = transform.Find("Score/Perfect/D").GetComponent<Image>();
        Image perfect_S = transform.Find("Score/Perfect/S").GetComponent<Image>();
        Number_Perfect.Add(perfect_K);
        Number_Perfect.Add(perfect_H);
        Number_Perfect.Add(perfect_D);
        Number_Perfect.Add(perfect_S);

        Image miss_K = transform.Find("Score/Miss/K").GetComponent<Image>();
        Image miss_H = transform.Find("Score/Miss/H").GetComponent<Image>();
        Image miss_D = transform.Find("Score/Miss/D").GetComponent<Image>();
        Image miss_S = transform.Find("Score/Miss/S").GetComponent<Image>();
        Number_Miss.Add(miss_K);
        Number_Miss.Add(miss_H);
        Number_Miss.Add(miss_D);
        Number_Miss.Add(miss_S);

        Image totle_K = transform.Find("Score/Totle/K").GetComponent<Image>();
        Image totle_H = transform.Find("Score/Totle/H").GetComponent<Image>();
        Image totle_D = transform.Find("Score/Totle/D").GetComponent<Image>();
        Image totle_S = transform.Find("Score/Totle/S").GetComponent<Image>();
        Number_Totle.Add(totle_K);
        Number_Totle.Add(totle_H);
        Number_Totle.Add(totle_D);
        Number_Totle.Add(totle_S);

        Image num_OverGet_K = transform.Find("Score/Over/K").GetComponent<Image>();
        Image num_OverGet_H = transform.Find("Score/Over/H").GetComponent<Image>();
        Image num_OverGet_D = transform.Find("Score/Over/D").GetComponent<Image>();
        Image num_OverGet_S = transform.Find("Score/Over/S").GetComponent<Image>();
        Number_OverGet.Add(num_OverGet_K);
        Number_OverGet.Add(num_OverGet_H);
        Number_OverGet.Add(num_OverGet_D);
        Number_OverGet.Add(num_OverGet_S);

        // Each tier has its one-digit slot under ComboCount/1 and its two-digit slots under
        // ComboCount/2.
        Image Single_100_S = transform.Find("Score/ComboCount/1/100/S").GetComponent<Image>();
        Combo100_SingleCount.Add(Single_100_S);

        Image Ten_100_D = transform.Find("Score/ComboCount/2/100/D").GetComponent<Image>();
        Image Ten_100_S = transform.Find("Score/ComboCount/2/100/S").GetComponent<Image>();
        Combo100_TenCount.Add(Ten_100_D);
        Combo100_TenCount.Add(Ten_100_S);

        Image Single_200_S = transform.Find("Score/ComboCount/1/200/S").GetComponent<Image>();
        Combo200_SingleCount.Add(Single_200_S);

        Image Ten_200_D = transform.Find("Score/ComboCount/2/200/D").GetComponent<Image>();
        Image Ten_200_S = transform.Find("Score/ComboCount/2/200/S").GetComponent<Image>();
        Combo200_TenCount.Add(Ten_200_D);
        Combo200_TenCount.Add(Ten_200_S);

        Image Single_300_S = transform.Find("Score/ComboCount/1/300/S").GetComponent<Image>();
        Combo300_SingleCount.Add(Single_300_S);

        Image Ten_300_D = transform.Find("Score/ComboCount/2/300/D").GetComponent<Image>();
        Image Ten_300_S = transform.Find("Score/ComboCount/2/300/S").GetComponent<Image>();
        Combo300_TenCount.Add(Ten_300_D);
        Combo300_TenCount.Add(Ten_300_S);

        back = transform.Find("Back").gameObject;
        rank = transform.Find("Rank").gameObject;

        // Chooses the combo layout from the counts present at Awake; OnEnable chooses it again for
        // each later result.
        CheckCombo();
    }

    /// <summary>
    /// Hides all six slot groups, then shows the ten-count group for each tier whose count exceeds
    /// 9 and the single group otherwise, and sets the roll bound to match. For example,
    /// ComboCount_100 = 12 selects Combo100_TenCount with two Images, so rollMax100 becomes 99,
    /// while a count of 9 keeps the single slot and a bound of 9.
    /// </summary>
    private void CheckCombo()
    {
        HideSomething(Combo100_SingleCount);
        HideSomething(Combo100_TenCount);
        HideSomething(Combo200_SingleCount);
        HideSomething(Combo200_TenCount);
        HideSomething(Combo300_SingleCount);
        HideSomething(Combo300_TenCount);

        Combo100 = AboutMidi.ComboCount_100 > 9 ? Combo100_TenCount : Combo100_SingleCount;
        for (int i = 0; i < Combo100.Count; i++)
        {
            Combo100[i].gameObject.Show();
        }
        Combo200 = AboutMidi.ComboCount_200 > 9 ? Combo200_TenCount : Combo200_SingleCount;
        for (int i = 0; i < Combo200.Count; i++)
        {
            Combo200[i].gameObject.Show();
        }
        Combo300 = AboutMidi.ComboCount_300 > 9 ? Combo300_TenCount : Combo300_SingleCount;
        for (int i = 0; i < Combo300.Count; i++)
        {
            Combo300[i].gameObject.Show();
        }
        rollMax100 = Combo100.Count > 1 ? 99 : 9;
        rollMax200 = Combo200.Count > 1 ? 99 : 9;
        rollMax300 = Combo300.Count > 1 ? 99 : 9;
    }

    private void HideSomething(List<Image> image)
    {
        for (int j = 0; j < image.Count; j++)
        {
            image[j].gameObject.Hide();
        }
    }

    /// <summary>
    /// Grades score divided by note count into FruitMode_Level 0 to 4, using bounds 0.6, 0.8, 0.9
    /// and 0.95, then starts the star chain. For example, 45 of 50 notes gives 0.9, which is in the
    /// band above 0.8 and up to 0.9 inclusive, so the level is 2 and three stars play.
    /// </summary>
    private void JudgeFruitModeLevel()
    {
        // With no notes, the float division yields infinity for a positive score, which reaches
        // level 4. A score of 0 then gives NaN, which matches no branch and leaves the previous
        // level in place.
        float result = (float)AboutMidi.Game_GetScore / AboutMidi.List_MidiData.Count;

        if (result >= 0f && result <= 0.6f)
        {
            AboutMidi.FruitMode_Level = 0;
        }
        else if (result > 0.6f && result <= 0.8f)
        {
            AboutMidi.FruitMode_Level = 1;
        }
        else if (result > 0.8f && result <= 0.9f)
        {
            AboutMidi.FruitMode_Level = 2;
        }
        else if (result > 0.9f && result < 0.95f)
        {
            AboutMidi.FruitMode_Level = 3;
        }
        else if (result >= 0.95f)
        {
            AboutMidi.FruitMode_Level = 4;
        }

        OverStarAnime(0);
    }

    /// <summary>
    /// Plays star n's animation. At the playing event registered with 8, it shows that star's Full
    /// image and, with sound effects on, plays StarOver at half volume. On completion it recurses
    /// with n + 1 while n is below FruitMode_Level, so stars 0 through the level play in sequence:
    /// level 0 gives one star, level 4 all five.
    /// </summary>
    private void OverStarAnime(int n)
    {
        AnimationManager.GetInstance().GetAnimationByName(AnimationName.OverStar1 + n).SetPlayingEvent(8, delegate ()
        {
            transform.Find("Star/" + n + "/Anim/Full").gameObject.Show();
            if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open)
            {
                transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/StarOver");
                transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().volume = 0.5f;
                transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().Play();
            }
        }).SetOnComplete(delegate ()
        {
            if (n < AboutMidi.FruitMode_Level)
            {
                n++;
                OverStarAnime(n);
            }
        }).AnimationPlay();
    }


    /// <summary>
    /// Builds the ranking from GameManager.studentClassScore and changes that shared list in place.
    /// The entry with type 1 is taken out as the teacher, the rest are sorted by descending score
    /// with one row each under rank, and the teacher row is appended last with the teacher sprite.
    /// Nothing is built when the list is empty.
    /// </summary>
    public void NormalEndGame(object[] obj)
    {
        var listStudentClass = Singleton<GameManager>.Instance.studentClassScore;
        StudentClassScore teacherInfo = null;
        // Selects the sprite Image/OneMore/ plus the level. It rises only when the next score is
        // strictly lower, so ties share a rank: scores 90, 90, 80 get ranks 1, 1, 2.
        int level = 1;
        if (listStudentClass.Count > 0)
        {
            for (int i = 0; i < listStudentClass.Count; i++)
            {
                if (listStudentClass[i].type == 1)
                {
                    teacherInfo = listStudentClass[i];
                    listStudentClass.Remove(listStudentClass[i]);
                }
            }

            // Negating CompareTo reverses the natural order, putting the highest score first.
            listStudentClass.Sort(delegate(StudentClassScore x, StudentClassScore y){
                return -x.score.CompareTo(y.score);
            });

            Debug.LogError("count===" + listStudentClass.Count);
            for (int i = 0; i < listStudentClass.Count; i++)
            {
                GameObject student = Resources.Load<GameObject>("PrefabData/oneMoreStudentData");
                GameObject item = GameObject.Instantiate(student, rank.transform);
                // The row's GameObject is named after its score.
                item.name = listStudentClass[i].score.ToString();
                item.transform.Find("name").GetComponent<Text>().text = listStudentClass[i].name;
                MacroMethod.CheckNameCount(item.transform.Find("name").GetComponent<Text>(), listStudentClass[i].name);
                item.transform.Find("score").GetComponent<Text>().text = listStudentClass[i].score.ToString();
                item.transform.Find("rank").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/OneMore/" + level);
                // The comparison with the following entry happens after this row is built, so the
                // increment affects the next row. The bound check keeps i + 1 inside the list.
                if (listStudentClass.Count > 1 && i < listStudentClass.Count - 1)
                {
                    if (listStudentClass[i].score > listStudentClass[i + 1].score)
                    {
                        level++;
                    }
                }
            }
            if (teacherInfo != null)
            {
                GameObject teacher = Resources.Load<GameObject>("PrefabData/oneMoreStudentData");
                GameObject item = GameObject.Instantiate(teacher, rank.transform);
                item.transform.Find("name").GetComponent<Text>().text = teacherInfo.name;
                item.transform.Find("score").GetComponent<Text>().text = "" + teacherInfo.score;
                Image image = item.transform.Find("rank").GetComponent<Image>();
                image.sprite = Resources.Load<Sprite>("Image/OneMore/teacher");
            }
        }
    }

    /// <summary>
    /// Runs Exit so the next enable starts from zeroed counters, hidden stars and an empty rank
    /// panel.
    /// </summary>
    void OnDisable()
    {
        Exit();
        Debug.LogError("123!");
    }

    private void Exit()
    {
        // Combo100 to Combo300 are the lists CheckCombo last chose, so only the slots that were
        // visible are zeroed.
        MacroMethod.SetSpriteNumber(0, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo100, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo200, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Combo300, Singleton<MusicGameManager>.Instance.GameOverNumber);
        for (int i = 0; i < 5; i++)
        {
            transform.Find("Star/" + i + "/Anim/Full").gameObject.Hide();
            AnimationManager.GetInstance().GetAnimationByName(AnimationName.OverStar1 + i).AnimationStop();
        }

        // Resets the MIDI result state once this screen is done with it; OnEnable reads that state
        // again on the next showing.
        AboutMidi.ReSet_MIDI();
        if (rank.transform.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount stays constant during
            // the loop and every row is removed.
            for (int i = 0; i < rank.transform.childCount; i++)
            {
                Destroy(rank.transform.GetChild(i).gameObject);
            }
        }
    }
}
