/*
 * Builds one SQL query from a shared SELECT and WHERE part plus an option-specific clause, runs it
 * and reloads the matching question ids.
 */
using System;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	/// <summary>
	/// The criteria that keeps only the questions with image references, or omits them,
	/// depending on the requested image references option
	/// </summary>
	class ReferImagesCriteria : ICriteria
	{
		ImageReferOption referOption;
		
		/// <summary>
		/// baseWhere's {0} placeholder receives the distinct input ids joined by commas.
		/// </summary>
		private string baseSelect = 
			"SELECT DISTINCT QuestionsTests.QuestionID" + Environment.NewLine +
			"FROM QuestionsTests" + Environment.NewLine;
		
		private string baseWhere =
			"WHERE QuestionsTests.QuestionID IN ({0})";
			
		public ReferImagesCriteria(ImageReferOption referOption)
		{
			this.referOption = referOption;
		}
		
		public Question[] MeetCriteria(Question[] questions)
		{
			var result = questions;
			
			if (questions.Length > 0)
			{
				string subQuery;
				string whereArg = string.Format(baseWhere, string.Join<int>(",", questions.Select(x => x.Id).Distinct().ToArray()));
				switch (referOption)
				{
					// Omit keeps only input ids that have no row at all in QuestionsRefImages.
					case ImageReferOption.Omit:
						subQuery = baseSelect + Environment.NewLine + whereArg + Environment.NewLine + 
							"AND QuestionsTests.QuestionID NOT IN(SELECT QuestionsRefImages.QuestionID FROM QuestionsRefImages)";
						break;
					// Refer joins QuestionsRefImages, so a question needs at least one image row;
					// DISTINCT keeps one row per question when it has several.
					case ImageReferOption.Refer:
						subQuery = baseSelect + Environment.NewLine + 
							"INNER JOIN QuestionsRefImages QR ON QR.QuestionID = " + "QuestionsTests.QuestionID" + Environment.NewLine + 
							whereArg;
						break;
					// Any other option leaves the input unfiltered, because an empty query is
					// skipped below.
					default:
						subQuery = string.Empty;
						break;
				}

				if (subQuery != string.Empty)
				{
					result = Question.GetList(DSDatabase.RunQuery(subQuery).Select(x => Convert.ToInt32(x["QuestionID"].ToString())).Distinct().ToArray());
				}
			}

			return result;
		}
	}
}
