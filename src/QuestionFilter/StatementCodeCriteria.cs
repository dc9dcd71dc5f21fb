/*
 * Keeps questions whose subject matter code or any linked ACS code contains one of the given codes
 * as a substring, then filters the input in memory so the original objects and their order are
 * kept. Blank codes are skipped; if no usable code is left, or either input is empty, the
 * questions come back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.QuestionFilter
{
	public class StatementCodeCriteria : ICriteria
	{
		string[] statementCodes;

		public StatementCodeCriteria(string statementCode)
			: this(new[] { statementCode })
		{
		}

		public StatementCodeCriteria(string[] statementCodes)
		{
			this.statementCodes = statementCodes;
		}

		public Question[] MeetCriteria(Question[] questions)
		{
			if (questions == null || questions.Length == 0 || statementCodes == null || statementCodes.Length == 0)
			{
				return questions;
			}

			var whereClauses = new List<string>();
			var parameters = new List<object>();
			// Each code adds two OR-ed LIKE clauses with matching parameters: codes { " AB1 ", ""
			// } give two clauses and two values of %AB1%.
			foreach (var rawCode in statementCodes)
			{
				if (string.IsNullOrWhiteSpace(rawCode))
				{
					continue;
				}
				
				var codeTerm = rawCode.Trim();
				whereClauses.Add("SubjectMatterCodes.Code LIKE ?");
				parameters.Add("%" + codeTerm + "%");
				whereClauses.Add("ACS.Code LIKE ?");
				parameters.Add("%" + codeTerm + "%");
			}

			if (whereClauses.Count == 0)
			{
				return questions;
			}

			// The LEFT JOINs let a question match through either code table even if it has no row
			// in the other.
			var rows = DSDatabase.RunQuery(
				"SELECT Questions.QuestionID " + Environment.NewLine +
				"FROM Questions " + Environment.NewLine +
				"LEFT JOIN SubjectMatterCodes ON Questions.LSCID=SubjectMatterCodes.ID " + Environment.NewLine +
				"LEFT JOIN QuestionsACS ON Questions.QuestionID=QuestionsACS.QuestionID " + Environment.NewLine +
				"LEFT JOIN ACS ON QuestionsACS.ACSID=ACS.ID " + Environment.NewLine +
				"WHERE (" + string.Join(Environment.NewLine + " OR ", whereClauses) + ") " + Environment.NewLine +
				"AND Questions.QuestionID IN (" + string.Join<int>(",", questions.Select(x => x.Id).Distinct().ToArray()) + ")",
				parameters.ToArray());

			var matchedIds = rows.Select(x => Convert.ToInt32(x["QuestionID"].ToString())).Distinct().ToHashSet();
			return questions.Where(q => matchedIds.Contains(q.Id)).ToArray();
		}
	}
}
