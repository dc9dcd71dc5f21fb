/*
 * Decision helpers for the question and result views, each computing a flag or string from the
 * StudyMode options, the quiz and its QuizAdapter, with no state of their own. One case recurs:
 * the DontShowUntilEnd answers option with any shuffle other than ShowCorrectOnly. Under it,
 * correct and wrong sounds play and a review placeholder appears in the explanation.
 */
using System.Text;
using CommonLibrary.Media;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Ralrevia;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using static GroundSchool.Core.StudyMode;

namespace GroundSchool.Core
{
    public class QuizService
    {
        /// <summary>
        /// Returns false at once when answers are hidden until the end, the shuffle shows correct
        /// answers only, this is the last question, or explanations are not shown immediately.
        /// </summary>
        public static bool ShouldShowQuestionReview(Quiz quiz, bool isCorrect, bool isLastQuestion, StudyMode studyMode)
        {
            var show = false;
            if ((studyMode.ShowAnswersVariant == StudyMode.ShowAnswersOption.DontShowUntilEnd || 
                studyMode.ShuffleVariant == StudyMode.ShuffleOption.ShowCorrectOnly || isLastQuestion) ||
                !studyMode.ShowExplanationImmediately)
            {
                return show;
            }

            var showExplanationVariant = studyMode.ShowExplanationVariant;
            // When questions repeat until each is answered correctly once, review appears only on
            // a correct answer. With IfIncorrect it also needs a wrong first attempt: wrong then
            // right gives true, and right the first time gives false.
            if (studyMode.KeepAskingVariant == KeepAskingOption.UntilEachCorrectOnce)
            {
                show = showExplanationVariant == ShowExplanationOption.Always && isCorrect ||
                    showExplanationVariant == ShowExplanationOption.IfCorrect && isCorrect ||
                    showExplanationVariant == ShowExplanationOption.IfIncorrect && isCorrect && !quiz.IsFirstAttemptCorrect;
            }
            else
            {
                show = showExplanationVariant == ShowExplanationOption.Always ||
                    showExplanationVariant == ShowExplanationOption.IfCorrect && isCorrect ||
                    showExplanationVariant == ShowExplanationOption.IfIncorrect && !isCorrect;
            }
            return show;
        }

        /// <summary>
        /// True for a selected number of questions or for any keep-asking option other than
        /// UntilEachCorrectOnce; ShowCorrectOnly then forces the result to false.
        /// </summary>
        public static bool ShouldShowResultView(StudyMode studyMode)
        {
            var show = false;
            if (studyMode.QuestionsToAskVariant == QuestionsToAskOption.SelectedNumber)
            {
                show = true;
            }
            else if (studyMode.KeepAskingVariant != KeepAskingOption.UntilEachCorrectOnce)
            {
                show = true;
            }

            var showCorrectOnly = studyMode.ShuffleVariant == ShuffleOption.ShowCorrectOnly;
            show = show && !showCorrectOnly;

            return show;
        }


        /// <summary>
        /// When the explanation may not be shown yet, returns a placeholder instead. The
        /// placeholder holds a review container only if answers are hidden until the end and a
        /// previous question exists, then the demo section and the ungraded message.
        /// </summary>
        public static string GetExplanation(Quiz quiz, StudyMode studyMode, QuizAdapter quizAdapter, string schemeName = "")
        {
            var html = string.Empty;
            if (ShouldShowExplanation(quiz, studyMode, quizAdapter))
            {
                html = Explanation.ForQuiz(quiz, schemeName);
            }
            else
            {
                var stringBuilder = new StringBuilder();                
                if (studyMode.ShowAnswersVariant == StudyMode.ShowAnswersOption.DontShowUntilEnd && 
                    studyMode.ShuffleVariant != StudyMode.ShuffleOption.ShowCorrectOnly &&
                    quizAdapter.HasPrevious())
                {                    
                    stringBuilder.Append("<div style='width:100%;height:60px;margin-top:10px;'>");
                    stringBuilder.Append("<div id='questionExplanationReview'></div>");
                    stringBuilder.Append("</div>");                    
                    stringBuilder.Append("<br/>");
                }

                stringBuilder.Append(Explanation.GetDemoModeSection());
                
                stringBuilder.Append("<div class='explanation-ungraded'>");
                stringBuilder.Append(RalreviaHelper.TextConstants.EXPLANATION_UNGRADED_MESSAGE);
                stringBuilder.Append("</div>");

                html = stringBuilder.ToString();
            }
            return html;
        }
        
        /// <summary>
        /// The quiz is cast to SingleSelectQuiz before any check, so another quiz type throws.
        /// Because &amp;&amp; binds tighter than ||, the result is true for ShowCorrectOnly, for a
        /// graded adapter, or when answers are hidden until the end, the question is answered, and
        /// the answer is correct or the mode is not UntilEachCorrectOnce.
        /// </summary>
        public static bool ShouldShowExplanation(Quiz quiz, StudyMode studyMode, QuizAdapter quizAdapter)
        {
            var shouldShowExplanation = false;
            var singleSelectQuiz = (SingleSelectQuiz)quiz;

            if (studyMode.ShuffleVariant == StudyMode.ShuffleOption.ShowCorrectOnly ||
                quizAdapter.IsGraded ||
                studyMode.ShowAnswersVariant == StudyMode.ShowAnswersOption.DontShowUntilEnd &&
                quiz.UserAnswer != null &&
                (singleSelectQuiz.UserAnswer.IsCorrect ||
                !(studyMode.KeepAskingVariant == KeepAskingOption.UntilEachCorrectOnce)))
            {
                shouldShowExplanation = true;
            }
            return shouldShowExplanation;
        }

