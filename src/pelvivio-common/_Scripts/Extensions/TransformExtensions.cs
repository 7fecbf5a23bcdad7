/*
 * Reparents a transform without keeping its world pose, then resets its local position, rotation
 * and scale, so it sits exactly at the parent's origin.
 */
using UnityEngine;

namespace PelviVio.Extensions
{
    public static class TransformExtensions
    {
        public static void SetParentAndResetLocal(this Transform transform, Transform parent)
        {
            transform.SetParent(parent, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}
