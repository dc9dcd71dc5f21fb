/*
 * Reads application settings stored as name/value rows in tblSettings and exposes them as static
 * properties. Most database-backed properties memoize their first read in a nullable static field.
 * ResetMemoization clears those fields, so the next access reads the database again. Other
 * properties derive from TextConstants or fixed values. The release-date helpers parse
 * AppDateOfRelease against a list of accepted formats and return either a date or a yyyyMMddHH
 * number used as a database version. The instance members map one row of the SQLite table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GroundSchool.Core.Classes;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using SQLite;

namespace GroundSchool.Core.DataModels
{
    [Table("tblSettings")]
    public class Setting
    {
        /// <summary>
        /// This flag is static and writable; when true, HasAudio is false whatever the audio
        /// constant says.
        /// </summary>
        public static bool IS_TO_AMAZON_MARKET = false;
        /// <summary>
        /// Accepted formats for AppDateOfRelease: one- or two-digit month and day, a 12-hour clock
        /// and an AM/PM marker.
        /// </summary>
        public static string[] AppDateReleaseDateFormat = new string[] { "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy h:mm:ss tt", "M/dd/yyyy h:mm:ss tt", "MM/d/yyyy h:mm:ss tt" };

        /// <summary>
        /// Backing fields for the memoized settings; null means the value has not been read yet.
        /// </summary>
        private static int? groupId;
        private static string versionName;
        private static int? versionId;
        private static string audioIdEncodingData;
        private static DateTime? dateOfRelease;
        private static string familyName;
        private static string homeUrl;
        private static string shareResultUrl;
        private static string syncUrl;
        private static bool? isSimilarQuestionsEnabled;
        private static IEnumerable<MenuItem> menuItems;

        

        /// <summary>
        /// Gets the setting value; strip off its leading and trailing spaces.
        /// </summary>
        /// <param name="defaultValue">[string] defaultValue to return</param>
        public static string GetSettingValue(string name, string defaultValue, string dbContext = "_DEFAULT_")
        {
            var sValue = defaultValue;

            // Names are trimmed and upper-cased, and a blank name skips the query and returns the
            // default. The lookup uses LIKE rather than equality, so matching follows that
            // operator's rules.
            name = name.Trim().ToUpperInvariant();
            if (name != string.Empty)
            {
                // dbContext selects which database the setting is read from; "_DEFAULT_" is used
                // unless another context is named.
                var value = DSDatabase.Context[dbContext].GetScalar<string>("SELECT SValue FROM TBLSETTINGS WHERE SName LIKE ?", name);

                // A missing row leaves the default in place. A value that is found gets trimmed,
                // but the default itself is never trimmed.
                if (value != null)
                {
                    sValue = value.Trim();
                }
            }

            return sValue;
        }

        public static int GetDbReleaseVersion(string dbContext)
        {
            // Returns int.MaxValue when the context has no database or the stored date cannot be
            // parsed.
            var version = int.MaxValue;
            if (!DSDatabase.HasDB(dbContext))
            {
                return version;
            }

            var strDate = GetSettingValue("AppDateOfRelease", string.Empty, dbContext);

            var date = DateTime.MaxValue;
            // A parsed date becomes a sortable ten-digit number by formatting it as yyyyMMddHH,
            // with the hour in 24-hour form.
            if (DateTime.TryParseExact(strDate, AppDateReleaseDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                int.TryParse(date.ToString("yyyyMMddHH"), out version);

            return version;
        }

        public static DateTime GetDbReleaseDate(string dbContext)
        {
            var date = DateTime.MaxValue;
            if (!DSDatabase.HasDB(dbContext))
            {
                return date;
            }
            
            var strDate = GetSettingValue("AppDateOfRelease", string.Empty, dbContext);

            // A failed parse leaves date at its default value, so it is reset to
            // DateTime.MaxValue. Callers therefore see MaxValue both for a missing database and
            // for an unreadable date.
            if (!DateTime.TryParseExact(strDate, AppDateReleaseDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                date = DateTime.MaxValue;

            return date;
        }

        /// <summary>
        /// The menu items are cleared too and will be rebuilt from TextConstants on the next
        /// access. Test keeps a separate cache with its own reset.
        /// </summary>
        public static void ResetMemoization()
        {
            groupId = null;
            versionName = null;
            versionId = null;
            audioIdEncodingData = null;
            dateOfRelease = null;
            familyName = null;
            homeUrl = null;
            shareResultUrl = null;
            syncUrl = null;
            isSimilarQuestionsEnabled = null;
            menuItems = null;
        }

        public static int GroupId
        {
            get
            {
                if (groupId == null)
                {
                    // A missing or non-numeric GroupID gives 0.
                    groupId = GetSettingValueInteger("GroupID", 0);
                }

                return groupId.Value;
            }
        }

        public static string VersionName
        {
            get
            {
                if(versionName == null)
                {
                    versionName = GetSettingValue("AppVersionName", "");
                }
                return versionName;
            }
        }

        public static int VersionId
        {
            get
            {
                if (versionId == null)
                {
                    versionId = GetSettingValueInteger("AppVersionID", 0);
                }
                return versionId.Value;
            }
        }

        public static string AudioIdEncodingData
        {
            get
            {
                if (audioIdEncodingData == null)
                {
                    audioIdEncodingData = GetSettingValue("EncodingData", "");
                }
                return audioIdEncodingData;
            }
        }

        public static DateTime DateOfRelease
        {
            get
            {
                if (dateOfRelease == null)
                {
                    var strDateOfRelease = GetSettingValue("AppDateOfRelease", "");
                    DateTime dor;
                    // A missing or unparsable release date falls back to today's date at the time
                    // of the first read. That value stays memoized until the next reset.
                    if (!DateTime.TryParseExact(strDateOfRelease, AppDateReleaseDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dor))
                    {
                        dor = DateTime.Today;
                    }

                    dateOfRelease = dor;
                }
                
                return dateOfRelease.Value;
            }
        }

        public static TimeSpan TimeWithoutUpdate
        {
            get
            {
                // Measured against local time. When DateOfRelease used the today fallback, this is
                // the time since midnight of the day of the first read.
                return DateTime.Now - DateOfRelease;
            }
        }

        public static string FamilyName
        {
            get
            {
                if (familyName == null)
                {
                    familyName = GetSettingValue("AppFamilyName", "");
                }
                return familyName;
            }
        }

        public static string HomeUrl
        {
            get
            {
                if (homeUrl == null)
                {
                    homeUrl = GetSettingValue("AppHomeUrl", "");
                }
                return homeUrl;
            }
        }

        public static string HomeHostName
        {
            get
            {
                Uri uri;
                // Empty when HomeUrl is not an absolute URI, which includes the case where the
                // setting is missing.
                return Uri.TryCreate(HomeUrl, UriKind.Absolute, out uri) ? uri.Host : string.Empty;
            }
        }

        public static string ShareResultUrl
        {
            get
            {
                if (shareResultUrl == null)
                {
                    shareResultUrl = GetSettingValue("AppShareResultsUrl", "");
                }
                return shareResultUrl;
            }
        }

        public static string LicenseType => "PERSONAL";


        public static int AllowedMinutes
        {
            get
            {
                int minutes = 0;
                int.TryParse(TextConstants.ALLOWED_MINUTES, out minutes);

                // A constant that is zero or not an integer yields the default of 120 minutes.
                return minutes != 0 ? minutes : 120;
            }
        }

        public static int NumberOfQuestions
        {
            get
            {
                int numQ = 0;
                int.TryParse(TextConstants.NUMBER_OF_QUESTIONS, out numQ);

                // A constant that is zero or not an integer yields the default of 60 questions.
                return numQ != 0 ? numQ : 60;
            }
        }

        public static string AllFiguresPdfUrl
        {
            get
            {
                // Not memoized, so the setting is read on every access. When it is blank, a
                // built-in address carrying VersionId and GroupId is used instead.
                var url = GetSettingValue("AllFiguresPdfUrl", "");
                if (string.IsNullOrWhiteSpace(url))
                {
                    url = $"http://www.figures-host.example/script/getpdf.asp?appid={VersionId}&gid={GroupId}";
                }

                return url;
            }
        }

        public static bool HasAudio => !IS_TO_AMAZON_MARKET && TextConstants.AUDIO_ENABLED == "1";

        public static int MinDbVersion
        {
            get
            {
                int minVersion = 0;
                // A fixed date in the same yyyyMMddHH form as GetDbReleaseVersion, so the two
                // numbers can be compared directly.
                int.TryParse(new DateTime(2016, 8, 17, 0, 0, 0).ToString("yyyyMMddHH"), out minVersion);

                return minVersion;
            }
        }

        public static string SyncUrl
        {
            get
            {
                if (syncUrl == null)
                {
                    syncUrl = GetSettingValue("AppSyncURL", "");
                    if (string.IsNullOrWhiteSpace(syncUrl))
                    {
                        // A blank setting falls back to a built-in host path that has no scheme.
                        syncUrl = "www.sync-host.example/orelglobal/app/sync.asp";
                    }
                }
                return syncUrl;
            }
        }

        public static string ServerUrl(string url)
        {
            var serverUrl = GetSettingValue("AppServerURL", "");
            return string.IsNullOrWhiteSpace(serverUrl) ? url : System.Text.RegularExpressions.Regex.Replace(url, "^[a-z]+://[^/]+", serverUrl.TrimEnd('/'));
        }

        /// <summary>
        /// Content is decrypted for every VersionId except 26.
        /// </summary>
        public static bool ShouldDecryptContent => !VersionId.Equals(26);

        /// <summary>
        /// True when TextConstants.AVAILABLE_GROUPS has more than one entry.
        /// </summary>
        public static bool MoreThanOneGroupPerApp => TextConstants.AVAILABLE_GROUPS.Length > 1;

        public static IEnumerable<MenuItem> MenuItems
        {
            get
            {
                if (menuItems == null)
                {
                    menuItems = MenuItem.GetItemsFromString(TextConstants.MAIN_MENU_STRUCTURE);
                }

                return menuItems;
            }
        }

        public static bool IsAcsCodesEnabled => false;

        public static bool IsSimilarQuestionsEnabled => false;

        public static bool IsExplanationsAvailable => TextConstants.EXPLANATION_TITLE.ToUpperInvariant() != "ANSWER";

        /// <summary>
        /// FamilyName is upper-cased before comparing, so the case of the stored setting does not
        /// matter.
        /// </summary>
        public static bool Is5X5Family => FamilyName.ToUpperInvariant() == "FCC";

        public static bool IsDrivingFamily => FamilyName.ToUpperInvariant() == "DRIVE";

        public static int GetSettingValueInteger(string pName, int pDefaultValue)
        {
            var iValue = pDefaultValue;

            var value = GetSettingValue(pName, string.Empty);
            // An empty value returns the default without parsing. The reassignment is needed
            // because a failed TryParse writes 0 into iValue.
            if (value != string.Empty && !int.TryParse(value, out iValue))
            {
                iValue = pDefaultValue;
            }

            return iValue;
        }

        /// <summary>
        /// Column mapping for one row of tblSettings, used by the SQLite library.
        /// </summary>
        [PrimaryKey]
        [Column("ID")]
        public int Id { get; set; }

        [Column("SName")]
        public string Name { get; set; }

        [Column("SValue")]
        public string Value { get; set; }

        /// <summary>
        /// Sets Name and Value to empty strings and returns the same instance so calls can be
        /// chained.
        /// </summary>
        public Setting PopulateDefaultValues()
        {
            this.Name = "";
            this.Value = "";
            return this;
        }
    }
}
