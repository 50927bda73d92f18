/*
 * Chainable GameObject helpers for activation, naming, layer and destruction, plus Button helpers
 * that load a sprite by path through ResourceManager and apply it in a callback.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GameObjectExtension
{
    /// <summary>
    ///     显示GameObject
    /// </summary>
    /// <param name="selfObj"></param>
    /// <returns></returns>
    public static GameObject Show(this GameObject selfObj)
    {
        // Returns the same object so calls can chain, e.g. go.Show().Name("Panel").Layer(5).
        selfObj.SetActive(true);
        return selfObj;
    }

    /// <summary>
    ///     隐藏GameObject
    /// </summary>
    /// <param name="selfObj"></param>
    /// <returns></returns>
    public static GameObject Hide(this GameObject selfObj)
    {
        selfObj.SetActive(false);
        return selfObj;
    }

    /// <summary>
    ///     设置GameObject名字
    /// </summary>
    /// <param name="selfObj"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static GameObject Name(this GameObject selfObj, string name)
    {
        selfObj.name = name;
        return selfObj;
    }

    /// <summary>
    ///     设置GameObject图层
    /// </summary>
    /// <param name="selfObj"></param>
    /// <param name="layer"></param>
    /// <returns></returns>
    public static GameObject Layer(this GameObject selfObj, int layer)
    {
        selfObj.layer = layer;
        return selfObj;
    }

    /// <summary>
    ///     销毁本身
    /// </summary>
    /// <param name="selfObj"></param>
    public static void DestroySelf(this GameObject selfObj)
    {
        // Object.Destroy defers destruction until after the current Update loop, so the object is
        // still usable for the rest of this frame.
        Object.Destroy(selfObj);
    }

    //Button
    public static void ChangeImage(this Button btn, string image_path)
    {
        Image image = btn.GetComponent<Image>();
        if (image != null)
        {
            // The null check inside the callback uses Unity's overloaded equality, which also
            // treats a destroyed component as null, so the assignment is skipped for a button
            // destroyed before the sprite arrives.
            ResourceManager.LoadSprite_Fun(image_path, (old, spr) =>
            {
                if (image != null)
                    image.sprite = spr;
            });
        }
        // A button with both an Image and an Image_Child issues two separate loads of the same
        // path, one for each component.
        Image_Child child = btn.GetComponent<Image_Child>();
        if (child != null)
        {
            ResourceManager.LoadSprite_Fun(image_path, (old, spr) =>
            {
                if (child != null)
                    child.ChangeImage(spr);
            });
        }
    }

    public static void SetNormalImage(this Button btn, string image_path)
    {
        // Does nothing when the button has no Image_Child; the plain Image is not touched here.
        Image_Child child = btn.GetComponent<Image_Child>();
        if (child != null)
        {
            ResourceManager.LoadSprite_Fun(image_path, (old, spr) =>
            {
                if (child != null)
                    child.normalsprite = spr;
            });
        }
    }

    public static void SetDisableImage(this Button btn, string image_path)
    {
        Image_Child child = btn.GetComponent<Image_Child>();
        if (child != null)
        {
            ResourceManager.LoadSprite_Fun(image_path, (old, spr) =>
            {
                if (child != null)
                    child.disablesprite = spr;
            });
        }
    }
}
