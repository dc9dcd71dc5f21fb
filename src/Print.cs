/*
 * Holds the print option enums. QuestionVariant picks which layout QuestionPrintRenderer builds.
 * The integer value of QuestionVariant is what gets saved as JSON.
 */
using GroundSchool.Core.Ralrevia;

namespace GroundSchool.Core
{
	public class Print
	{
		public Print()
		{
		}

        public enum Variant
        {
            Question,
            Figure,
            Result
        }

        /// <summary>
        /// The order sets each member's integer value, starting at WithAnswerAndExplanation = 0.
        /// For example, AnswerSheet = 4.
        /// </summary>
        public enum QuestionVariant
        {
            WithAnswerAndExplanation,
            WithoutAnswerAndExplanation,
            ListWithAnswerAndExplanation,
            ListInQuizFormat,
            AnswerSheet
        }
    }
}
