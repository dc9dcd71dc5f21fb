/*
 * Keeps only questions whose id is a multiple of 20: ids 20 and 40 pass, 21 does not.
 */
using System.Linq;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	public class DemoCriteria : ICriteria
	{
		public Question[] MeetCriteria(Question[] questions)
		{
			Question[] result = questions;
			
			if (questions.Length > 0)
			{
				result = Question.GetList(questions.Where(x => x.Id % 20 == 0).Select(x => x.Id).ToArray());
			}

			return result;
		}
	}
}
