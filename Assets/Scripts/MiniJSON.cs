/*
 * Thin JSON helpers over Prime31.Json. getString returns empty when the map, key or value is
 * missing. Nested maps and lists come back as JSON text, and numbers use invariant formatting, so
 * 1.5 gives "1.5" in any locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Norvitia
{
    public static class MiniJSON
    {
        public static object jsonDecode(string json)
        {
            return Prime31.Json.decode(json);
        }
    }

    public static class MiniJsonExtensions
    {
        public static string getString(this Dictionary<string, object> dict, string key)
        {
            object value;
            if (dict == null || key == null || !dict.TryGetValue(key, out value) || value == null)
            {
                return string.Empty;
            }
            if (value is string)
            {
                return (string)value;
            }
            if (value is Dictionary<string, object> || value is List<object>)
            {
                return Prime31.Json.encode(value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
