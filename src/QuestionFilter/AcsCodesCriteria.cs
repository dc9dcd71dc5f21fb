/*
 * Keeps only the questions linked to at least one of the given ACS code ids. It does this by
 * running one SQL query over Questions and QuestionsACS, then rebuilding the result from the
 * returned question ids through Question.GetList.
 */
using GroundSchool.Core.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GroundSchool.Core.QuestionFilter
{
    public class AcsCodesCriteria : ICriteria
    {
        private IEnumerable<int> acsCodesIds;
        public AcsCodesCriteria(IEnumerable<int> acsCodesIds)
        {
            this.acsCodesIds = acsCodesIds;
        }

        public Question[] MeetCriteria(Question[] questions)
        {
            Question[] filteredQuestions = questions;
            // The query runs only when both inputs are non-empty. Empty questions with some codes
            // returns the input unchanged, which is already empty. An empty code list always
            // yields an empty array, even when there are questions.
            if (questions.Any() && acsCodesIds.Any())
            {
                // The LEFT JOIN keeps questions that have no QuestionsACS row, with a NULL ACSID.
                // Those survive only when AcsCode.Unspecified.Id is in the list. Example: with
                // codes {3, Unspecified} the filter becomes AND(ACSID IN(3) OR ACSID IS NULL).
                // Distinct on the returned ids collapses questions that match through several
                // codes.
                filteredQuestions = Question.GetList(DSDatabase.RunQuery(new StringBuilder()
                                                                         .AppendLine("SELECT Questions.QuestionID")
                                                                         .AppendLine("FROM Questions LEFT JOIN QuestionsACS ON Questions.QuestionID=QuestionsACS.QuestionID")
                                                                         .AppendLine("WHERE Questions.QuestionID IN(" + string.Join(",", questions.Select(x => x.Id).Distinct().ToArray()) + ")")
                                                                         .AppendLine("AND(ACSID IN(" + string.Join(", ", acsCodesIds.Select(id => id.ToString()).Distinct().ToArray()) + ")")
                                                                         .AppendLine((acsCodesIds.Contains(AcsCode.Unspecified.Id) ? "OR ACSID IS NULL" : string.Empty) + ")")
                                                                         .ToString()).Select(x => Convert.ToInt32(x["QuestionID"].ToString())).Distinct().ToArray());
            }
            else if (acsCodesIds.Count() == 0)
            {
                filteredQuestions = new Question[0];
            }
            return filteredQuestions;
        }
    }
}
