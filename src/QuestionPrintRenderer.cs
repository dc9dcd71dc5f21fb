/*
 * Renders question printouts as HTML. Render switches on the configured variant. The two
 * single-question variants reload the quiz adapter's current question. The three list variants
 * walk every quiz in the adapter through RenderList, filtering and numbering them. All variants
 * build markup with BuildQuestionHtml or BuildAnswerHtml, then use the base class to wrap and save
 * the page. The configuration is read during rendering, so changes made to it before Render takes
 * effect are used.
 */
using System;
using System.Text;
using System.Collections.Generic;
using CommonLibrary;
using CommonLibrary.FileSystem;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Ralrevia;
using System.Linq;

namespace GroundSchool.Core
{
    public class QuestionPrintRenderer : PrintRenderer
    {
        QuestionPrintConfiguration qpc;
        QuizAdapter quizAdapter;

        public QuestionPrintRenderer(string directory, QuestionPrintConfiguration qpc, QuizAdapter quizAdapter) : base(directory)
        {
            this.quizAdapter = quizAdapter;
            this.qpc = qpc;
        }
        /// <summary>
        /// A variant not matched by any case leaves the body empty, yet a framed page is still
        /// saved and its path returned.
        /// </summary>
        public override string Render()
        {
            string content = string.Empty;
            switch (this.qpc.PrintVariant)
            {
                case Print.QuestionVariant.WithAnswerAndExplanation:
                    content = this.RenderWithAnswerAndExplanation();
                    break;
                case Print.QuestionVariant.WithoutAnswerAndExplanation:
                    content = this.RenderWithoutAnswerAndExplanation();
                    break;
                case Print.QuestionVariant.ListWithAnswerAndExplanation:
                    content = this.RenderListWithAnswerAndExplanation();
                    break;
                case Print.QuestionVariant.ListInQuizFormat:
                    content = this.RenderListInQuizFormat();
                    break;
                case Print.QuestionVariant.AnswerSheet:
                    content = this.RenderAnswerSheet();
                    break;
            }

            content = this.WrapBaseContent(content);
            return this.SaveReport(content);
        }

        /// <summary>
        /// Uses only the id of the adapter's current question and reloads the full record. If no
        /// record is found, the body is empty.
        /// </summary>
        private string RenderWithAnswerAndExplanation()
        {
            string content = string.Empty;
            GroundSchool.Core.DataModels.Question dbQuestion = GroundSchool.Core.DataModels.Question.GetById(this.quizAdapter.CurrentQuiz.Question.Id);
            if (dbQuestion != null)
            {
                content = this.BuildQuestionHtml(dbQuestion, true);
            }

            return content;
        }

        /// <summary>
        /// Same lookup as above, but the answer and explanation column is left out so the page
        /// reads as a quiz.
        /// </summary>
        private string RenderWithoutAnswerAndExplanation()
        {
            string content = string.Empty;
            GroundSchool.Core.DataModels.Question dbQuestion = GroundSchool.Core.DataModels.Question.GetById(this.quizAdapter.CurrentQuiz.Question.Id);
            if (dbQuestion != null)
            {
                content = this.BuildQuestionHtml(dbQuestion, false);
            }
            return content;
        }

        private string RenderListWithAnswerAndExplanation()
        {
            return this.RenderList(ListType.Normal);
        }

        private string RenderListInQuizFormat()
        {
            return this.RenderList(ListType.LikeQuiz);
        }

        private string RenderAnswerSheet()
        {
            return this.RenderList(ListType.Answer);
        }

        /// <summary>
        /// Selects what RenderList emits per question: the full question with answers, the question
        /// without answers, or one answer-sheet line.
        /// </summary>
        private enum ListType
        {
            Normal = 0,
            LikeQuiz = 1,
            Answer = 2
        }

