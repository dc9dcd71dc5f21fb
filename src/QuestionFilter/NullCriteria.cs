/*
 * A pass-through criteria object that returns the question array it is given, unchanged.
 */
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
    public class NullCriteria : ICriteria
    {
        public Question[] MeetCriteria(Question[] questions)
        {
            return questions;
        }
    }
}
