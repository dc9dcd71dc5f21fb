/*
 * Keeps questions that QuestionsTests links to the given test, binding the test id as a parameter
 * and inlining the distinct input ids; empty input is returned unchanged.
 */
using System;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	public class TestCriteria : ICriteria
	{
		int testId;

		public TestCriteria(int testId)
		{
			this.testId = testId;
		}

		public Question[] MeetCriteria(Question[] questions)
		{
			var result = questions;
			
			if (questions.Length > 0)
			{
				var sql = 
					"SELECT QuestionID" + Environment.NewLine + 
					"FROM QuestionsTests" + Environment.NewLine +
					"WHERE TestID=? AND" + Environment.NewLine +
					"QuestionID IN (" + string.Join<int>(",", questions.Select(x => x.Id).Distinct().ToArray()) + ")";
					
				var rows = DSDatabase.RunQuery(sql, testId);
				
				// Distinct drops repeats when a question has several rows for the same test.
				result = Question.GetList(rows.Select(x => Convert.ToInt32(x["QuestionID"].ToString())).Distinct().ToArray());
			}
			
			return result;
		}
	}

}
