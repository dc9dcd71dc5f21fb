/*
 * Holds a quiz's answer variants, loaded on the first read of Variants and ordered once by the
 * study mode's shuffle option. The result is cached, so later reads keep the same order until the
 * setter replaces it.
 */
using System.Linq;
using System.Collections.Generic;
using GroundSchool.Core.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Extensions;


namespace GroundSchool.Core
{
    public abstract class VariantsQuiz : Quiz
    {
        private StudyMode studyMode;

        protected object[] variants;
        public object[] Variants
        {
            get
            {
                if (variants == null)
                {
                    List<Answer> variantsList = (Answer.GetAnswerVariantsForQuestion(question.Id, (QuizTypeVariant)question.Type) as Answer[]).ToList();

                    // ShuffleAnswer shuffles unless the question locks its answers.
                    // ShowCorrectOnly sorts by SortBy when the answers are locked; otherwise it
                    // puts correct answers first, because false sorts before true, and OrderBy
                    // keeps the rest in their loaded order. Any other option keeps the loaded
                    // order.
                    switch (studyMode.ShuffleVariant)
                    {
                        // Determine preferences
                        case StudyMode.ShuffleOption.ShuffleAnswer:
                            // Shuffle only if answers in question not locked
                            if (!question.LockAnswers)
                            {
                                variantsList.Shuffle(3);
                            }
                            break;
                        // If we have to show only correct answer, than it must be show first always
                        case StudyMode.ShuffleOption.ShowCorrectOnly:
                            if (question.LockAnswers)
                                variantsList = variantsList.OrderBy(x => x.SortBy).ToList();
                            else
                                variantsList = variantsList.OrderBy(x => !x.IsCorrect).ToList();
                            break;
                    }

                    variants = variantsList.ToArray();
                }
                return variants;
            }
            set
            {
                variants = value;
            }
        }

        public VariantsQuiz(Question question,StudyMode studyMode):base(question)
        {
            this.studyMode = studyMode;
        }
    }
}
