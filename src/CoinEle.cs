using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coin that appears at a hit lane and flies to the coin counter of the game window (or of
/// MissionHeadWindow in a mission), which then counts it: "GiveMeSomeGold" to the mode's window,
/// "ShowGold" to MissionHeadWindow.
/// </summary>
public class CoinEle : MonoBehaviour, IMsgSender
{
    private const float FlyTime = 0.6f;
    private const float FrameRate = 12f;
    private Image image;
    private Sprite[] frames;

    /// <summary>
    /// self is the coin (already parented under the window's GoldCoin node), startPos its start in
    /// that node (x = lane, y = -323), mode the game mode that spawned it.
    /// </summary>
    public void Init(Transform self, Vector2 startPos, EGameMode mode)
    {
        bool isMission = MacroPara.isMission;
        // Taken before the RectTransform replaces the plain Transform that self refers to.
        GameObject go = self.gameObject;
        Transform parent = self.parent;
        RectTransform rect = go.GetComponent<RectTransform>();
        if (rect == null)
        {
            rect = go.AddComponent<RectTransform>();
        }
        image = go.AddComponent<Image>();
        frames = MusicGameManager.Instance.GoldCoin;
        if (frames != null && frames.Length > 0)
        {
            image.sprite = frames[0];
            image.SetNativeSize();
        }
        rect.localScale = Vector3.one;
        rect.anchoredPosition = startPos;
        // The counter sits beside the GoldCoin node: "Game_Head/Coin" in the game windows,
        // "Coin" in MissionHeadWindow.
        Transform root = parent != null ? parent.parent : null;
        Transform counter = root != null ? root.Find(isMission ? "Coin" : "Game_Head/Coin") : null;
        Vector3 target = counter != null ? counter.position : rect.position;
        rect.DOMove(target, FlyTime).SetEase(Ease.InQuad).OnComplete(() =>
        {
            if (isMission)
            {
                this.SendEvent(WindowName.MissionHeadWindow, "ShowGold");
            }
            else
            {
                this.SendEvent(mode == EGameMode.AnimalMode ? WindowName.AnimalGameWindow
                    : mode == EGameMode.HandMode ? WindowName.HandGameWindow : WindowName.FruitGameWindow, "GiveMeSomeGold");
            }
            Destroy(gameObject);
        });
    }

    void Update()
    {
        if (frames != null && frames.Length > 1)
        {
            image.sprite = frames[(int)(Time.time * FrameRate) % frames.Length];
        }
    }

    void OnDestroy()
    {
        // A coin removed with its window's GoldCoin children is not counted.
        transform.DOKill();
    }
}
