/*
 * Creates the quiz object for a question: only single-select questions get one, and every other
 * type returns null.
 */
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core
{
    public class QuizFactory
    {
        public static Quiz GetQuizForQuestion(Question entry, StudyMode studyMode)
        {
            Quiz quiz = null;
            if (entry.Type == (int)QuizTypeVariant.SingleSelect)
            {
                quiz = new SingleSelectQuiz(entry, studyMode);
            }

            return quiz;
        }
    }
}
