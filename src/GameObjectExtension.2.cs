using UnityEngine;
using UnityEngine.UI;

//扩展方法:
public static class GameObjectExtension
{
    //GameObject:

    public static void Show(this GameObject game_obj)
    {
        // Thin wrappers so call sites read obj.Show() and obj.Hide() in place of SetActive(true)
        // and SetActive(false).
        game_obj.SetActive(true);
    }

    public static void Hide(this GameObject game_obj)
    {
        game_obj.SetActive(false);
    }


    //Button
    public static void ChangeImage(this Button btn, string image_path)
    {
        // Sets the sprite on the button's own Image and, when present, also on its Image_Child
        // component. Each target loads the same path through its own callback.
        Image image = btn.GetComponent<Image>();
        if (image != null)
        {
            ResourceManager.LoadSprite_Fun(image_path, (old, spr) =>
            {
                // The sprite may arrive after the button has been destroyed, so the Image is
                // checked again inside the callback.
                if (image != null)
                    image.sprite = spr;
            });
        }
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

    /// <summary>
    /// Only the Image_Child normal-state sprite changes; the Image that is currently shown is not
    /// touched.
    /// </summary>
    public static void SetNormalImage(this Button btn, string image_path)
    {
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
