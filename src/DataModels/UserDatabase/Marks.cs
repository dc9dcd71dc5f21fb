/*
 * Keeps per-question marks in the MARK table, scoped by session and app user. Queries load all
 * MARK rows from the USER context and filter in memory. Overloads without a session or user use
 * the default session and the current user. Toggling off logs the mark in DeleteHistory before
 * deleting it, while RemoveAllForSession deletes directly without history.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary.Extensions;
using SQLite;

#endregion


namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("MARK")]
    public class Mark
    {
        /// <summary>
        /// First row matching all three keys, or null.
        /// </summary>
        public static Mark ForQuestionId(int questionId, long sessionId, long userId)
        {
            var marks = DSDatabase.Context["USER"].List<Mark>().Where(x => x.QuestionId == questionId && x.SessionId == sessionId && x.UserId == userId);
            return marks.FirstOrDefault();
        }

        public static Mark ForQuestionId(int questionId)
        {
            return ForQuestionId(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        public static bool IsMarked(int questionId, long sessionId, long userId)
        {
            var mark = ForQuestionId(questionId, sessionId, userId);
            return mark != null;
        }

        public static bool IsMarked(int questionId)
        {
            return IsMarked(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// A new mark takes its Id from DSDatabase.GetUniqueId; an existing one is logged to
        /// DeleteHistory and then deleted.
        /// </summary>
        public static void Toggle(int questionId, long sessionId, long userId)
        {
            var mark = ForQuestionId(questionId, sessionId, userId);
            if (mark == null)
            {
                mark = new Mark {Id = DSDatabase.GetUniqueId(), QuestionId = questionId, SessionId = sessionId, UserId = userId};
                DSDatabase.Context["USER"].Save(mark);
            }
            else
            {
                DeleteHistory.Remember(mark);
                DSDatabase.Context["USER"].Delete(mark);
            }
        }

        public static void Toggle(int questionId)
        {
            Toggle(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// Set of marked question ids for the default session and current user; duplicate rows
        /// collapse into one entry.
        /// </summary>
        public static HashSet<int> GetQuestionsCache()
        {
            var questionIds = DSDatabase.Context["USER"].List<Mark>().Where(x => x.SessionId == SessionManager.DefaultSessionId && x.UserId == UserSetting.CurrentUserId).Select(x => Convert.ToInt32(x.QuestionId)).ToList();
            return questionIds.ToHashSet();
        }

        [PrimaryKey, AutoIncrement, Column("ID")]
        public long? Id { get; set; }
        [Column("SESSIONID")]
        public long SessionId { get; set; }
        [Column("APPUSERID")]
        public long UserId { get; set; }
        [Column("QUESTIONID")]
        public int QuestionId { get; set; }

        /// <summary>
        /// Single bulk delete for the session and user; no DeleteHistory rows are written.
        /// </summary>
        public static void RemoveAllForSession(long sessionId, long userId)
        {
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM MARK WHERE SESSIONID=? AND APPUSERID=?", sessionId, userId);
        }

        public static void RemoveAllForSession(long sessionId)
        {
            RemoveAllForSession(sessionId, UserSetting.CurrentUserId);
        }
    }
}