        /// <summary>
        /// Walks the adapter's quizzes in order and applies the incorrect-only filter, then
        /// duplicate suppression. Only questions that pass both are numbered and rendered.
        /// </summary>
        private string RenderList(ListType listType)
        {
            StringBuilder content = new StringBuilder();

            List<int> questionIds = new List<int>();

            // Takes the question objects straight from the adapter, so a question appearing in
            // several quizzes appears here several times.
            GroundSchool.Core.DataModels.Question[] dbQuestions = this.quizAdapter.Quizes.Select(x => x.Question).ToArray();

            int questionNumber = 0;

            foreach (GroundSchool.Core.DataModels.Question dbQuestion in dbQuestions)
            {
                bool show;

                // Only a solved, wrong quiz is printed. Unanswered questions and questions with no
                // quiz found are skipped.
                if (this.qpc.PrintIncorrectOnly)
                {
                    Quiz quiz = this.quizAdapter.GetQuizByQuestionId(dbQuestion.Id);
                    show = quiz != null && quiz.IsSolved && !quiz.IsCorrect;
                }
                else
                {
                    show = true;
                }

                if (this.qpc.SuppressDuplicates)
                {
                    // The id is recorded even when the incorrect-only test already hid the
                    // question. Any later copy is hidden as well. List.Contains is a linear scan
                    // per question.
                    if (!questionIds.Contains(dbQuestion.Id))
                    {
                        questionIds.Add(dbQuestion.Id);

                    }
                    else
                    {
                        show = false;
                    }
                }

                if (show)
                {
                    // Counts only shown questions, so answer-sheet numbers stay consecutive. With
                    // ids 5, 7, 5 and suppression on, the lines are numbered 1 and 2.
                    questionNumber++;
                    string source = string.Empty;
                    switch (listType)
                    {
                        case ListType.Normal:
                            source = this.BuildQuestionHtml(dbQuestion, true);
                            break;
                        case ListType.LikeQuiz:
                            source = this.BuildQuestionHtml(dbQuestion, false);
                            break;
                        case ListType.Answer:
                            source = this.BuildAnswerHtml(dbQuestion, questionNumber);
                            break;
                    }

                    content.Append(source);
                }
            }

            return content.ToString();
        }

        /// <summary>
        /// Builds one two-column table. The left cell has the source id, the host id, any figure
        /// captions, the question text and lettered answers. The right grey cell, when requested,
        /// has the correct letter, the explanation and a reference list. The figures themselves
        /// follow the table when the configuration asks for them.
        /// </summary>
        private string BuildQuestionHtml(GroundSchool.Core.DataModels.Question question, bool includeAnswerAndExplanation)
        {
            StringBuilder content = new StringBuilder();

            content.Append("<center>");
            content.Append("<table bgcolor ='WHITE' cellpadding='10' cellspacing='10' width='95%'>");
            content.Append("<tbody><tr valign='TOP'><td valign='TOP' width='50%'>");
            content.AppendFormat("<font size='4'><b>Question ID: {0}</b></font><br>", question.GetSource());
            content.AppendFormat("<font size='4'>({0} #{1})</font>", Setting.HomeHostName, question.Id);

            // The image list is fetched once and used both for the "Refer to Figure" captions and
            // for the figures appended at the end.
            Image[] images = ReferenceImagesCollection.Instance.ForQuestionId(question.Id);

            if (images != null && images.Length > 0)
            {
                foreach (Image image in images)
                {
                    content.Append("<p><font size='4' face='Arial, Helvetica, sans-serif'>");
                    content.AppendFormat("<b>Refer to Figure: {0}</b>", image.FormattedNameDescription);
                    content.Append("</font></p>");
                }
            }

            content.AppendFormat("<div style='font-size:20px; margin-top:10px;'>{0}</div>", question.GetText());

            content.Append("<p><table cellpadding='2' width='100%'><tbody>");

            string correctAnswerLetter = string.Empty;
            Answer[] answers = Answer.GetListByQuestionId(question.Id);
            for (int i = 0; i < answers.Length; i++)
            {
                var answer = answers[i];
                // Letters come from the answer's position. The third answer (i = 2) becomes 'C'.
                var letter = ((char)('A' + i)).ToString();

                // If several answers are marked correct, the last one's letter is kept. If none
                // is, the letter stays empty.
                if (answer.IsCorrect)
                {
                    correctAnswerLetter = letter;
                }

                content.Append("<tr valign='TOP'>");
                content.Append("<td align='RIGHT' valign='TOP' width='10%%'>");
                content.AppendFormat("<font size='4' face='Arial, Helvetica, sans-serif'>{0}.</font>", letter);
                content.Append("</td>");
                content.Append("<td align='LEFT' valign='TOP'>");
                content.AppendFormat("<font size='4' face='Arial, Helvetica, sans-serif'>{0}</font>", answer.GetText());
                content.Append("</td>");
                content.Append("</tr>");
            }
            content.Append("</tbody></table></p></td>");

            if (includeAnswerAndExplanation)
            {
                content.Append("<td bgcolor='#CCCCCC' valign='TOP' width='50%'>");
                // With no correct answer recorded, the "Answer X is correct" line is left out and
                // only the explanation shows.
                if (correctAnswerLetter != string.Empty)
                {
                    content.AppendFormat("<font size='4'><b>Answer {0} is correct.</b></font><p></p><p>", correctAnswerLetter);
                }

                // The explanation is produced with this renderer's scheme, so any images it holds
                // use the same source form as the figures.
                string explanation = Explanation.ForQuestion(question, this.schemeName);

                content.AppendFormat("<font size='4' face='Arial, Helvetica, sans-serif'>{0}</font>", explanation);

                StringBuilder referencesBuffer = new StringBuilder();

                Reference[] references = Reference.GetListByQuestionId(question.Id);
                if (references != null && references.Length > 0)
                {
                    foreach (Reference reference in references)
                    {
                        // References with an empty name get no list item.
                        if (reference.Name != string.Empty)
                        {
                            referencesBuffer.AppendFormat("<li><font face='Arial, Helvetica, sans-serif' size='4'>{0}</font></li>", reference.Name);
                        }
                    }
                }

                SubjectMatterCode smCode = SubjectMatterCode.GetByQuestionId(question.Id);
                string smc = string.Empty;
                if (smCode != null)
                {
                    smc = smCode.FormattedCodeDescription;
                }
                // This item is always added. When no subject matter code is found, it shows the
                // label with an empty value.
                string learningStatementCode = string.Format("<li><font face ='Arial, Helvetica, sans-serif' size='4'>{0} Learning Statement Code: {1}</font></li>", Setting.FamilyName, smc);

                Chapter chapter = Chapter.GetById(question.ChapterId);
                string sa = string.Empty;
                // The study area item is included only when the question's chapter exists.
                if (chapter != null)
                {
                    sa = string.Format("<li><font size='4' face='Arial, Helvetica, sans-serif'>Study Area: {0}</font></li>", chapter.Name);
                }

                content.AppendFormat("<p><font size ='4'><b>References</b></font></p><ul type=\"disc\">{0}{1}{2}</ul></td>", referencesBuffer.ToString(), learningStatementCode, sa);
            }

            content.Append("</tr></tbody></table></center>");

            // Figures go below the closing table tag, so they span the page width rather than
            // sitting in one column.
            if (qpc.PrintReferenceFigures)
            {
                if (images != null && images.Length > 0)
                {
                    foreach (Image image in images)
                    {
                        String imageSource = this.GetImageSrc(image);
                        content.AppendFormat("<center><font size='4' face='Arial, Helvetica, sans-serif'><img src='{0}' align='absmiddle'></font></center>", imageSource);
                    }
                }
            }
            return content.ToString();
        }

