/*
 * Supplies the host's folder layout to the library, with every folder created under one absolute
 * base folder on first use. The data and audio folders sit under a group abbreviation read from
 * the packaged database when the object is constructed.
 */
using System;
using System.IO;
using GroundSchool.Core;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Unlock;

namespace GroundSchool.Example
{
    /// <summary>
    /// The caller's folders: data, temporary, backup, assets, images and audio under one base folder,
    /// the data folder laid out as Group expects it (base/group abbreviation).
    /// </summary>
    public class ExampleApplicationData : ApplicationData
    {
        private readonly string baseFolder;
        private readonly string groupAbbreviation;

        public ExampleApplicationData(string baseFolder)
        {
            // Resolved once, so later changes to the working directory do not move the folders.
            this.baseFolder = Path.GetFullPath(baseFolder);
            // Registers the packaged database under "MAIN_PACKAGE" first, because the setting read
            // below queries that name.
            DSDatabase.SetDB(GetFullPathInAssetsFolder("main.db"), "MAIN_PACKAGE", true);
            groupAbbreviation = Setting.GetSettingValue("AppVersionName", "", "MAIN_PACKAGE");
        }

        public override string ApplicationName => "GroundSchool";

        public override string ApplicationVersion => typeof(ApplicationData).Assembly.GetName().Version.ToString();

        public override string DataRootFolder => Folder(groupAbbreviation);

        public override string TemporaryRootFolder => Folder("Temp");

        public override string AudioFolder => Folder(Path.Combine(groupAbbreviation, "Audio"));

        public override string RalreviaImagesFolder => Folder("Images");

        public override string GetFullPathInAssetsFolder(string relativePath) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "assets", relativePath);

        /// <summary>
        /// Without a group id, the currently selected group from Setting is checked.
        /// </summary>
        public override bool IsAudioPurchased(int? groupId = null) =>
            UnlockManager.Instance.IsGroupHasAudioAccess(groupId ?? Setting.GroupId);

        public override void ResetMemoization()
        {
        }

        /// <summary>
        /// CreateDirectory returns the existing folder unchanged, so every getter call is safe to
        /// repeat.
        /// </summary>
        private string Folder(string relativePath) => Directory.CreateDirectory(Path.Combine(baseFolder, relativePath)).FullName;
    }
}
