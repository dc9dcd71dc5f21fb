/*
 * Holds the user's choices for printing questions: layout, whether figures are attached, whether
 * only wrongly answered questions are listed, and whether repeated questions are dropped.
 * QuestionPrintRenderer reads these fields directly. ToJson serialises them.
 */
using CommonLibrary;
using GroundSchool.Core.Ralrevia;

namespace GroundSchool.Core
{
    public class QuestionPrintConfiguration
    {
        public Print.QuestionVariant PrintVariant;
        public bool PrintReferenceFigures;
        public bool PrintIncorrectOnly;
        public bool SuppressDuplicates;

        /// <summary>
        /// Defaults: full question with answer and explanation, figures included, all questions
        /// listed, duplicates suppressed.
        /// </summary>
        public QuestionPrintConfiguration()
        {
            this.PrintVariant = Print.QuestionVariant.WithAnswerAndExplanation;
            this.PrintReferenceFigures = true;
            this.PrintIncorrectOnly = false;
            this.SuppressDuplicates = true;
        }

        public string ToJson()
        {
            var jb = new JsonBuilder();

            jb.WriteObject(obj =>
            {
                // The enum is written as its integer. For example, ListInQuizFormat is stored as
                // 3, so reordering the enum changes what saved values mean.
                obj.WriteProperty("printVariant", (int)PrintVariant)
                .WriteProperty("printReferenceFigures", PrintReferenceFigures)
                .WriteProperty("printIncorrectOnly", PrintIncorrectOnly)
                .WriteProperty("suppressDuplicates", SuppressDuplicates);
            });

            return jb.ToString();
        }
    }
}
