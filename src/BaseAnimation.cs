using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseAnimation
{
    //用帧序列动画
    private List<Sprite> spriteList;
    private Image disPlay;
    private float playTime;     //总播放时间
    private float frameTime;    //每帧播放时间
    private int index;
    private string assetPath;
    private AssetBundleName assetName;
    private bool isPlay;
    private bool isLoop;       //是否循环播放
    private bool isLastFrame;  //播放结束后是否显示最后一帧
    private float currentTime;

    private OnComplete onComplete;  //动画播放完毕回调方法 
    private OnComplete playingEvent;//动画播放中执行的方法（例如 道具掉落执行延时操作）
    private int handleTime;         //执行指定Event的帧数
    private AnimationName animationName;
    public BaseAnimation(float playTime,string assetPath,bool isLoop,bool isLastFrame)
    {
        this.playTime = playTime;
        this.assetPath = assetPath;
        this.isLoop = isLoop;
        this.isLastFrame = isLastFrame;
    }
    public string AssetPath { get { return assetPath; } }
    public void SetAnimationName(AnimationName objName) {
        animationName = objName;
    }
    /// <summary>
    /// 动画更新
    /// </summary>
    public void Update(float delTime)
    {
        if (isPlay)
        {
            currentTime += delTime;
            if (currentTime >= frameTime)
            {
                if (index < spriteList.Count)
                {
                    disPlay.sprite = spriteList[index];
                    //指定索引执行Event
                    if (handleTime != -1&& handleTime< spriteList.Count&&playingEvent!=null)
                    {
                        if (index == handleTime)
                        {
                            playingEvent();
                        }
                    }
                    index++;
                }
                else
                {
                    //如果不是循环
                    if (!isLoop)
                    {
                        isPlay = false;
                        if(AnimationManager.GetInstance().animationPlayingDic.ContainsKey(animationName))
                        {
                            AnimationManager.GetInstance().animationPlaying.Remove(this);
                            AnimationManager.GetInstance().animationPlayingDic.Remove(animationName);
                        }
                        //不停留在最后一帧时隐藏
                        if (!isLastFrame)
                        {
                            disPlay.color = new Color(1, 1, 1, 0);
                        }
                        if (onComplete != null)
                        {
                            onComplete();
                            onComplete = null;
                        }
                    }
                    else
                    {
                        index = 0;
                    }
                }
                currentTime = 0;
            }
        }
    }
    public BaseAnimation SetPlayingEvent(int count, OnComplete something)
    {
        handleTime = count;
        playingEvent = something;
        return this;
    }

    public BaseAnimation SetOnComplete(OnComplete onComplete) {
        this.onComplete = onComplete;
        return this;
    }
    /// <summary>
    /// 动画开始播放
    /// </summary>
    public void AnimationPlay()
    {
        disPlay.color = new Color(1, 1, 1, 1);
        if (!AnimationManager.GetInstance().animationPlayingDic.ContainsKey(animationName))
        {
            AnimationManager.GetInstance().animationPlaying.Add(this);
            AnimationManager.GetInstance().animationPlayingDic.Add(animationName,1);
        }
        if (!isLoop||!isPlay)
        {
            index = 0;
        }
        isPlay = true;
    }
    public void AnimationStop()
    {
        if(AnimationManager.GetInstance().animationPlayingDic.ContainsKey(animationName))
        {
            AnimationManager.GetInstance().animationPlaying.Remove(this);
            AnimationManager.GetInstance().animationPlayingDic.Remove(animationName);
        }
        disPlay.sprite = Resources.Load<Sprite>("Image/blank");
        disPlay.color = new Color(1, 1, 1, 0);
        isPlay = false;
        index = 0;
    }
    /// <summary>
    /// 添加动画帧
    /// </summary>
    /// <param name="assetObj"></param>
    public void AddSprite(Sprite assetObj)
    {
        if (spriteList == null)
        {
            spriteList = new List<Sprite>();
        }
        spriteList.Add(assetObj);
    }
    public void SetAssetBundle(AssetBundleName assetName) {
        this.assetName = assetName;
        if (ResourceLoadManager.GetInstance().dicAssetSprite.ContainsKey(assetName)) {
            spriteList = ResourceLoadManager.GetInstance().dicAssetSprite[assetName];
        }
        frameTime = playTime / spriteList.Count;
    }
    /// <summary>
    /// 图片
    /// </summary>
    public void InitImage(Image objImage)
    {
        disPlay = objImage;
    }

}
