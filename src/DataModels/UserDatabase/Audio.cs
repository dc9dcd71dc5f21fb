/*
 * Maps the USER database AUDIO table, one row per question, and resolves each row to an mp3 file
 * named after its UniqueName. That file lives in either the application audio folder or a group's
 * own audio folder. A row counts as playable only when its status is Available and the file exists
 * on disk. ReadOrCreate returns an unsaved default row with a fresh name when a question has none.
 * A lazily built static map turns numeric ids into 8-character strings cut from decrypted settings
 * data, and ResetMemoization drops it so the next read rebuilds it.
 */
#region

using System.Collections.Generic;
using System.Linq;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using CommonLibrary.EncryptorDecryptor;
using CommonLibrary.FileSystem;
using SQLite;

#endregion


namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("AUDIO")]
    public class Audio
    {
        /// <summary>
        /// Aliases over StatusVariant: Empty equals Check (0) and NeedDecryption equals Available
        /// (1).
        /// </summary>
        public static class AudioStatus { public const int Empty = (int)StatusVariant.Check, NeedDecryption = (int)StatusVariant.Available; }
        public enum StatusVariant
        {
            Check,
            Available
        }

        /// <summary>
        /// Null until EncryptedIdCacheMap is first read; shared by all callers and set back to null
        /// by ResetMemoization.
        /// </summary>
        private static Dictionary<int, string> encryptedIdCacheMap;

        public string FullName
        {
            get { return System.IO.Path.Combine(ApplicationData.Instance.AudioFolder, UniqueName + ".mp3"); }
        }

        public bool Available
        {
            // Both checks are needed: a row marked Available whose mp3 is missing from the folder
            // still reports false.
            get { return Status == (int) StatusVariant.Available && DSFile.Exists(FullName); }
        }

        public static bool IsAvailable
        {
            // Loads every Audio row of the USER context and filters in memory; true when at least
            // one row has status Available, whether or not its file exists.
            get { return DSDatabase.Context["USER"].List<Audio>().Where(x => x.Status == (int)StatusVariant.Available).ToList().Count > 0; }
        }
        public static Dictionary<int, string> EncryptedIdCacheMap
        {
            get
            {
                if (encryptedIdCacheMap == null)
                {
                    encryptedIdCacheMap = new Dictionary<int, string>();
                    // Decrypted only while building the cache, not on each lookup.
                    var encodingData = DSEncryptorDecryptor.Decrypt(Setting.AudioIdEncodingData, false);
                    var index = 0;
                    // Slices consecutive 8-character blocks: key 1 gets characters 0–7, key 2 gets
                    // 8–15, key 3 starts at 16. The decrypted text must hold at least 8 × 32769
                    // characters or Substring throws.
                    for (var i = 1; i <= 32769; i++)
                    {
                        var audioId = encodingData.Substring(index, 8);
                        encryptedIdCacheMap[i] = audioId;
                        index += 8;
                    }
                }
                return encryptedIdCacheMap;
            }
        }


        [PrimaryKey, AutoIncrement, Column("ID")]
        public int? Id { get; set; }
        [Column("QUESTIONID")]
        public int QuestionId { get; set; }
        [Column("STATUS")]
        public int Status { get; set; }
        [Column("UNIQUENAME")]
        public string UniqueName { get; set; }

        /// <summary>
        /// Returns the existing row for the question in the given context, else a new row with
        /// status Check, that question id and a 32-character uppercase hex GUID as UniqueName; the
        /// new row is not saved here.
        /// </summary>
        public static Audio ReadOrCreate(int id, string context = "USER")
        {
            var audio = ForQuestionId(id, context);
            if (audio == null)
            {
                audio = new Audio().PopulateDefaultValues();
                audio.QuestionId = id;
                audio.UniqueName = System.Guid.NewGuid().ToString("N").ToUpperInvariant();
            }
            return audio;
        }

        /// <summary>
        /// Looks only in the USER context and the default audio folder; empty string when the
        /// question has no row.
        /// </summary>
        public static string PathForId(int id)
        {
            var audio = ForQuestionId(id);
            return audio == null ? string.Empty : audio.FullName;
        }

        /// <summary>
        /// Reads all rows of the context and returns the first with this question id, or null; if a
        /// question has several rows, only the first listed is used.
        /// </summary>
        public static Audio ForQuestionId(int id, string context = "USER")
        {
            return DSDatabase.Context[context].List<Audio>().Where(x => x.QuestionId == id).FirstOrDefault();
        }

        /// <summary>
        /// Ids outside 1–32769 give an empty string instead of throwing; the first call builds the
        /// cache through the property.
        /// </summary>
        public static string GetEncryptedId(int id)
        {
            if (!EncryptedIdCacheMap.ContainsKey(id))
            {
                return string.Empty;
            }
            return EncryptedIdCacheMap[id];
        }

        public static void ResetMemoization()
        {
            encryptedIdCacheMap = null;
        }

        /// <summary>
        /// A null groupId falls back to Setting.GroupId; an unknown group yields an empty
        /// abbreviation, which is then tested against AUDIO_FREE_GROUPS like any other.
        /// </summary>
        public static bool IsAudioFree(int? groupId = null)
        {
            var group = groupId ?? Setting.GroupId;
            var groupAbbreviation = Setting.VersionName;
            groupAbbreviation = Group.GetById(group)?.Abbreviation ?? string.Empty;
            return TextConstants.AUDIO_FREE_GROUPS.Contains(groupAbbreviation);
        }

        public static bool IsAudioFree(string groupAbbreviation)
        {
            return TextConstants.AUDIO_FREE_GROUPS.Contains(groupAbbreviation);
        }

        public bool AvailableForGroup(int groupId)
        {
            // Same rule as Available, but checks for the file in the group's folder.
            return Status == (int)StatusVariant.Available && DSFile.Exists(GetFullNameForGroupId(groupId));
        }

        /// <summary>
        /// Empty string when the context has no row for the question.
        /// </summary>
        public static string PathForId(int id, int groupId, string context)
        {
            var audio = ForQuestionId(id, context);

            return audio == null ? string.Empty : audio.GetFullNameForGroupId(groupId);
        }

        public string GetFullNameForGroupId(int groupId)
        {
            // Kept when Group.GetById returns null, so an unknown group id resolves to the same
            // path as FullName.
            var folder = ApplicationData.Instance.AudioFolder;
            var group = Group.GetById(groupId);
            if (group != null)
            {
                folder = group.AudioFolder;
            }
            return System.IO.Path.Combine(folder, UniqueName + ".mp3");
        }

        /// <summary>
        /// Resets to a not-yet-checked row: question 0, status Check, empty name; Id is left as is.
        /// Returns the same instance so it can chain after the constructor.
        /// </summary>
        public Audio PopulateDefaultValues()
        {
            QuestionId = 0;
            Status = (int)StatusVariant.Check;
            UniqueName = "";
            return this;
        }
    }
}
