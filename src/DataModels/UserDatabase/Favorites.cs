/*
 * Stores favourite questions in the FAVORITE table, keyed by question, session and app user. Every
 * query loads all favourite rows of the USER context and filters them in memory. Overloads without
 * a session or user use SessionManager.DefaultSessionId and UserSetting.CurrentUserId. Toggle-off
 * and Remove log the row in DeleteHistory before deleting it, while RemoveAllForSession deletes
 * with one SQL statement and writes no history.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GroundSchool.Core.QuestionFilter;
using CommonLibrary.Extensions;
using SQLite;

#endregion


namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("FAVORITE")]
    public class Favorite
    {
        /// <summary>
        /// First row matching all three keys, or null; any further duplicates are ignored.
        /// </summary>
        public static Favorite ForQuestionId(int questionId, long sessionId, long userId)
        {
            var favorites = DSDatabase.Context["USER"].List<Favorite>().Where(x => x.QuestionId == questionId && x.SessionId == sessionId && x.UserId == userId);
            return favorites.FirstOrDefault();
        }

        public static Favorite ForQuestionId(int questionId)
        {
            return ForQuestionId(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        public static Question[] GetQuestionList(long sessionId, long userId)
        {
            // Collects the question ids for this session and user and hands them to
            // Question.GetList to get Question objects.
            return Question.GetList(DSDatabase.Context["USER"].List<Favorite>().Where(x => x.SessionId == sessionId && x.UserId == userId).Select(x => Convert.ToInt32(x.QuestionId)).ToArray());
        }

        /// <summary>
        /// Starts from the current user's default-session favourites and passes each criterion's
        /// result to the next, in list order; an empty list returns the favourites unchanged.
        /// </summary>
        public static Question[] Filter(List<ICriteria> criteries)
        {
            var questions = GetQuestionList();
            foreach (var item in criteries)
            {
                questions = item.MeetCriteria(questions);
            }
            return questions;
        }

        public static Question[] GetQuestionList()
        {
            return GetQuestionList(SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// Set of favourite question ids for the default session and current user, for quick
        /// membership checks; duplicate rows collapse into one entry.
        /// </summary>
        public static HashSet<int> GetQuestionsCache()
        {
            var questionIds = DSDatabase.Context["USER"].List<Favorite>().Where(x => x.SessionId == SessionManager.DefaultSessionId && x.UserId == UserSetting.CurrentUserId).Select(x => Convert.ToInt32(x.QuestionId)).ToList();
            return questionIds.ToHashSet();
        }

        public static bool IsFavorite(int questionId, long sessionId, long userId)
        {
            var favorite = ForQuestionId(questionId, sessionId, userId);
            return favorite != null;
        }

        public static bool IsFavorite(int questionId)
        {
            return IsFavorite(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// Adds the favourite when absent and removes it when present. A new row takes its Id from
        /// DSDatabase.GetUniqueId rather than from table autoincrement.
        /// </summary>
        public static void Toggle(int questionId, long sessionId, long userId)
        {
            var favorite = ForQuestionId(questionId, sessionId, userId);
            if (favorite == null)
            {
                favorite = new Favorite {Id = DSDatabase.GetUniqueId(), QuestionId = questionId, SessionId = sessionId, UserId = userId};
                DSDatabase.Context["USER"].Save(favorite);
            }
            else
            {
                // The history record keeps this row's Id so the deletion can be traced afterwards.
                DeleteHistory.Remember(favorite);
                DSDatabase.Context["USER"].Delete(favorite);
            }
        }

        public static void Toggle(int questionId)
        {
            Toggle(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        public static void Remove(int questionId)
        {
            Remove(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// Has no effect when the question is not a favourite, so calling it twice changes nothing
        /// more.
        /// </summary>
        public static void Remove(int questionId, long sessionId, long userId)
        {
            var favorite = ForQuestionId(questionId, sessionId, userId);
            if (favorite != null)
            {
                DeleteHistory.Remember(favorite);
                DSDatabase.Context["USER"].Delete(favorite);
            }
        }

        /// <summary>
        /// Each id goes through its own lookup, history record and delete.
        /// </summary>
        public static void Remove(int[] questionIds, long sessionId, long userId)
        {
            foreach (var questionId in questionIds)
            {
                Remove(questionId, sessionId, userId);
            }
        }
        public static void Remove(int[] questionIds)
        {
            foreach (var questionId in questionIds)
            {
                Remove(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
            }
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
        /// One statement removes every favourite of the session and user; unlike Remove, no
        /// DeleteHistory rows are written.
        /// </summary>
        public static void RemoveAllForSession(long sessionId, long userId)
        {
            // The two values bind in order to the two ? placeholders.
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM FAVORITE WHERE SESSIONID=? AND APPUSERID=?", sessionId, userId);
        }

        public static void RemoveAllForSession(long sessionId)
        {
            RemoveAllForSession(sessionId, UserSetting.CurrentUserId);
        }
    }
}
