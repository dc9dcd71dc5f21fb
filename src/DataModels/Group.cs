/*
 * Describes the question groups stored in the Groups table and locates each group's files on disk.
 * GetList returns every group, or only those whose abbreviation is in
 * TextConstants.AVAILABLE_GROUPS when that array is non-empty. The installed, activated and
 * combined id lists are all derived from it. Each group's folders sit under a folder named by its
 * Abbreviation, one level above the application data root, and the folder properties create their
 * directory on each read. Up-to-date flags and names are kept in static dictionaries shared by all
 * instances.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CommonLibrary;
using CommonLibrary.Extensions;
using CommonLibrary.FileSystem;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using SQLite;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Unlock;

namespace GroundSchool.Core.DataModels
{
    public class Group : IJsonSerializable
    {
        #region Constants

        /// <summary>
        /// Every row gets the same AppId, read by subquery from the AppVersionID entry of
        /// tblSettings.
        /// </summary>
        const string baseSqlQuery = "SELECT GroupID as Id, GroupName as Name, GroupAbbr as Abbreviation, (SELECT SValue from tblSettings WHERE SName='AppVersionID') as AppId " +
                    " FROM Groups";

        #endregion

        #region Properties

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public int AppId { get; set; }

        public int NumberOfQuestions { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A main database of zero length counts as not installed. Reading MainDbName creates the
        /// group folder if it is missing.
        /// </summary>
        public bool IsInstalled
        {
            get { return DSFile.Exists(MainDbName) && new FileInfo(MainDbName).Length > 0; }
        }

        /// <summary>
        /// Keyed by Abbreviation, so Group objects with the same abbreviation share one flag. A
        /// group reads false until IsUpToDate has been assigned.
        /// </summary>
        private static Dictionary<string, bool> upToDateContainer = new Dictionary<string, bool>();

        public bool IsUpToDate
        {
            get
            {
                if (!upToDateContainer.ContainsKey(Abbreviation))
                    return false;

                return upToDateContainer[Abbreviation];
            }
            set
            {
                upToDateContainer[Abbreviation] = value;
            }
        }

        public bool IsUnlocked
        {
            get { return UnlockManager.Instance.IsGroupUnlocked(Id); }
        }

        /// <summary>
        /// Audio counts as available if the unlock manager grants it or if audio for this group is
        /// free.
        /// </summary>
        public bool HasAudioAccess
        {
            get { return UnlockManager.Instance.IsGroupHasAudioAccess(Id) || UserDatabase.Audio.IsAudioFree(Id); }
        }

        #endregion

        #region Static Methods

        public static Group GetByAbbreviation(string abbreviation)
        {
            // A null abbreviation throws here, because Trim is called on it.
            abbreviation = abbreviation.Trim(); //drop spaces (whaaat?!), because we have ' liberator'
            return DSDatabase.RunSingleQuery<Group>(baseSqlQuery + @" WHERE GROUPABBR=?", abbreviation);
        }

        public static Group GetById(int id)
        {
            return DSDatabase.RunSingleQuery<Group>(baseSqlQuery + @" WHERE GROUPID=?", id);
        }

        public static Group[] GetList(int[] ids)
        {
            if (ids == null || ids.Length == 0)
                return new Group[0];

            // Duplicate ids are removed before the IN list is built.
            return DSDatabase.RunQuery<Group>(baseSqlQuery + @" WHERE GROUPID IN (" + string.Join(@",", ids.Select(id => id.ToString()).Distinct().ToArray()) + @")");
        }

        public static Group[] GetList()
        {
            string sql = baseSqlQuery;

            // An empty AVAILABLE_GROUPS applies no filter. Otherwise the abbreviations are quoted
            // into an IN list, so A and B give IN ('A','B').
            if (TextConstants.AVAILABLE_GROUPS.Length > 0)
            {
                sql += " WHERE GROUPABBR IN ('" + string.Join("','", TextConstants.AVAILABLE_GROUPS) + "')";
            }

            return DSDatabase.RunQuery<Group>(sql);
        }

        public static int[] GetAllIds()
        {
            return GetList().Select(x => x.Id).ToArray();
        }

        public static int[] GetActivatedIds()
        {
            // Asks the unlock manager about each listed group in turn.
            return GetList().Where(x => x.IsUnlocked).Select(x => x.Id).ToArray();
        }

        public static int[] GetInstalledIds()
        {
            return GetInstalled().Select(x => x.Id).ToArray();
        }

        public static Group[] GetInstalled()
        {
            return GetList().Where(x => x.IsInstalled).ToArray();
        }

        public static int[] GetActivatedAndInstalledIds()
        {
            // Union yields ids that appear in either list, with duplicates removed. A group that
            // is both unlocked and installed appears once.
            return GetActivatedIds().Union(GetInstalledIds()).ToArray();
        }

        private static Dictionary<int, string> nameCache = new Dictionary<int, string>();
        /// <summary>
        /// Only non-blank names are served from the cache. A missing group stores string.Empty and
        /// is queried again on the next call.
        /// </summary>
        public static string GetNameById(int id)
        {
            if (nameCache.ContainsKey(id) && !string.IsNullOrWhiteSpace(nameCache[id]))
                return nameCache[id];

            return nameCache[id] = GetById(id)?.Name ?? string.Empty;
        }

        public static string GetAbbreviation(int groupId)
        {
            // Returns string.Empty when no group has this id; the result is not cached.
            return GetById(groupId)?.Abbreviation ?? string.Empty;
        }

        #endregion

        #region Instance Folder and File Properties

        public string GroupRootFolder
        {
            get
            {
                // The ".." steps out of DataRootFolder, so each group folder sits beside it.
                // Reading the property creates the folder.
                string folder = Path.Combine(ApplicationData.Instance.DataRootFolder, @"..", Abbreviation);
                DSDirectory.CreateDirectoryIfNotExists(folder);
                return folder;
            }
        }

        public string MainDbName
        {
            get
            {
                return Path.Combine(GroupRootFolder, @"GridComCtd.ocx");
            }
        }

        public string UserDbName
        {
            get
            {
                return Path.Combine(GroupRootFolder, @"GridComCtu.ocx");
            }
        }

        public bool ExistsUserDb
        {
            get
            {
                return DSFile.Exists(UserDbName);
            }
        }

        public string UpdateDbName
        {
            get
            {
                // Lives in the group's tmp folder, which is created when this property is read.
                return Path.Combine(TempFolder, @"update.db");
            }
        }

        public string AudioFolder
        {
            get
            {
                string folder = Path.Combine(GroupRootFolder, @"Audio");
                DSDirectory.CreateDirectoryIfNotExists(folder);
                return folder;
            }
        }

        public string TempFolder
        {
            get
            {
                string folder = Path.Combine(GroupRootFolder, @"tmp");
                DSDirectory.CreateDirectoryIfNotExists(folder);
                return folder;
            }
        }

        #endregion

        #region Serialization and Deserialization

        /// <summary>
        /// Every flag is computed at serialisation time: IsInstalled touches the file system, and
        /// IsUnlocked and HasAudioAccess ask the unlock manager.
        /// </summary>
        public string ToJson()
        {
            JsonBuilder builder = new JsonBuilder();
            builder.WriteObject(delegate(JsonBuilder jb)
            {
                jb.WriteProperty("id", Id)
                    .WriteProperty("name", Name)
                    .WriteProperty("abbreviation", Abbreviation)
                    .WriteProperty("isInstalled", IsInstalled)
                    .WriteProperty("isUpToDate", IsUpToDate)
                    .WriteProperty("isUnlocked", IsUnlocked)
                    .WriteProperty("hasAudioAccess", HasAudioAccess);
            });
            return builder.ToString();
        }

        #endregion

        #region downloading

        /// <summary>
        /// Attaches each installed group's main database under the alias GROUP_TEMP in turn. It
        /// returns true at the first group whose release version is at least Setting.MinDbVersion,
        /// and false if none is.
        /// </summary>
        public static bool IsAnyHasUpdatedContent()
        {
            foreach (Group group in Group.GetInstalled())
            {
                DSDatabase.SetDB(group.MainDbName, "GROUP_TEMP", false); //we set all primary groups here

                if (Setting.MinDbVersion <= Setting.GetDbReleaseVersion("GROUP_TEMP"))
                    return true;
            }

            return false;
        }

        #endregion
    }
}
