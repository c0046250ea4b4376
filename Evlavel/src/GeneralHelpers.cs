/*
 * Extension helpers for chained calls, lazily filling dictionaries, copying arrays with one item
 * added or removed, and checking whether strings and collections are empty by reading Length or
 * Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evlavel
{
    public static class GeneralHelpers
    {
        /// <example>
        /// int
        ///     .Parse(text)
        ///     .With(x => Console.WriteLine(x));
        /// </example>
        public static T With<T>(this T obj, Action<T> modification)
        {
            // Runs the action for its side effects, then returns the same object so calls can be
            // chained.
            modification(obj);
            return obj;
        }

        /// <example>
        ///  CameraMovement cameraMovement =
        ///     limpaiosModel
        ///         .controls
        ///         .GetOrAdd("cameraMovement", () => new CameraMovement());
        /// </example>
        public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TValue> createValue)
        {
            if (dict.TryGetValue(key, out TValue value))
            {
                return value;
            }

            // createValue runs only when the key is missing, and the stored value is what later
            // calls return.
            value = createValue();
            dict[key] = value;
            return value;
        }

        public static T[] WithItem<T>(this T[] array, T itemToAdd)
        {
            // Builds a new array one slot longer and leaves the input unchanged, so [a, b] with c
            // gives [a, b, c].
            var result = new T[array.Length + 1];
            Array.Copy(array, result, array.Length);
            result[array.Length] = itemToAdd;

            return result;
        }

        public static T[] WithoutItem<T>(this T[] array, T itemToRemove) where T : class
        {
            // Compares by reference, so every occurrence is removed, not just the first.
            return array.Where(item => item != itemToRemove).ToArray();
        }

        public static bool Any(this string value)
        {
            return value.Length > 0;
        }

        public static bool Any<T>(this T[] array)
        {
            return array.Length > 0;
        }

        public static bool Any<T>(this List<T> list)
        {
            return list.Count > 0;
        }

        public static bool Any<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            return dictionary.Count > 0;
        }
    }
}
