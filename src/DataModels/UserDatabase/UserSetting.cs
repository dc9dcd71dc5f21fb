/*
 * Stores named text settings as rows of a SETTING table (ID, NAME, VALUE) and gives static helpers
 * that read and write them in a database context chosen by key, with int, long and bool values
 * kept as text ("1"/"0" for bools). Most static properties cache one setting in a private static
 * field: the first read loads it, a set updates the field and writes through to the database, and
 * ResetMemoization clears the fields so the next read reloads. Account-related settings (emails,
 * password, login flags, user id) fall back to the user databases of installed groups when the
 * USER context has no useful value. Their setters write to USER and then to every installed
 * group's database through a shared "GROUP_USER_TEMP" context that is rebound once per group.
 * Dates are kept as yyyyMMddHH strings in the invariant culture, so minutes and seconds are
 * dropped on write.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SQLite;
using GroundSchool.Core.Contracts.Services;
using Newtonsoft.Json;
using TinyIoC;
#endregion
namespace GroundSchool.Core.DataModels.UserDatabase {
    /// <summary>
    /// Each instance is one row of the SETTING table. The static members below build, load and save
    /// those rows; they do not use any instance state.
    /// </summary>
    [Table ("SETTING")]
    public class UserSetting {
        /// <summary>
        /// Resolved once through the TinyIoC container when the class is first used. Only the two
        /// language properties use it, to supply their default value.
        /// </summary>
        static ILanguageService languageService =
            TinyIoCContainer.Current.Resolve<ILanguageService> ();

        /// <summary>
        /// Returns the trimmed stored text for a name, or defaultValue if there is none. The name
        /// must not be null, since Trim is called on it. A name that is empty after trimming skips
        /// the query and returns the default.
        /// </summary>
        public static string GetSettingValue (string name, string defaultValue, string dbContext = "USER") {
            string result = defaultValue;
            // Uses the same normalization as SetSettingValue, so " user_email" and "USER_EMAIL"
            // address the same row.
            name = name.Trim ().ToUpperInvariant ();

            if (name != string.Empty) {
                // The normalized name is passed as a query parameter rather than spliced into the
                // SQL text. The value is read as a single scalar from whichever connection the
                // dbContext key selects.
                string value = DSDatabase.Context[dbContext].GetScalar<String> ("SELECT VALUE FROM SETTING WHERE NAME LIKE ?",
                                   name);

                // Only a null result keeps the default. A row whose VALUE is empty returns "", so
                // callers that want to fall back on blank values check for that themselves, as
                // Email does.
                if (value != null) {
                    result = value.Trim ();
                }
            }

            return result;
        }

        /// <summary>
        /// Checks installed groups in the order Group.GetInstalled returns them, skipping any
        /// without a user database. For each one it rebinds the shared "GROUP_USER_TEMP" context to
        /// that group's database and reads the name. The first value that differs from defaultValue
        /// is returned. A group that stores exactly the default looks the same as a missing row, so
        /// the search moves on. Example: with default "", group A has no row and group B stores
        /// "x@y", so the result is "x@y".
        /// </summary>
        public static string GetSettingValueForInstalledGroups (string name, string defaultValue) {
            var result = defaultValue;

            foreach (var group in Group.GetInstalled ()) {
                if (group.ExistsUserDb) {
                    // Every group reuses the one context key, so after the loop it points at the
                    // last group visited. Anything else using "GROUP_USER_TEMP" must not run in
                    // between.
                    DSDatabase.SetDB (group.UserDbName, "GROUP_USER_TEMP", false);
                    result = GetSettingValue (name, defaultValue, "GROUP_USER_TEMP");
                    // Stops at the first group that holds a non-default value; later groups are
                    // not read.
                    if (result != defaultValue) {
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Goes through the text "1"/"0". Only a returned "1" gives true. With default false, a
        /// group storing "true" ends the search (it differs from "0") and still gives false. With
        /// default true, a group storing "0" gives false.
        /// </summary>
        public static bool GetSettingValueForInstalledGroups (string name, bool defaultValue) {
            return GetSettingValueForInstalledGroups (name, defaultValue ? "1" : "0") == "1";
        }

        /// <summary>
        /// Searches with an empty default, so the first group with any non-blank text wins, even if
        /// that text equals defaultValue. Text that cannot be parsed, such as "abc", yields 0
        /// rather than defaultValue, because TryParse overwrites val on failure.
        /// </summary>
        public static int GetSettingValueForInstalledGroups (string name, int defaultValue) {
            var value = GetSettingValueForInstalledGroups (name, "");
            if (string.IsNullOrEmpty (value)) {
                return defaultValue;
            }
            int val = defaultValue;
            int.TryParse (value, out val);
            return val;
        }

        /// <summary>
        /// Same flow as the int overload, with long parsing; unparsable text also yields 0 here.
        /// </summary>
        public static long GetSettingValueForInstalledGroups (string name, long defaultValue) {
            var value = GetSettingValueForInstalledGroups (name, "");
            if (string.IsNullOrEmpty (value)) {
                return defaultValue;
            }
            long val = defaultValue;
            long.TryParse (value, out val);
            return val;
        }

        /// <summary>
        /// Sets every listed cache field to null so the matching property reloads from the database
        /// on its next read. Call this when the underlying database changes, or after writing a
        /// setting directly through SetSettingValue, which does not touch these fields.
        /// </summary>
        public static void ResetMemoization () {
            email = null;
            unlockEmail = null;
            password = null;
            statusShareVariant = null;
            quizScreenMode = null;
            audioAutoAdvance = null;
            audioLoopToBeginning = null;
            dataMigrationVersion = null;
            showDemoView = null;
            showUpdateAvailableAlert = null;
            reviewWindowWidth = null;
            reviewWindowHeight = null;
            reviewFontSize = null;
            quizQuestionFontSize = null;
            quizExplanationFontSize = null;
            showAudioReminder = null;
            studyStatusResultsLoaded = null;
            currentUserId = null;
            syncOnStartup = null;
            showTimer = null;
            currentQuestionLanguage = null;
            currentExplanationLanguage = null;
            questionRepeatCount = null;
            viewedMessagesIds = null;
            cachedMessagesJson = null;
            lastSyncDate = null;
            lastUpdateDate = null;
            dateAcceptedPrivacy = null;
            updateProgress = null;
            showUnpopulatedAcsCodes = null;
            definitionUnderline = null;
            isCloudLoggedIn = null;
            isAutoSync = null;
            isStartup = null;
            fitExplanationImage = null;
        }

        /// <summary>
        /// Not cached: each read queries USER and parses again. Blank text reads as
        /// DateTime.MinValue. Text in any other format than yyyyMMddHH makes ParseExact throw a
        /// FormatException.
        /// </summary>
        public static DateTime DateAcceptedTransferredToNewApp {
            get {
                var dateString = UserSetting.GetSettingValue ("DATE_ACCEPTED_TRANSFERRED_TO_NEW",
                                     string.Empty,
                                     "USER");
                if (string.IsNullOrWhiteSpace (dateString)) {
                    return DateTime.MinValue;
                }
                else {
                    return DateTime
                           .ParseExact (dateString, "yyyyMMddHH",
                                        System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            // Writes only to USER. Because of the hour format, a value read back is the assigned
            // time cut down to its hour.
            set { UserSetting.SetSettingValue ("DATE_ACCEPTED_TRANSFERRED_TO_NEW", value.ToString ("yyyyMMddHH", CultureInfo.InvariantCulture), "USER"); }
        }

        /// <summary>
        /// Null means not loaded yet. Once loaded, even "" is cached, so a missing email is not
        /// looked up again until ResetMemoization or a set.
        /// </summary>
        private static string email;
        /// <summary>
        /// A read checks USER first and falls back to the installed groups only when USER's value
        /// is blank. A set updates the cache, USER and every installed group database.
        /// </summary>
        public static string Email {
            get {
                if (email == null) {
                    email = UserSetting.GetSettingValue ("USER_EMAIL", "");

                    if (string.IsNullOrWhiteSpace (email)) {
                        email = GetSettingValueForInstalledGroups ("USER_EMAIL", "");
                    }
                }
                return email;
            }
            set {
                email = value;
                UserSetting.SetSettingValue ("USER_EMAIL", value);
                SetSettingValueForInstalledGroups ("USER_EMAIL", value);
            }
        }

        /// <summary>
        /// Cache for UnlockEmail, with the same null-means-unloaded rule as email.
        /// </summary>
        private static string unlockEmail;
        /// <summary>
        /// Same lookup and write order as Email, under the UNLOCK_EMAIL name.
        /// </summary>
        public static string UnlockEmail {
            get {
                if (unlockEmail == null) {
                    unlockEmail = UserSetting.GetSettingValue("UNLOCK_EMAIL", "");

                    if (string.IsNullOrWhiteSpace(unlockEmail))
                    {
                        unlockEmail = GetSettingValueForInstalledGroups("UNLOCK_EMAIL", "");
                    }
                }
                return unlockEmail;
            }
            set {
                unlockEmail = value;
                UserSetting.SetSettingValue("UNLOCK_EMAIL", value);
                SetSettingValueForInstalledGroups("UNLOCK_EMAIL", value);
            }
        }

        /// <summary>
        /// Cache for Password; null means not loaded yet.
        /// </summary>
        private static string password;
        /// <summary>
        /// Same USER-then-groups read and all-databases write as Email, under USER_PASSWORD.
        /// </summary>
        public static string Password {
            get {
                if (password == null) {
                    password = UserSetting.GetSettingValue ("USER_PASSWORD", "");

                    if (string.IsNullOrWhiteSpace (password)) {
                        password = GetSettingValueForInstalledGroups ("USER_PASSWORD", "");
                    }
                }
                return password;
            }
            set {
                password = value;
                UserSetting.SetSettingValue ("USER_PASSWORD", value);
                SetSettingValueForInstalledGroups ("USER_PASSWORD", value);
            }
        }

        /// <summary>
        /// Null means not loaded; once loaded, the flag stays cached until it is set.
        /// </summary>
        private static bool? isSiteLicenseLoggedIn;
        /// <summary>
        /// The groups are searched only when USER reads as false, so a true in USER or in any
        /// group's database wins over false elsewhere.
        /// </summary>
        public static bool IsSiteLicenseLoggedIn {
            get {
                if (!isSiteLicenseLoggedIn.HasValue) {
                    isSiteLicenseLoggedIn = GetSettingValue ("SITE_LICENSE_LOGGED_IN", false);

                    if (isSiteLicenseLoggedIn == false) {
                        isSiteLicenseLoggedIn = GetSettingValueForInstalledGroups ("SITE_LICENSE_LOGGED_IN", false);
                    }
                }
                return isSiteLicenseLoggedIn.Value;
            }
            set {
                isSiteLicenseLoggedIn = value;
                UserSetting.SetSettingValue ("SITE_LICENSE_LOGGED_IN", value);
                SetSettingValueForInstalledGroups ("SITE_LICENSE_LOGGED_IN", value);
            }
        }

        /// <summary>
        /// Null means not loaded; ResetMemoization clears this one.
        /// </summary>
        private static bool? isCloudLoggedIn;
        /// <summary>
        /// Same rule as IsSiteLicenseLoggedIn: a true in USER or any installed group wins.
        /// </summary>
        public static bool IsCloudLoggedIn {
            get {
                if (!isCloudLoggedIn.HasValue) {
                    isCloudLoggedIn = GetSettingValue ("CLOUD_LOGGED_IN", false);

                    if (isCloudLoggedIn == false) {
                        isCloudLoggedIn = GetSettingValueForInstalledGroups ("CLOUD_LOGGED_IN", false);
                    }
                }
                return isCloudLoggedIn.Value;
            }
            set {
                isCloudLoggedIn = value;
                UserSetting.SetSettingValue ("CLOUD_LOGGED_IN", value);
                SetSettingValueForInstalledGroups ("CLOUD_LOGGED_IN", value);
            }
        }

        /// <summary>
        /// Null means not loaded; ResetMemoization clears this one.
        /// </summary>
        private static bool? isAutoSync;
        /// <summary>
        /// Defaults to true, and the groups are searched only while the value is true. An explicit
        /// "0" in USER is therefore final. If USER is missing, a group storing "0" makes the result
        /// false, because "0" differs from the default "1".
        /// </summary>
        public static bool IsAutoSync {
            get {
                if (!isAutoSync.HasValue) {
                    isAutoSync = GetSettingValue ("IS_AUTO_SYNC", true);

                    if (isAutoSync == true) {
                        isAutoSync = GetSettingValueForInstalledGroups ("IS_AUTO_SYNC", true);
                    }
                }
                return isAutoSync.Value;
            }
            set {
                isAutoSync = value;
                UserSetting.SetSettingValue ("IS_AUTO_SYNC", value);
                SetSettingValueForInstalledGroups ("IS_AUTO_SYNC", value);
            }
        }

        /// <summary>
        /// Null means not loaded; a loaded 0 is cached like any other id.
        /// </summary>
        private static long? currentUserId;
        /// <summary>
        /// A missing or unparsable USER value becomes 0 through TryParse, and 0 triggers the group
        /// search with the long overload. A set writes the id to USER and to every installed group.
        /// </summary>
        public static long CurrentUserId {
            get {
                if (!currentUserId.HasValue) {
                    long.TryParse (UserSetting.GetSettingValue ("CURRENT_USER_ID", "0"), out var storedUserId);
                    currentUserId = storedUserId;

                    if (currentUserId == 0) {
                        currentUserId = GetSettingValueForInstalledGroups ("CURRENT_USER_ID", 0L);
                    }
                }
                return currentUserId.Value;
            }
            set {
                currentUserId = value;
                UserSetting.SetSettingValue ("CURRENT_USER_ID", value);
                SetSettingValueForInstalledGroups ("CURRENT_USER_ID", value);
            }
        }

        /// <summary>
        /// Cached as the enum type; null means not loaded.
        /// </summary>
        private static StudyStatus.ShareVariant? statusShareVariant;
        /// <summary>
        /// Read as an integer with default 1 and cast straight to the enum. A set stores the enum's
        /// integer value in USER.
        /// </summary>
        public static StudyStatus.ShareVariant StatusShareVariant {
            get {
                if (!statusShareVariant.HasValue) {
                    statusShareVariant = (StudyStatus.ShareVariant)UserSetting.GetSettingValueInteger ("STATUS_SHARE_VARIANT",
                            1, "USER");
                }

                return statusShareVariant.Value;
            }
            set {
                statusShareVariant = value;
                UserSetting.SetSettingValue ("STATUS_SHARE_VARIANT", (int)value, "USER");
            }
        }

        /// <summary>
        /// Integer mode with default 0, cached after the first read.
        /// </summary>
        private static int? quizScreenMode;
        public static int QuizScreenMode {
            get {
                if (!quizScreenMode.HasValue) {
                    quizScreenMode = UserSetting.GetSettingValueInteger ("QUIZ_SCREEN_MODE", 0, "USER");
                }

                return quizScreenMode.Value;
            }
            set {
                quizScreenMode = value;
                UserSetting.SetSettingValue ("QUIZ_SCREEN_MODE", value, "USER");
            }
        }

        /// <summary>
        /// Flag stored under AUDIO_AUTO_ADVANCE_MODE with default false, USER only.
        /// </summary>
        private static bool? audioAutoAdvance;
        public static bool AudioAutoAdvance {
            get {
                if (!audioAutoAdvance.HasValue) {
                    audioAutoAdvance = GetSettingValue ("AUDIO_AUTO_ADVANCE_MODE", false, "USER");
                }
                return audioAutoAdvance.Value;
            }
            set {
                audioAutoAdvance = value;
                UserSetting.SetSettingValue ("AUDIO_AUTO_ADVANCE_MODE", value, "USER");
            }
        }

        /// <summary>
        /// Flag with default false, cached and written through to USER only.
        /// </summary>
        private static bool? audioLoopToBeginning;
        public static bool AudioLoopToBeginning {
            get {
                if (!audioLoopToBeginning.HasValue) {
                    audioLoopToBeginning = GetSettingValue ("AUDIO_LOOP_TO_BEGINNING", false, "USER");
                }
                return audioLoopToBeginning.Value;
            }
            set {
                audioLoopToBeginning = value;
                UserSetting.SetSettingValue ("AUDIO_LOOP_TO_BEGINNING", value, "USER");
            }
        }

        /// <summary>
        /// Integer with default 0 when the row is missing or unparsable; cached like the other
        /// integers.
        /// </summary>
        private static int? dataMigrationVersion;
        public static int DataMigrationVersion {
            get {
                if (!dataMigrationVersion.HasValue) {
                    dataMigrationVersion = UserSetting.GetSettingValueInteger ("DATA_MIGRATION_VERSION", 0, "USER");
                }

                return dataMigrationVersion.Value;
            }
            set {
                dataMigrationVersion = value;
                UserSetting.SetSettingValue ("DATA_MIGRATION_VERSION", value, "USER");
            }
        }

        /// <summary>
        /// Rebuilt on every read and never stored. It has the form "name - testName version". If no
        /// test matches the session's test id, the name is empty, which leaves two spaces before
        /// the version.
        /// </summary>
        public static string ApplicationTitle {
            get {
                var test = Test.GetById (SessionManager.Current.TestId);
                return string.Format ("{0} - {1} {2}", ApplicationData.Instance.ApplicationName,
                                      test?.Name ?? "",
                                      ApplicationData.Instance.ApplicationVersion);
            }
        }

        /// <summary>
        /// Flag with default false, USER only.
        /// </summary>
        private static bool? showDemoView;
        public static bool ShowDemoView {
            get {
                if (!showDemoView.HasValue) {
                    showDemoView = UserSetting.GetSettingValue ("SHOW_DEMO_VIEW", false, "USER");
                }

                return showDemoView.Value;
            }
            set {
                showDemoView = value;
                UserSetting.SetSettingValue ("SHOW_DEMO_VIEW", value, "USER");
            }
        }

        /// <summary>
        /// Flag with default false, USER only.
        /// </summary>
        private static bool? showUpdateAvailableAlert;
        public static bool ShowUpdateAvailableAlert {
            get {
                if (!showUpdateAvailableAlert.HasValue) {
                    showUpdateAvailableAlert = UserSetting.GetSettingValue ("SHOW_UPDATE_AVAILABLE_ALERT", false,
                                                                            "USER");
                }

                return showUpdateAvailableAlert.Value;
            }
            set {
                showUpdateAvailableAlert = value;
                UserSetting.SetSettingValue ("SHOW_UPDATE_AVAILABLE_ALERT", value, "USER");
            }
        }

        /// <summary>
        /// Defaults to 1024 when no row exists.
        /// </summary>
        private static int? reviewWindowWidth;
        public static int ReviewWindowWidth {
            get {
                if (!reviewWindowWidth.HasValue) {
                    reviewWindowWidth = UserSetting.GetSettingValueInteger ("REVIEW_WINDOW_WIDTH", 1024, "USER");
                }

                return reviewWindowWidth.Value;
            }
            set {
                // The minimum is enforced only on set: assigning 800 stores 1024, while 1280 is
                // stored as is. A smaller value already in the database is returned as read.
                if (value >= 1024) {
                    reviewWindowWidth = value;
                }
                else {
                    reviewWindowWidth = 1024;
                }

                UserSetting.SetSettingValue ("REVIEW_WINDOW_WIDTH", reviewWindowWidth.Value, "USER");
            }
        }

        /// <summary>
        /// Defaults to 768 when no row exists.
        /// </summary>
        private static int? reviewWindowHeight;
        public static int ReviewWindowHeight {
            get {
                if (!reviewWindowHeight.HasValue) {
                    reviewWindowHeight = UserSetting.GetSettingValueInteger ("REVIEW_WINDOW_HEIGHT", 768, "USER");
                }

                return reviewWindowHeight.Value;
            }
            set {
                // Minimum of 768 on set: assigning 600 stores 768. The stored value is written
                // from the cache, so the database and the cache agree.
                if (value >= 768) {
                    reviewWindowHeight = value;
                }
                else {
                    reviewWindowHeight = 768;
                }

                UserSetting.SetSettingValue ("REVIEW_WINDOW_HEIGHT", reviewWindowHeight.Value, "USER");
            }
        }

        /// <summary>
        /// Font size with default 14. Unlike the window sizes, it is not range-checked on set.
        /// </summary>
        private static int? reviewFontSize;
        public static int ReviewFontSize {
            get {
                if (!reviewFontSize.HasValue) {
                    reviewFontSize = UserSetting.GetSettingValueInteger ("REVIEW_FONT_SIZE", 14, "USER");
                }

                return reviewFontSize.Value;
            }
            set {
                reviewFontSize = value;
                UserSetting.SetSettingValue ("REVIEW_FONT_SIZE", reviewFontSize.Value, "USER");
            }
        }

        /// <summary>
        /// Question font size, default 14, no range check.
        /// </summary>
        private static int? quizQuestionFontSize;
        public static int QuizQuestionFontSize {
            get {
                if (!quizQuestionFontSize.HasValue) {
                    quizQuestionFontSize = UserSetting.GetSettingValueInteger ("QUIZ_QUESTION_FONT_SIZE", 14, "USER");
                }

                return quizQuestionFontSize.Value;
            }
            set {
                quizQuestionFontSize = value;
                UserSetting.SetSettingValue ("QUIZ_QUESTION_FONT_SIZE", quizQuestionFontSize.Value, "USER");
            }
        }

        /// <summary>
        /// Explanation font size, default 14, no range check.
        /// </summary>
        private static int? quizExplanationFontSize;
        public static int QuizExplanationFontSize {
            get {
                if (!quizExplanationFontSize.HasValue) {
                    quizExplanationFontSize = UserSetting.GetSettingValueInteger ("QUIZ_EXPLANATION_FONT_SIZE", 14,
                                                                                  "USER");
                }

                return quizExplanationFontSize.Value;
            }
            set {
                quizExplanationFontSize = value;
                UserSetting.SetSettingValue ("QUIZ_EXPLANATION_FONT_SIZE", quizExplanationFontSize.Value, "USER");
            }
        }

        /// <summary>
        /// Read-only flag that advances a stored counter each time it is loaded. Because the result
        /// is cached, the counter moves at most once per ResetMemoization cycle or process start.
        /// </summary>
        private static bool? showAudioReminder;
        public static bool ShowAudioReminder {
            get {
                if (!showAudioReminder.HasValue) {
                    var reminderCount = UserSetting.GetSettingValueInteger ("AUDIO_REMINDER_COUNT", 0, "USER");

                    // The counter is incremented before the comparison. Example: stored 19 becomes
                    // 20, giving true if Setting.HasAudio. Stored 5 becomes 6, giving false.
                    showAudioReminder = ((++reminderCount) == 20) && Setting.HasAudio;

                    // Writes the new count back, with 20 wrapping to 0, so the reminder comes
                    // around again after another twenty loads.
                    UserSetting.SetSettingValue ("AUDIO_REMINDER_COUNT", reminderCount == 20 ? 0 : reminderCount, "USER");
                }

                return showAudioReminder.Value;
            }
        }

        /// <summary>
        /// Flag with default false, USER only.
        /// </summary>
        private static bool? studyStatusResultsLoaded;
        public static bool StudyStatusResultsLoaded {
            get {
                if (!studyStatusResultsLoaded.HasValue) {
                    studyStatusResultsLoaded = UserSetting.GetSettingValue ("STUDY_STATUS_RESULTS_LOADED", false, "USER");
                }

                return studyStatusResultsLoaded.Value;
            }
            set {
                studyStatusResultsLoaded = value;
                UserSetting.SetSettingValue ("STUDY_STATUS_RESULTS_LOADED", value, "USER");
            }
        }

        /// <summary>
        /// Flag with default false, cached and written through to USER.
        /// </summary>
        private static bool? syncOnStartup;
        public static bool SyncOnStartup {
            get {
                if (!syncOnStartup.HasValue) {
                    syncOnStartup = UserSetting.GetSettingValue ("SYNC_ON_STARTUP", false, "USER");
                }

                return syncOnStartup.Value;
            }
            set {
                syncOnStartup = value;
                UserSetting.SetSettingValue ("SYNC_ON_STARTUP", value, "USER");
            }
        }

        /// <summary>
        /// Flag with default false, USER only.
        /// </summary>
        private static bool? isStartup;
        public static bool IsStartup {
            get {
                if (!isStartup.HasValue) {
                    isStartup = UserSetting.GetSettingValue ("IS_STARTUP", false, "USER");
                }

                return isStartup.Value;
            }
            set {
                isStartup = value;
                UserSetting.SetSettingValue ("IS_STARTUP", value, "USER");
            }
        }

        /// <summary>
        /// Defaults to true, so a missing row shows the timer.
        /// </summary>
        private static bool? showTimer;
        public static bool ShowTimer {
            get {
                if (!showTimer.HasValue) {
                    showTimer = UserSetting.GetSettingValue ("SHOW_TIMER", true, "USER");
                }

                return showTimer.Value;
            }
            set {
                showTimer = value;
                UserSetting.SetSettingValue ("SHOW_TIMER", value, "USER");
            }
        }

        /// <summary>
        /// Flag with default false, USER only.
        /// </summary>
        private static bool? updateProgress;
        public static bool UpdateProgress {
            get {
                if (!updateProgress.HasValue) {
                    updateProgress = UserSetting.GetSettingValue ("UPDATE_PROGRESS", false, "USER");
                }

                return updateProgress.Value;
            }
            set {
                updateProgress = value;
                UserSetting.SetSettingValue ("UPDATE_PROGRESS", value, "USER");
            }
        }

        /// <summary>
        /// Flag with default false, stored under SHOW_UNPOPULATED_ACSCODES.
        /// </summary>
        private static bool? showUnpopulatedAcsCodes;
        public static bool ShowUnpopulatedAcsCodes {
            get {
                if (!showUnpopulatedAcsCodes.HasValue) {
                    showUnpopulatedAcsCodes = UserSetting.GetSettingValue ("SHOW_UNPOPULATED_ACSCODES", false, "USER");
                }

                return showUnpopulatedAcsCodes.Value;
            }
            set {
                showUnpopulatedAcsCodes = value;
                UserSetting.SetSettingValue ("SHOW_UNPOPULATED_ACSCODES", value, "USER");
            }
        }

        /// <summary>
        /// Null means not loaded. Setting null clears the cache, so the next read queries again.
        /// </summary>
        private static string currentQuestionLanguage;
        /// <summary>
        /// If there is no stored row, the default is the language service's default language name
        /// in upper case, or "" when the service returns no language.
        /// </summary>
        public static string CurrentQuestionLanguage {
            get {
                if (currentQuestionLanguage == null) {
                    currentQuestionLanguage = UserSetting.GetSettingValue (
                        "CURRENT_QUESTION_LANGUAGE",
                        languageService.GetDefaultLanguage()?.Name.ToUpperInvariant() ?? string.Empty,
                        "USER");
                }

                return currentQuestionLanguage;
            }
            set {
                currentQuestionLanguage = value;
                UserSetting.SetSettingValue ("CURRENT_QUESTION_LANGUAGE", value, "USER");
            }
        }

        /// <summary>
        /// Null means not loaded; it follows the same default rule as the question language.
        /// </summary>
        private static string currentExplanationLanguage;
        /// <summary>
        /// Kept separate from CurrentQuestionLanguage, so questions and explanations can use
        /// different languages.
        /// </summary>
        public static string CurrentExplanationLanguage {
            get {
                if (currentExplanationLanguage == null) {
                    currentExplanationLanguage = UserSetting.GetSettingValue (
                        "CURRENT_EXPLANATION_LANGUAGE",
                        languageService.GetDefaultLanguage()?.Name.ToUpperInvariant() ?? string.Empty,
                        "USER");
                }

                return currentExplanationLanguage;
            }
            set {
                currentExplanationLanguage = value;
                UserSetting.SetSettingValue ("CURRENT_EXPLANATION_LANGUAGE", value, "USER");
            }
        }

        /// <summary>
        /// Defaults to 1 when the row is missing or unparsable.
        /// </summary>
        private static int? questionRepeatCount;
        public static int QuestionRepeatCount {
            get {
                if (!questionRepeatCount.HasValue) {
                    questionRepeatCount = UserSetting.GetSettingValueInteger ("QUESTION_REPEAT_COUNT", 1, "USER");
                }

                return questionRepeatCount.Value;
            }
            set {
                // Values below 1 are raised to 1: assigning 0 or -3 stores 1.
                questionRepeatCount = value < 1 ? 1 : value;
                UserSetting.SetSettingValue ("QUESTION_REPEAT_COUNT", questionRepeatCount.Value, "USER");
            }
        }

        /// <summary>
        /// Holds the raw JSON text for ViewedMessagesIds, not the set itself.
        /// </summary>
        private static string viewedMessagesIds;
        /// <summary>
        /// Caches the raw yyyyMMddHH text, not the DateTime.
        /// </summary>
        private static string dateAcceptedPrivacy;
        /// <summary>
        /// A blank cache forces a database read, so while no date is stored, every read queries
        /// again. The text is parsed on every read and returns MinValue when blank.
        /// </summary>
        public static DateTime DateAcceptedPrivacy {
            get {
                if (string.IsNullOrWhiteSpace (dateAcceptedPrivacy)) {
                    dateAcceptedPrivacy = UserSetting.GetSettingValue ("DATE_ACCEPTED_PRIVACY", string.Empty, "USER");
                }

                if (string.IsNullOrWhiteSpace (dateAcceptedPrivacy)) {
                    return DateTime.MinValue;
                }
                else {
                    return DateTime
                           .ParseExact (dateAcceptedPrivacy, "yyyyMMddHH",
                                        System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            set {
                dateAcceptedPrivacy = value.ToString ("yyyyMMddHH", CultureInfo.InvariantCulture);
                UserSetting.SetSettingValue ("DATE_ACCEPTED_PRIVACY", dateAcceptedPrivacy, "USER");
            }
        }

        /// <summary>
        /// Each read deserializes a new HashSet from the cached JSON, so adding to the returned set
        /// does not save anything. Assign the set back to persist it. Example: take the set, add
        /// "7", assign it back, and the text ["7"] is stored.
        /// </summary>
        public static HashSet<string> ViewedMessagesIds {
            get {
                if (String.IsNullOrWhiteSpace (viewedMessagesIds)) {
                    viewedMessagesIds = UserSetting.GetSettingValue ("VIEWED_MESSAGES_IDS", string.Empty, "USER");
                }

                if (String.IsNullOrWhiteSpace (viewedMessagesIds)) {
                    return new HashSet<string> ();
                }
                else {
                    return JsonConvert.DeserializeObject<HashSet<string>> (viewedMessagesIds);
                }
            }
            set {
                // The cache holds the serialized text, so the next read rebuilds the set from it
                // without a database query.
                viewedMessagesIds = JsonConvert.SerializeObject (value);
                UserSetting.SetSettingValue ("VIEWED_MESSAGES_IDS", viewedMessagesIds, "USER");
            }
        }

        /// <summary>
        /// Raw JSON text. A blank cache is reloaded on each read, so an empty value is never
        /// cached.
        /// </summary>
        private static string cachedMessagesJson;
        public static string CachedMessagesJson {
            get {
                if (String.IsNullOrWhiteSpace (cachedMessagesJson)) {
                    cachedMessagesJson = UserSetting.GetSettingValue ("CACHED_MESSAGES_JSON", string.Empty, "USER");
                }
                return cachedMessagesJson;
            }
            set {
                cachedMessagesJson = value;
                UserSetting.SetSettingValue ("CACHED_MESSAGES_JSON", cachedMessagesJson, "USER");
            }
        }

        /// <summary>
        /// Cached as yyyyMMddHH text and parsed on every read; blank reads as MinValue.
        /// </summary>
        private static string lastUpdateDate;
        public static DateTime LastUpdateDate {
            get {
                if (String.IsNullOrWhiteSpace (lastUpdateDate)) {
                    lastUpdateDate = UserSetting.GetSettingValue ("LAST_UPDATE_DATE", string.Empty, "USER");
                }

                if (string.IsNullOrWhiteSpace (lastUpdateDate)) {
                    return DateTime.MinValue;
                }
                else {
                    return DateTime
                           .ParseExact (lastUpdateDate, "yyyyMMddHH",
                                        System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            set {
                lastUpdateDate = value.ToString ("yyyyMMddHH", CultureInfo.InvariantCulture);
                UserSetting.SetSettingValue ("LAST_UPDATE_DATE", lastUpdateDate, "USER");
            }
        }

        /// <summary>
        /// Same storage and parsing as LastUpdateDate, under LAST_SYNC_DATE.
        /// </summary>
        private static string lastSyncDate;
        public static DateTime LastSyncDate {
            get {
                if (String.IsNullOrWhiteSpace (lastSyncDate)) {
                    lastSyncDate = UserSetting.GetSettingValue ("LAST_SYNC_DATE", string.Empty, "USER");
                }
                if (string.IsNullOrWhiteSpace (lastSyncDate)) {
                    return DateTime.MinValue;
                }
                else {
                    return DateTime
                           .ParseExact (lastSyncDate, "yyyyMMddHH",
                                        System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            set {
                lastSyncDate = value.ToString ("yyyyMMddHH", CultureInfo.InvariantCulture);
                UserSetting.SetSettingValue ("LAST_SYNC_DATE", lastSyncDate, "USER");
            }
        }

        /// <summary>
        /// Defaults to true when the row is missing.
        /// </summary>
        private static bool? fitExplanationImage;
        public static bool FitExplanationImage {
            get {
                if (!fitExplanationImage.HasValue) {
                    fitExplanationImage = GetSettingValue ("FIT_EXPLANATION_IMAGE", true, "USER");
                }

                return fitExplanationImage.Value;
            }
            set {
                fitExplanationImage = value;
                UserSetting.SetSettingValue ("FIT_EXPLANATION_IMAGE", value, "USER");
            }
        }

        /// <summary>
        /// Flag with default false, USER only.
        /// </summary>
        private static bool? definitionUnderline;
        public static bool DefinitionUnderline {
            get {
                if (!definitionUnderline.HasValue) {
                    definitionUnderline = GetSettingValue ("DEFINITION_UNDERLINE", false, "USER");
                }

                return definitionUnderline.Value;
            }
            set {
                definitionUnderline = value;
                UserSetting.SetSettingValue ("DEFINITION_UNDERLINE", value, "USER");
            }
        }

        /// <summary>
        /// Reads the text with an empty default. Missing or empty text gives defaultValue, and so
        /// does text that does not parse. Example: " 42 " is trimmed to "42" and gives 42, while
        /// "abc" gives defaultValue.
        /// </summary>
        public static int GetSettingValueInteger (string name, int defaultValue, string dbContext = "USER") {
            int result = defaultValue;

            string value = UserSetting.GetSettingValue (name, string.Empty, dbContext);
            // Resetting to defaultValue is needed because a failed TryParse has already set result
            // to 0.
            if (value != string.Empty &&
                    !int.TryParse (value, out result)) {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Only a stored integer equal to 1 is true, so "2" reads as false. Text that does not
        /// parse, such as "yes", gives the default.
        /// </summary>
        public static bool GetSettingValue (string name, bool defaultValue, string dbContext = "USER") {
            return GetSettingValueInteger (name, defaultValue ? 1 : 0, dbContext) == 1;
        }

        /// <summary>
        /// Integer read that always uses the USER context.
        /// </summary>
        public static int GetSettingValue (string name, int defaultValue) {
            return GetSettingValueInteger (name, defaultValue, "USER");
        }

        /// <summary>
        /// Creates or updates one row. The name is normalized the same way the read side normalizes
        /// it, and an empty name is ignored. None of the static cache fields are updated here, so
        /// writing a name that a property caches leaves that property stale until ResetMemoization.
        /// </summary>
        public static void SetSettingValue (string name, string value, string dbContext = "USER") {
            name = name.Trim ().ToUpperInvariant ();

            if (name != string.Empty) {
                // Loads every row of the context through List and filters them in memory by name,
                // ignoring case; only the first match is used. The cost grows with the size of the
                // table.
                var setting = DSDatabase.Context[dbContext]
                              .List<UserSetting>()
                              .Where (x => x.Name.Equals (name, StringComparison.OrdinalIgnoreCase))
                              .FirstOrDefault ();

                if (setting != null) {
                    // An unchanged value skips the save, so repeated sets of the same value cause
                    // no write.
                    if (setting.Value != value) {
                        setting.Value = value;
                        DSDatabase.Context[dbContext].Save (setting);
                    }
                }
                else {
                    // A new row is created with a null Id, which lets the AutoIncrement key assign
                    // one when it is saved.
                    setting = new UserSetting();
                    setting.Name = name;
                    setting.Value = value;
                    DSDatabase.Context[dbContext].Save (setting);
                }
            }
        }

        /// <summary>
        /// Formats the integer with the current culture's ToString and stores it as text.
        /// </summary>
        public static void SetSettingValue (string name, int value, string dbContext = "USER") {
            SetSettingValue (name, value.ToString (), dbContext);
        }

        /// <summary>
        /// Long overload; it always writes to USER.
        /// </summary>
        public static void SetSettingValue (string name, long value) {
            SetSettingValue (name, value.ToString (), "USER");
        }

        /// <summary>
        /// Stores true as 1 and false as 0, which matches how GetSettingValue reads a bool.
        /// </summary>
        public static void SetSettingValue (string name, bool value, string dbContext = "USER") {
            SetSettingValue (name, value ? 1 : 0, dbContext);
        }

        /// <summary>
        /// Writes to each installed group that has a user database, rebinding "GROUP_USER_TEMP" for
        /// each one. It does not write to USER; callers such as the Email setter do that
        /// separately.
        /// </summary>
        public static void SetSettingValueForInstalledGroups (string name, string value) {
            foreach (var group in Group.GetInstalled ()) {
                if (group.ExistsUserDb) {
                    DSDatabase.SetDB (group.UserDbName, "GROUP_USER_TEMP", false);
                    SetSettingValue (name, value, "GROUP_USER_TEMP");
                }
            }
        }

        /// <summary>
        /// Uses the same "1"/"0" encoding that the bool read overload expects.
        /// </summary>
        public static void SetSettingValueForInstalledGroups (string name, bool value) {
            SetSettingValueForInstalledGroups (name, value ? "1" : "0");
        }

        /// <summary>
        /// Stores the integer as text, which the int read overload parses back.
        /// </summary>
        public static void SetSettingValueForInstalledGroups (string name, int value) {
            SetSettingValueForInstalledGroups (name, value.ToString ());
        }

        /// <summary>
        /// Stores the long as text, which the long read overload parses back.
        /// </summary>
        public static void SetSettingValueForInstalledGroups (string name, long value) {
            SetSettingValueForInstalledGroups (name, value.ToString ());
        }

        /// <summary>
        /// Nullable, so a new row has no Id until it is saved and the auto-increment key assigns
        /// one.
        /// </summary>
        [Column ("ID")]
        [PrimaryKey]
        [AutoIncrement]
        public int? Id { get; set; }

        /// <summary>
        /// When written through SetSettingValue, the name is stored trimmed and upper-cased.
        /// </summary>
        [Column ("NAME")]
        public string Name { get; set; }

        /// <summary>
        /// Always text; numbers and flags are converted by the typed overloads.
        /// </summary>
        [Column ("VALUE")]
        public string Value { get; set; }

        /// <summary>
        /// Sets both columns to "" and returns this so calls can be chained; Id is left alone. A
        /// row with an empty name is never matched by the name-based helpers, which return early
        /// for empty names.
        /// </summary>
        public UserSetting PopulateDefaultValues () {
            Name = "";
            Value = "";
            return this;
        }
    }
}
