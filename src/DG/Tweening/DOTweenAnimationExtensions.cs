/*
 * Adds an extension that reports whether a component is of type T or derives from it.
 */
using UnityEngine;

namespace DG.Tweening {
    public static class DOTweenAnimationExtensions {

        #region Public Methods

        /// <summary>
        /// 判断类型
        /// </summary>
        public static bool IsSameOrSubclassOf<T>(this Component t)
        {
            return t is T;
        }

        #endregion
    }
}
