/*
 * Keeps rotating numbered copies of a database file, named base_N.ext in the backup folder.
 * Creating a backup copies the file to one past the highest existing number and then deletes the
 * lowest numbers until at most maxNbOfBackups remain. Restoring tries backups from highest number
 * down and copies the first one that passes the subclass's GetValidationError check over the
 * database. Both operations catch every exception and report only true or false.
 */
using CommonLibrary.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace GroundSchool.Core.Database.Backup
{
    public abstract class DbBackupHelper
    {
        protected ApplicationData applicationData;
        protected string dbName;
        protected string baseName;
        protected string fileExtension;

        /// <summary>
        /// Never below 1, because the constructor raises 0 or negative values to 1.
        /// </summary>
        protected int maxNbOfBackups;

        /// <summary>
        /// Matches base_digits.ext at the end of a path, ignoring case, and captures the number.
        /// </summary>
        Regex backupNumberRx;

        protected DbBackupHelper(string pDbName, int pMaxNbOfBackups)
        {
            applicationData = ApplicationData.Instance;
            dbName = pDbName;
            maxNbOfBackups = pMaxNbOfBackups < 1 ? 1 : pMaxNbOfBackups;

            baseName = Path.GetFileNameWithoutExtension(pDbName);
            fileExtension = Path.GetExtension(pDbName);
            // Path.GetExtension includes the dot. It is stripped so names can be rebuilt as
            // base_N.ext, for example "user.db" giving "user" and "db".
            if (fileExtension.StartsWith("."))
            {
                fileExtension = fileExtension.Substring(1);
            }

            backupNumberRx = new Regex($"{baseName}_(\\d+)\\.{fileExtension}$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }

        #region DbBackup

        /// <summary>
        /// Returns false when the database file does not exist or any step throws. A throw after
        /// the copy can leave the new backup in place.
        /// </summary>
        protected bool CreateBackupInternal()
        {
            var result = false;
            try
            {
                if (DSFile.Exists(dbName))
                {
                    var orderedBackupNumbers = GetOrderedBackupNumberList();

                    var nextBackupNumber = 0;
                    if (orderedBackupNumbers.Count > 0)
                    {
                        // Backups numbered 4, 5 and 7 give 8 as the next number, and no backups
                        // give 0. Gaps are never reused.
                        nextBackupNumber = orderedBackupNumbers[orderedBackupNumbers.Count - 1] + 1;
                    }

                    var backupFileName = GetBackupFileFullPathByNumber(nextBackupNumber);
                    DSFile.Copy(dbName, backupFileName, true);
                    applicationData.SpecialTreatmentForFileCreatedInDataFolder(backupFileName);
                    orderedBackupNumbers.Add(nextBackupNumber);

                    // The list is sorted ascending, so the oldest go first. With [4, 5, 7, 8] and
                    // a maximum of 3, one pass deletes number 4.
                    for (var i = 0; i < orderedBackupNumbers.Count - maxNbOfBackups; i++)
                    {
                        DeleteBackupFile(orderedBackupNumbers[i]);
                    }
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        #endregion

        #region RestoreBackup

        /// <summary>
        /// Returns false and leaves the database untouched when no backup is valid.
        /// </summary>
        protected bool RestoreBackupInternal()
        {
            var result = false;
            try
            {
                var orderedBackupNumbers = GetOrderedBackupNumberList();

                string fileToRestore = null;

                for (var i = orderedBackupNumbers.Count - 1; i >= 0; i--)
                {
                    var candidateFileName = GetBackupFileFullPathByNumber(orderedBackupNumbers[i]);
                    // An empty validation message means the candidate is usable.
                    if (string.Empty == GetValidationError(candidateFileName))
                    {
                        fileToRestore = candidateFileName;
                        break;
                    }
                }
                if (fileToRestore == null)
                {
                    result = false;
                }
                else
                {
                    DSFile.Copy(fileToRestore, dbName, true);
                    applicationData.SpecialTreatmentForFileCreatedInDataFolder(dbName);
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        #endregion

        protected abstract string GetValidationError(string pFileFullPath);


        List<int> GetOrderedBackupNumberList()
        {
            var orderedBackupNumberList = new List<int>();

            // The wildcard is loose, for example it also lists user_old.db, so the regex below
            // keeps only purely numeric suffixes.
            foreach (var filename in Directory.GetFiles(applicationData.DbBackupFolder, $"{baseName}_*.{fileExtension}"))
            {
                if (!DSFile.Exists(filename))
                {
                    continue;
                }

                var backupMatch = backupNumberRx.Match(filename);
                if (backupMatch.Success)
                {
                    var backupNb = 0;
                    // numbers outside the range of an integer are skipped, e.g. MyDb_12345678901234567890.db
                    if (Int32.TryParse(backupMatch.Groups[1].Value, out backupNb))
                    {
                        orderedBackupNumberList.Add(backupNb);
                    }
                }
            }

            // The sort is numeric, so 10 follows 9. A text sort would put it after 1.
            orderedBackupNumberList.Sort();
            return orderedBackupNumberList;
        }

        void DeleteBackupFile(int pBackupNumber)
        {
            var filePath = GetBackupFileFullPathByNumber(pBackupNumber);
            try
            {
                DSFile.Delete(filePath);
            }
            catch (Exception)
            {
                // don't react to exceptions, apparently sometimes the file could not be deleted due to a lock ('mystery') and that causes problems.
            }
        }


        /// <summary>
        /// Reverses the naming the regex parses, so numbers round-trip to the same files.
        /// </summary>
        string GetBackupFileFullPathByNumber(int pBackupNumber)
        {
            return applicationData.GetFullPathInDbBackupFolder($"{baseName}_{pBackupNumber}.{fileExtension}");
        }
    }
}
