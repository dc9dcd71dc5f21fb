/*
 * Turns a quiz into an HTML fragment by filling two string templates: an answer-link template
 * repeated once per answer variant, then a container template that receives the question text and
 * the joined answers. RenderQuiz is the entry point, and only single-select quizzes produce
 * markup. In multi-language mode the answers, the correct answer and the user answer are first
 * reloaded for the current language, and they are written back onto the quiz before rendering.
 */
using System.Linq;
using System.Text;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using TinyIoC;

namespace GroundSchool.Core
{
    public class HtmlQuizRenderer : IQuizRenderer<string>
    {
        private StudySession session;
        private StudyMode studyMode;
        /// <summary>
        /// Resolved from the TinyIoC container when the class is first used, so an ILanguageService
        /// must already be registered by then; every renderer instance shares this one service.
        /// </summary>
        private static ILanguageService languageService = TinyIoCContainer.Current.Resolve<ILanguageService>();

        public HtmlQuizRenderer(StudySession session)
        {
            this.session = session;
            studyMode = session.StudyMode;
        }

        /// <summary>
        /// Container template; {{QuestionText}} and {{Answers}} are literal placeholders swapped in
        /// by RenderSingleSelectQuiz, so renaming one here requires changing the matching Replace
        /// call too.
        /// </summary>
        private string SINGLE_SELECT_QUIZ_CONTAINER = "<div class=\"single-select-quiz\">" + System.Environment.NewLine +
            "<div class=\"row question-row\">" + System.Environment.NewLine +
            "<table style=\"width:100%;\">" + System.Environment.NewLine +
            "<tr>" + System.Environment.NewLine +
            "<td>" + System.Environment.NewLine +
            "<div class=\"review-header\">" + System.Environment.NewLine +
            "<div class=\"color-label\"></div>" + System.Environment.NewLine +
            "<div class=\"text-label\">Your correct answer</div>" + System.Environment.NewLine +
            "<div class=\"correct-answer\">The Correct Answer</div>" + System.Environment.NewLine +
            "</div>" + System.Environment.NewLine +
            "</td>" + System.Environment.NewLine +
            "</tr>" + System.Environment.NewLine +
            "<tr>" + System.Environment.NewLine +
            "<td>" + System.Environment.NewLine +
            "<div class=\"alert alert-info question-label\">" + System.Environment.NewLine +
            "<table style=\"width:100%;\">" + System.Environment.NewLine +
            "<tr>" + System.Environment.NewLine +
            "<td class='quiz-question-text' style=\"width:85%; font-weight: bold;\">" + System.Environment.NewLine +
            "{{QuestionText}}" + System.Environment.NewLine +
            "</td>" + System.Environment.NewLine +
            "<td style=\"position:relative;\">" + System.Environment.NewLine +
            "<div class=\"mark-question\">M<sup><small>+</small></sup></div>" + System.Environment.NewLine +
            "<div class=\"favorite-question\"><i class=\"fa fa-star\"></i></div>" + System.Environment.NewLine +
            "</td>" + System.Environment.NewLine +
            "</tr>" + System.Environment.NewLine +
            "</table>" + System.Environment.NewLine +
            "</div>" + System.Environment.NewLine +
            "</td>" + System.Environment.NewLine +
            "</tr>" + System.Environment.NewLine +
            "</table>" + System.Environment.NewLine +
            "</div>" + System.Environment.NewLine +
            "<div class='quiz-alert-label'></div>" + System.Environment.NewLine +
            "<div class=\"row\">" + System.Environment.NewLine +
            "<div class=\"list-group quiz-answers-group\">" + System.Environment.NewLine +
            "{{Answers}}" + System.Environment.NewLine +
            "</div>" + System.Environment.NewLine +
            "</div>" + System.Environment.NewLine +
            "</div>";

        /// <summary>
        /// Per-answer template: the answer attribute carries the variant's own id and correct
        /// carries the correct answer's id, so every link in a question has the same correct value
        /// and the two match only on the right choice; the variant number becomes a zero-based CSS
        /// class suffix.
        /// </summary>
        private string SINGLE_SELECT_QUIZ_ANSWER = "<a href=\"#\" answer=\"{{AnswerAttr}}\" correct=\"{{AnswerCorrect}}\"" +
                        " class=\"list-group-item quiz-answer answer-variant-{{AnswerVariantNumber}}\"><div class='answer-icon' />{{AnswerText}}</a>";


        public string RenderQuiz(Quiz quiz)
        {
            string output = string.Empty;

            // A null quiz or any other quiz type falls through and yields an empty string rather
            // than markup.
            if (quiz != null && quiz.GetQuizType() == QuizTypeVariant.SingleSelect)
            {
                output = RenderSingleSelectQuiz(quiz);
            }

            return output;
        }

        private string RenderSingleSelectQuiz(Quiz quiz)
        {
            SingleSelectQuiz singleSelectQuiz = quiz as SingleSelectQuiz;
            Answer[] answers;


                 // Multi-language mode replaces the quiz's variants and correct answer with those
                 // loaded for the question id, and converts the stored user answer to the id of
                 // the matching answer in the current language, so the ids written into the markup
                 // match the language being shown.
                 if (languageService.IsMultiLanguage)
                 {
                     answers = (Answer.GetAnswerVariantsForQuestion(quiz.Question.Id, quiz.GetQuizType()) as Answer[]).ToArray();
                     singleSelectQuiz.Variants = answers;
                     singleSelectQuiz.Answer = Answer.GetAnswerForQuestion(quiz.Question.Id, quiz.GetQuizType()) as Answer;
    
                         if (singleSelectQuiz.UserAnswer != null)
                             quiz.UserAnswer = Answer.GetUserAnswerIdForCurrentLanguage(singleSelectQuiz.UserAnswer, singleSelectQuiz.Question.Id).ToString();
                 }
                 else
                 {
                     // Otherwise the variants the quiz already holds are used as they are, in
                     // their existing order.
                     answers = singleSelectQuiz.Variants.Select(x =>{return x as Answer;}).ToArray();
                 }
          
            StringBuilder answersBuilder = new StringBuilder();

            // Example: three variants give the classes answer-variant-0, answer-variant-1 and
            // answer-variant-2, in array order.
            for (int i = 0; i < answers.Length; i++)
            {
                string htmlAnswer = SINGLE_SELECT_QUIZ_ANSWER
                    .Replace("{{AnswerText}}", answers[i].GetText())
                    .Replace("{{AnswerAttr}}", answers[i].Id.ToString())
                    .Replace("{{AnswerCorrect}}", singleSelectQuiz.Answer.Id.ToString())
                    .Replace("{{AnswerVariantNumber}}", i.ToString());

                answersBuilder.Append(htmlAnswer);
            }

            string htmlQuiz = SINGLE_SELECT_QUIZ_CONTAINER
                    .Replace("{{QuestionText}}", singleSelectQuiz.Question.GetText())
                    .Replace("{{Answers}}", answersBuilder.ToString());

            return htmlQuiz;
        }
    }
}
