using System;
using System.Linq;
using GroundSchool.Core;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.QuestionFilter;

namespace GroundSchool.Example
{
    /// <summary>
    /// Starts the library on a folder given on the command line and runs one short study session on the sample bank:
    /// every chapter selected, each question answered with its first answer, then graded.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono GroundSchool.Example.exe <folder>");
                return 2;
            }

            Caller.Register(args[0]);
            Caller.Start();

            var session = SessionManager.Current;
            session.ChapterIds = Chapter.ListBySelectedOptions().Select(c => c.Id).ToList();
            session.Questions = Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions());

            var adapter = new QuizAdapter(session);
            var renderer = new HtmlQuizRenderer(session);
            for (var i = 0; i < session.Questions.Length && adapter.HasNext(); i++)
            {
                var quiz = adapter.MoveNext();
                if (i == 0)
                {
                    Console.WriteLine(renderer.RenderQuiz(quiz));
                }
                adapter.QuizSolved(Answer.GetListByQuestionId(quiz.Question.Id).First().Id);
            }
            adapter.Grade();

            var result = adapter.Result;
            Console.WriteLine($"{result.Title}: score {result.Score}%, {(result.IsPassed ? "passed" : "not passed")}");
            Console.WriteLine("Result print: " + new ResultsPrintRenderer(ApplicationData.Instance.TemporaryRootFolder, result).Render());
            return 0;
        }
    }
}
