/*
 * String helpers that escape text for JSON string literals and turn a dictionary into a flat JSON
 * object.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GroundSchool.Core.Utils
{
    public static class JavaScriptRoutines
    {
        public static string JsonEscapeString(this string original)
        {
            return JsonEscapeString(original, "\\n");
        }
        /// <summary>
        /// Trims first, then escapes backslashes before quotes so the added backslashes are not
        /// doubled. Every line-break form becomes lineBreak, so a CR LF pair between a and b turns
        /// into a backslash followed by n. Null or empty input returns an empty string.
        /// </summary>
        public static string JsonEscapeString(string original, string lineBreak)
        {
            string escaped = string.Empty;
            if (!string.IsNullOrEmpty(original))
            {
                original = original.Trim();
                escaped = original.Replace("\\", "\\\\")
                    .Replace("\"", "\\\"")
                    .Replace("\r\n", lineBreak)
                    .Replace("\n\r", lineBreak)
                    .Replace("\n", lineBreak)
                    .Replace("\r", lineBreak)
                    .Replace("\t", "\\t")
                    .Replace(Environment.NewLine, lineBreak);
            }

            return escaped;
        }

        /// <summary>
        /// Keys are always quoted. Values are quoted only when TElement is string; otherwise their
        /// escaped ToString text is written bare, giving {"a":1} for an int value 1.
        /// </summary>
        public static string DictionaryToJson<TKey, TElement>(IDictionary<TKey, TElement> dictionary)
        {
            StringBuilder json = new StringBuilder();
            bool first = true;

            json.Append("{");
            foreach (KeyValuePair<TKey, TElement> pair in dictionary)
            {
                if (first) { first = false; } else { json.Append(","); }
                string key = JsonEscapeString(pair.Key.ToString());
                string value = JsonEscapeString(pair.Value.ToString());
                if (typeof(TElement) == typeof(string))
                {
                    json.AppendFormat("\"{0}\":\"{1}\"", key, value);
                }
                else
                {
                    json.AppendFormat("\"{0}\":{1}", key, value);
                }
            }
            json.Append("}");

            return json.ToString();
        }
    }
}
