/*
 * Supplies the folder layout for the rest of the app. A subclass resolved through the TinyIoC
 * container gives the data, temporary and asset roots, and the helpers join relative paths onto
 * them with Path.Combine. The backup folder is derived from the data root and created on first
 * read. The audio, asset, copy and Ralrevia members keep fixed defaults unless they are
 * overridden.
 */
using CommonLibrary.FileSystem;

using System;
using System.IO;

using TinyIoC;

namespace GroundSchool.Core
{
    public abstract class ApplicationData
    {
        private string dbBackupFolder;

        /// <summary>
        /// Resolved from the container on every access, so a concrete subclass must be registered
        /// before any caller, such as DataManager, touches it.
        /// </summary>
        public static ApplicationData Instance => TinyIoCContainer.Current.Resolve<ApplicationData>();

        public abstract string ApplicationName { get; }

        public abstract string ApplicationVersion { get; }

        public string GetFullPathInDataFolder(string relativePath)
        {
            return Path.Combine(DataRootFolder, relativePath);
        }

        /// <summary>
        /// Hook with no default behaviour; DataManager calls it on the user database path once that
        /// file has been copied, validated or restored.
        /// </summary>
        public virtual void SpecialTreatmentForFileCreatedInDataFolder(string fileFullPath)
        {
        }

        public string GetFullPathInTemporaryFolder(string relativePath)
        {
            return Path.Combine(TemporaryRootFolder, relativePath);
        }

        public virtual string GetFullPathInAssetsFolder(string relativePath) => "";

        public virtual bool CopyAssetFolder(string fromAssetPath, string toPath)
        {
            return true;
        }

        public abstract string DataRootFolder { get; }

        public abstract string TemporaryRootFolder { get; }

        public virtual string DbBackupFolder
        {
            get
            {
                // Computed once and cached. If creating the folder throws, the cache holds an
                // empty string and creation is never tried again, so
                // GetFullPathInDbBackupFolder("a.db") then returns just "a.db".
                if (dbBackupFolder == null)
                {
                    dbBackupFolder = Path.Combine(DataRootFolder, "DbBackup");
                    try
                    {
                        DSDirectory.CreateDirectoryIfNotExists(dbBackupFolder);
                    }
                    catch (Exception)
                    {
                        dbBackupFolder = string.Empty;
                    }
                }

                return dbBackupFolder;
            }
        }

        public string GetFullPathInDbBackupFolder(string pRelativePath)
        {
            return Path.Combine(DbBackupFolder, pRelativePath);
        }

        public virtual string AudioFolder => string.Empty;

        public virtual string RalreviaImagesFolder => throw new InvalidOperationException("ApplicationData.RalreviaImagesFolder must be implemented to use Ralrevia-related features");

        public string GetFullPathInRalreviaImagesFolder(string pRelativePath)
        {
            return Path.Combine(RalreviaImagesFolder, pRelativePath);
        }

        public abstract bool IsAudioPurchased(int? groupId = null);

        public abstract void ResetMemoization();
    }
}
