using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each setter returns the same object so calls can be chained, as in go.Name(n).Layer(l).Show().
/// </summary>
public static class GameObjectExtension
{
    /// <summary>
    ///     显示GameObject
    /// </summary>
    /// <param name="selfObj"></param>
    /// <returns></returns>
    public static GameObject Show(this GameObject selfObj)
    {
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
        // Deactivating also deactivates the object's children in the hierarchy, and they stop
        // receiving Update.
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
        // Unity destroys the object after the current frame's update, so it is still reachable for
        // the rest of this frame.
        Object.Destroy(selfObj);
    }
}
