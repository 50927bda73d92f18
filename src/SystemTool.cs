using UnityEngine;

/// <summary>
/// 工具
/// </summary>
public static class SystemTool
{
    /// <summary>
    /// Every argument is boxed into its own slot, nulls included. An object[] passed as obj becomes
    /// one element and is not spread out.
    /// </summary>
    public static object[] GetObjectAry(object obj)
    {
        object[] ret = new[] { obj };
        return ret;
    }

    public static object[] GetObjectAry(object obj, object obj1)
    {
        object[] ret = new[] { obj, obj1 };
        return ret;
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2)
    {
        object[] ret = new[] { obj, obj1, obj2 };
        return ret;
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2, object obj3)
    {
        object[] ret = new[] { obj, obj1, obj2, obj3 };
        return ret;
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2, object obj3, object obj4)
    {
        object[] ret = new[] { obj, obj1, obj2, obj3, obj4 };
        return ret;
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2, object obj3, object obj4, object obj5)
    {
        object[] ret = new[] { obj, obj1, obj2, obj3, obj4, obj5 };
        return ret;
    }
}
