/*
 * Saves the ordered question list of a study session in the QUESTION table and restores it.
 * UpdateQuestions wipes the session's rows and inserts one row per question, numbering ORDINAL
 * from 0. QuestionsForSession sorts by ORDINAL and resolves each id through Question.GetById.
 */
#region

using System.Collections.Generic;
using System.Linq;
using SQLite;

#endregion

namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("QUESTION")]
    public class SessionQuestion
    {
        public static void UpdateQuestions(Question[] questions, long sessionId)
        {
            // Full replace: old rows are deleted before the new batch, so an empty array clears
            // the session.
            RemoveAllForSession(sessionId);
            var sql = new List<string>();
            var ordinal = 0;
            foreach (var question in questions)
            {
                // ordinal++ yields 0 for the first question, 1 for the second, and so on,
                // recording the array order.
                sql.Add(string.Format("INSERT OR REPLACE INTO QUESTION (SESSIONID, QUESTIONID, ORDINAL) VALUES ({0},{1},{2})", sessionId, question.Id, ordinal++));
            }
            DSDatabase.Context["USER"].RunBatch(sql);
        }

        public static void RemoveAllForSession(long sessionId)
        {
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM QUESTION WHERE SESSIONID=?", sessionId);
        }

        public static Question[] QuestionsForSession(long sessionId)
        {
            // Sorting by Ordinal restores the order given to UpdateQuestions.
            var records = DSDatabase.Context["USER"].List<SessionQuestion>().Where(x => x.SessionId == sessionId).OrderBy(x => x.Ordinal).ToArray();
            var questions = new List<Question>();
            foreach (var record in records)
            {
                var question = Question.GetById(record.QuestionId);
                // Ids that no longer resolve are skipped, so the result can be shorter than the
                // stored rows but keeps their order.
                if (question != null)
                {
                    questions.Add(question);
                }
            }
            return questions.ToArray();
        }
        [PrimaryKey, AutoIncrement, Column("ID")]
        public int? Id { get; set; }
        [Column("SESSIONID")]
        public long SessionId { get; set; }
        [Column("QUESTIONID")]
        public int QuestionId { get; set; }
        [Column("ORDINAL")]
        public int Ordinal { get; set; }
    }
}
