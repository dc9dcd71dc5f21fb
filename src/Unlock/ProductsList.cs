/*
 * Parses a length-prefixed string into named sections of key/value pairs and looks values up by
 * section and key. Each field is written as its length, a semicolon and that many characters.
 * FromConfetti reads whole entries, and AddProduct splits each one into section name, key and
 * value before TryAdd stores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroundSchool.Core.Unlock
{
    public class ProductsList
    {
        private const string Delimiter = ";";
        private Dictionary<string, Dictionary<string, string>> bucket = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, string>[] Items { get => bucket.Values.ToArray(); }
        public bool HasItems { get => Items.Length != 0; }

        private ProductsList() { }

        /// <summary>
        /// Keeps reading while more than one character remains. A malformed length throws from
        /// Convert.ToInt32 or Substring.
        /// </summary>
        public static ProductsList FromConfetti(string confetti)
        {
            ProductsList section = new ProductsList();
            while (confetti.Length > 1)
            {
                string sectionName = GetEntry(ref confetti);
                section.AddProduct(sectionName);
            }

            return section;
        }

        /// <summary>
        /// An entry has the form n;HEAD VALUE, where HEAD is the first n characters and holds two
        /// length-prefixed fields. For 6;1;a1;bVAL the head 1;a1;b gives section a and key b, and
        /// the value is VAL. An entry without a semicolon adds nothing.
        /// </summary>
        private void AddProduct(string rawSection, string value = null)
        {
            if (value == null)
            {
                string[] dataSections = rawSection.Split(Delimiter.ToCharArray(), 2);

                if (dataSections.Length == 2)
                {
                    int sectionSize = Convert.ToInt32(dataSections[0]);
                    rawSection = dataSections[1];
                    value = rawSection.Substring(sectionSize);

                    AddProduct(rawSection, value);
                }
            }
            else
            {
                string sectionName = GetEntry(ref rawSection);
                string key = GetEntry(ref rawSection);

                TryAdd(sectionName, key, value);
            }
        }

        /// <summary>
        /// A later value for the same section and key replaces the earlier one.
        /// </summary>
        public void TryAdd(string sectionNameKey, string key, string value)
        {
            Dictionary<string, string> section;
            if (bucket.TryGetValue(sectionNameKey, out section))
            {
                try
                {
                    section[key] = value;
                }
                catch
                {
                    section.Add(key, value);
                }
            }
            else
            {
                section = new Dictionary<string, string>() { { key, value } };
                bucket.Add(sectionNameKey, section);
            }
        }

        public void Clear()
        {
            bucket = null;
            bucket = new Dictionary<string, Dictionary<string, string>>();
        }

        public string Item(string sectionName, string key)
        {
            Dictionary<string, string> section;
            string value;

            if (bucket.TryGetValue(sectionName, out section) && section.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }


        /// <summary>
        /// Returns the first length-prefixed field and removes it from data: 3;abc2;de yields abc
        /// and leaves 2;de.
        /// </summary>
        private static string GetEntry(ref string data)
        {
            string[] dataSections = data.Split(Delimiter.ToCharArray(), 2);

            int sectionSize = Convert.ToInt32(dataSections[0]);
            string section = dataSections[1].Substring(0, sectionSize);
            data = dataSections[1].Substring(sectionSize);
            return section;
        }
    }
}
