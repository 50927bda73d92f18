/*
 * Shows the result screen after a homework song is played. It animates five score counters and
 * plays star animations up to a level computed from the score ratio. It picks the background, tip
 * and button layout from the homework's and song's completion states. OnEnable sets this up and
 * restarts the counter animation that Update runs. OnDisable zeroes the counters, stops the stars
 * and resets the shared AboutMidi data. The buttons return to the song list, save and replay, or
 * move on to the next unfinished song found by CalculateNextSongIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
/// <summary>
/// 游戏结束
/// </summary>
public class HomeworkEndWindow : BaseUIWindow {
    private GameObject exit;//退出
    private GameObject again;//再来一遍
    private GameObject continues;//继续
    private Image bg;//背景图
    private Image tip;//提示
    /// <summary>
    /// Each of these five lists holds four digit images, added in Awake in K, H, D, S order, and
    /// SetSpriteNumber draws a number into it.
    /// </summary>
    private List<Image> MaxCombo = new List<Image>();//hit连击数字
    private List<Image> Number_Perfect = new List<Image>();//hit积分数字
    private List<Image> Number_Miss = new List<Image>();//miss积分数字
    private List<Image> Number_Totle = new List<Image>();//指示物数字
    private List<Image> Number_OverGet = new List<Image>();//得分类容数组
    /// <summary>
    /// 设置非提示要展示的
    /// </summary>
    /// <param name="isDisplay">布尔值</param>
    private void SetNoTipsThings(bool isDisplay = false) {
        if (GameInterface.GetInstance().state == 1) {
            bg.sprite = Resources.Load<Sprite>("Image/Homework/win");
        } else {
            bg.sprite = Resources.Load<Sprite>("Image/Homework/false");
        }

        tip.gameObject.Hide();
        if (isDisplay) {
            continues.Show();
            exit.transform.localPosition = new Vector3(-222, -336,0);
            again.transform.localPosition = new Vector3(0, -336,0);
        } else {
            continues.Hide();
            exit.transform.localPosition = new Vector3(-150, -336,0);
            again.transform.localPosition = new Vector3(150, -336,0);
        }
    }
    private void Awake() {
        //动画
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        exit = transform.Find("Exit").gameObject;
        again = transform.Find("Again").gameObject;
        continues = transform.Find("Continue").gameObject;
        bg = transform.Find("BG").GetComponent<Image>();
        tip = transform.Find("Tip").GetComponent<Image>();
        //hit连击数字
        Image maxCombo_K = transform.Find("Score/MaxCombo/K").GetComponent<Image>();
        Image maxCombo_H = transform.Find("Score/MaxCombo/H").GetComponent<Image>();
        Image maxCombo_D = transform.Find("Score/MaxCombo/D").GetComponent<Image>();
        Image maxCombo_S = transform.Find("Score/MaxCombo/S").GetComponent<Image>();
        MaxCombo.Add(maxCombo_K);
        MaxCombo.Add(maxCombo_H);
        MaxCombo.Add(maxCombo_D);
        MaxCombo.Add(maxCombo_S);
        //hit积分数字
        Image perfect_K = transform.Find("Score/Perfect/K").GetComponent<Image>();
        Image perfect_H = transform.Find("Score/Perfect/H").GetComponent<Image>();
        Image perfect_D = transform.Find("Score/Perfect/D").GetComponent<Image>();
        Image perfect_S = transform.Find("Score/Perfect/S").GetComponent<Image>();
        Number_Perfect.Add(perfect_K);
        Number_Perfect.Add(perfect_H);
        Number_Perfect.Add(perfect_D);
        Number_Perfect.Add(perfect_S);
        //miss积分数字
        Image miss_K = transform.Find("Score/Miss/K").GetComponent<Image>();
        Image miss_H = transform.Find("Score/Miss/H").GetComponent<Image>();
        Image miss_D = transform.Find("Score/Miss/D").GetComponent<Image>();
        Image miss_S = transform.Find("Score/Miss/S").GetComponent<Image>();
        Number_Miss.Add(miss_K);
        Number_Miss.Add(miss_H);
        Number_Miss.Add(miss_D);
        Number_Miss.Add(miss_S);
        //指示物积分数字
        Image totle_K = transform.Find("Score/Totle/K").GetComponent<Image>();
        Image totle_H = transform.Find("Score/Totle/H").GetComponent<Image>();
        Image totle_D = transform.Find("Score/Totle/D").GetComponent<Image>();
        Image totle_S = transform.Find("Score/Totle/S").GetComponent<Image>();
        Number_Totle.Add(totle_K);
        Number_Totle.Add(totle_H);
        Number_Totle.Add(totle_D);
        Number_Totle.Add(totle_S);
        //得分积分数字
        Image num_OverGet_K = transform.Find("Score/Over/K").GetComponent<Image>();
        Image num_OverGet_H = transform.Find("Score/Over/H").GetComponent<Image>();
        Image num_OverGet_D = transform.Find("Score/Over/D").GetComponent<Image>();
        Image num_OverGet_S = transform.Find("Score/Over/S").GetComponent<Image>();
        Number_OverGet.Add(num_OverGet_K);
        Number_OverGet.Add(num_OverGet_H);
        Number_OverGet.Add(num_OverGet_D);
        Number_OverGet.Add(num_OverGet_S);
    }
    private void OnEnable() {
        AboutMidi.Midi_State = EMidiState.Stop;
        //播放音效
        if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open) {
            transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/GameOverBg");
            transform.GetComponent<AudioSource>().Play();
        }
        //星星动画
        for (int i = 0; i < 5; i++) {
            Image img = transform.Find("Star/" + i + "/Anim").GetComponent<Image>();
            BaseAnimation bs = AnimationManager.GetInstance().GetAnimationByName(AnimationName.StarOver32 + i);
            bs.InitImage(img);
        }
		// isCompleted 1 gives the plain layout with no tip and no Continue; values other than 1
		// and 2 skip this block and leave background, tip and buttons as they were.
		if (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 1) {
            SetNoTipsThings();
        } else if (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 2) {
            // If the song was already finished before this run, Continue is offered only when this
            // run's isComplete is not 1.
            if (Singleton<GameManager>.Instance.praticeSong.isComplete == 1) {
                if (GameInterface.GetInstance().isComplete == 1) {
                    SetNoTipsThings();
                } else {
                    SetNoTipsThings(true);
                }
            } else {
                //显示提示
                tip.gameObject.Show();
                // If the song was unfinished and this run's isComplete is 1, both the song and the
                // whole homework are marked complete in GameManager, tip01 is shown and Continue
                // is hidden.
                if (GameInterface.GetInstance().isComplete == 1) {
                    Singleton<GameManager>.Instance.homeworkListInfo.isCompleted = 1;
                    tip.sprite = Resources.Load<Sprite>("Image/Homework/tip01");
                    bg.sprite = Resources.Load<Sprite>("Image/Homework/win");
                    Singleton<GameManager>.Instance.praticeSong.isComplete = 1;
                    continues.Hide();
                    exit.transform.localPosition = new Vector3(-150, -336, 0);
                    again.transform.localPosition = new Vector3(150, -336, 0);
                } else {
                    // State 1 without a full completion still marks the song complete and offers
                    // Continue with tip03; any other state shows tip02 and the false background,
                    // and the song stays unfinished.
                    if (GameInterface.GetInstance().state == 1) {
                        Singleton<GameManager>.Instance.praticeSong.isComplete = 1;
                        tip.sprite = Resources.Load<Sprite>("Image/Homework/tip03");
                        bg.sprite = Resources.Load<Sprite>("Image/Homework/win");
                        continues.Show();
                        exit.transform.localPosition = new Vector3(-222, -336, 0);
                        again.transform.localPosition = new Vector3(0, -336, 0);
                    } else {
                        continues.Hide();
                        tip.sprite = Resources.Load<Sprite>("Image/Homework/tip02");
                        bg.sprite = Resources.Load<Sprite>("Image/Homework/false");
                        exit.transform.localPosition = new Vector3(-150, -336, 0);
                        again.transform.localPosition = new Vector3(150, -336, 0);
                    }
                }
            }
        }

        JudgeFruitModeLevel();

        //时间恢复
        Time.timeScale = 1;
        // Resetting the timer and the flag makes Update replay the two-second counter animation
        // every time the window is shown.
        cur_time_numberAnime = 0;
        isScoreAnimeOver = false;
    }
    private void Start() {
        //退出
        EventTriggerListener.Get(exit).onUp = delegate (GameObject go) {
            OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
        };//返回
          //再来一遍
        EventTriggerListener.Get(again).onUp = delegate (GameObject go) {
            // Again sends SavePratice with 1 and the class number; GameInterface.StartSaveHomework
            // handles the reply, and this window does not switch by itself.
            MusicGameNet.GetInstance().SavePratice(1, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, GameInterface.GetInstance().StartSaveHomework);
        };
        //继续
        EventTriggerListener.Get(continues).onUp = delegate (GameObject go) {
            // Continue looks for any song whose isComplete is 0 or 2; if every song is 1, the
            // button does nothing.
            bool hasUnfinished = false;
            for (int i = 0; i < Singleton<GameManager>.Instance.praticeSongInfo.Count; i++) {
                if (Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete == 2 || Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete == 0) {
                    hasUnfinished = true;
                    break;
                }
            }
            if (hasUnfinished) {
                if (Singleton<GameManager>.Instance.praticeSong != null) {
                    // The current song's index field is used as its position in praticeSongInfo.
                    int index = int.Parse(Singleton<GameManager>.Instance.praticeSong.index);
                    int dataCount = Singleton<GameManager>.Instance.praticeSongInfo.Count;
                    CalculateNextSongIndex(index, dataCount);
                }
                OpenUIWindow(WindowName.HomeworkStartWindow.ToString());
            }
        };
    }
    /// <summary>
    /// Checks index first, then walks forward, wrapping from the last item to 0, and makes the
    /// first song whose isComplete is 0 or 2 the current praticeSong. For example, with dataCount
    /// 3, index 1 and songs 1 and 2 complete, it checks 1, then 2, then 0, and picks song 0. The
    /// caller calls it only after finding such a song, so the recursion ends within dataCount
    /// steps.
    /// </summary>
    private void CalculateNextSongIndex(int index, int dataCount) {
        if (Singleton<GameManager>.Instance.praticeSongInfo[index].isComplete == 2 || Singleton<GameManager>.Instance.praticeSongInfo[index].isComplete == 0) {
            Singleton<GameManager>.Instance.praticeSong = Singleton<GameManager>.Instance.praticeSongInfo[index];
        } else {
            if (index < dataCount - 1) {
                index++;
            } else {
                index = 0;
            }
            CalculateNextSongIndex(index, dataCount);
        }
    }

    #region 数字动画
    private float cur_time_numberAnime;//记录数字动画的执行时间
    private int all_time_numberAnime = 2;//这个数字动画一共执行的时间
    private bool isScoreAnimeOver;//数字动画是否播放完毕
    /// <summary>
    /// For the first two unscaled seconds, every frame draws random numbers from 0 to 9998 into all
    /// five counters. The first frame after that draws the real values once and sets
    /// isScoreAnimeOver, so later frames do nothing.
    /// </summary>
    void Update() {
        if (!isScoreAnimeOver) {
            cur_time_numberAnime += Time.unscaledDeltaTime;//计算数量动画之前就表示数字动画在执行了，所以加时间
            if (cur_time_numberAnime < all_time_numberAnime) {
                //假数字
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(Random.Range(0, 9999), Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            } else {
                //动画播放完毕
                isScoreAnimeOver = true;
                // Total is the number of MIDI data items, the same count that JudgeFruitModeLevel
                // divides by.
                MacroMethod.SetSpriteNumber(AboutMidi.List_MidiData.Count, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.Game_GetScore, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.Max_Combo, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.GameOve_PerfectCount, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
                MacroMethod.SetSpriteNumber(AboutMidi.GameOve_MissCount, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
            }
        }
    }
    #endregion
    private void OnDisable() {
        // Sets every counter back to 0, hides each star's Full image and stops its animation, then
        // resets the AboutMidi data that OnEnable and Update read.
        MacroMethod.SetSpriteNumber(0, Number_Totle, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_OverGet, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, MaxCombo, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Perfect, Singleton<MusicGameManager>.Instance.GameOverNumber);
        MacroMethod.SetSpriteNumber(0, Number_Miss, Singleton<MusicGameManager>.Instance.GameOverNumber);
        for (int i = 0; i < 5; i++) {
            transform.Find("Star/" + i + "/Anim/Full").gameObject.Hide();
            AnimationManager.GetInstance().GetAnimationByName(AnimationName.StarOver32 + i).AnimationStop();
        }
        AboutMidi.ReSet_MIDI();
    }
    //获取果子模式等级
    private void JudgeFruitModeLevel() {
        // fr is the score per MIDI item. It maps to levels as: up to 0.6 gives 0, up to 0.8 gives
        // 1, up to 0.9 gives 2, below 0.95 gives 3, and 0.95 or more gives 4. For example, 85 out
        // of 100 gives 0.85 and level 2. With zero items, a positive score gives infinity and
        // level 4, while 0/0 gives NaN, which matches no branch and leaves FruitMode_Level
        // unchanged.
        float fr = (float)(AboutMidi.Game_GetScore) / AboutMidi.List_MidiData.Count;
        if (fr >= 0 && fr <= 0.6f) {
            AboutMidi.FruitMode_Level = 0;
        } else if (fr > 0.6f && fr <= 0.8f) {
            AboutMidi.FruitMode_Level = 1;
        } else if (fr > 0.8f && fr <= 0.9f) {
            AboutMidi.FruitMode_Level = 2;
        } else if (fr > 0.9f && fr < 0.95f) {
            AboutMidi.FruitMode_Level = 3;
        } else if (fr >= 0.95f) {
            AboutMidi.FruitMode_Level = 4;
        }
        OverStarAnime(0);
    }
    /// <summary>
    /// Plays star n; the event registered at 8 shows that star's Full image and, with sound effects
    /// on, plays StarOver at half volume. On completion the next star starts while n is below
    /// FruitMode_Level, so level L plays stars 0 through L, and level 4 plays all five.
    /// </summary>
    private void OverStarAnime(int n) {
        AnimationManager.GetInstance().GetAnimationByName(AnimationName.StarOver32 + n)
            .SetPlayingEvent(8, delegate () {
                transform.Find("Star/" + n + "/Anim/Full").gameObject.Show();
                if (Singleton<GameManager>.Instance.SoundEffect == SetVoice.open) {
                    transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/StarOver");
                    transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().volume = 0.5f;
                    transform.Find("Star/" + n + "/Anim").GetComponent<AudioSource>().Play();
                }
            }).SetOnComplete(delegate () {
                if (n < AboutMidi.FruitMode_Level) {
                    n++;
                    OverStarAnime(n);
                }
            }).AnimationPlay();

    }
}
