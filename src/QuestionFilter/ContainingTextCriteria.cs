/*
 * Keeps questions whose text, explanation or any answer contains the search string, ignoring case.
 * The question text is checked first, then the explanation, and answers are loaded only when
 * neither matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary.Extensions;
using SQLite;
using GroundSchool.Core.DataModels;
using DSDataModels = GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	public class ContainingTextCriteria : ICriteria
	{
		string searchString;

		public ContainingTextCriteria(string searchString)
		{
			this.searchString = searchString;
		}
		
		public Question[] MeetCriteria(Question[] questions)
		{
			Question[] result = questions;
			if (questions.Length > 0)
			{
				var searchQuestionList = new List<int>();
				foreach (var question in questions)
				{
					var questionText = question.GetText();
					// If the question text misses, the explanation is searched only in the part
					// that GetUntilOrSelf returns for the termlistheader marker.
					if (questionText.Contains(searchString, StringComparison.OrdinalIgnoreCase))
					{
						searchQuestionList.Add(question.Id);
					}
					else if (question.GetExplanation().GetUntilOrSelf("termlistheader", StringComparison.OrdinalIgnoreCase).Contains(searchString, StringComparison.OrdinalIgnoreCase))
					{
						searchQuestionList.Add(question.Id);
					}
					else
					{
						var answers = Answer.GetListByQuestionId(question.Id);
						// The loop does not stop at a match, so a question with two matching
						// answers is added twice; Distinct below collapses that.
						foreach (var answer in answers)
						{
							var answerText = answer.GetText();
							if (answerText.Contains(searchString, StringComparison.OrdinalIgnoreCase))
							{
								searchQuestionList.Add(question.Id);
							}
						}
					}
				}
				result = Question.GetList(searchQuestionList.Distinct().ToArray());
			}
			return result;
		}
	}
}