        /// <summary>
        /// Produces the same captioned figure tables as FiguresPrintRenderer, but for the reference
        /// images of a single question.
        /// </summary>
        private string BuildRefImageHtml(GroundSchool.Core.DataModels.Question question)
        {
            StringBuilder content = new StringBuilder();

            Image[] images = ReferenceImagesCollection.Instance.ForQuestionId(question.Id);
            if (images != null && images.Length > 0)
            {

                foreach (GroundSchool.Core.DataModels.Image image in images)
                {
                    string imageSrc = this.GetImageSrc(image);
                    content.AppendFormat(
                        "</p><center><table width='95%%'><tbody><tr><td align='LEFT'><b>{0}</b></td><td align='RIGHT'><font size='4' face='Arial, Helvetica, sans-serif'>{1} - <nobr>{2}</nobr></font></td></tr><tr align='CENTER'><td colspan='2'><img src='{3}' alt='' border= '0'></td></tr></tbody></table></center><p>",
                        image.FormattedNameDescription, SessionManager.Current.TestName, Setting.HomeHostName, imageSrc);
                }
            }

            return content.ToString();
        }

        /// <summary>
        /// Emits one numbered row holding only the correct answer's letter. Letters follow answer
        /// order, as in BuildQuestionHtml.
        /// </summary>
        private string BuildAnswerHtml(GroundSchool.Core.DataModels.Question question, int questionNumber)
        {
            StringBuilder content = new StringBuilder();

            content.Append("<center><table bgcolor='WHITE' cellpadding='10' cellspacing='10' width='95%'><tbody><tr valign='TOP'><td align='RIGHT' width='15%'><font size='4' face='Arial, Helvetica, sans-serif'>");
            content.Append(questionNumber);
            content.Append(".</font></td><td align='LEFT'><b><font size='4' face='Arial, Helvetica, sans-serif'>");

            Answer[] dbAnswers = Answer.GetListByQuestionId(question.Id);
            for (int i = 0; i < dbAnswers.Length; i++)
            {
                var answer = dbAnswers[i];
                var letter = ((char)('A' + i)).ToString();
                // The loop stops at the first correct answer, so with several marked correct the
                // earliest letter wins. With none, the cell is left blank.
                if (answer.IsCorrect)
                {
                    content.Append(letter);
                    break;
                }
            }
            content.Append("</font></b></td></tr></tbody></table></center>");

            return content.ToString();
        }
    }
}
