/*
 * Keeps a stack number from 1 to 5 for each question, per user and session, as rows of the STACK
 * table in the USER database context, while the question list itself comes from the QUESTIONS
 * table read through DSDatabase.RunQuery. The consistency methods compare the two sources. They
 * drop rows for questions that are gone and insert rows at the default stack for questions that
 * lack one. Row lookups create a missing row on demand, so the move and set methods normally work
 * on an existing row. The counting methods ask the question and favorite filters how many entries
 * fall in each stack. Overloads without session or user arguments pass
 * SessionManager.DefaultSessionId and UserSetting.CurrentUserId.
 */
using GroundSchool.Core;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("STACK")]
    public class Stack
    {
        /// <summary>
        /// Stack given to every row that PopulateDefaults, UpdateConsistency or ForQuestionId
        /// inserts.
        /// </summary>
        public const int DefaultStackNumber = 3;
        /// <summary>
        /// The lower bound of the valid range, used by IsStackNumberValid, SetForQuestionId and the
        /// move methods.
        /// </summary>
        public const int MinStackNumber = 1;
        public const int MaxStackNumber = 5;

        /// <summary>
        /// Compares only counts, not which IDs are present: the number of question IDs against the
        /// number of STACK rows for the default session and current user.
        /// </summary>
        public static bool CheckConsistency()
        {
            var records = DSDatabase.RunQuery("SELECT QUESTIONID FROM QUESTIONS");
            var stackRecords = DSDatabase.Context["USER"].RunQuery("SELECT QUESTIONID FROM STACK WHERE SESSIONID=? AND APPUSERID=?",
                                                                   SessionManager.DefaultSessionId,
                                                                   UserSetting.CurrentUserId);

            // For example, 120 questions and 120 rows give true, even if one row points at a
            // removed question and another question has no row.
            return records.Count == stackRecords.Count;
        }

        /// <summary>
        /// On an empty store this inserts default rows for all questions. Otherwise it deletes rows
        /// whose question no longer exists, then inserts default-stack rows for the questions still
        /// missing one.
        /// </summary>
        public static void UpdateConsistency()
        {
            if (IsEmpty)
            {
                PopulateDefaults();
                return;
            }

            var questions = DSDatabase.RunQuery("SELECT QUESTIONID FROM QUESTIONS")
                                      .Select(x => Convert.ToInt32(x["QuestionID"]))
                                      .ToArray();
            {
                // Filters on user only, so rows of every session of the current user are affected;
                // with questions 1, 2 and 3 the clause reads NOT IN(1,2,3).
                var queryString = "DELETE FROM STACK WHERE QUESTIONID NOT IN(" + string.Join(",", questions.Distinct().ToArray()) + ") AND APPUSERID=?";
                DSDatabase.Context["USER"].ExecuteNonQuery(queryString, UserSetting.CurrentUserId);
            }

            // Read after the delete, so the next query sees only the surviving rows.
            var stackQuestions = DSDatabase.Context["USER"].RunQuery("SELECT QUESTIONID FROM STACK WHERE APPUSERID=?", UserSetting.CurrentUserId)
                                                           .Select(x => Convert.ToInt32(x["QUESTIONID"]))
                                                           .ToArray();
            // Get list of question with id that are not already in stack.
            {
                // Yields the questions that have no row for this user in any session.
                var queryString = "SELECT QUESTIONID FROM QUESTIONS WHERE QUESTIONID NOT IN(" + string.Join(",", stackQuestions.Distinct().ToArray()) + ")";
                questions = DSDatabase.RunQuery(queryString)
                                      .Select(x => Convert.ToInt32(x["QuestionID"]))
                                      .ToArray();
            }

            // stackNotExists forces the insert path, because the store is not empty and the update
            // path would only touch rows that already exist.
            Populate(questions, DefaultStackNumber, SessionManager.DefaultSessionId, UserSetting.CurrentUserId, true);
        }

        /// <summary>
        /// On an empty store every question gets a row at stack 3; otherwise the same call takes
        /// the update path and resets the matching rows of the default session to stack 3.
        /// </summary>
        public static void PopulateDefaults()
        {
            Populate(DSDatabase.RunQuery("SELECT QUESTIONID FROM QUESTIONS")
                               .Select(x => Convert.ToInt32(x["QuestionID"]))
                               .ToArray(),
                     DefaultStackNumber);
        }

        /// <summary>
        /// Does nothing for a stack number outside 1 to 5. When the user has no rows, or
        /// stackNotExists is set, it issues one INSERT per ID (duplicates included) and runs them
        /// as one batch. Otherwise a single UPDATE covers the distinct IDs for the given session
        /// and user, and IDs without a row stay without one.
        /// </summary>
        public static void Populate(int[] questionIds, int stackNumber, long sessionId, long userId, bool stackNotExists = false)
        {
            if (!IsStackNumberValid(stackNumber)) return;

            if (IsEmpty || stackNotExists)
            {
                var stacks = new List<String>();
                foreach (var questionId in questionIds)
                {
                    stacks.Add(String.Format("INSERT INTO STACK (QUESTIONID, SESSIONID, APPUSERID, STACKNUMBER) VALUES ({0},{1},{2},{3})", questionId, sessionId, userId, stackNumber));
                }
                DSDatabase.Context["USER"].RunBatch(stacks);
                return;
            }

            // Example: IDs {4,4,7}, stack 2, session 1, user 9 give UPDATE STACK SET STACKNUMBER=2
            // WHERE QUESTIONID IN(4,7) AND SESSIONID = 1 AND APPUSERID = 9.
            var queryString = new StringBuilder()
                                  .AppendLine("UPDATE STACK")
                                  .AppendLine(String.Format("SET STACKNUMBER={0}", stackNumber))
                                      .AppendLine("WHERE QUESTIONID IN(" + string.Join(",", questionIds.Select(i => i.ToString()).Distinct().ToArray()) + ")")
                                          .AppendLine(String.Format("AND SESSIONID = {0}", sessionId))
                                      .AppendLine(String.Format("AND APPUSERID = {0}", userId))
                                  .ToString();
            DSDatabase.Context["USER"].ExecuteNonQuery(queryString);
        }

        public static void Populate(int[] questionIds, int stackNumber)
        {
            Populate(questionIds, stackNumber, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// After this delete, a later ForQuestionId call for that session re-creates rows at the
        /// default stack.
        /// </summary>
        public static void RemoveAllForSession(long sessionId, long userId)
        {
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM STACK WHERE SESSIONID=? AND APPUSERID=?", sessionId, userId);
        }

        public static void RemoveAllForSession(long sessionId)
        {
            RemoveAllForSession(sessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// Which questions count as being in a stack is decided by the criteria from
        /// QuestionFilter.CriteriesHelper, applied to the current session's test.
        /// </summary>
        public static Question[] QuestionsFor(int stackNumber, bool withReferImages = false)
        {
            var criteriaList = QuestionFilter.CriteriesHelper.GetCriteriaListForStack(stackNumber, withReferImages);
            return Question.Filter(criteriaList, SessionManager.Current.TestId);
        }

        /// <summary>
        /// Runs one filter query per stack, five in all, and maps each stack number to its question
        /// count.
        /// </summary>
        public static Dictionary<int,int> GetQuestionCountForStacks()
        {
            
            var stackCount = new Dictionary<int, int>();
            // Currently we support 5 stacks in the app.
            for (int i = MinStackNumber; i <= MaxStackNumber; i++)
            {
                stackCount[i] = QuestionsFor(i, true).Length;
            }
            return stackCount;
        }

        /// <summary>
        /// Same stack criteria as QuestionsFor, applied through the favorites filter instead.
        /// </summary>
        public static Question[] FavoritesQuestionsFor(int stackNumber, bool withReferImages = false)
        {
            return Favorite.Filter(QuestionFilter.CriteriesHelper.GetCriteriaListForStack(stackNumber, withReferImages));
        }

        public static Dictionary<int, int> GetFavoritesQuestionCountForStacks()
        {

            var stackCount = new Dictionary<int, int>();
            // Currently we support 5 stacks in the app.
            for (int i = MinStackNumber; i <= MaxStackNumber; i++)
            {
                stackCount[i] = FavoritesQuestionsFor(i, true).Length;
            }
            return stackCount;
        }

        /// <summary>
        /// An empty store is reported as inconsistent even when the question table is empty too.
        /// </summary>
        public static bool IsConsistent
        {
            get { return !IsEmpty && CheckConsistency(); }
        }

        public static bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Loads every STACK row of the USER context and counts the current user's rows in memory,
        /// across all sessions.
        /// </summary>
        public static int Count
        {
            get {
                return DSDatabase.Context["USER"].List<Stack>()
                                                 .Where(s => s.UserId == UserSetting.CurrentUserId)
                                                 .Count();
            }
        }

        public static bool IsStackNumberValid(int stackNumber)
        {
            return stackNumber >= MinStackNumber && stackNumber <= MaxStackNumber;
        }

        /// <summary>
        /// Returns the row, inserting one at stack 3 first if none exists; stackNotExists makes
        /// that insert bypass the update path.
        /// </summary>
        public static Stack ForQuestionId(int questionId, long sessionId, long userId)
        {
            var stack = GetStackForQuestionId(questionId, sessionId, userId);
            if (stack == null)
            {
                // If the stack is not there, insert a new row under stack 3.
                Populate(new int[] { questionId }, DefaultStackNumber, sessionId, userId, true);
                // Read again so the returned object carries the ID assigned on insert.
                stack = GetStackForQuestionId(questionId, sessionId, userId);
            }
            return stack;
        }

        /// <summary>
        /// First match on question, session and user, or null when there is none.
        /// </summary>
        private static Stack GetStackForQuestionId(int questionId, long sessionId, long userId)
        {
            return DSDatabase.Context["USER"].List<Stack>()
                                             .Where(x => x.QuestionId == questionId && 
                                                         x.SessionId == sessionId && 
                                                         x.UserId == userId)
                                             .FirstOrDefault();
        }

        public static Stack ForQuestionId(int questionId)
        {
            return ForQuestionId(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// The lookup runs before the range check, so an out-of-range number still leaves a newly
        /// created row at stack 3.
        /// </summary>
        public static void SetForQuestionId(int stackNumber, int questionId, long sessionId, long userId)
        {
            var stack = ForQuestionId(questionId, sessionId, userId);

            if (stackNumber < MinStackNumber || stackNumber > MaxStackNumber) return;

            stack.StackNumber = stackNumber;
            DSDatabase.Context["USER"].Save(stack);
        }

        public static void SetForQuestionId(int stackNumber, int questionId)
        {
            SetForQuestionId(stackNumber, questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// Moves each question one stack up, looking up and saving one row at a time.
        /// </summary>
        public static void MoveHigher(int[] questionIds, long sessionId, long userId)
        {
            foreach (var questionId in questionIds)
            {
                MoveHigher(questionId, sessionId, userId);
            }
        }

        public static void MoveHigher(int[] questionIds)
        {
            MoveHigher(questionIds, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// A caller that already holds the row can pass it to skip the lookup. Stack 3 becomes 4,
        /// and stack 5 is left unchanged.
        /// </summary>
        public static void MoveHigher(int questionId, long sessionId, long userId, Stack stack = null)
        {
            stack = stack ?? ForQuestionId(questionId, sessionId, userId);
            if (stack == null) return;

            if (stack.StackNumber >= MaxStackNumber) return;

            stack.StackNumber += 1;
            DSDatabase.Context["USER"].Save(stack);
        }

        public static void MoveHigher(int questionId, Stack stack = null)
        {
            MoveHigher(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId, stack);
        }

        public static void MoveLower(int[] questionIds, long sessionId, long userId)
        {
            foreach (var questionId in questionIds)
            {
                MoveLower(questionId, sessionId, userId);
            }
        }

        public static void MoveLower(int[] questionIds)
        {
            MoveLower(questionIds, SessionManager.DefaultSessionId, UserSetting.CurrentUserId);
        }

        /// <summary>
        /// Mirror of MoveHigher: stack 2 becomes 1, and stack 1 is left unchanged.
        /// </summary>
        public static void MoveLower(int questionId, long sessionId, long userId, Stack stack = null)
        {
            stack = stack ?? ForQuestionId(questionId, sessionId, userId);
            if (stack == null) return;

            if (stack.StackNumber <= MinStackNumber) return;

            stack.StackNumber -= 1;
            DSDatabase.Context["USER"].Save(stack);
        }

        public static void MoveLower(int questionId, Stack stack = null)
        {
            MoveLower(questionId, SessionManager.DefaultSessionId, UserSetting.CurrentUserId, stack);
        }

        [PrimaryKey, AutoIncrement, Column("ID")]
        public int? Id { get; set; }

        [Column("QUESTIONID")]
        public int QuestionId { get; set; }

        [Column("SESSIONID")]
        public long SessionId { get; set; }

        [Column("APPUSERID")]
        public long UserId { get; set; }

        [Column("STACKNUMBER")]
        public int StackNumber { get; set; }
    }
}
