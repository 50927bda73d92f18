using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a name that is wider than its mask (the parent) to the left and back to its start,
/// pausing at each end. On a song row it starts when the row's Toggle turns on.
/// </summary>
public class SongClickMove : MonoBehaviour
{
    private const float Speed = 60f;
    private const float Pause = 1f;
    private Vector3 startPos;
    private bool isMove;
    private float offset;

    void Start()
    {
        // The Toggle of the song row the name sits in, if any.
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            Toggle[] toggles = t.GetComponents<Toggle>();
            if (toggles.Length > 0)
            {
                toggles[0].onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        ToggleClick();
                    }
                    else
                    {
                        ResetSongEle();
                    }
                });
                break;
            }
        }
    }

    /// <summary>
    /// Starts scrolling when the name does not fit its mask.
    /// </summary>
    public void ToggleClick()
    {
        ResetSongEle();
        float overflow = Overflow();
        if (overflow > 0)
        {
            startPos = transform.localPosition;
            offset = -Speed * Pause;
            isMove = true;
        }
    }

    /// <summary>
    /// Horizontal scrolling of a long name (video class rows); the same movement.
    /// </summary>
    public void TextMove()
    {
        ToggleClick();
    }

    /// <summary>
    /// Stops scrolling and puts the name back where it started.
    /// </summary>
    public void ResetSongEle()
    {
        if (isMove)
        {
            isMove = false;
            transform.localPosition = startPos;
        }
    }

    /// <summary>
    /// How much wider the name is than its mask.
    /// </summary>
    private float Overflow()
    {
        RectTransform mask = transform.parent as RectTransform;
        return GetComponent<Text>().preferredWidth - (mask != null ? mask.rect.width : 0f);
    }

    void Update()
    {
        if (!isMove)
        {
            return;
        }
        // offset runs from -Speed * Pause (held at the start) past the overflow by the same
        // amount (held at the end), then starts over.
        float overflow = Overflow();
        offset += Speed * Time.unscaledDeltaTime;
        if (offset >= overflow + Speed * Pause)
        {
            offset = -Speed * Pause;
        }
        transform.localPosition = startPos - new Vector3(Mathf.Clamp(offset, 0, Mathf.Max(overflow, 0)), 0, 0);
    }
}
