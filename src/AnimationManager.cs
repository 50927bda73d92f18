using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//移动机器人动画管理器
public class AnimationManager : MonoBehaviour
{
    //正在执行的动画

    //动画播放
    public List<BaseAnimation> animationPlaying;
    public Dictionary<AnimationName, int> animationPlayingDic;
    //所有的动画
    private Dictionary<AnimationName, BaseAnimation> animationDic;

    static AnimationManager instance = null;
    public static AnimationManager GetInstance(Transform par=null)
    {
        if (instance == null)
        {
            GameObject obj = new GameObject("AnimationManager");
            if(par!=null)
                obj.transform.parent = par.transform;
            instance = obj.AddComponent<AnimationManager>();
        }
        return instance;
    }
    public void InitAllAnimation()
    {
        animationPlaying = new List<BaseAnimation>();
        animationDic = new Dictionary<AnimationName, BaseAnimation>();
        animationPlayingDic = new Dictionary<AnimationName, int>();
        for(int i=0;i<9;i++)
        {
            BaseAnimation obj = new BaseAnimation(0.5f, "FruitHitAnim/", false, false);
            AnimationName name = (AnimationName)i;
            AddAnimation(name, obj);
            obj. SetAssetBundle(AssetBundleName.androidfruithitanim);
        }
        //放星爆炸
        for (int i = 0; i < 4; i++)
        {
            BaseAnimation obj = new BaseAnimation(7.0f, "overstar/", true, false);
            AnimationName name = AnimationName.Fruit_StarBoom1 + i;
            AddAnimation(name, obj);
            obj.SetAssetBundle(AssetBundleName.androidstarboom);
        }
        //放星动物打击动画
        for (int i = 0; i < 9; i++)
        {
            BaseAnimation obj = new BaseAnimation(0.4f, "AnimalHitAnim/", false, false);
            AnimationName name = AnimationName.Animal_CRASH + i;
            AddAnimation(name, obj);
            obj.SetAssetBundle(AssetBundleName.androidanimalhitanim);
        }
        //放星爆炸
        for (int i = 0; i < 4; i++)
        {
            BaseAnimation obj = new BaseAnimation(7.0f, "overstar/", true, false);
            AnimationName name = AnimationName.Animal_StarBoom1 + i;
            AddAnimation(name, obj);
            obj.SetAssetBundle(AssetBundleName.androidstarboom);
        }
        //放星动物打击动画
        for (int i = 0; i < 6; i++)
        {
            BaseAnimation obj = new BaseAnimation(0.3f, "AnimalHitAnim/", false, false);
            AnimationName name = AnimationName.Num_Boom1 + i;
            AddAnimation(name, obj);
            obj. SetAssetBundle(AssetBundleName.androidanimalhitanim);
        }
        //隐藏音符动画
        for (int i = 0; i < 5; i++)
        {
            BaseAnimation obj = new BaseAnimation(0.4f, string.Empty, false, false);
            AnimationName name = AnimationName.OverStar1 + i;
            AddAnimation(name, obj);
            obj.SetAssetBundle(AssetBundleName.androidoverstar);
        }
        BaseAnimation bookBgAnim = new BaseAnimation(3f, string.Empty, false, true);
        AddAnimation(AnimationName.BookBgAnim, bookBgAnim);
        bookBgAnim.SetAssetBundle(AssetBundleName.androidbookbg);
        BaseAnimation bookFlash = new BaseAnimation(0.5f, string.Empty, true, false);
        AddAnimation(AnimationName.BookFlash, bookFlash);
        //triggle
        BaseAnimation missionWin = new BaseAnimation(2f, string.Empty, false, true);
        AddAnimation(AnimationName.MissionWin, missionWin);
        missionWin.SetAssetBundle(AssetBundleName.androidmissionwin);
        BaseAnimation missionLose = new BaseAnimation(2f, string.Empty, false, true);
        AddAnimation(AnimationName.MissionLose, missionLose);
        missionLose.SetAssetBundle(AssetBundleName.androidmissionlose);
        BaseAnimation missionGift = new BaseAnimation(2f, string.Empty, false, true);
        AddAnimation(AnimationName.MissionGift, missionGift);
        missionGift.SetAssetBundle(AssetBundleName.androidmissiongift);
        //鸟
        BaseAnimation birdFly = new BaseAnimation(13f,string.Empty,true, true);
        AddAnimation(AnimationName.BirdFly, birdFly);
        birdFly.SetAssetBundle(AssetBundleName.androidbirdfly);
        BaseAnimation sunMove = new BaseAnimation(8, string.Empty, true, true);
        AddAnimation(AnimationName.SunMove, sunMove);
        sunMove.SetAssetBundle(AssetBundleName.androidsunmove);
        //手打击动画
        for (int i = 0; i < 9; i++)
        {
            BaseAnimation obj = new BaseAnimation(0.5f, "HandHitAnim/", false, false);
            AnimationName name = AnimationName.Hand_CRASH + i;
            AddAnimation(name, obj);
            obj.SetAssetBundle(AssetBundleName.androidhandhit);
        }

    }
    /// <summary>
    /// 根据名字获取动画
    /// </summary>
    /// <returns></returns>
    public BaseAnimation GetAnimationByName( AnimationName name)
    {
        BaseAnimation obj = null;
        if (animationDic.ContainsKey(name))
        {
            obj = animationDic[name];
        }
        return obj;
    }
    private void AddAnimation( AnimationName key, BaseAnimation obj)
    {
        obj.SetAnimationName(key);
        animationDic.Add(key, obj);
    }
    private void Update()
    {
        for (int i = 0; i < animationPlaying.Count; i++)
        {
            animationPlaying[i].Update(Time.deltaTime);
        } 
        Singleton<CheckInternet>.Instance.Update(Time.unscaledDeltaTime);
    }


}
