// Stand-in for the maker's utility library (not rebuilt): string, number, collection and Unity helpers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Extensions.System
{
    public static class SystemExtensions
    {
        public static bool EqualsIgnoreCase(this string s, string other) =>
            string.Equals(s, other, StringComparison.OrdinalIgnoreCase);

        public static bool ContainsIgnoreCase(this string s, string part) =>
            s.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        public static string ToPascalCase(this string s)
        {
            string result = "";
            foreach (string word in s.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                result += char.ToUpperInvariant(word[0]) + word.Substring(1);
            return result;
        }

        public static string UnescapeBasic(this string s) => s.Replace("\\n", "\n").Replace("\\t", "\t");

        public static long ToUnixMillisecs(this DateTime time) =>
            new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();

        public static DateTime ToDateTimeFromUnixMillisecs(this long millisecs) =>
            DateTimeOffset.FromUnixTimeMilliseconds(millisecs).UtcDateTime;

        public static int ClampTo(this int value, int min, int max) => Math.Min(Math.Max(value, min), max);

        public static int ClampToPositive(this int value) => Math.Max(value, 0);

        public static bool IsOdd(this int value) => value % 2 != 0;
    }
}

namespace Extensions.System.Colections
{
    public static class CollectionExtensions
    {
        public static IList<T> ToList<T>(this IEnumerable<T> items) => new List<T>(items);

        public static T RandomItem<T>(this IEnumerable<T> items)
        {
            IList<T> list = items as IList<T> ?? new List<T>(items);
            return list[global::UnityEngine.Random.Range(0, list.Count)];
        }

        // A filter, not a projection; IList<T> makes it win over LINQ's Select for lists.
        public static IList<T> Select<T>(this IList<T> items, Func<T, bool> predicate)
        {
            var kept = new List<T>();
            foreach (T item in items)
                if (predicate(item)) kept.Add(item);
            return kept;
        }

        public static IList<TResult> ConvertItems<T, TResult>(this IList<T> items, Func<T, TResult> convert)
        {
            var result = new List<TResult>();
            foreach (T item in items) result.Add(convert(item));
            return result;
        }
    }
}

namespace Extensions.UnityEngine
{
    public static class UnityExtensions
    {
        public static void DestroyChildren(this Transform parent)
        {
            var children = new List<Transform>();
            for (int i = 0; i < parent.childCount; i++) children.Add(parent.GetChild(i));
            foreach (Transform child in children)
            {
                child.SetParent(null);
                global::UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        public static void SortChildren<T>(this Transform parent, Comparison<T> comparison) where T : Component
        {
            var items = new List<T>();
            foreach (T item in parent.ChildrenAsComponents<T>())
                if (item != null) items.Add(item);
            items.Sort(comparison);
            for (int i = 0; i < items.Count; i++) items[i].transform.SetSiblingIndex(i);
        }

        public static IEnumerable<T> ChildrenAsComponents<T>(this Transform parent) where T : Component
        {
            var result = new List<T>();
            for (int i = 0; i < parent.childCount; i++) result.Add(parent.GetChild(i).GetComponent<T>());
            return result;
        }

        public static Color WithAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
    }
}

namespace Extensions.UnityEngine.UI
{
    public static class CanvasGroupExtensions
    {
        public static void EnableAllInteraction(this CanvasGroup group) => group.interactable = group.blocksRaycasts = true;

        public static void DisableAllInteraction(this CanvasGroup group) => group.interactable = group.blocksRaycasts = false;

        public static void ShowAndActivate(this CanvasGroup group)
        {
            group.alpha = 1f;
            group.gameObject.SetActive(true);
            group.EnableAllInteraction();
        }

        public static void HideAndDeactivate(this CanvasGroup group)
        {
            group.alpha = 0f;
            group.DisableAllInteraction();
            group.gameObject.SetActive(false);
        }
    }
}

namespace Extensions.UnityEngine.EditorUtilities
{
    [Serializable]
    public class InspectorList<T> : List<T> { }
}

namespace Extensions.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class WarningIfNullAttribute : Attribute
    {
        public readonly string message;
        public WarningIfNullAttribute(string message) { this.message = message; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class LimitedAttribute : Attribute
    {
        public readonly int min, max;
        public LimitedAttribute(int min, int max) { this.min = min; this.max = max; }
    }
}

namespace Extensions.Tuple
{
    public class Tuple<T1, T2>
    {
        public T1 Item1;
        public T2 Item2;
        public Tuple(T1 item1, T2 item2) { Item1 = item1; Item2 = item2; }
    }
}
