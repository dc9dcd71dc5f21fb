/*
 * Keeps questions that sit in any of the enabled stacks for the current session and user, queried
 * through the USER database context. Session and user ids are formatted into the SQL text rather
 * than bound as parameters.
 */
using System;
using System.Linq;
using CommonLibrary.Extensions;
using System.Text;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.QuestionFilter
{
	public class StacksCriteria : ICriteria
	{
		int[] enabledStacks;

		public StacksCriteria(int[] enabledStacks)
		{
			this.enabledStacks = enabledStacks;
		}

		public Question[] MeetCriteria(Question[] questions)
		{
			Question[] result = questions;
			
			// No enabled stacks means nothing passes; enabled stacks {1, 2, 2} become IN (1,2)
			// after Distinct.
			if (questions.Length > 0 && enabledStacks.Length > 0)
			{
				var sqlQuery = new StringBuilder().AppendLine("SELECT QUESTIONID")
					.AppendLine("FROM STACK")
					.AppendLine("WHERE STACKNUMBER IN (" + string.Join(",", enabledStacks.Select(i => i.ToString()).Distinct().ToArray()) + ")")
					.AppendLine(string.Format("AND SESSIONID={0}", SessionManager.Current.Id))
					.AppendLine(string.Format("AND APPUSERID={0}", UserSetting.CurrentUserId))
					.AppendLine("AND QUESTIONID IN (" + string.Join<int>(", ", questions.Select(x => x.Id).Distinct().ToArray()) + ")");
				result = Question.GetList(
					DSDatabase.Context["USER"].RunQuery(sqlQuery.ToString()).
					Select(x => Convert.ToInt32(x["QUESTIONID"].ToString())).Distinct().ToArray());
			}
			else if (enabledStacks.Length == 0)
			{
				result = new Question[0];
			}
			
			return result;
		}
	}
}
