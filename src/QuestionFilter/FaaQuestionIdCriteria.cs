/*
 * Keeps questions whose SourceID matches the given identifier with SQL LIKE, limited to the input
 * question ids.
 */
using System;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	public class FaaQuestionIdCriteria : ICriteria
	{
		private string faaQuestionId;
		
		public FaaQuestionIdCriteria(string faaQuestionId)
		{
			// Trimming and upper-casing make " ab " and "AB" the same search term.
			this.faaQuestionId = faaQuestionId.Trim().ToUpperInvariant();
		}
		
		public Question[] MeetCriteria(Question[] questions)
		{
			Question[] result = questions;
			
			// A blank identifier disables the filter; no wildcards are added, so the term must
			// match the whole SourceID unless it contains % or _.
			if (questions.Length > 0 && faaQuestionId != string.Empty)
			{
				var subquery = 
					"SELECT QuestionID" + Environment.NewLine + 
					"FROM Questions WHERE SourceID LIKE ? AND " + Environment.NewLine + 
					"QuestionID IN (" + string.Join<int>(",", questions.Select(x => x.Id).Distinct().ToArray()) + ")"; 
				var rows = DSDatabase.RunQuery(subquery, faaQuestionId);
				result = Question.GetList(rows.Select(x => Convert.ToInt32(x["QuestionID"].ToString())).Distinct().ToArray());
			}
			
			return result;
		}
	}
}
