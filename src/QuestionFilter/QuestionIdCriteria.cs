/*
 * Reduces the input to at most the one question with the given id, and only if that id is among
 * the inputs and has a row in QuestionsTests; otherwise the result is empty.
 */
using System;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	public class QuestionIdCriteria : ICriteria
	{
		private int questionId;
		
		public QuestionIdCriteria(int questionId)
		{
			this.questionId = questionId;
		}

		public Question[] MeetCriteria(Question[] questions)
		{
			Question[] result = questions;
			
			if (questions.Length > 0)
			{
				var subquery = 
					"SELECT QuestionID" + Environment.NewLine + 
					"FROM QuestionsTests WHERE QuestionID=? AND" + Environment.NewLine + 
					"QuestionID IN (" + string.Join<int>(",", questions.Select(x => x.Id).Distinct().ToArray()) + ")"; 
				var rows = DSDatabase.RunQuery(subquery, questionId);
				// Distinct matters because the id can appear in several QuestionsTests rows.
				result = Question.GetList(rows.Select(x => Convert.ToInt32(x["QuestionID"].ToString())).Distinct().ToArray());
			}
			
			return result;
		}
	}

}
