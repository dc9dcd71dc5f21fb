/*
 * Renders print reports to HTML files and checks their markup. Each test sets up a session through
 * Run and answers quizzes where it needs to. It then hands a QuizAdapter, a list of figure ids or
 * a graded result to a renderer. Print checks that Render wrote a report-<14 digits>.html file
 * into the temporary root folder and returns the file's text. The tests search that text with
 * substrings, or with regexes whose groups Matches joins. Figure sources link to files in the
 * Ralrevia images folder, and ImagesUrl holds that folder's URL.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GroundSchool.Core.DataModels;
using Xunit;
using QuestionVariant = GroundSchool.Core.Print.QuestionVariant;

namespace GroundSchool.Core.Tests
{
    public class PrintTests : StartedTest
    {
        /// <summary>
        /// Prefix of every figure source in the reports; the tests append the id and name, e.g.
        /// 1FIGURE1.png.
        /// </summary>
        private static string ImagesUrl => "file://" + ApplicationData.Instance.RalreviaImagesFolder + "/";

        /// <summary>A run of the given questions in a mode; a mode with a set number of questions repeats them to that number.</summary>
        private static QuizAdapter Run(StudyMode.Variant mode, int numberOfQuestions, params int[] questionIds)
        {
            // The mode must be assigned before NumberOfQuestions, because the count is set on the
            // mode object itself. The adapter comes back before any MoveNext, so callers decide
            // when the first quiz starts.
            var session = SessionManager.Current;
            session.StudyMode = StudyMode.GetStudyMode(mode);
            session.StudyMode.NumberOfQuestions = numberOfQuestions;
            session.Questions = Question.GetList(questionIds);
            return new QuizAdapter(session);
        }

        private static string Print(PrintRenderer renderer)
        {
            var file = renderer.Render();
            Assert.Equal(ApplicationData.Instance.TemporaryRootFolder, Path.GetDirectoryName(file));
            Assert.Matches(@"^report-\d{14}\.html$", Path.GetFileName(file));
            return File.ReadAllText(file);
        }

        private static string Print(QuizAdapter adapter, QuestionVariant variant, bool figures = true, bool incorrectOnly = false, bool suppressDuplicates = true) =>
            Print(new QuestionPrintRenderer(ApplicationData.Instance.TemporaryRootFolder, new QuestionPrintConfiguration
            {
                PrintVariant = variant, PrintReferenceFigures = figures, PrintIncorrectOnly = incorrectOnly, SuppressDuplicates = suppressDuplicates
            }, adapter));

        /// <summary>
        /// Joins every captured group of a match, skipping group 0, so letter, dot and text groups
        /// give strings like A.lift.
        /// </summary>
        private static string[] Matches(string html, string pattern) =>
            Regex.Matches(html, pattern).Cast<Match>().Select(m => string.Join("", m.Groups.Cast<System.Text.RegularExpressions.Group>().Skip(1).Select(g => g.Value))).ToArray();

        /// <summary>
        /// Captures the letter, its dot and the text of each printed answer.
        /// </summary>
        private static string[] Answers(string html) =>
            Matches(html, @"serif'>([A-Z])(\.)</font></td><td align='LEFT' valign='TOP'><font size='4' face='Arial, Helvetica, sans-serif'>([^<]*)<");

        /// <summary>
        /// Captures each answer-sheet row's question number and correct letter, e.g. 1B.
        /// </summary>
        private static string[] AnswerSheet(string html) => Matches(html, @"serif'>(\d+)\.</font></td><td align='LEFT'><b><font size='4' face='Arial, Helvetica, sans-serif'>([A-Z])<");

        [Fact]
        public void TheCurrentQuestionPrintsWithAnswersExplanationAndFigureInTheCopyrightFrame()
        {
            // An image named PRINT_WATERMARK becomes the page background (see the first assert).
            TestHost.MainSql("INSERT INTO Images (ID, ImageName, FileName, BinImage) VALUES (7, 'PRINT_WATERMARK', 'wm.png', X'00')");
            // Puts a {{fig1}} marker into question 40's explanation so the report shows it
            // rendered as an img tag with a file URL.
            TestHost.MainSql("UPDATE Questions SET Explanation = Explanation || ' {{fig1}}' WHERE QuestionID = 40");
            var adapter = Run(StudyMode.Variant.Study1, 0, 40);
            adapter.MoveNext();

            var html = Print(adapter, QuestionVariant.WithAnswerAndExplanation);

            Assert.StartsWith("<html><head><meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\"></head><body background=\"" + ImagesUrl + "7PRINT_WATERMARK.png\">", html);
            Assert.Contains("Private Pilot Airplane - PAR<!--Test Name--></font></b></td><td align=\"RIGHT\"><font size=\"4\" face=\"Arial, ARIAL\"><b><i>www.example.com</i>", html);
            Assert.Contains("<nobr>(c) 1997-" + DateTime.Now.Year + "</nobr> Northwind Publishing.", html);
            Assert.Contains("created under a PERSONAL<!-- license type --> licence", html);
            // The question id prints both as the formatted source id and as the plain number.
            Assert.Contains("<b>Question ID: PAR-0040</b></font><br><font size='4'>(www.example.com #40)</font>", html);
            Assert.Contains("<b>Refer to Figure: FIGURE1 - Figure 1. Forces on an airplane</b>", html);
            Assert.Contains(">(Refer to Figure 1.) The vector marked A represents</div>", html);
            Assert.Equal(new[] { "A.lift.", "B.weight.", "C.drag." }, Answers(html));
            Assert.Contains("<b>Answer A is correct.</b>", html);
            Assert.Contains("Lift acts perpendicular to the relative wind. <img alt=\"\" src=\"" + ImagesUrl + "1FIGURE1.png\">", html);
            Assert.Contains("FAA Learning Statement Code: PLT242 - Principles of flight", html);
            Assert.Contains("Study Area: Aerodynamics", html);
            Assert.Contains("<img src='" + ImagesUrl + "1FIGURE1.png' align='absmiddle'>", html);
        }

        [Fact]
        public void WithoutAnswerTheExplanationStaysOutAndTheFiguresCanBeLeftOut()
        {
            var adapter = Run(StudyMode.Variant.Study1, 0, 40);
            adapter.MoveNext();

            // Leaving figures out drops every img, including the one in the explanation, but the
            // Refer to Figure line stays.
            var html = Print(adapter, QuestionVariant.WithoutAnswerAndExplanation, figures: false);

            Assert.Equal(new[] { "A.lift.", "B.weight.", "C.drag." }, Answers(html));
            Assert.Contains("Refer to Figure: FIGURE1", html);
            Assert.DoesNotContain("is correct", html);
            Assert.DoesNotContain("Lift acts perpendicular", html);
            Assert.DoesNotContain("<img", html);
        }

        [Fact]
        public void ListsPrintEachQuestionOnceUnlessDuplicatesAreWantedAndCanKeepOnlyTheIncorrect()
        {
            var adapter = Run(StudyMode.Variant.SimulatedTest, 4, 20, 40);   // quizzes: 20, 40, 20, 40
            adapter.MoveNext();
            // Answer ids are the question id times ten plus the answer's position, so 201 is
            // question 20's A; its correct answer is B (202).
            adapter.QuizSolved(201);   // wrong
            adapter.MoveNext();
            adapter.QuizSolved(401);   // right

            // With duplicates suppressed, each question prints once, numbered in quiz order;
            // without suppression, all four quizzes print. Only question 20 was answered wrong, so
            // incorrectOnly keeps just it.
            Assert.Equal(new[] { "1B", "2A" }, AnswerSheet(Print(adapter, QuestionVariant.AnswerSheet)));
            Assert.Equal(new[] { "1B", "2A", "3B", "4A" }, AnswerSheet(Print(adapter, QuestionVariant.AnswerSheet, suppressDuplicates: false)));
            Assert.Equal(new[] { "1B" }, AnswerSheet(Print(adapter, QuestionVariant.AnswerSheet, incorrectOnly: true)));

            // The list with answers prints each question's id and correct letter, plus question
            // 20's explanation from the sample data.
            var book = Print(adapter, QuestionVariant.ListWithAnswerAndExplanation);
            Assert.Equal(new[] { "PAR-0020", "PAR-0040" }, Matches(book, "Question ID: ([^<]*)<"));
            Assert.Equal(new[] { "B", "A" }, Matches(book, "Answer ([A-Z]) is correct"));
            Assert.Contains("Lift, weight, thrust and drag act on an airplane in flight.", book);

            // The quiz format prints the answers but no correct-answer line.
            var quiz = Print(adapter, QuestionVariant.ListInQuizFormat, incorrectOnly: true);
            Assert.Equal(new[] { "PAR-0020" }, Matches(quiz, "Question ID: ([^<]*)<"));
            Assert.Equal(new[] { "A.lift, gravity, power, and friction.", "B.lift, weight, thrust, and drag.", "C.lift, weight, gravity, and thrust." }, Answers(quiz));
            Assert.DoesNotContain("is correct", quiz);
        }

        [Fact]
        public void FiguresPrintWithTheirNameTheTestAndTheirFileUrl()
        {
            // Prints figure 1 alone. The last assert checks that the linked file exists on disk.
            var html = Print(new FiguresPrintRenderer(ApplicationData.Instance.TemporaryRootFolder, new[] { 1 }));

            Assert.Contains("Northwind Publishing.<p>This document is to be used ONLY as study material", html);
            Assert.Contains("<td align='LEFT'><b>FIGURE1 - Figure 1. Forces on an airplane</b></td>" +
                            "<td align='RIGHT'><font size='4' face='Arial, Helvetica, sans-serif'>Private Pilot Airplane - PAR - <nobr>www.example.com</nobr>", html);
            Assert.Contains("<img src='" + ImagesUrl + "1FIGURE1.png' alt='' border='0'>", html);
            Assert.True(File.Exists(Path.Combine(ApplicationData.Instance.RalreviaImagesFolder, "1FIGURE1.png")));
        }

        [Fact]
        public void TheResultReportGivesTestScoreAndPassOutsideTheCopyrightFrame()
        {
            var adapter = Run(StudyMode.Variant.PreTestCheck, 2, 20, 40);
            adapter.MoveNext();
            adapter.QuizSolved(202);   // right
            adapter.MoveNext();
            adapter.QuizSolved(402);   // wrong
            // Grade has to run before adapter.Result is read for the report.
            adapter.Grade();

            var html = Print(new ResultsPrintRenderer(ApplicationData.Instance.TemporaryRootFolder, adapter.Result));

            Assert.Contains("<b>Unofficial Score Report</b>", html);
            Assert.Contains("generated by www.example.com's GroundSchool series of FAA knowledge test preparation software", html);
            Assert.Contains(">Private Pilot Airplane (PAR)</font>", html);
            // One of two answers right gives 50%, which is reported as not passing.
            Assert.Contains(">50% - NOT a passing score</font>", html);
            Assert.Contains(">(1 of 2 questions answered correctly)</font>", html);
            Assert.DoesNotContain("Northwind Publishing", html);
        }
    }
}
