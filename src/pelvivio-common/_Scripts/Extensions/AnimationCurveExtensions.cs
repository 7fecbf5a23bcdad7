/*
 * Empties a curve, removing keys from the last index down so earlier indices stay valid.
 */
using UnityEngine;

namespace PelviVio.Extensions
{
    public static class AnimationCurveExtensions
    {
        public static void ClearKeys(this AnimationCurve curve)
        {
            for( var i = curve.length - 1; i >= 0; i-- )
            {
                curve.RemoveKey(i);
            }
        }
    }
}
