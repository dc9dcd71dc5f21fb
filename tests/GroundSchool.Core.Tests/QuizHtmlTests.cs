using System.Linq;
using System.Text.RegularExpressions;
using GroundSchool.Core.DataModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class QuizHtmlTests : StartedTest
    {
        /// <summary>The answer ids of a rendered quiz in the order shown, each with the correct id it carries.</summary>
        static string Answers(string html) =>
            string.Join(" ", Regex.Matches(html, "answer=\"(\\d+)\" correct=\"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1] + "/" + m.Groups[2]));

        [Fact]
        public void AQuestionIsRenderedWithItsAnswersExplanationAndJson()
        {
            var adapter = StudySessionTests.Begin(StudyMode.Variant.Study1);
            var quiz = adapter.MoveNext();

            var html = new HtmlQuizRenderer(SessionManager.Current).RenderQuiz(quiz);

            Assert.Contains("The four forces acting on an airplane in flight are", html);
            Assert.Contains(">lift, weight, thrust, and drag.</a>", html);
            // Study 1 keeps the stored order. Every answer carries the correct id, 202.
            Assert.Equal("201/202 202/202 203/202", Answers(html));

            var explanation = Explanation.ForQuiz(quiz);
            Assert.Contains("Lift, weight, thrust and drag act on an airplane in flight.<p><strong>References</strong></p>" +
                            "<ul><li>Pilot's Handbook of Aeronautical Knowledge, chapter 5</li></ul>", explanation);
            Assert.Contains(": PAR-0020 </li><li>", explanation);
            Assert.Contains(": PLT242 - Principles of flight</li><li>", explanation);
            // The qa value is 32 hex digits.
            Assert.Matches("&QID=20&AO=ABC&appid=26&gid=1&lu=01/01/2024&qa=[0-9a-f]{32}'", explanation);
            Assert.Contains("&TESTAB=PAR&TESTNAME=Private+Pilot+Airplane&appid=26'", explanation);
            Assert.Contains("<div class='alert alert-warning'>", explanation);

            // 201 is wrong, so isFirstAttemptCorrect is False.
            adapter.QuizSolved(201);
            var json = JObject.Parse(quiz.ToJson());
            Assert.Equal("20 202 201 False 1 1", $"{json["questionId"]} {json["answer"]} {json["userAnswer"]} {json["isFirstAttemptCorrect"]} {json["chapterId"]} {json["smcId"]}");
            adapter.MoveNext();
            var list = JArray.Parse(adapter.GetQuizListJson());
            // Moving on adds the next quiz to the list with userAnswer -1, since it is not yet
            // answered.
            Assert.Equal(new[] { "20 201", "40 -1" }, list.Select(j => $"{j["questionId"]} {j["userAnswer"]}").ToArray());
            Assert.Equal(quiz.Id, (string)list[0]["id"]);
        }

        [Fact]
        public void AnswersComeAsStoredCorrectFirstOrShuffledUnlessTheQuestionLocksThem()
        {
            // After this update, 603 is the only correct answer of question 60.
            TestHost.MainSql("UPDATE Answers SET IsCorrect = (AnswerID = 603) WHERE QuestionID = 60");
            var q20 = Question.GetById(20);
            var q60 = Question.GetById(60);
            string Render(StudyMode.Variant variant, Question question)
            {
                var mode = StudyMode.GetStudyMode(variant);
                return Answers(new HtmlQuizRenderer(new StudySession { StudyMode = mode }).RenderQuiz(QuizFactory.GetQuizForQuestion(question, mode)));
            }

            Assert.Equal("201/202 202/202 203/202", Render(StudyMode.Variant.Learning, q20));
            // Introduction puts the correct answer, 202, first.
            Assert.Equal("202/202 201/202 203/202", Render(StudyMode.Variant.Introduction, q20));
            // Question 60 keeps its stored order in Introduction, even though its correct answer
            // is last.
            Assert.Equal("601/603 602/603 603/603", Render(StudyMode.Variant.Introduction, q60));
            // Thirty renders of three answers would all match only by a very unlikely chance if
            // Study 2 shuffles.
            var shuffled = Enumerable.Range(0, 30).Select(i => Render(StudyMode.Variant.Study2, q20)).Distinct().ToArray();
            Assert.True(shuffled.Length > 1);
            // Shuffling only reorders, so each render still holds the same three answer/correct
            // pairs.
            Assert.All(shuffled, order => Assert.Equal("201/202 202/202 203/202", string.Join(" ", order.Split(' ').OrderBy(a => a))));
        }

        [Fact]
        public void AMultiLanguageQuizIsRenderedWithTheAnswersOfTheChosenLanguageAndTheUserAnswerCarriedOver()
        {
            var adapter = StudySessionTests.Begin(StudyMode.Variant.Study1);
            // The Spanish link is made before the quiz is taken, so the quiz can switch language.
            QuestionBankTests.LinkSpanishQuestion21To20();
            var quiz = adapter.MoveNext();
            adapter.QuizSolved(202);
            // The language changes after answering. The render must map the stored 202 onto the
            // Spanish 212.
            DataModels.UserDatabase.UserSetting.CurrentQuestionLanguage = "SPANISH";

            var html = new HtmlQuizRenderer(SessionManager.Current).RenderQuiz(quiz);

            Assert.Equal("211/212 212/212 213/212", Answers(html));
            Assert.Equal("212", quiz.UserAnswer);
            Assert.True(quiz.IsAnswerCorrect(212));
        }

        [Fact]
        public void TheExplanationWaitsForTheAnswerOrTheGradeAndTheReviewShowsBothAnswers()
        {
            var adapter = StudySessionTests.Begin(StudyMode.Variant.SimulatedTest);
            var mode = SessionManager.Current.StudyMode;
            var first = adapter.MoveNext();
            // In a simulated test, the explanation stays hidden until the quiz is answered.
            Assert.DoesNotContain("Lift, weight", QuizService.GetExplanation(first, mode, adapter));
            Assert.Contains("explanation-ungraded", QuizService.GetExplanation(first, mode, adapter));
            adapter.QuizSolved(201);
            Assert.Contains("Lift, weight", QuizService.GetExplanation(first, mode, adapter));
            var second = adapter.MoveNext();
            // An unanswered quiz gets the review marker in place of the explanation.
            Assert.Contains("questionExplanationReview", QuizService.GetExplanation(second, mode, adapter));
            adapter.QuizSolved(401);
            adapter.Grade();
            // Grading opens the explanation of the third quiz, which was never answered.
            Assert.Contains("Both lift and induced drag", QuizService.GetExplanation(adapter.Quizes.ElementAt(2), mode, adapter));

            var wrong = Explanation.GetQuestionReview(first);
            // The first quiz was answered wrong (201), so the review shows both the correct answer
            // and the user's answer.
            Assert.Contains("The correct answer is:</p><div class='alert review-correct'><span class='review-correct-answer'>lift, weight, thrust, and drag.</span>", wrong);
            Assert.Contains("<span class='review-user-answer'>lift, gravity, power, and friction.</span>", wrong);
            var right = Explanation.GetQuestionReview(second);
            // The second quiz was answered correctly (401), so only the correct answer is shown.
            Assert.DoesNotContain("The correct answer is:", right);
            Assert.Contains("<div class='alert review-correct'><span class='review-correct-answer'>lift.</span>", right);
        }
    }
}
