/*
 * Converts objects into string pairs by reflecting over their public properties, either as a
 * dictionary or as a key/value list that can repeat keys. Also adds helpers for parsing a boolean
 * and removing a list's last item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SynoNo.Core.Extensions
{
    public static class ObjectExtensions
    {
        public static Dictionary<string, string> ToDictionary(this object data)
        {
            // Each value becomes a string through ToString, and a null value becomes "".
            return data.GetType().GetProperties().ToDictionary(x => x.Name, x => x.GetValue(data)?.ToString() ?? "");
        }

        public static bool ToBool(this object data)
        {
            if (data == null)
            {
                return false;
            }

            // Only text that bool.TryParse accepts, such as "True" or "false", gives a real
            // result; anything else, such as 1, leaves b false.
            bool.TryParse(data.ToString(), out var b);
            return b;
        }

        /// <summary>
        /// Removes the last element, like popping a stack; a null or empty list is left unchanged.
        /// </summary>
        public static void Pop<T>(this IList<T> data)
        {
            if (data == null || data.Count == 0)
            {
                return;
            }

            data.RemoveAt(data.Count - 1);
        }

        public static IList<KeyValuePair<string, string>> ToHttpCompatibleKeyValues(this object data)
        {
            var results = new List<KeyValuePair<string, string>>();

            // A string dictionary is returned as its own pairs without reflection.
            if (data is Dictionary<string, string> d)
            {
                return d.ToList();
            }

            var props = data.GetType().GetProperties().ToArray();
            foreach (var prop in props)
            {
                string value;
                if (prop.PropertyType == typeof(DateTime))
                {
                    // Uses the round-trip "o" format, which keeps full precision and the
                    // DateTimeKind.
                    value = (prop.GetValue(data) as DateTime?)?.ToString("o");
                }
                else if (prop.PropertyType == typeof(string))
                {
                    // Strings are tested before IEnumerable because a string enumerates its
                    // characters, which would give one pair per character.
                    value = prop.GetValue(data)?.ToString();
                }
                else if (prop.GetValue(data) is IEnumerable enumerable)
                {
                    // Each element becomes its own pair under the same name; for example, Ids =
                    // [1, 2] gives (Ids, 1) and (Ids, 2).
                    foreach (var str in enumerable)
                    {
                        results.Add(new KeyValuePair<string, string>(prop.Name, str.ToString()));
                    }

                    continue;
                }
                else
                {
                    value = prop.GetValue(data)?.ToString();
                }

                results.Add(new KeyValuePair<string, string>(prop.Name, value));
            }

            return results;
        }
    }
}
