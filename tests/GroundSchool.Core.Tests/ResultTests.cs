using System;
using System.Collections.Generic;
using System.Linq;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class ResultTests : StartedTest
    {
        /// <summary>
        /// Columns are joined by spaces and rows by " | ".
        /// </summary>
        static string Rows(string sql) =>
            string.Join(" | ", DSDatabase.Context["USER"].RunQuery(sql).Select(r => string.Join(" ", r.Select(c => c.Value))));

        /// <summary>A run of 2 min 5 s on chapter 1 only, every question answered correctly.</summary>
        static QuizResult PerfectRunOnChapter1()
        {
            var mode = SessionManager.Current.StudyMode;
            // Five quizzes over three chapter-1 questions, with 20 and 40 asked twice.
            var quizes = new[] { 20, 40, 60, 20, 40 }.Select(id => QuizFactory.GetQuizForQuestion(Question.GetById(id), mode)).ToList();
            quizes.ForEach(q => q.Status = Quiz.StatusVariant.Correct);
            return new QuizResult(quizes, new TimeSpan(0, 2, 5), 3);
        }

        [Fact]
        public void AGradedRunIsScoredDescribedAndSaved()
        {
            var adapter = StudySessionTests.Begin(StudyMode.Variant.SimulatedTest, 5);
            // 202, 601 and 801 are correct and 402 is wrong.
            foreach (var answer in new[] { 202, 402, 601, 801 })
            {
                adapter.MoveNext();
                adapter.QuizSolved(answer);
            }
            // The fifth quiz is reached but left unanswered, which gives Unsolved 1.
            adapter.MoveNext();
            adapter.Grade();

            var result = adapter.Result;

            // Score 60 is 3 of 5. WrongWithoutUnsolved counts only the one wrong answer, and 60 is
            // below the passing 70.
            Assert.Equal("3 2 1 1 5 4 60 False", $"{result.Correct} {result.Wrong} {result.Unsolved} {result.WrongWithoutUnsolved} {result.Asked} {result.Solved} {result.Score} {result.IsPassed}");
            Assert.Equal("Answered 3 out of 5 questions correctly", result.Title);
            Assert.Equal("10110", result.Sequence);
            // Chapter 1 holds 20, 40 and 60: sequence 101, and 2 of 3 rounds to 67. Chapter 2
            // holds 80 correct and 100 unanswered: sequence 10, 50%.
            Assert.Equal(new[] { "1 Aerodynamics 2 1 0 101 67", "2 Weather 1 0 1 10 50" },
                         result.StudyAreas.Values.Select(a => $"{a.Id} {a.Name} {a.Correct} {a.Wrong} {a.Unsolved} {a.Sequence} {a.CorrectPercent}").ToArray());
            Assert.Equal("{\"score\":60,\"isPassed\":false,\"passingPercentage\":70}", result.ToJson());
            Assert.Contains("<h2>Keep Studying ...</h2><br/>You answered 3 out of 5 questions correctly, for a score of 60%. " +
                            "This score does not meet the FAA minimum passing score of 70%.", result.HtmlDescription);
            Assert.Contains("However, you left 1 question unanswered", result.HtmlDescription);
            // 75 is the score over answered questions only: 3 of 4.
            Assert.Contains("your score would have been 75% (3 of 4 correct.)", result.HtmlDescription);
            Assert.Contains("The actual test allows 2 hours to answer 60 questions (2 minutes per question.)", result.HtmlDescription);
            Assert.DoesNotContain("concentrating on", result.HtmlDescription);

            var id = TinyIoCContainer.Current.Resolve<IStudyProgressService>().SaveResult(result);

            Assert.Equal($"{id} 1 1 26 Answered 3 out of 5 questions correctly 60 1 10110 0",
                         Rows("SELECT ID, TESTID, GROUPID, APPID, TITLE, SCORE, ISSIMULATED, SEQUENCE, SYNCHRONIZED FROM RESULT"));
            // Chapter 1 was asked 3 times, answered 3 and correct 2. Chapter 2 was asked 2,
            // answered 1 and correct 1.
            Assert.Equal($"{id} 1 3 3 2 101 | {id} 2 2 1 1 10",
                         Rows("SELECT RESULTID, CHAPTERID, ASKED, ANSWERED, CORRECT, SEQUENCE FROM RESULTCHAPTER ORDER BY CHAPTERID"));
        }

        [Fact]
        public void APerfectRunOnOneChapterIsPraisedNotedAsPartialAndSavedWithItsWholeDuration()
        {
            var result = PerfectRunOnChapter1();

            Assert.Contains("<h2>Outstanding Job!</h2>", result.HtmlDescription);
            Assert.Contains("you were concentrating on a single study area / category only.", result.HtmlDescription);
            // 2 min 5 s is 125 s, and 125 s over 5 questions is 25 s each.
            Assert.Contains("It took you 2 minutes and 5 seconds to do this session of 5 questions (25 seconds per question).", result.HtmlDescription);
            Assert.Contains("You answered all of the questions, leaving none blank.", result.HtmlDescription);

            TinyIoCContainer.Current.Resolve<IStudyProgressService>().SaveResult(result);

            // Duration is stored in whole seconds: 125.
            Assert.Equal("125 0 11111", Rows("SELECT DURATION, ISSIMULATED, SEQUENCE FROM RESULT"));
        }

        [Fact]
        public void ASharedResultReportsItsWholeDuration()
        {
            using (var server = new StandIn.StandInServer(TestHost.NewFolder()))
            {
                // The share URL points at the local server. Reset the memoized settings so the new
                // row is read.
                TestHost.MainSql("INSERT INTO tblSettings (SName, SValue) VALUES ('AppShareResultsUrl', ?)", server.Url + "/script/studystatus.asp");
                Setting.ResetMemoization();
                UserSetting.Email = "a@b.co";

                StudyStatus.ShareResult(1, PerfectRunOnChapter1());

                using (var db = new SQLite.SQLiteConnection(server.StorePath))
                {
                    Assert.Equal("97.64.98.46.99.111 Private Pilot Airplane - PAR 100", db.ExecuteScalar<string>("SELECT Uc||' '||TestName||' '||Score FROM Reports"));
                    // The shared details carry the same whole duration of 125 seconds.
                    Assert.Contains(" duration=\"125\" score=\"100\" sequence=\"11111\">", db.ExecuteScalar<string>("SELECT Details FROM Reports"));
                }
            }
        }
    }
}
