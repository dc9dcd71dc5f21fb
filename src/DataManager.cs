/*
 * Opens the app's two SQLite files at startup and reports progress through the ProgressChanged
 * callback. Connect binds the main database to the default context, then prepares the user
 * database under the "USER" context. The user database is seeded from a bundled asset when absent,
 * then validated. An invalid copy is restored from backup, or reseeded if no backup can be
 * restored, before migration. Version helpers compare the main database's release stamp with the
 * bundled package's, so callers can tell whether the installed copy is current.
 */
using System;
using System.Globalization;

using CommonLibrary.FileSystem;

using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Database.Backup;
using GroundSchool.Core.Database.Migrations;
using GroundSchool.Core.Database.Validation;
using GroundSchool.Core.Ralrevia;

namespace GroundSchool.Core
{
    public class DataManager
    {
        /// <summary>
        /// Receives a message and a percentage from 0 to 100; while it is null, progress updates
        /// are skipped.
        /// </summary>
        public static Action<string, double> ProgressChanged;

        public static void Connect()
        {
            ConnectMainDb();
            ConnectUserDb();
        }

        #region Main db

        public static string MainDbName => ApplicationData.Instance.GetFullPathInDataFolder("GridComCtd.ocx");

        public static bool ExistsMainDb => DSFile.Exists(MainDbName);

        public static bool IsMainDbRecent
        {
            get
            {
                var result = false;
                if (ExistsMainDb)
                {
                    var mainDbVersion = GetMainDbVersion();
                    var packageDbVersion = GetPackageDbVersion();
                    if (mainDbVersion != 0 && packageDbVersion != 0)
                    {
                        // Both versions are yyyyMMddHH numbers, so a later release compares
                        // larger; a zero from either side, meaning missing or unparsable, makes
                        // the result false.
                        result = mainDbVersion >= packageDbVersion;
                    }
                }
                return result;
            }
        }

        private static void CopyTaskUI(DSFile.CopyFileHandler copyFileHandler)
        {
            // Converts bytes copied to a percentage; for example, 512 of 2048 bytes reports 25.
            UpdateTaskUI("Copying files...", (copyFileHandler.CurrentBytes * 100.0) / copyFileHandler.TotalBytes);
        }

        private static void UpdateTaskUI(string message, double progress)
        {
            ProgressChanged?.Invoke(message, progress);
        }

        private static void ConnectMainDb()
        {
            UpdateTaskUI("Init Main Database", 50.0);
            DSDatabase.SetDB(MainDbName, DSDatabase.DEFAULT_CONTEXTNAME);
            // The caches are cleared after the default context points at the new path, so later
            // reads load from this file rather than from a previous one.
            Setting.ResetMemoization();
            UserSetting.ResetMemoization();
            Audio.ResetMemoization();
            RalreviaHelper.ResetMemoization();
            ReferenceImagesCollection.ResetMemoization();
            Test.ResetMemoization();
            UpdateTaskUI("Init Main Database", 100.0);

            AcsCode.ResetMemoization();
        }

        public static void ReCreateMainDb()
        {
            if (ExistsMainDb)
            {
                // The file is deleted before reconnecting; because the default context opens
                // read-write with Create, the next access produces an empty database.
                DSFile.Delete(MainDbName);
            }
            ConnectMainDb();
        }

        public static int GetMainDbVersion()
        {
            var mainDbVersion = 0;
            if (ExistsMainDb)
            {
                if (!DSDatabase.HasDB(DSDatabase.DEFAULT_CONTEXTNAME))
                {
                    // Registers the default context if Connect has not run yet, because
                    // Setting.DateOfRelease reads through it.
                    DSDatabase.SetDB(MainDbName);
                }
                var mainDateOfRelease = Setting.DateOfRelease;
                // The yyyyMMddHH form gives ten digits that still fit in an int; a failed parse
                // leaves the version at 0.
                if (!int.TryParse(mainDateOfRelease.ToString("yyyyMMddHH"), out mainDbVersion))
                {
                    mainDbVersion = 0;
                }
            }

            return mainDbVersion;
        }

        public static int GetPackageDbVersion()
        {
            var packageDbVersion = 0;
            var pkgContext = "MAIN_PACKAGE";
            // Registers a separate read-only context on the bundled asset, so the package's
            // settings table is read without touching the installed copy.
            DSDatabase.SetDB(ApplicationData.Instance.GetFullPathInAssetsFolder("main.db"), pkgContext, true);
            if (!DateTime.TryParseExact(
                DSDatabase.Context[pkgContext].GetScalar<string>("SELECT SVALUE FROM TBLSETTINGS WHERE SNAME='AppDateOfRelease'"),
                Setting.AppDateReleaseDateFormat,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var dateOfRelease))
            {
                // A missing or unparsable setting leaves the version at 0.
                dateOfRelease = DateTime.MinValue;
            }
            if (dateOfRelease != DateTime.MinValue)
            {
                if (!int.TryParse(dateOfRelease.ToString("yyyyMMddHH"), out packageDbVersion))
                {
                    packageDbVersion = 0;
                }
            }

            return packageDbVersion;
        }

        #endregion

        #region User db

        public static string UserDbName => ApplicationData.Instance.GetFullPathInDataFolder("GridComCtu.ocx");

        public static bool ExistsUserDb => DSFile.Exists(UserDbName);

        private static void ConnectUserDb()
        {
            if (!ExistsUserDb)
            {
                // Seeds a missing user database from the bundled asset before validation.
                DSFile.CopyFileWithProgress(
                    ApplicationData.Instance.GetFullPathInAssetsFolder("user.db"),
                    UserDbName,
                    CopyTaskUI);
            }

            // The reseed runs only when validation fails and no backup could be restored. In the
            // other cases, where the file was valid or was just restored, a fresh backup is taken.
            if (UserDbValidator.Validate(UserDbName).IsFailure && !UserDbBackupHelper.RestoreBackup())
            {
                DSFile.CopyFileWithProgress(
                    ApplicationData.Instance.GetFullPathInAssetsFolder("user.db"),
                    UserDbName,
                    CopyTaskUI,
                    true);
            }
            else
            {
                UserDbBackupHelper.CreateBackup();
            }

            ApplicationData.Instance.SpecialTreatmentForFileCreatedInDataFolder(UserDbName);
            UpdateTaskUI("Init User Database", 50.0);
            // The USER context is bound only after the file is settled. Migration, session setup
            // and the stack consistency check then run against it in that order.
            DSDatabase.SetDB(UserDbName, "USER");
            new UserDbMigration().Migrate();
            SessionManager.SetupDefault(false);
            if (!Stack.IsConsistent)
            {
                Stack.UpdateConsistency();
            }
            UpdateTaskUI("Init User Database", 100.0);
        }

        public static void ReCreateUserDb()
        {
            if (ExistsUserDb)
            {
                // Deleting first makes ConnectUserDb reseed the file from the bundled asset.
                DSFile.Delete(UserDbName);
            }
            ConnectUserDb();
        }

        #endregion
    }
}
