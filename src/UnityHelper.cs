/*
 * Finds a named descendant of a GameObject and reads or attaches components on it, or parents one
 * transform under another. FindChildNode does the search, and the two component helpers build on
 * it, returning null when no node matches.
 */
using UnityEngine;

public class UnityHelper : MonoBehaviour {

    /// <summary>
    /// 查找子节点
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static Transform FindChildNode(GameObject obj,string childName)
    {
        Transform ctf = null;
        ctf = obj.transform.Find(childName);
        // On a miss, each child is searched recursively in order, so the first match down the
        // earliest branch wins, even if a shallower match sits under a later child.
        if (ctf == null)
        {
            foreach (Transform child in obj.transform)
            {
                ctf = FindChildNode(child.gameObject, childName);
                if (ctf != null)
                    return ctf;
            }
        }
        return ctf;
    }

    /// <summary>
    /// 查找子节点脚本组件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static T GetChildNodeComponent<T>(GameObject obj,string childName) where T : Component
    {
        Transform ctf = null;
        ctf = FindChildNode(obj, childName);
        if (ctf != null)
        {
            return ctf.gameObject.GetComponent<T>();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 添加子节点脚本组件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="goParent"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static T AddChildNodeComponent<T>(GameObject goParent,string childName) where T : Component
    {
        Transform ctf = null;
        ctf = FindChildNode(goParent, childName);
        if (ctf != null)
        {
            // Every existing T is removed first so the node ends with a new one; Destroy takes
            // effect at frame end.
            T[] ts=ctf.GetComponents<T>();
            for (int i = 0; i < ts.Length; i++)
            {
                if(ts[i]!=null)
                {
                    GameObject.Destroy(ts[i]);
                }
            }
            return ctf.gameObject.AddComponent<T>();
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// 添加父节点关系
    /// </summary>
    /// <param name="parents"></param>
    /// <param name="child"></param>
    public static void AddParentNode(Transform parents, Transform child)
    {
        // Passing false keeps the child's local values rather than its world pose; these are then
        // reset so it sits at the parent's origin with unit scale and no rotation.
        child.SetParent(parents, false);
        child.localPosition = Vector3.zero;
        child.localScale = Vector3.one;
        child.localEulerAngles = Vector3.zero;
    }

}
