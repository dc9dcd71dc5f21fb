/*
 * Stores which ACS code ids belong to a study session in the ACS table. UpdateAcsCodes replaces
 * the session's set by deleting its rows and then inserting one row per id in a single batch.
 * AcsCodesForSession reads the rows back.
 */
#region

using System.Collections.Generic;
using System.Linq;
using SQLite;

#endregion

namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("ACS")]
    public class SessionAcsCode
    {
        /// <summary>
        /// Ids are formatted straight into the SQL text. Deleting first means the result holds only
        /// the new ids; an empty array leaves the session with no rows.
        /// </summary>
        public static void UpdateAcsCodes(int[] acsCodesIds, long sessionId)
        {
            RemoveAllForSession(sessionId);
            var sql = new List<string>();
            foreach (var acsCodeId in acsCodesIds)
            {
                sql.Add($"INSERT OR REPLACE INTO ACS (SESSIONID, ACSID) VALUES ({sessionId},{acsCodeId})");
            }
            DSDatabase.Context["USER"].RunBatch(sql);
        }

        public static void RemoveAllForSession(long sessionId)
        {
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM ACS WHERE SESSIONID=?", sessionId);
        }

        public static SessionAcsCode[] AcsCodesForSession(long sessionId)
        {
            // Rows come back in the order the list yields them; there is no sorting.
            var records = DSDatabase.Context["USER"].List<SessionAcsCode>().Where(x => x.SessionId == sessionId).ToArray();
            return records;
        }
        [PrimaryKey, AutoIncrement, Column("ID")]
        public int? Id { get; set; }
        [Column("SESSIONID")]
        public long SessionId { get; set; }
        [Column("ACSID")]
        public int AcsId { get; set; }
    }
}
