using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra
{
    /// <summary>
    /// Small helpers on collections, numbers and nullable values used throughout the engine.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Joins the items with ", ". With includeAnd the last one follows ", and " (e.g. "I, and
        /// II"); with lastSeparator it follows " and " (e.g. "A, B and C"). Surround, when given,
        /// wraps each item's text.
        /// </summary>
        public static string ToCommaList<T>(this IEnumerable<T> list, bool includeAnd = false, bool lastSeparator = false, Func<string, string> surround = null)
        {
            List<string> items = list.Select(item => item?.ToString()).ToList();
            if (surround != null)
            {
                items = items.Select(surround).ToList();
            }

            if (items.Count > 1 && (includeAnd || lastSeparator))
            {
                string last = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);
                string separator = includeAnd ? ", and " : " and ";
                return string.Join(", ", items) + separator + last;
            }

            return string.Join(", ", items);
        }

        /// <summary>
        /// Wraps a single item in a sequence of one.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new T[] { item };
        }

        /// <summary>
        /// The position of the first item equal to the given one, or null when it is absent.
        /// </summary>
        public static int? IndexOf<T>(this IEnumerable<T> list, T item)
        {
            int index = 0;
            foreach (T element in list)
            {
                if (EqualityComparer<T>.Default.Equals(element, item))
                {
                    return index;
                }

                index++;
            }

            return null;
        }

        /// <summary>
        /// Picks up to count distinct items at random, drawing only from the given Random so the
        /// same seed picks the same items. Evaluated at once.
        /// </summary>
        public static IEnumerable<T> TakeRandom<T>(this IEnumerable<T> list, int count, Random rng)
        {
            List<T> items = list.ToList();
            int taken = Math.Min(count, items.Count);
            for (int i = 0; i < taken; i++)
            {
                int j = rng.Next(i, items.Count);
                T swap = items[i];
                items[i] = items[j];
                items[j] = swap;
            }

            return items.GetRange(0, Math.Max(taken, 0));
        }

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates), drawing only from the given Random so the
        /// same seed gives the same order.
        /// </summary>
        public static void Shuffle<T>(this List<T> list, Random rng)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        /// <summary>
        /// Puts newItem in the slot of the first oldItem; nothing changes when oldItem is absent.
        /// </summary>
        public static void Replace<T>(this List<T> list, T oldItem, T newItem)
        {
            int index = list.IndexOf(oldItem);
            if (index >= 0)
            {
                list[index] = newItem;
            }
        }

        /// <summary>
        /// Joins the items with the separator; an item that is itself a collection (other than a
        /// string) is written the same way, in brackets.
        /// </summary>
        public static string ToRecursiveString<T>(this IEnumerable<T> list, string separator)
        {
            return string.Join(separator, list.Select(item => item is IEnumerable inner && !(item is string)
                ? "[" + inner.Cast<object>().ToRecursiveString(separator) + "]"
                : item?.ToString()));
        }

        /// <summary>
        /// The singular word for a count of exactly 1, the plural one otherwise, e.g.
        /// "card" for 1 and "cards" for 2. The count itself is not included.
        /// </summary>
        public static string ToString_SingularOrPlural(this int number, string singular, string plural)
        {
            return number == 1 ? singular : plural;
        }

        /// <summary>
        /// True only when the value is set and false.
        /// </summary>
        public static bool IsFalse(this bool? value)
        {
            return value == false;
        }

        /// <summary>
        /// True only when the value is set and equal to the given number.
        /// </summary>
        public static bool HasValueEqualTo(this int? value, int number)
        {
            return value.HasValue && value.Value == number;
        }

        /// <summary>
        /// True only when the value is set and at most the given number.
        /// </summary>
        public static bool HasValueLessThanOrEqualTo(this int? value, int number)
        {
            return value.HasValue && value.Value <= number;
        }
    }
}
