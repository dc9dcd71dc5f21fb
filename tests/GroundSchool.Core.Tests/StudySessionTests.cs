/*
 * Drives study sessions through QuizAdapter on the sample question bank that each test's fresh
 * start loads. Begin builds a session for one study mode, makes it current, fills its chapter ids
 * and questions, and wraps it in an adapter; every test then works only through that adapter. The
 * tests fix how each mode builds its quizes, how moving, answering and grading change quiz status,
 * and how the retry modes repeat questions. In this bank answer 202 is right for question 20,
 * while 201, 402 and the other answers the tests give are counted wrong.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.QuestionFilter;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class StudySessionTests : StartedTest
    {
        /// <summary>A new current session on the whole sample bank in the given mode, as the caller starts one.</summary>
        internal static QuizAdapter Begin(StudyMode.Variant variant, int numberOfQuestions = 7)
        {
            var session = new StudySession { StudyMode = StudyMode.GetStudyMode(variant) };
            session.StudyMode.NumberOfQuestions = numberOfQuestions;
            // The session is made current before the chapter and question lists are read, the same
            // order the caller uses to start a session.
            SessionManager.SetCurrent(session);
            session.ChapterIds = Chapter.ListBySelectedOptions().Select(c => c.Id).ToList();
            session.Questions = Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions());
            return new QuizAdapter(session);
        }

        /// <summary>
        /// Joins question ids in quiz order, so a test can compare a whole sequence, repeats
        /// included, as one string.
        /// </summary>
        static string Ids(IEnumerable<Quiz> quizes) => string.Join(",", quizes.Select(q => q.Question.Id));

        [Fact]
        public void ASimulatedTestIsAnsweredBrowsedAndGraded()
        {
            var adapter = Begin(StudyMode.Variant.SimulatedTest);
            // Seven quizes are built ahead from five questions: after 100 the bank starts again at
            // 20 to reach the count Begin set.
            Assert.Equal("20,40,60,80,100,20,40", Ids(adapter.Quizes));
            // The adapter starts before the first quiz, so nothing lies behind it and the first
            // MoveNext returns question 20.
            Assert.False(adapter.HasPrevious());

            Assert.Equal(20, adapter.MoveNext().Question.Id);
            // QuizSolved returns whether the answer was right.
            Assert.True(adapter.QuizSolved(202));
            Assert.Equal(40, adapter.MoveNext().Question.Id);
            Assert.False(adapter.QuizSolved(402));
            Assert.Equal(60, adapter.MoveNext().Question.Id);
            // Moving back walks the quizes already built and does not change their status.
            Assert.Equal(40, adapter.MovePrevious().Question.Id);
            Assert.Equal(20, adapter.MovePrevious().Question.Id);
            Assert.Equal(40, adapter.MoveNext().Question.Id);
            // Only answered quizes change status; the third was shown but not answered, so it
            // stays unsolved.
            Assert.Equal(new[] { Quiz.StatusVariant.Correct, Quiz.StatusVariant.Wrong, Quiz.StatusVariant.Unsolved },
                         adapter.Quizes.Take(3).Select(q => q.Status).ToArray());
            Assert.True(adapter.HasUnsolved());

            // Grading keeps the current position. The unsolved or wrong list names each question
            // once: the second quiz for 20 is unsolved, so 20 is listed even though its first quiz
            // was right.
            adapter.Grade();

            Assert.True(adapter.IsGraded);
            Assert.Equal(40, adapter.CurrentQuiz.Question.Id);
            Assert.Equal("20,40,60,80,100", string.Join(",", adapter.GetUnsolvedOrIncorrectQuestions().Select(q => q.Id)));
            // Only the first quiz counts as correct.
            Assert.Equal(1, adapter.Result.Correct);
        }

        [Fact]
        public void EveryModeBuildsItsQuizesAheadOrAsItGoes()
        {
            // Each row holds the variant, the quizes built before moving, whether the total is
            // known, whether a result view shows, whether grading is disabled, the six ids reached
            // and the count afterwards.
            var rows = new List<string>();
            foreach (StudyMode.Variant variant in Enum.GetValues(typeof(StudyMode.Variant)))
            {
                var adapter = Begin(variant);
                var mode = SessionManager.Current.StudyMode;
                var row = $"{StudyMode.GetStudyModeVariant(mode)} {adapter.Quizes.Count} {QuizService.DoesTotalNumberQuestionsIsKnown(mode)} " +
                          $"{QuizService.ShouldShowResultView(mode)} {QuizService.IsGradeDisabled(mode)}:";
                for (var i = 0; i < 6; i++)
                {
                    row += " " + adapter.MoveNext().Question.Id;
                }
                rows.Add(row + " " + adapter.Quizes.Count);
            }

            // Modes that know their total build every quiz ahead: seven for the test modes, but
            // only five, the bank's size, for Introduction and LearningByListening. The other
            // modes start with none and add one per move. Introduction stays on 100 at the end,
            // while the rest come back to 20.
            Assert.Equal(new[]
            {
                "Introduction 5 True False True: 20 40 60 80 100 100 5",
                "Learning 0 False False True: 20 40 60 80 100 20 6",
                "Study1 0 False True False: 20 40 60 80 100 20 6",
                "Study2 0 False True False: 20 40 60 80 100 20 6",
                "PreTestCheck 7 True True False: 20 40 60 80 100 20 7",
                "SimulatedTest 7 True True False: 20 40 60 80 100 20 7",
                "LearningByListening 5 True False True: 20 40 60 80 100 20 5",
            }, rows.ToArray());
        }

        [Fact]
        public void TheEndlessModeKeepsAskingAndRestartsThePool()
        {
            var adapter = Begin(StudyMode.Variant.Study2);
            // Twelve moves go past the five-question bank twice, and HasNext stays true in this
            // mode throughout.
            for (var i = 0; i < 12; i++)
            {
                Assert.True(adapter.HasNext());
                adapter.MoveNext();
                // Answers the question id times ten plus two; in this bank only 202 is right.
                adapter.QuizSolved(adapter.CurrentQuiz.Question.Id * 10 + 2);
            }

            // After 100 the pool restarts at 20, adding one quiz per move.
            Assert.Equal("20,40,60,80,100,20,40,60,80,100,20,40", Ids(adapter.Quizes));
            Assert.Equal(new[] { true, false, false, false, false }, adapter.Quizes.Take(5).Select(q => q.IsCorrect).ToArray());
            // One wrong quiz is enough to make this false.
            Assert.False(adapter.IsAllQuizesSolvedCorrect());
        }

        [Fact]
        public void TheUntilCorrectModeAsksAgainTheQuestionsAnsweredWrong()
        {
            var adapter = Begin(StudyMode.Variant.Learning);
            // Every first answer is wrong, one for each question.
            foreach (var answer in new[] { 201, 401, 601, 801, 1001 })
            {
                adapter.MoveNext();
                adapter.QuizSolved(answer);
            }
            Assert.Equal(Quiz.StatusVariant.Wrong, adapter.Quizes.First().Status);
            Assert.True(adapter.HasNext());
            // After the round, the questions answered wrong come back, starting with 20.
            var again = adapter.MoveNext();
            Assert.Equal(20, again.Question.Id);
            Assert.True(adapter.QuizSolved(202));
            // The repeat is answered right at once, so it counts as correct on its first attempt,
            // even though question 20 was answered wrong before.
            Assert.True(again.IsFirstAttemptCorrect);
            Assert.False(adapter.HasNext());

            // a quiz answered right after a wrong answer is left unsolved, and grading drops it
            adapter = Begin(StudyMode.Variant.Learning);
            var removed = new List<string>();
            // Collects the ids the adapter reports as removed through QuizChanged.
            adapter.QuizChanged += (sender, e) => { if (e.Removed) removed.Add(e.QuizId); };
            var retried = adapter.MoveNext();
            // The same quiz is answered wrong and then right. The second call returns true, but
            // the status stays unsolved and the first attempt stays marked wrong.
            Assert.False(adapter.QuizSolved(201));
            Assert.True(adapter.QuizSolved(202));
            Assert.Equal(Quiz.StatusVariant.Unsolved, retried.Status);
            Assert.False(retried.IsFirstAttemptCorrect);
            // Grading removes the unsolved quiz and raises QuizChanged with Removed for its id,
            // which leaves the list empty.
            adapter.Grade();
            Assert.Equal(new[] { retried.Id }, removed.ToArray());
            Assert.Empty(adapter.Quizes);

            // grading after stepping back drops the earlier unsolved quiz and stays on the current one
            adapter = Begin(StudyMode.Variant.Learning);
            adapter.MoveNext();
            adapter.QuizSolved(201);
            // Answering wrong and then right leaves the quiz for 20 unsolved.
            adapter.QuizSolved(202);
            foreach (var answer in new[] { 401, 601 })
            {
                adapter.MoveNext();
                adapter.QuizSolved(answer);
            }
            // Stepping back lands on 40, which comes before the current 60.
            Assert.Equal(40, adapter.MovePrevious().Question.Id);
            adapter.Grade();
            // Dropping the earlier quiz for 20 does not move the adapter off 40.
            Assert.Equal(40, adapter.CurrentQuiz.Question.Id);
        }
    }
}
