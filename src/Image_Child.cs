using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The normal and disabled sprites of a button; ChangeImage shows one on its Image.
/// </summary>
public class Image_Child : MonoBehaviour
{
    public Sprite normalsprite;
    public Sprite disablesprite;

    public void ChangeImage(Sprite spr)
    {
        GetComponent<Image>().sprite = spr;
    }
}
