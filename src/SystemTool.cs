/*
 * Packs one to six values, in the order given, into a new object array, so callers can build
 * argument lists in one call.
 */
using UnityEngine;

/// <summary>
/// 工具
/// </summary>
public static class SystemTool
{
    /// <summary>
    /// Each overload allocates a fresh array per call; value-type arguments are boxed, and a null
    /// argument becomes a null element.
    /// </summary>
    public static object[] GetObjectAry(object obj)
    {
        return new[] { obj };
    }

    public static object[] GetObjectAry(object obj, object obj1)
    {
        return new[] { obj, obj1 };
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2)
    {
        return new[] { obj, obj1, obj2 };
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2, object obj3)
    {
        return new[] { obj, obj1, obj2, obj3 };
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2, object obj3, object obj4)
    {
        return new[] { obj, obj1, obj2, obj3, obj4 };
    }

    public static object[] GetObjectAry(object obj, object obj1, object obj2, object obj3, object obj4, object obj5)
    {
        return new[] { obj, obj1, obj2, obj3, obj4, obj5 };
    }
}
