// Stand-in for CommonLibrary.Extensions, written from the calls the GroundSchool library makes.
// ToHex/FromHex, LoTransform and EncryptByCharCode stand for the maker's unpublished ciphers: plain reversible transforms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace CommonLibrary.Extensions
{
    public static class StringExtensions
    {
        public static string ToFileUrl(this string path) => string.IsNullOrEmpty(path) ? path : new Uri(Path.GetFullPath(path)).AbsoluteUri;

        public static string ToSchemeUrl(this string path, string schemeName) =>
            string.IsNullOrEmpty(path) ? path : schemeName + "://" + string.Join("/", path.Replace('\\', '/').Split('/').Select(Uri.EscapeDataString));

        public static string HtmlToPlainText(this string html)
        {
            if (string.IsNullOrEmpty(html)) return html;
            var text = Regex.Replace(html, @"<(br|p|div|li|tr)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }

        public static string EscapeXml(this string text) => WebUtility.HtmlEncode(text ?? string.Empty).Replace("'", "&apos;");

        public static string ToHtmlNewLine(this string text) => (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "<br/>");

        /// <summary>Each character as its code, joined by dots.</summary>
        public static string EncryptByCharCode(this string text) => string.Join(".", (text ?? string.Empty).Select(c => ((int)c).ToString()));

        public static string ToHex(this string text) => string.Concat(Encoding.UTF8.GetBytes(text ?? string.Empty).Select(b => b.ToString("x2")));

        public static string FromHex(this string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>Each character XOR-ed with the key's, cycling the key: applied twice it gives the text back.</summary>
        public static string LoTransform(this string text, string key) =>
            new string(text.Select((c, i) => (char)(c ^ (key[i % key.Length] & 0x7F))).ToArray());

        public static string RemoveControlCharacters(this string text) => text == null ? null : new string(text.Where(c => !char.IsControl(c)).ToArray());

        public static bool IsValidEmail(this string email) => !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static string GetUntilOrSelf(this string text, string marker, StringComparison comparison)
        {
            var index = text.IndexOf(marker, comparison);
            return index < 0 ? text : text.Substring(0, index);
        }

        public static string ReplaceString(this string text, string oldValue, string newValue, StringComparison comparison)
        {
            var result = new StringBuilder();
            int start = 0, index;
            while ((index = text.IndexOf(oldValue, start, comparison)) >= 0)
            {
                result.Append(text, start, index - start).Append(newValue);
                start = index + oldValue.Length;
            }
            return result.Append(text, start, text.Length - start).ToString();
        }

        public static string ReplaceFirstOccurrance(this string text, string search, string replacement)
        {
            var index = text.IndexOf(search, StringComparison.Ordinal);
            return index < 0 ? text : text.Substring(0, index) + replacement + text.Substring(index + search.Length);
        }

        public static string CleanFileName(this string fileName) => new string(fileName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());

        public static bool Contains(this string text, string value, StringComparison comparison) => text.IndexOf(value, comparison) >= 0;
    }

    public static class OtherExtensions
    {
        public static double BytesToMegabytes(this double bytes) => bytes / 1048576.0;

        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children) =>
            source.SelectMany(item => new[] { item }.Concat((children(item) ?? Enumerable.Empty<T>()).Flatten(children)));

        public static string ToJson(this IEnumerable<IJsonSerializable> items) => "[" + string.Join(",", items.Select(i => i.ToJson())) + "]";
    }
}
