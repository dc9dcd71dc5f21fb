/*
 * Persists a study session's quiz state, meaning question, user answer and status, in the QUIZ
 * table and rebuilds Quiz objects from it. UpdateQuizes clears the session's rows, then writes, in
 * order, only the quizzes that ShouldSaveQuiz accepts for the session's StudyMode. Each saved quiz
 * gets the next ORDINAL. A missing answer is stored as -1. QuizesForSession turns -1 back into
 * null and recreates each quiz through QuizFactory for the given StudyMode.
 */
#region

using GroundSchool.Core.QuestionFilter;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

#endregion


namespace GroundSchool.Core.DataModels.UserDatabase
{
    [Table("QUIZ")]
    public class SessionQuiz
    {
        public static void UpdateQuizes(StudySession studySession, long sessionId)
        {
            // Deleting first means a session with no quizzes to save ends up with no rows.
            RemoveAllForSession(sessionId);
            var sql = new List<string>();
            var ordinal = 0;
            foreach (var quiz in studySession.Quizes)
            {
                var studyMode = studySession.StudyMode;
                // Skipped quizzes use no ordinal, so saved rows stay numbered without gaps: saving
                // quizzes 1 and 3 of three gives ordinals 0 and 1.
                if (ShouldSaveQuiz(studySession, quiz))
                {
                    var user_answer = GetUserAnswer(studyMode, quiz);
                    sql.Add(String.Format("INSERT OR REPLACE INTO QUIZ (SESSIONID, QUESTIONID, USERANSWER, STATUS, ORDINAL) VALUES ({0},{1},{2},{3},{4})", sessionId, quiz.Question.Id, user_answer, (int)quiz.Status, ordinal++));
                }
            }
            DSDatabase.Context["USER"].RunBatch(sql);
        }

        public static void RemoveAllForSession(long sessionId)
        {
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM QUIZ WHERE SESSIONID=?", sessionId);
        }

        /// <summary>
        /// -1 means no answer. With AllQuestions and UntilEachCorrectOnce, an unanswered quiz is
        /// stored with the id of the question's first wrong answer, when one exists. UpdateQuizes
        /// only reaches that case when ShuffleVariant is ShowCorrectOnly, since ShouldSaveQuiz
        /// drops such quizzes otherwise.
        /// </summary>
        private static int GetUserAnswer(StudyMode studyMode, Quiz quiz)
        {
            var user_answer = -1;
            if (quiz.UserAnswer != null)
            {
                user_answer = Convert.ToInt32(quiz.UserAnswer);
            }
            if (studyMode.QuestionsToAskVariant == StudyMode.QuestionsToAskOption.AllQuestions)
            {
                if (studyMode.KeepAskingVariant == StudyMode.KeepAskingOption.UntilEachCorrectOnce && quiz.UserAnswer == null)
                {
                    var wrong_answer = Answer.GetFirstWrongAnswer(quiz.Question.Id);
                    if (wrong_answer != null)
                    {
                        user_answer = wrong_answer.Id;
                    }

                }
            }
            return user_answer;
        }

        /// <summary>
        /// Saves everything unless the mode asks AllQuestions without ShowCorrectOnly. In that case
        /// Continuously drops unsolved quizzes, and UntilEachCorrectOnce drops unanswered ones and
        /// those with status Wrong. Other KeepAsking options save all quizzes.
        /// </summary>
        private static bool ShouldSaveQuiz(StudySession studySession, Quiz quiz)
        {
            var result = true;
            var studyMode = studySession.StudyMode;
            if (studyMode.ShuffleVariant != StudyMode.ShuffleOption.ShowCorrectOnly && studyMode.QuestionsToAskVariant == StudyMode.QuestionsToAskOption.AllQuestions)
            {
                switch (studyMode.KeepAskingVariant)
                {
                    case StudyMode.KeepAskingOption.Continuously:
                        if (quiz != null && !quiz.IsSolved)
                        {
                            result = false;
                            break;
                        }
                        break;
                    case StudyMode.KeepAskingOption.UntilEachCorrectOnce:
                        if (quiz != null && (quiz.UserAnswer == null || quiz.Status == Quiz.StatusVariant.Wrong))
                        {
                            result = false;
                        }
                        break;
                }

            }
            return result;
        }

        public static List<Quiz> QuizesForSession(long sessionId, StudyMode studyMode)
        {
            // Rows are read in ORDINAL order, so quizzes come back in the order they were saved.
            var records = DSDatabase.Context["USER"].List<SessionQuiz>().Where(x => x.SessionId == sessionId).OrderBy(x => x.Ordinal).ToArray();
            var quizes = new List<Quiz>();
            foreach (var record in records)
            {
                var question = Question.GetById(record.QuestionId);
                // Rows whose question no longer exists are skipped.
                if (question != null)
                {
                    var quiz = QuizFactory.GetQuizForQuestion(question, studyMode);
                    // The stored integer is cast straight back to Quiz.StatusVariant.
                    quiz.Status = (Quiz.StatusVariant)record.Status;
                    // -1 maps back to null; any other stored value becomes the answer.
                    quiz.UserAnswer = record.UserAnswer == -1 ? (int?)null : record.UserAnswer;
                    quizes.Add(quiz);
                }
            }
            return quizes;
        }
        [PrimaryKey, AutoIncrement, Column("ID")]
        public int? Id { get; set; }
        [Column("SESSIONID")]
        public long SessionId { get; set; }
        [Column("QUESTIONID")]
        public int QuestionId { get; set; }
        [Column("USERANSWER")]
        public int UserAnswer { get; set; }
        [Column("STATUS")]
        public int Status { get; set; }
        [Column("ORDINAL")]
        public int Ordinal { get; set; }
    }
}
