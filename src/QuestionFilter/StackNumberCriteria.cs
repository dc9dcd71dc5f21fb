/*
 * Keeps questions that sit in one stack for the current session and user, reading the STACK table
 * through the USER database context.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.QuestionFilter
{
	class StackNumberCriteria : ICriteria
	{
		int stackNumber;
		public StackNumberCriteria(int stackNumber)
		{
			this.stackNumber = stackNumber;
		}
		
		public Question[] MeetCriteria(Question[] questions)
		{
			var result = questions;
			// A stack number that Stack.IsStackNumberValid rejects leaves the input unchanged.
			if (questions.Length > 0 && Stack.IsStackNumberValid(stackNumber))
			{
				var sqlQuery = new StringBuilder().AppendLine("SELECT QUESTIONID")
					.AppendLine("FROM STACK")
					.AppendLine("WHERE STACKNUMBER=?")
					.AppendLine("AND SESSIONID=?")
					.AppendLine("AND APPUSERID=?")
					.AppendLine("AND QUESTIONID IN (" + string.Join<int>(",", questions.Select(x => x.Id).Distinct().ToArray()) + ")");
				// Parameters bind in the order of the placeholders: stack number, session id, user
				// id.
				result = Question.GetList(
					DSDatabase.Context["USER"].RunQuery(sqlQuery.ToString(), stackNumber, SessionManager.Current.Id, UserSetting.CurrentUserId).
					Select(x => Convert.ToInt32(x["QUESTIONID"])).ToArray());
			}

			return result;
		}
	}
}
