/*
 * Decides which groups, tests and audio the user may open, using a list of owned products decoded
 * from stored or downloaded "confetti" text. The constructor loads the saved hex text, decodes it
 * and parses a ProductsList. ProcessConfetti, UpdateConfettiFromServer and Relock later replace
 * that list and save the new text. Checks branch on Setting.FamilyName: the FAA family matches
 * product names against each test of a group, and the other families match the group abbreviation
 * with a few fallback products. Results are cached in dictionaries that are replaced on relock or
 * when an update changes the item count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Group = GroundSchool.Core.DataModels.Group;
using TinyIoC;
using GroundSchool.Core;
using GroundSchool.Core.DataModels;
using CommonLibrary;
using CommonLibrary.Extensions;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core.Unlock
{
    public class UnlockManager
    {
        /// <summary>
        /// Holds the encoded confetti text: read in the constructor and in
        /// UpdateProductsAndSaveConfetti, and written there and in Relock.
        /// </summary>
        private IConfettiRepository confettiRepository;
        /// <summary>
        /// Decoded product items; all three IsUnlocked overloads return false while it has no
        /// items.
        /// </summary>
        private ProductsList products;
        /// <summary>
        /// Matches a run of hex digits between two markers containing CONFETTI, allowing
        /// HTML-escaped angle brackets; the hex and its whitespace land in the named group
        /// "confetti".
        /// </summary>
        private Regex rxConfetti;
        private Regex rxWhiteSpace;

        /// <summary>
        /// Keyed by upper-case test abbreviation; false results are cached as well as true ones.
        /// </summary>
        private Dictionary<string, bool> unlockedTests;
        /// <summary>
        /// Only the FAA branch of IsGroupUnlocked reads or fills this; other families recompute on
        /// every call.
        /// </summary>
        private Dictionary<int, bool> unlockedGroups;
        private Dictionary<int, bool> unlockedAudio;

        /// <summary>
        /// Resolves from TinyIoC on each access, so the caches belong to whichever instance the
        /// container returns; User and IsGroupHasFreeAudioAccess go through it.
        /// </summary>
        public static UnlockManager Instance
        {
            get { return TinyIoCContainer.Current.Resolve<UnlockManager>(); }
        }

        public bool IsAtLeastOneGroupUnlocked
        {
            get { return Group.GetList().Any(x => IsGroupUnlocked(x.Id)); }
        }

        public bool IsCurrentGroupUnlocked
        {
            get { return IsGroupUnlocked(Setting.GroupId); }
        }

        /// <summary>
        /// Uses the abbreviation overload of IsUnlocked, so it ignores the family.
        /// </summary>
        public bool IsSiteLicense
        {
            get { return IsUnlocked("SLZ"); }
        }

        /// <summary>
        /// Maps bundle codes to '!'-separated group abbreviations; owning ZZF opens any test whose
        /// group is ATP or FLE. Only the FAA matching reads it.
        /// </summary>
        private Dictionary<string, string> bundleProducts = new Dictionary<string, string>()
        {
            { "ZZT", "PVT!IFR!COM!CFI" },
            { "ZZF", "ATP!FLE" },
            { "ZZM", "AMG!AMA!AMP" },
            { "ZZP", "PVT!IFR!COM!CFI!ATP!FLE" },
            { "ZZY", "PVT!IFR!COM!CFI!ATP!FLE!AMG!AMA!AMP" }
        };

        /// <summary>
        /// The repository must already hold any previously saved confetti, since the product list
        /// is built from it here; the regexes are compiled once for reuse.
        /// </summary>
        public UnlockManager(IConfettiRepository confettiRepository)
        {
            this.confettiRepository = confettiRepository;
            this.unlockedTests = new Dictionary<string, bool>();
            this.unlockedGroups = new Dictionary<int, bool>();
            this.unlockedAudio = new Dictionary<int, bool>();

            rxConfetti = new Regex(@"((&lt;)*(\W*)CONFETTI(\W*)(&gt;)*[^A-Fa-f0-9]*)(?<confetti>([A-Fa-f0-9]+(\s*))+)([^A-Fa-f0-9]*(&lt;)*(\W*)CONFETTI(\W*)(gt;)*)",
                        RegexOptions.Compiled | RegexOptions.Multiline | RegexOptions.CultureInvariant);
            rxWhiteSpace = new Regex(@"\s",
                        RegexOptions.Compiled | RegexOptions.Multiline | RegexOptions.CultureInvariant);

            // Stored text is in hex form, and DecodeConfetti turns it back into what ProductsList
            // parses.
            var encoded = confettiRepository.Load();
            var decoded = DecodeConfetti(encoded);

            products = ProductsList.FromConfetti(decoded);
        }

        public bool IsGroupUnlocked(int groupId)
        {
            if (Setting.FamilyName == "FAA")
            {
                if (unlockedGroups.ContainsKey(groupId))
                    return unlockedGroups[groupId];

                // The predicate runs for each pairing of a test in the group with an owned product
                // name, and any true pair unlocks the group.
                var result = IsUnlocked(groupId, (productName, test) =>
                            {
                                if (IsFaaProductUnlocked(productName, test))
                                    return true;

                                // Owning MIL or CAX also opens tests that MPA or MPH would open.
                                if (productName == "MIL" || productName == "CAX")
                                {
                                    if (IsFaaProductUnlocked("MPA", test))
                                        return true;

                                    if (IsFaaProductUnlocked("MPH", test))
                                        return true;
                                }

                                // FIO tests open for an owned IOF, or for any product once the AFA
                                // or SIA test is unlocked. IsTestUnlocked uses
                                // IsFaaProductUnlocked directly, so this lambda never re-enters
                                // itself.
                                if (productName == "IOF" || IsTestUnlocked("AFA") || IsTestUnlocked("SIA"))
                                {
                                    if (IsFaaProductUnlocked("FIO", test))
                                        return true;
                                }

                                // Owning AFA also opens the MCI test, which IsFaaProductUnlocked
                                // accepts only in group 18.
                                if (productName == "AFA")
                                {
                                    if (IsFaaProductUnlocked("MCI", test))
                                        return true;
                                }

                                return false;
                            });

                unlockedGroups[groupId] = result;
                return result;
            }

            return IsUnlocked(groupId);
        }

        /// <summary>
        /// Tells whether the group of the named test is unlocked by plain product matching. An
        /// unknown abbreviation returns false and is not cached.
        /// </summary>
        private bool IsTestUnlocked(string testAbbriviation)
        {
            testAbbriviation = testAbbriviation.ToUpperInvariant();

            if (unlockedTests.ContainsKey(testAbbriviation))
                return unlockedTests[testAbbriviation];

            var test = Test.GetByAbbreviation(testAbbriviation);

            if (test == null)
                return false;

            var result = IsUnlocked(test.GroupId, IsFaaProductUnlocked);

            unlockedTests[testAbbriviation] = result;

            return result;
        }

        /// <summary>
        /// Applies to every family. A product whose name contains AUDIO opens audio for a group
        /// when the text after its first ':' decodes from hex to that group's abbreviation; the
        /// result is cached per group id.
        /// </summary>
        public bool IsGroupHasAudioAccess(int groupId)
        {
            if (unlockedAudio.ContainsKey(groupId))
                return unlockedAudio[groupId];

            var result = IsUnlocked(groupId, (productName, test) =>
            {
                var unlocked = false;

                if (productName.Contains("AUDIO", StringComparison.OrdinalIgnoreCase))
                {                   
                    var groupAbbreviation = productName.Split(':')[1].FromHex().Trim().ToUpperInvariant();
                    // A group that is not found leaves null, which never equals the decoded text,
                    // so access is refused.
                    var group = Group.GetById(test.GroupId);
                    unlocked = groupAbbreviation == group?.Abbreviation;
                }

                return unlocked;
            });

            unlockedAudio[groupId] = result;

            return result;
        }

        public bool IsGroupHasFreeAudioAccess(int groupId)
        {
            // Needs both an unlocked group and a free-audio flag from the audio database, and it
            // goes through Instance rather than this object.
            return UnlockManager.Instance.IsGroupUnlocked(groupId) && GroundSchool.Core.DataModels.UserDatabase.Audio.IsAudioFree(groupId);
        }

        /// <summary>
        /// Tries every owned product name against every test of the group and stops at the first
        /// match; an empty product list returns before any tests are loaded.
        /// </summary>
        private bool IsUnlocked(int groupId, Func<string, Test, bool> predicate)
        {
            if (!products.HasItems)
                return false;

            var productNames = GetProductNames();
            var tests = Test.GetListByGroupId(groupId);

            var unlocked = tests.Any(x =>
                           {
                               return productNames.Any(y => predicate(y, x));
                           });

            return unlocked;
        }

        /// <summary>
        /// Exact match against names that GetProductNames has already trimmed and upper-cased the
        /// same way.
        /// </summary>
        private bool IsUnlocked(string groupAbbreviation)
        {
            groupAbbreviation = groupAbbreviation.Trim().ToUpperInvariant();

            if (!products.HasItems)
                return false;

            var productNames = GetProductNames();

            var unlocked = productNames.Any(x => x == groupAbbreviation);

            return unlocked;
        }

        /// <summary>
        /// Handles the non-FAA families, keyed on the group abbreviation; an unlisted family name
        /// unlocks nothing.
        /// </summary>
        private bool IsUnlocked(int groupId)
        {
            var groupAbbreviation = Group.GetAbbreviation(groupId).Trim().ToUpperInvariant();

            switch (Setting.FamilyName)
            {
                case "CANADA":
                    return IsCanadaProductUnlocked(groupAbbreviation);

                case "UK":
                    return IsUKProductUnlocked(groupAbbreviation);

                case "FCC":
                    return IsFiveByFiveProductUnlocked(groupAbbreviation);

                case "JAA":
                case "ChinaATPL":
                case "ChinaCAAC":

                    return IsUnlocked(groupAbbreviation);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Matches one product against one test: a bundle by membership, IOF only the FIO test in
        /// group 17, MCI only the MCI test in group 18, and anything else by equal abbreviation.
        /// </summary>
        private bool IsFaaProductUnlocked(string productName, Test test)
        {
            if (IsBundleProduct(productName))
                return IsBundleContainsTest(productName, test.Abbreviation);

            if (productName == "IOF")
                return test.Abbreviation == "FIO" && test.GroupId == 17;

            if (productName == "MCI")
                return productName == test.Abbreviation && test.GroupId == 18;

            return productName == test.Abbreviation;
        }

        /// <summary>
        /// With only CPP owned, CPR fails its direct match, falls back to CPV, which also fails
        /// directly, then to CPP, which matches, so CPR is unlocked.
        /// </summary>
        private bool IsCanadaProductUnlocked(string groupAbbreviation)
        {
            if (IsUnlocked(groupAbbreviation))
                return true;

            if (groupAbbreviation == "CPV")
                return IsCanadaProductUnlocked("CPP");

            if (groupAbbreviation == "CSP")
            {
                if (IsCanadaProductUnlocked("CP1"))
                    return true;

                return IsCanadaProductUnlocked("CPV");
            }

            if (groupAbbreviation == "CPR")
                return IsCanadaProductUnlocked("CPV");

            return false;
        }

        /// <summary>
        /// Groups starting with UP are also unlocked by owning PPL; PPL itself does not start with
        /// UP, so the recursion stops there.
        /// </summary>
        private bool IsUKProductUnlocked(string groupAbbreviation)
        {
            if (IsUnlocked(groupAbbreviation))
                return true;

            var firstTwoCharacters = groupAbbreviation.Substring(0, 2);

            return firstTwoCharacters == "UP" && IsUKProductUnlocked("PPL");
        }

        private bool IsFiveByFiveProductUnlocked(string groupAbbreviation)
        {
            if (IsUnlocked(groupAbbreviation))
                return true;

            // The recursive FBF call stops after its own direct check because FBF is neither HCO
            // nor HAM.
            return (groupAbbreviation == "HCO" || groupAbbreviation == "HAM") && IsFiveByFiveProductUnlocked("FBF");
        }

        /// <summary>
        /// Only items with a PRODUCT key count, and trimming and upper-casing the names makes later
        /// comparisons case-insensitive.
        /// </summary>
        private string[] GetProductNames()
        {
            var productNames = products
                                .Items
                                .Where(x => x.ContainsKey("PRODUCT"))
                                .Select(x => x["PRODUCT"].Trim().ToUpperInvariant())
                                .ToArray();

            return productNames;
        }

        /// <summary>
        /// Text with no valid marked block is ignored; otherwise the hex inside it is applied and
        /// saved.
        /// </summary>
        public void ProcessConfetti(string confettiContainer)
        {
            if (!IsValidConfetti(confettiContainer))
                return;

            var confetti = ExtractConfetti(confettiContainer);

            UpdateProductsAndSaveConfetti(confetti);
        }

        /// <summary>
        /// Clears the stored text, the in-memory list and all caches, so every check returns false
        /// until new confetti is applied.
        /// </summary>
        public void Relock()
        {
            confettiRepository.Save(String.Empty);
            this.products.Clear();

            this.unlockedTests = new Dictionary<string, bool>();
            this.unlockedGroups = new Dictionary<int, bool>();
            this.unlockedAudio = new Dictionary<int, bool>();
        }

        public bool IsValidConfetti(string confetti)
        {
            return !string.IsNullOrWhiteSpace(confetti) && rxConfetti.IsMatch(confetti);
        }

        /// <summary>
        /// Requests confetti for the owner's email, encoded by EncryptByCharCode, and applies the
        /// whole trimmed response without marker extraction. Any exception is caught and ignored,
        /// so callers get no error.
        /// </summary>
        public void UpdateConfettiFromServer()
        {
            try
            {
                var handle = TextConstants.CONFETTI_URL +  "?ud=" + UnlockManager.User.Email.EncryptByCharCode();
                var client = new System.Net.WebClient();
                var result = client.DownloadString(handle);

                UpdateProductsAndSaveConfetti(result.Trim());
            }
            catch
            { }
        }

        /// <summary>
        /// Matches PRODUCT exactly, without the trimming and case folding used elsewhere, and
        /// returns that item's VALUE or an empty string.
        /// </summary>
        public string GetSiteLicenseUnlockCode()
        {
            const string productName = "SLZ";
            
            var siteLicenseItems = this.products
                .Items
                .Where(x => x.ContainsKey("PRODUCT") && x["PRODUCT"] == productName);

            var result = siteLicenseItems.FirstOrDefault();

            if (result == null || !result.ContainsKey("VALUE"))
                return string.Empty;

            return result["VALUE"];
        }

        /// <summary>
        /// Empty input is ignored. The previous list is rebuilt only to compare item counts, and
        /// the new text is saved as received, in the hex form the constructor decodes.
        /// </summary>
        private void UpdateProductsAndSaveConfetti(string confetti)
        {
            if (!string.IsNullOrEmpty(confetti))
            {
                var currentEncoded = confettiRepository.Load();
                var currentDecoded = DecodeConfetti(currentEncoded);

                var products = ProductsList.FromConfetti(currentDecoded);

                this.products = ProductsList.FromConfetti(DecodeConfetti(confetti));

                confettiRepository.Save(confetti);

                // при появлении новых продуктов разлочим все, что можно
                if (products.Items.Count() != this.products.Items.Count())
                {
                    this.unlockedTests = new Dictionary<string, bool>();
                    this.unlockedGroups = new Dictionary<int, bool>();
                    this.unlockedAudio = new Dictionary<int, bool>();
                }
            }
        }

        /// <summary>
        /// Takes the first match and removes all whitespace, including line breaks from wrapped
        /// text, from the captured hex.
        /// </summary>
        private string ExtractConfetti(string confettiContainer)
        {
            var match = rxConfetti.Match(confettiContainer);

            if (match != null && !String.IsNullOrWhiteSpace(match.Value))
            {
                var confettiResult = rxWhiteSpace.Replace(match.Groups["confetti"].Value, String.Empty);
                return confettiResult;
            }

            return String.Empty;
        }

        /// <summary>
        /// Hex decoding runs before LoTransform; the constructor and updates both read stored text
        /// this way.
        /// </summary>
        private string DecodeConfetti(string confetti)
        {
            return confetti.FromHex()
                   .LoTransform("CONFETTI_DECODE_KEY_PLACEHOLDER");
        }

        /// <summary>
        /// Collects the abbreviations of every test in the bundle's groups and skips names with no
        /// matching group; the code must be a bundleProducts key, which IsBundleProduct checks
        /// first.
        /// </summary>
        private string[] GetProductsForBundle(string bundleCode)
        {
            bundleCode = bundleCode.Trim().ToUpperInvariant();
            var productNames = bundleProducts[bundleCode].Split('!');

            var products = new List<string>();

            foreach (var productName in productNames)
            {
                var group = Group.GetByAbbreviation(productName);

                if (group != null)
                {
                    var tests = Test.GetListByGroupId(group.Id)
                                                .Select(x => x.Abbreviation)
                                                .ToArray();

                    products.AddRange(tests);
                }
            }

            return products.ToArray();
        }

        private bool IsBundleProduct(string bundleCode)
        {
            bundleCode = bundleCode.Trim().ToUpperInvariant();
            return bundleProducts.Keys.Contains(bundleCode);
        }

        private bool IsBundleContainsTest(string bundleCode, string testAbbreviation)
        {
            bundleCode = bundleCode.Trim().ToUpperInvariant();
            testAbbreviation = testAbbreviation.Trim().ToUpperInvariant();

            // The expanded list is rebuilt on every call.
            var result = GetProductsForBundle(bundleCode).Contains(testAbbreviation);

            return result;
        }

        /// <summary>
        /// Reads the owner's details from the USER entries of the current product list on each
        /// access.
        /// </summary>
        public static class User
        {
            public static string FirstName
            {
                get { return GetUserAttribute("FirstName"); }
            }

            public static string LastName
            {
                get { return GetUserAttribute("LastName"); }
            }

            /// <summary>
            /// Joins the names with one space, so if both are missing the result is a single space.
            /// </summary>
            public static string FullName
            {
                get { return FirstName + " " + LastName; }
            }

            public static string Email
            {
                get { return GetUserAttribute("Email"); }
            }

            public static string Phone
            {
                get { return GetUserAttribute("Phone"); }
            }

            public static string Address
            {
                get { return GetUserAttribute("Address"); }
            }

            public static string Company
            {
                get { return GetUserAttribute("Company"); }
            }

            public static string CompanyLogoBase64
            {
                get { return String.Empty; }
            }

            /// <summary>
            /// A missing value or any exception gives an empty string, and control characters are
            /// then stripped.
            /// </summary>
            private static string GetUserAttribute(string key)
            {
                string value;

                try
                {
                    value = UnlockManager.Instance.products.Item("USER", key);

                    if (String.IsNullOrWhiteSpace(value))
                        value = String.Empty;
                }
                catch
                {
                    value = String.Empty;
                }

                value = value.RemoveControlCharacters();

                return value;
            }

            /// <summary>
            /// Places each value in its table cell as read, so missing details show as empty cells.
            /// </summary>
            public static string GetFormatterInfo()
            {
                var result = new StringBuilder()
                    .AppendLine("<div class='user-info'>")
                    .AppendLine("<div>Registered to:</div>")
                    .AppendLine("<table>")
                    .AppendLine("<tr>")
                    .AppendLine("<td class='user-name left'>" + FullName + "</td>")
                    .AppendLine("<td class='right'>" + Email + "</td>")
                    .AppendLine("</tr>")
                    .AppendLine("<tr>")
                    .AppendLine("<td class='left'>" + Company + "</td>")
                    .AppendLine("<td class='right'>" + Phone + "</td>")
                    .AppendLine("</tr>")
                    .AppendLine("<tr>")
                    .AppendLine("<td class='left'>" + Address + "</td>")
                    .AppendLine("<td></td>")
                    .AppendLine("</tr>")
                    .AppendLine("</table>")
                    .AppendLine("</div>")
                    .ToString();

                return result;
            }

            public static string ToJson()
            {
                var jsonBuilder = new JsonBuilder();

                jsonBuilder.WriteObject(jb =>
                {
                    jb
                    .WriteProperty("firstName", FirstName, true)
                    .WriteProperty("lastName", LastName, true)
                    .WriteProperty("fullName", FullName, true)
                    .WriteProperty("email", Email, true)
                    .WriteProperty("phone", Phone, true)
                    .WriteProperty("address", Address, true)
                    .WriteProperty("company", Company, true)
                    .WriteProperty("companyLogoBase64", CompanyLogoBase64, true);
                });

                return jsonBuilder.ToString();
            }
        }
    }
}
