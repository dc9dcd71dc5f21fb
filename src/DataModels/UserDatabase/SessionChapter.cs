/*
 * Stores which chapter ids belong to a study session in the CHAPTER table. UpdateChapters replaces
 * the session's set by deleting its rows and then inserting one row per chapter in a single batch.
 * ChaptersForSession returns the stored rows.
 */
#region

using System.Collections.Generic;
using System.Linq;
using SQLite;

#endregion

namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("CHAPTER")]
    public class SessionChapter
    {
        public static void UpdateChapters(int[] chapterIds, long sessionId)
        {
            // Clearing first makes this a full replace; an empty array leaves the session with no
            // chapters.
            RemoveAllForSession(sessionId);
            var sql = new List<string>();
            foreach (var chapterId in chapterIds)
            {
                sql.Add(string.Format("INSERT OR REPLACE INTO CHAPTER (SESSIONID, CHAPTERID) VALUES ({0},{1})", sessionId, chapterId));
            }
            DSDatabase.Context["USER"].RunBatch(sql);
        }

        public static void RemoveAllForSession(long sessionId)
        {
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM CHAPTER WHERE SESSIONID=?", sessionId);
        }

        public static SessionChapter[] ChaptersForSession(long sessionId)
        {
            // Filtered in memory over all CHAPTER rows; no ordering is applied.
            var records = DSDatabase.Context["USER"].List<SessionChapter>().Where(x => x.SessionId == sessionId).ToArray();
            return records;
        }
        [PrimaryKey, AutoIncrement, Column("ID")]
        public int? Id { get; set; }
        [Column("SESSIONID")]
        public long SessionId { get; set; }
        [Column("CHAPTERID")]
        public int ChapterId { get; set; }
    }
}
