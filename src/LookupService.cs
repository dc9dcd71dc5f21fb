/*
 * Turns search inputs into a list of question filter criteria and passes it to Question.Filter.
 * The two overloads differ in taking one study area or several, an FAA id or a list of question
 * ids, and in the test id they hand to Filter.
 */
using GroundSchool.Core.DataModels;
using GroundSchool.Core.QuestionFilter;
using GroundSchool.Core.Unlock;
using System.Collections.Generic;
using System.Linq;

namespace GroundSchool.Core
{
    public class LookupService
    {        
        /// <summary>
        /// A zero id or a null or empty string means the input was not given. learningCodeList must
        /// not be null, since its Count is read.
        /// </summary>
        public static DataModels.Question[] GetQuestionListForCriteria(int studyAreaId, List<string> learningCodeList,
            string containingText, string faaQuestionId, int checkrideQuestionId)
        {
            var criteriaList = new List<ICriteria>();

            ICriteria criteria;

            if (checkrideQuestionId != 0)
            {
                criteria = new QuestionIdCriteria(checkrideQuestionId);
                criteriaList.Add(criteria);
            }            

            if (studyAreaId != 0)
            {
                criteria = new ChaptersCriteria(studyAreaId);
                criteriaList.Add(criteria);
            }

            if (!string.IsNullOrEmpty(faaQuestionId))
            {
                criteria = new FaaQuestionIdCriteria(faaQuestionId);
                criteriaList.Add(criteria);
            }

            if (learningCodeList.Count > 0)
            {
                criteria = new StatementCodeCriteria(learningCodeList.ToArray());
                criteriaList.Add(criteria);
            }

            if (!string.IsNullOrEmpty(containingText))
            {
                criteria = new ContainingTextCriteria(containingText);
                criteriaList.Add(criteria);
            }

            // The current test restriction is added only when at least one search criterion was
            // added. SessionManager.Current throws if no session is loaded.
            if (criteriaList.Count > 0)
            {
                criteria = new TestCriteria(SessionManager.Current.TestId);
                criteriaList.Add(criteria);
            }

            // A locked group always adds DemoCriteria, even when no other input was given.
            if (!UnlockManager.Instance.IsCurrentGroupUnlocked)
            {
                criteria = new DemoCriteria();
                criteriaList.Add(criteria);
            }            

            // This overload passes null as the second Filter argument, while the other overload
            // passes the current test id.
            return DataModels.Question.Filter(criteriaList, null);
        }

        public static DataModels.Question[] GetQuestionListForCriteria(IEnumerable<int> studyAreaIds, List<string> learningCodeList, 
            string containingText, int checkrideQuestionId, int[] questionIds = null)
        {
            var criteriaList = new List<ICriteria>();

            ICriteria criteria;

            if (questionIds != null && questionIds.Length > 0)
            {
                criteria = new QuestionIdsCriteria(questionIds);
                criteriaList.Add(criteria);
            }

            if (checkrideQuestionId != 0)
            {
                criteria = new QuestionIdCriteria(checkrideQuestionId);
                criteriaList.Add(criteria);
            }

            // Count() enumerates the sequence, so studyAreaIds must not be null.
            if (studyAreaIds.Count() > 0)
            {
                criteria = new ChaptersCriteria(studyAreaIds.ToArray());
                criteriaList.Add(criteria);
            }

            if (learningCodeList.Count > 0)
            {
                criteria = new StatementCodeCriteria(learningCodeList.ToArray());
                criteriaList.Add(criteria);
            }

            if (!string.IsNullOrEmpty(containingText))
            {
                criteria = new ContainingTextCriteria(containingText);
                criteriaList.Add(criteria);
            }

            if (criteriaList.Count > 0)
            {
                criteria = new TestCriteria(SessionManager.Current.TestId);
                criteriaList.Add(criteria);
            }

            if (!UnlockManager.Instance.IsCurrentGroupUnlocked)
            {
                criteria = new DemoCriteria();
                criteriaList.Add(criteria);
            }

            return DataModels.Question.Filter(criteriaList, SessionManager.Current.TestId);
        }
    }
}
