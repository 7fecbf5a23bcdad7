/*
 * Adds IList helpers for removing by index and picking random elements, each optionally drawing
 * from a supplied RetroRandom instead of UnityEngine.Random. The Unsorted variants fill the gap
 * with the last element, which avoids shifting but reorders the list. Every helper asserts a
 * non-null, non-empty list first.
 */
using System.Collections.Generic;
using PelviVio.Debug;
using PelviVio.Types;
using UnityEngine;
using System.Linq;

namespace PelviVio.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Given a list and an index it will remove the element at that index 
        /// but instead of shifting the rest of the list left by 1, will set the 
        /// value at 'index' to the last element in the list and remove the last 
        /// element.
        /// 
        /// NOTE: The new contents of the list will not be sorted!
        /// </summary>
        public static void RemoveAtUnsorted<T>(this IList<T> list, int index)
        {
            Assert.IsNotNull(list);
            Assert.IsTrue(list.Count > 0, "Cannot remove from an empty list");

            if (list.Count == 1)
            {
                list.RemoveAt(0);
                return;
            }

            // Example: [a,b,c,d] with index 1 becomes [a,d,c]; an index equal to the last copies
            // the element onto itself before removal.
            var lastIndex = list.Count - 1;

            list[index] = list[lastIndex];
            list.RemoveAt(lastIndex);
        }

        public static T Random<T>(this IList<T> list)
        {
            Assert.IsNotNull(list);
            Assert.IsTrue(list.Count > 0, "Cannot random from an empty list");

            // The int overload of Range excludes its maximum, so the index runs from 0 to Count-1.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T Random<T>(this IList<T> list, RetroRandom random)
        {
            Assert.IsNotNull(list);
            Assert.IsTrue(list.Count > 0, "Cannot random from an empty list");

            return list[random.Range(0, list.Count)];
        }

        public static T RandomAndRemove<T>(this IList<T> list)
        {
            Assert.IsNotNull(list);
            Assert.IsTrue(list.Count > 0, "Cannot random from an empty list");

            // Order is kept: elements after the index shift left by one.
            var index = UnityEngine.Random.Range(0, list.Count);

            var value = list[index];

            list.RemoveAt(index);

            return value;
        }

        public static T RandomAndRemove<T>(this IList<T> list, RetroRandom random)
        {
            Assert.IsNotNull(list);
            Assert.IsTrue(list.Count > 0, "Cannot random from an empty list");

            var index = random.Range(0, list.Count);

            var value = list[index];

            list.RemoveAt(index);

            return value;
        }

        public static T RandomAndRemoveUnsorted<T>(this IList<T> list)
        {
            Assert.IsNotNull(list);
            Assert.IsTrue(list.Count > 0, "Cannot random from an empty list");

            // No single-element case is needed, since index 0 is copied onto itself and then
            // removed.
            var index = UnityEngine.Random.Range(0, list.Count);

            var value = list[index];

            var lastIndex = list.Count - 1;

            list[index] = list[lastIndex];

            list.RemoveAt(lastIndex);

            return value;
        }

        public static T RandomAndRemoveUnsorted<T>(this IList<T> list, RetroRandom random)
        {
            Assert.IsNotNull(list);
            Assert.IsTrue(list.Count > 0, "Cannot random from an empty list");

            var index = random.Range(0, list.Count);

            var value = list[index];

            var lastIndex = list.Count - 1;

            list[index] = list[lastIndex];

            list.RemoveAt(lastIndex);

            return value;
        }
    }
}
