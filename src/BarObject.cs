/*
 * Shows a three-digit number by shifting texture offsets on three child renderers, then tweens the
 * root to an end point so it arrives when the MIDI player's time reaches the bar's begin time.
 * Init must run first to set the root, data, mode and end point. ShowMidiObj or ABDanShow then
 * adds the object to one of two AboutMidi lists, places it, activates it and starts the tween.
 * When the tween completes, the object leaves both lists and is destroyed.
 */
using DG.Tweening;
using UnityEngine;

public class BarObject : MonoBehaviour
{
    Transform _Root;
    public BarInfo barInfo;
    public EGameMode _GameMode;
    Vector3 end_position;
    Vector3 startPos;

    public void Init(Transform root, BarInfo data, EGameMode mode)
    {
        _Root = root;
        barInfo = data;
        _GameMode = mode;
        end_position = CalculationEnd();
        startPos = transform.parent.position;
        // Splits the index into digits, so 347 gives 3, 4 and 7. Each digit selects a tenth of the
        // texture: child 0 shows units, child 1 tens and child 2 hundreds.
        int index100 = data.index / 100;
        int index10 = (data.index - index100 * 100) / 10;
        int index = data.index % 10;
        _Root.localPosition = Vector3.zero;
        root.localScale = Vector3.one * 0.18f;
        root.GetChild(0).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.1f * index, 0);
        root.GetChild(1).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.1f * index10, 0);
        root.GetChild(2).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.1f * index100, 0);
    }

    Vector3 CalculationEnd()
    {
        // In any other mode the end point stays at the origin.
        Vector3 result = new Vector3();
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                {
                    result = new Vector3(AboutMidi.MidiObj_EndPos[4].position.x, AboutMidi.MidiObj_EndPos[4].position.y + 0.04f, AboutMidi.MidiObj_EndPos[4].position.z);
                }
                break;
        }
        return result;
    }

    void MidiObj_Move()
    {
        // This is the time left in seconds. A begin time of 5000 ms with the current time at 3000
        // ms gives a 2-second linear tween.
        double Total_Time_Ori = (barInfo.beginTime / 1000.00 - (UnityMidi.MidiPlayer.GetInstance().CurrentTime / 1000f));
        _Root.DOMove(end_position, (float)Total_Time_Ori).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).OnComplete(BarObj_End);
    }

    void BarObj_End()
    {
        // The object is removed from both lists because either show method may have added it.
        AboutMidi.List_ABShowBarLineObj.Remove(this);
        AboutMidi.List_ShowBarLineObj.Remove(this);
        Destroy(gameObject);
    }

    public void ShowMidiObj()
    {
        AboutMidi.List_ShowBarLineObj.Add(this);
        SetFruitStartPos();
        _Root.gameObject.SetActive(true);
        MidiObj_Move();
    }

    public void ABDanShow()
    {
        AboutMidi.List_ABShowBarLineObj.Add(this);
        SetFruitStartPos();
        _Root.gameObject.SetActive(true);
        MidiObj_Move();
    }
    /// <summary>
    /// 设置水果的起始位置
    /// </summary>
    void SetFruitStartPos()
    {
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
            case EGameMode.HandMode:
                {
                    // A bar beginning 1000 ms after lastTime, with a 2-second move time, starts
                    // halfway from the end point back toward startPos.
                    if ((barInfo.beginTime - ResPath.lastTime) / 1000d <= ResPath.Fruit_MoveTime)
                    {
                        Vector3 distance = end_position - startPos;
                        float percent = (float)(barInfo.beginTime - ResPath.lastTime) / 1000f / ResPath.Fruit_MoveTime;
                        _Root.position = end_position - percent * distance;
                    }
                }
                break;
        }
    }
}