        /// <summary>
        /// Nothing plays when sound is off. Correct and wrong sounds play only when answers are
        /// hidden until the end; every other mode plays the PROJCTOR sound whatever the answer.
        /// </summary>
        public static void PlaySoundIfNeeded(bool isCorrect, StudySession session)
        {
            var studyMode = session.StudyMode;
            if (!session.SoundOn)
            {
                return;
            }
            if (studyMode.ShowAnswersVariant == StudyMode.ShowAnswersOption.DontShowUntilEnd && 
                studyMode.ShuffleVariant != StudyMode.ShuffleOption.ShowCorrectOnly)
            {
                if (isCorrect)
                {
                    DSSound.Play(Sounds.CORRECT);
                }
                else
                {
                    DSSound.Play(Sounds.WRONG);
                }
            }
            else
            {
                DSSound.Play(Sounds.PROJCTOR);
            }
        }

        /// <summary>
        /// Gets first statement code for concrete quiz
        /// </summary>
        public static string GetSectionReferenceLabel(Quiz quiz)
        {
            // Returns an empty string when the question has no subject matter code.
            var sectionReferenceLabel = string.Empty;
            var subjectMatterCode = SubjectMatterCode.GetByQuestionId(quiz.Question.Id);
            if (subjectMatterCode != null)
            {
                sectionReferenceLabel = subjectMatterCode.Code;
            }
            return sectionReferenceLabel;
        }

        public static string GetSectionTitleLabel(Quiz quiz)
        {
            // Returns an empty string when the chapter is not found.
            var sectionTitleLabel = string.Empty;
            var chapter = Chapter.GetById(quiz.Question.ChapterId);
            if (chapter != null)
            {
                sectionTitleLabel = chapter.Name;
            }
            return sectionTitleLabel;
        }

        /// <summary>
        /// Defines whether next button should be displayed in question view or not
        /// </summary>
        public static bool ShouldShowNext(bool isCorrect, StudyMode studyMode)
        {
            var showNext = true;
            // Only AllQuestions combined with UntilEachCorrectOnce hides Next, and only until the
            // answer is correct; every other combination shows it.
            if (studyMode.QuestionsToAskVariant == QuestionsToAskOption.AllQuestions)
            {
                showNext = studyMode.KeepAskingVariant == KeepAskingOption.UntilEachCorrectOnce
                                ? isCorrect
                                : true;
            }
            else
            {
                showNext = true;
            }
            return showNext;
        }

        /// <summary>
        /// Defines whether Grade button should be disabled for questions view or not
        /// </summary>
        public static bool IsGradeDisabled(StudyMode studyMode)
        {
            // Grading is disabled for ShowCorrectOnly, and for UntilEachCorrectOnce unless a
            // selected number of questions is asked.
            return studyMode.ShuffleVariant == StudyMode.ShuffleOption.ShowCorrectOnly
                                        || (studyMode.KeepAskingVariant == KeepAskingOption.UntilEachCorrectOnce
                                        && !(studyMode.QuestionsToAskVariant == QuestionsToAskOption.SelectedNumber));
        }

        public static bool ShouldAllowSetQuiz(QuizAdapter quizAdapter, StudyMode studyMode)
        {
            return quizAdapter.IsGraded ||
                studyMode.IsLearningMode ||
                studyMode.QuestionsToAskVariant == QuestionsToAskOption.SelectedNumber ||
                studyMode.KeepAskingVariant == KeepAskingOption.UntilSeenEach;
        }

        public static bool IsLeftUnanswered(QuizAdapter quizAdapter, StudyMode studyMode)
        {
            // Under UntilAnsweredCorrectlyMin3, unsolved questions never count as left unanswered.
            return quizAdapter.HasUnsolved() && !quizAdapter.IsGraded && studyMode.KeepAskingVariant != KeepAskingOption.UntilAnsweredCorrectlyMin3;
        }

        public static bool ShouldPlayFavoriteSound(int questionId, StudySession session)
        {
            return Favorite.IsFavorite(questionId) && session.SoundOn;
        }

        /// <summary>
        /// If number of quetions can be calculated - it means that quiz size is known and we can show progress bar
        /// </summary>
        public static bool DoesTotalNumberQuestionsIsKnown(StudyMode studyMode)
        {
            // Reads as A || B || (C && D). The total is unknown only when neither ShowCorrectOnly
            // nor SelectedNumber applies and the keep-asking option is UntilAnsweredCorrectlyMin3
            // or UntilEachCorrectOnce.
            return studyMode.ShuffleVariant == StudyMode.ShuffleOption.ShowCorrectOnly ||
                studyMode.QuestionsToAskVariant == QuestionsToAskOption.SelectedNumber ||
                studyMode.KeepAskingVariant != KeepAskingOption.UntilAnsweredCorrectlyMin3 &&
                !(studyMode.KeepAskingVariant == KeepAskingOption.UntilEachCorrectOnce);
        }
    }
}
