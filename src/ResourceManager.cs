using System;
using UnityEngine;

/// <summary>
/// Sprites for the button image helpers in GameObjectExtension, handed back with their path.
/// </summary>
public static class ResourceManager
{
    public static void LoadSprite_Fun(string path, Action<string, Sprite> callBack)
    {
        callBack(path, Resources.Load<Sprite>(path));
    }
}
