/*
 * Loads exam questions joined with their test links, so each question row also carries the chapter
 * it is filed under for a test. Text and explanation are fetched on demand. The language service
 * maps the base id to the id of the same question in the user's chosen language, and the stored
 * text is decrypted when Setting.ShouldDecryptContent is true. Filter loads the questions,
 * optionally limited to one test, and then passes the array through each criterion in list order,
 * each one narrowing the previous result. ToJson sends only the id and a plain-text form of the
 * question text.
 */
using System;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.Contracts.Services;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using TinyIoC;

namespace GroundSchool.Core.DataModels
{
    public class Question : CommonLibrary.IJsonSerializable
    {
        /// <summary>
        /// DISTINCT removes repeated rows when a question is linked with the same chapter more than
        /// once. A question linked under different chapters still yields one row per chapter.
        /// </summary>
        private const string baseSqlQuery = "SELECT DISTINCT Questions.QuestionID as Id, Questions.LockAnswers, QuestionsTests.LinkChapter as ChapterId FROM Questions INNER JOIN QuestionsTests ON QuestionsTests.QuestionID = Questions.QuestionID";

        /// <summary>
        /// Resolved from the container once, when the class is first used, so the service must be
        /// registered before any Question member is touched.
        /// </summary>
        private static ILanguageService languageService = TinyIoCContainer.Current.Resolve<ILanguageService>();

        public int Id { get; set; }
        public int ChapterId { get; set; }
        public int Type { get; set; }
        public bool LockAnswers { get; set; }

        public string GetText()
        {
            // Question text and explanation can be in different languages, each taken from its own
            // user setting.
            var id = languageService.GetQuestionIdForCurrentLanguage(this.Id, UserDatabase.UserSetting.CurrentQuestionLanguage);
            var text = DSDatabase.GetScalar<string>("SELECT QUESTIONTEXT FROM QUESTIONS WHERE QUESTIONID=?", new object[] { id });
            return Setting.ShouldDecryptContent ? CommonLibrary.EncryptorDecryptor.DSEncryptorDecryptor.Decrypt(text, false) : text;
        }

        public string GetSource()
        {
            // The source lookup uses the base id rather than a language-specific one, and the
            // value is returned without decryption.
            return DSDatabase.GetScalar<string>("SELECT SOURCEID FROM QUESTIONS WHERE QUESTIONID=?", new object[] { Id });
        }

        public string GetExplanation()
        {
            var id = languageService.GetQuestionIdForCurrentLanguage(this.Id, UserDatabase.UserSetting.CurrentExplanationLanguage);
            var text = DSDatabase.GetScalar<string>("SELECT EXPLANATION FROM QUESTIONS WHERE QUESTIONID=?", new object[] { id });
            return Setting.ShouldDecryptContent ? CommonLibrary.EncryptorDecryptor.DSEncryptorDecryptor.Decrypt(text, false) : text;
        }

        public static Question GetById(int pId)
        {
            return DSDatabase.RunSingleQuery<Question>(baseSqlQuery + " WHERE Questions.QuestionID=?", new object[] { pId });
        }

        public static Question[] GetList(int? preloadWithTestId = null)
        {
            var sql = baseSqlQuery;
            if (preloadWithTestId != null)
            {
                // The base query has no WHERE clause, so the test condition is appended with AND
                // directly after the JOIN's ON condition. This narrows the join to that test's
                // links.
                sql += $" AND QuestionsTests.TestID={preloadWithTestId.Value}";
            }

            return DSDatabase.RunQuery<Question>(sql);
        }

        public static Question[] GetList(int[] ids)
        {
            // Duplicate ids are removed before the IN list is built. A null or empty array returns
            // an empty array without querying.
            if (ids == null || ids.Length == 0) { return new Question[0]; }
            return DSDatabase.RunQuery<Question>(baseSqlQuery + " WHERE Questions.QuestionID IN (" + string.Join(",", ids.Select(id => id.ToString()).Distinct().ToArray()) + ")");
        }

        public static Question[] Filter(QuestionFilter.ICriteria criteria)
        {
            return Filter(new System.Collections.Generic.List<QuestionFilter.ICriteria> { criteria });
        }

        public static Question[] Filter(System.Collections.Generic.List<QuestionFilter.ICriteria> criteries, int? preloadWithTestId = null)
        {
            var questions = Question.GetList(preloadWithTestId);
            foreach (var criteria in criteries)
            {
                questions = criteria.MeetCriteria(questions);
            }

            return questions;
        }

        public static int CountForChapter(int chapterId, System.Collections.Generic.List<QuestionFilter.ICriteria> criteries = null)
        {
            if (criteries != null)
            {
                // With criteria, the questions of the current session's test are filtered in
                // memory and then counted by chapter. Without criteria, the count comes straight
                // from the QuestionsTests links for that chapter and test.
                return Filter(criteries, SessionManager.Current.TestId).Count(q => q.ChapterId == chapterId);

            }
            else
            {
                return DSDatabase.GetScalar<int>("SELECT count(*) FROM QuestionsTests WHERE LinkChapter=? AND TestId=?",
                                                 chapterId,
                                                 SessionManager.Current.TestId);
            }
        }

        public string ToJson()
        {
            // Every serialized question performs a language lookup, a database read and possibly
            // decryption, and markup is stripped from the resulting text.
            var content = new JsonRepresentation
            {
                Id = this.Id,
                Text = this.GetText().HtmlToPlainText()
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(content);
        }

        private class JsonRepresentation
        {
            [Newtonsoft.Json.JsonProperty("id")]
            public int Id { get; set; }

            [Newtonsoft.Json.JsonProperty("text")]
            public string Text { get; set; }
        }
        
    }
}
