/*
 * Records deletions from the user database as rows in DELETEHISTORY, each holding the source table
 * name and the id of the removed row. Favorite, Mark and Session each have a public overload that
 * ignores null items and items without an id. Otherwise the overload saves one record through the
 * USER context.
 */
#region

using CommonLibrary.Extensions;
using SQLite;

#endregion


namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("DELETEHISTORY")]
    public class DeleteHistory
    {
        public static void Remember(Favorite favorite)
        {
            if (favorite == null || !favorite.Id.HasValue) return;
            Remember("FAVORITE", favorite.Id.Value);
        }

        public static void Remember(Mark mark)
        {
            if (mark == null || !mark.Id.HasValue) return;
            Remember("MARK", mark.Id.Value);
        }

        public static void Remember(Session session)
        {
            if (session == null || !session.Id.HasValue) return;
            Remember("SESSION", session.Id.Value);
        }

        /// <summary>
        /// The table name is stored as given; the overloads above pass "FAVORITE", "MARK" or
        /// "SESSION", and the id is widened to long for all three.
        /// </summary>
        private static void Remember(string table_name, long id)
        {
            var record = new DeleteHistory();
            record.TableName = table_name;
            record.DeletedId = id;
            DSDatabase.Context["USER"].Save(record);
        }

        [PrimaryKey, AutoIncrement, Column("ID")]
        public int? Id { get; set; }
        [Column("TABLENAME")]
        public string TableName { get; set; }
        [Column("DELETEDID")]
        public long DeletedId { get; set; }
    }
}
