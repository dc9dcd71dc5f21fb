/*
 * Reads answers from the Answers table and maps the rows onto Answer objects through DSDatabase.
 * Lookups by question first pass the question id through the language service, so they hit the
 * version of the question in UserSetting.CurrentQuestionLanguage. Answers in different languages
 * are matched by their SortBy position. The answer text is not loaded with the row; GetText
 * fetches it on demand and decrypts it when Setting.ShouldDecryptContent is set. The quiz methods
 * choose a lookup by QuizTypeVariant and return null for any variant other than QuizByQuestions.
 */
using CommonLibrary.EncryptorDecryptor;
using CommonLibrary.Extensions;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels.UserDatabase;
using TinyIoC;

namespace GroundSchool.Core.DataModels
{
    public class Answer
    {
        // added, because of - question can be selected in different language and we need
        // to get other answer with same SortBy property (SortBy is the index of the answer, (1,2,3,...))
        static ILanguageService languageService = TinyIoCContainer.Current.Resolve<ILanguageService>();

        #region Constants

        /// <summary>
        /// Every lookup appends its WHERE clause to this query, so rows fill Id (aliased from
        /// AnswerID), IsCorrect and SortBy but never the text.
        /// </summary>
        const string baseSqlQuery = @"SELECT AnswerID as Id, IsCorrect, SortBy FROM Answers";

        #endregion

        #region Properties

        public int Id { get; set; }

        public bool IsCorrect { get; set; }

        public int SortBy { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Runs its own query on each call. The stored text is returned unchanged unless
        /// ShouldDecryptContent is set.
        /// </summary>
        public string GetText()
        {
            var answerText = DSDatabase.GetScalar<string>("SELECT ANSWERTEXT FROM ANSWERS WHERE ANSWERID=?", Id);

            if (Setting.ShouldDecryptContent)
            {
                return DSEncryptorDecryptor.Decrypt(answerText);
            }

            return answerText;
        }

        #endregion

        #region Static methods

        public static Answer GetById(int id)
        {
            return DSDatabase.RunSingleQuery<Answer>(baseSqlQuery + @" WHERE ANSWERID=?", id);
        }


        // added languageService               
        public static Answer[] GetListByQuestionId(int id)
        {
            // Replaces the incoming id with the id of the same question in the current question
            // language before filtering by QUESTIONID.
            id = languageService.GetQuestionIdForCurrentLanguage(id, UserSetting.CurrentQuestionLanguage);

            // ORDER BY SORTBY returns the answers in their positional order 1, 2, 3 and so on.
            return DSDatabase.RunQuery<Answer>(baseSqlQuery + @" WHERE QUESTIONID=? ORDER BY SORTBY", id);
        }

        public static Answer GetAnswerByQuestionId(int id)
        {
            id = languageService.GetQuestionIdForCurrentLanguage(id, UserSetting.CurrentQuestionLanguage);

            return DSDatabase.RunSingleQuery<Answer>(baseSqlQuery + @" WHERE QUESTIONID=? AND ISCORRECT=1", id);
        }

        public static Answer GetFirstWrongAnswer(int id)
        {
            // The id is used exactly as given, with no language mapping. ISCORRECT<>1 matches any
            // answer that is not the correct one.
            return DSDatabase.RunSingleQuery<Answer>(baseSqlQuery + @" WHERE QUESTIONID=? AND ISCORRECT<>1", id);
        }

        //added, becuase of - if question is selected in other then english language, this methods get
        // correct answer for this language
        public static int GetUserAnswerIdForCurrentLanguage(Answer answer, int questionId)
        {
            // Finds the chain of the given question in LANGUAGELINKED, joins the answers of every
            // question in that chain, and keeps the one in the current question language whose
            // SortBy equals the given answer's. For example, an answer with SortBy 2 picked on one
            // language version resolves to the id of the answer with SortBy 2 on the
            // current-language version. The language is compared with LIKE.
            return DSDatabase.GetScalar<int>(new System.Text.StringBuilder()
                .AppendLine("SELECT ANSWERID")
                .AppendLine("FROM ANSWERS")
                .AppendLine("INNER JOIN LANGUAGELINKED ON ANSWERS.QUESTIONID=LANGUAGELINKED.QUESTIONID")
                .AppendLine("WHERE CHAINID IN (SELECT CHAINID FROM LANGUAGELINKED WHERE QUESTIONID=?)")
                //Added language filter
                .AppendLine("AND LANGUAGELINKED.LANGUAGE LIKE ? AND SortBy=?")
                .ToString(), questionId, UserSetting.CurrentQuestionLanguage, answer.SortBy);
        }

        #endregion

        #region Quiz methods

        public static object GetAnswerForQuestion(int questionId, QuizTypeVariant quizVariant)
        {
            // Stays null for any quiz variant that has no case below.
            object result = null;

            switch (quizVariant)
            {
                case QuizTypeVariant.QuizByQuestions:
                    result = GetAnswerByQuestionId(questionId);
                    break;
            }

            return result;
        }

        public static object GetAnswerVariantsForQuestion(int questionId, QuizTypeVariant quizVariant)
        {
            questionId = languageService.GetQuestionIdForCurrentLanguage(questionId, UserSetting.CurrentQuestionLanguage);

            object variants = null;

            switch (quizVariant)
            {
                case QuizTypeVariant.QuizByQuestions:
                    variants = GetListByQuestionId(questionId);
                    break;
            }


            return variants;
        }

        #endregion
    }
}
