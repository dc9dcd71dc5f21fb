/*
 * Builds the HTML fragments shown around a quiz question. There are three layers. ForQuestion
 * renders the explanation and, for one family name, lists of references and classification codes.
 * ForQuiz adds issue-report links and a demo-mode warning after it. GetQuestionReview puts a box
 * comparing the chosen answer with the correct one in front of the ForQuiz output. The report link
 * carries a hash of a lowercased, trimmed JSON snapshot of the question, its answers, the index of
 * the correct answer and the explanation. Context is read from static settings, the unlock manager
 * and the current session rather than passed in.
 */
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using UserDatabase = GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Unlock;
using GroundSchool.Core.Ralrevia;
using TinyIoC;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace GroundSchool.Core
{
    public class Explanation
    {
        #region Private Properties
        /// <summary>
        /// Resolved once, when the class is first used, so an ILanguageService must already be
        /// registered in the container by then.
        /// </summary>
        private static ILanguageService languageService = TinyIoCContainer.Current.Resolve<ILanguageService>();
        #endregion

        /// <summary>
        /// Renders embedded images in the explanation using the given scheme name. Only when
        /// Setting.FamilyName matches the one value checked below does it append references,
        /// question code, classification code and question id; for any other family the result is
        /// just the rendered explanation.
        /// </summary>
        public static string ForQuestion(Question question, string schemeName = "")
        {
            var questionExplanation = RalreviaHelper.Images.RenderEmbeded(question.GetExplanation(), schemeName);

            var explanation = new StringBuilder();
            explanation.Append(questionExplanation);
            if (Setting.FamilyName == "FAA")
            {
                // References
                var references = Reference.GetListByQuestionId(question.Id);
                // The References heading is written only when at least one reference exists, so an
                // empty lookup leaves no empty heading.
                if (references.Length > 0)
                {
                    var referenceItems = new StringBuilder();
                    foreach (var reference in references)
                    {
                        referenceItems.Append("<li>" + reference.Name + "</li>");
                    }
                    explanation.Append("<p><strong>References</strong></p><ul>" + referenceItems.ToString() + "</ul>");
                }

                //Question Classification
                explanation.Append("<p><strong>Question Classification</strong></p><ul>");

                //Question code
                var questionCode = question.GetSource();
                // A null or empty source code skips its item. The classification list still gets
                // the question id item below, so the list opened above always has at least one
                // entry.
                if (!String.IsNullOrEmpty(questionCode))
                {
                    explanation.Append("<li>" + RalreviaHelper.TextConstants.EXPLANATION_QUESTION_CODE_LABEL + ": " + questionCode + " </li>");
                }

                //Classification code
                var subjectMatterCode = SubjectMatterCode.GetByQuestionId(question.Id);
                if (subjectMatterCode != null)
                {
                    explanation.Append("<li>" + RalreviaHelper.TextConstants.EXPLANATION_CLASSIFICATION_CODE_LABEL + ": " + subjectMatterCode.Code + " - " + subjectMatterCode.Description + "</li>");
                }

                // This line always adds the question id item and then closes the list opened above
                // the question code.
                explanation.Append(string.Format("<li>{0}: {1}</li>", RalreviaHelper.TextConstants.EXPLANATION_QUESTION_ID_LABEL, question.Id)).Append("</ul>");
            }

            return explanation.ToString();
        }

        /// <summary>
        /// Order is explanation, then the report links wrapped in a paragraph, then the demo
        /// warning, which is empty for unlocked groups. GetReportSection looks up the test of
        /// SessionManager.Current, so a session must be active.
        /// </summary>
        public static string ForQuiz(Quiz quiz, string schemeName = "")
        {
            var result = new StringBuilder()
                            .Append(ForQuestion(quiz.Question, schemeName))
                            .AppendFormat("<p>{0}</p>", GetReportSection(quiz))
                            .Append(GetDemoModeSection());
            return result.ToString();
        }

        /// <summary>
        /// Expects a SingleSelectQuiz: the result of the as-cast is dereferenced directly.
        /// </summary>
        public static string GetQuestionReview(Quiz quiz, string schemeName = "")
        {

            var reviewQuestion = "<div class='review-question'>" + quiz.Question.GetText() + "</div>";

            var singleSelectQuiz = quiz as SingleSelectQuiz;

            var correctAnswer = singleSelectQuiz.Answer.GetText();
            // An unanswered quiz yields an empty string. It therefore differs from any non-empty
            // correct answer text and is shown as a wrong answer with an empty selection.
            var userAnswer = singleSelectQuiz.UserAnswer?.GetText() ?? string.Empty;

            var answers = new StringBuilder();
            // The answers are compared by their text. When the texts are equal, only the correct
            // answer is shown; otherwise both the correct answer and the user's choice are shown,
            // each with a label.
            if (correctAnswer == userAnswer)
            {
                answers.Append("<div class='alert review-correct'>")
                       .Append("<span class='review-correct-answer'>" + correctAnswer + "</span>")
                       .Append("</div>");
            }
            else
            {
                answers.Append("<p class='review-correct-label'>")
                       .Append("The correct answer is:")
                       .Append("</p>")
                       .Append("<div class='alert review-correct'>")
                       .Append("<span class='review-correct-answer'>" + correctAnswer + "</span>")
                       .Append("</div>")
                       .Append("<p class='you-had-selected-label'>")
                       .Append("You had selected: ")
                       .Append("<span class='review-user-answer'>" + userAnswer + "</span>")
                       .Append("</p>");
            }

            // The question-and-answer box is followed by the full ForQuiz output, so a review also
            // carries the explanation, report links and demo warning.
            var res = new StringBuilder()
                .Append("<div class='alert alert-info correct-answer-section'>")
                .Append("<div>" + reviewQuestion + "</div>")
                .Append($"<div>{answers}</div>")
                .Append("</div>")
                .Append("<div>" + ForQuiz(quiz, schemeName) + "</div>");
            return res.ToString();

        }

        /// <summary>
        /// Both links share a base query built from the application version and device value. For
        /// unlocked groups it also carries the user's URL-encoded name and email.
        /// </summary>
        private static string GetReportSection(Quiz quiz)
        {

            var reportIssueUrl = "http://www.quiz-reports.example/orelglobal/sendissue.asp?ISNEW=1&ver=" + ApplicationData.Instance.ApplicationVersion;

            reportIssueUrl += "&device=win";

            if (UnlockManager.Instance.IsCurrentGroupUnlocked)
            {
                reportIssueUrl += "&SNAME=" + WebUtility.UrlEncode(UnlockManager.User.FullName) + "&SEMAIL=" + WebUtility.UrlEncode(UnlockManager.User.Email);
            }

            var singleSelectQuiz = quiz as SingleSelectQuiz;
            var possibleAnswers = string.Empty;
            foreach (Answer variant in singleSelectQuiz.Variants)
            {
                // Each variant adds one letter from its SortBy, since (char)(64 + 1) is 'A'. For
                // example, SortBy values 1, 2, 3, 4 give "ABCD".
                possibleAnswers += ((char)(64 + variant.SortBy)).ToString();
            }

            // In multi-language mode the id for the user's current question language is sent;
            // otherwise the question's own id is used.
            var questionId = languageService.IsMultiLanguage ? languageService.GetQuestionIdForCurrentLanguage(quiz.Question.Id, UserDatabase.UserSetting.CurrentQuestionLanguage) : quiz.Question.Id;

            // The release date uses the invariant culture, so the value is MM/dd/yyyy whatever the
            // device locale. The qa value is GetQuizHash, which is empty when the question or
            // variants are missing.
            var reported = string.Format("{0}&QID={1}&AO={2}&appid={3}&gid={4}&lu={5}&qa={6}", reportIssueUrl, questionId, possibleAnswers, Setting.VersionId, Setting.GroupId, Setting.DateOfRelease.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), GetQuizHash(singleSelectQuiz));

            // The second link describes the current session's test, with its abbreviation and name
            // URL-encoded.
            var test = Test.GetById(SessionManager.Current.TestId);
            var examRequestUrl = string.Format("{0}&TESTAB={1}&TESTNAME={2}&appid={3}", reportIssueUrl, WebUtility.UrlEncode(test.Abbreviation), WebUtility.UrlEncode(test.Name), Setting.VersionId);

            var reportSection = new StringBuilder()
                                    .Append("<center>")
                                    .Append("<br/>")
                                    .Append("<div class='report-container'>")
                                    .Append("<div class='report-issue'>")
                                    .Append("<nobr>")
                                    .Append("<a href = '" + reported + "' class='btn-blue-rounded requestterm' target='_blank'>Report an Issue with this Question</a>")
                                    .Append("</nobr>")
                                    .Append("</div>")
                                    .Append("<div class='how-did-on-test'>")
                                    .Append("<nobr>")
                                    .Append("<a href = '" + examRequestUrl + "' class='btn-blue-rounded requestterm' target='_blank'>How did you do on your actual test?</a>")
                                    .Append("</nobr>")
                                    .Append("</div>")
                                    .Append("</div>")
                                    .Append("</center>");
            return reportSection.ToString();
        }

        /// <summary>
        /// Returns an empty string when the current group is unlocked, and a warning box otherwise.
        /// </summary>
        public static string GetDemoModeSection()
        {
            var demoModeSection = new StringBuilder();

            if (!UnlockManager.Instance.IsCurrentGroupUnlocked)
            {
                demoModeSection.Append("</br>")
                               .Append("<div class='alert alert-warning'>")
                               .Append(RalreviaHelper.TextConstants.DEMO_MODE_WARNING)
                               .Append("</div>");
            }

            return demoModeSection.ToString();
        }

        /// <summary>
        /// Returns an empty string when the quiz, its question or its variants are null. Sorting by
        /// SortBy makes the hash independent of the order of Variants. Lowercasing and trimming
        /// make it ignore case and surrounding whitespace.
        /// </summary>
        private static string GetQuizHash(SingleSelectQuiz quiz)
        {
            if (quiz?.Question == null || quiz.Variants == null)
            {
                return string.Empty;
            }

            using (var md5Hash = MD5.Create())
            {
                var answers = quiz.Variants.Select(x => (Answer)x).OrderBy(x => x.SortBy).ToArray();
                // With no variant marked correct, correct is null and Array.IndexOf gives -1,
                // which is then hashed. With three answers where the second is correct,
                // CorrectAnswer is 1.
                var correct = answers.FirstOrDefault(x => x.IsCorrect);

                // Null question or explanation text becomes an empty string. Answer texts are
                // lowercased without such a guard, so they must be non-null.
                var questionText = (quiz.Question.GetText()?.ToLowerInvariant() ?? string.Empty).Trim();
                var explanationText = (quiz.Question.GetExplanation()?.ToLowerInvariant() ?? string.Empty).Trim();
                var reportIssue = new ReportIssue
                {
                    QuestionText = questionText,
                    Answers = answers.Select(x => x.GetText().ToLowerInvariant().Trim()).ToArray(),
                    CorrectAnswer = Array.IndexOf(answers, correct),
                    ExplanationText = explanationText
                };

                // The JSON keys come from the JsonProperty names on ReportIssue, so renaming them
                // changes every resulting hash.
                var testAsJson = JsonConvert.SerializeObject(reportIssue);
                return GetMd5Hash(md5Hash, testAsJson);
            }
        }

        /// <summary>
        /// Hex-encodes the digest two lowercase digits per byte with "x2", so MD5's 16 bytes become
        /// 32 characters; for example, byte 10 becomes "0a".
        /// </summary>
        private static string GetMd5Hash(MD5 md5Hash, string input)
        {
            var data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sBuilder = new StringBuilder();
            for (var i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Shape of the JSON that GetQuizHash serializes and hashes; its key names are fixed by the
        /// attributes.
        /// </summary>
        private class ReportIssue
        {
            [JsonProperty("question")]
            public string QuestionText { get; set; }

            [JsonProperty("answers")]
            public string[] Answers { get; set; }

            [JsonProperty("correctAnswer")]
            public int CorrectAnswer { get; set; }

            [JsonProperty("explanation")]
            public string ExplanationText { get; set; }
        }
    }
}
