/*
 * Narrows questions to those that the QuestionsTests table links both to one of the given chapters
 * and to the given test. Chapter ids and question ids are written into the SQL text, while the
 * test id is bound as a parameter.
 */
using System;
using System.Linq;
using CommonLibrary.Extensions;
using SQLite;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.QuestionFilter
{
	public class ChaptersAndTestCriteria : ICriteria
	{
		int[] chapterIds;
		int testId;
		
		public ChaptersAndTestCriteria(int chapterId, int testId)
			: this(new[] { chapterId }, testId)
		{
		}

		public ChaptersAndTestCriteria(int[] chapterIds, int testId)
		{
			this.chapterIds = chapterIds;
			this.testId = testId;
		}
		
		public Question[] MeetCriteria(Question[] questions)
		{
			var result = questions;
			
			// An empty chapter list always yields no questions, even when the input is empty too;
			// an empty input with chapters is returned unchanged.
			if (questions.Length > 0 && chapterIds.Length > 0)	
			{
				var sql =
					"SELECT QuestionID" + Environment.NewLine + 
					"FROM QuestionsTests" + Environment.NewLine +
					"WHERE LinkChapter IN (" + 
					string.Join(",", chapterIds.Select(id => id.ToString()).Distinct().ToArray()) + 
					")" + Environment.NewLine + 
					"AND" + Environment.NewLine +
					"TestID=?" + Environment.NewLine + 
					"AND" + Environment.NewLine +
					"QuestionID IN (" + string.Join<int>(",", questions.Select(x => x.Id).Distinct().ToArray()) + ")";
					
				DSGenericRecordList rows = DSDatabase.RunQuery(sql, this.testId);
				
				// Distinct collapses repeats when a question is linked to several of the chapters.
				result = Question.GetList(rows.Select(x => Convert.ToInt32(x["QuestionID"].ToString())).Distinct().ToArray());
			}
			else if (chapterIds.Length == 0)
			{
				result = new Question[0];
			}

			return result;
		}
	}
}
