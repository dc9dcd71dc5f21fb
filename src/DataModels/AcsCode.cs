/*
 * Loads ACS codes from the question database, links them into a parent/child tree, and works out
 * question counts and check states for each code in the current session. ListBySelectedOptions is
 * the entry point: it fills two static caches that the State and QuestionCount properties read, so
 * those properties report defaults until it has run. A memoized Unspecified code with the largest
 * int ID stands for questions that have no code, and it is added to each tree
 * ListBySelectedOptions builds. The other static helpers run single queries by question, code ID
 * or code prefix, and ToJson writes a short form.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonLibrary;
using CommonLibrary.Extensions;
using Newtonsoft.Json;
using SQLite;

using Environment = System.Environment;
using GroundSchool.Core.DataModels.UserDatabase;

#endregion

namespace GroundSchool.Core.DataModels
{
	public class AcsCode : IJsonSerializable
	{
		/// <summary>
		/// Stores a dictionary of pairs (code state, code ID), which is filled in <see cref="ListBySelectedOptions"/>
		/// and then retrieved via <see cref="State"/> to determine the state of each code.
		/// </summary>
		/// <seealso cref="GetCodesStateCache"/>
		static Dictionary<int, AcsState> codeStateCache;
		/// <summary>
		/// Stores a dictionary of pairs (count of questions, code ID), which is filled in <see cref="ListBySelectedOptions"/>
		/// and then retrieved via <see cref="QuestionCount"/> to determine the number of questions of each code.
		/// </summary>
		/// <seealso cref="GetQuestionCountCache(Dictionary{int, AcsCode})"/>
		static Dictionary<int, int> questionCountCache;

		[JsonProperty("id")]
		public int Id { get; set; }
		[JsonProperty("groupId")]
		public int GroupId { get; set; }
		[JsonProperty("parentId")]
		public int ParentId { get; set; }
		[JsonProperty("code")]
		public string Code { get; set; }
		[JsonProperty("description")]
		public string Description { get; set; }
		[JsonProperty("isCompleted")]
		public bool IsCompleted { get; set; }
		[JsonProperty("nodes")]
		public List<AcsCode> Children { get; set; }

		/// <summary>
		/// Reads the cache built by the last ListBySelectedOptions call; it falls back to Unchecked
		/// only while that cache is still null.
		/// </summary>
		[JsonProperty("codeState")]
		public AcsState State => codeStateCache?[Id] ?? AcsState.Unchecked;
		[JsonProperty("questionCount")]
		public int QuestionCount => questionCountCache?[Id] ?? 0;

		/// <summary>
		/// Trim drops the stray space when Code is empty, so Unspecified formats as "Unspecified
		/// ACS Code".
		/// </summary>
		[JsonIgnore]
		public string FormattedCodeDescription => (Code + " " + Description).Trim();

		static AcsCode unspecified;
		/// <summary>
		/// Built once and reused until ResetMemoization clears it; its ParentId is the first root
		/// row's ID, so it sits under the root beside the real top-level codes.
		/// </summary>
		public static AcsCode Unspecified
		{
			get
			{
				var model = unspecified;

				if (model == null)
				{
					model = new AcsCode
					{
						GroupId = Setting.GroupId,
						ParentId = GetUnspecifiedParentId(),
						Id = Int32.MaxValue,
						Code = string.Empty,
						Description = "Unspecified ACS Code",
						IsCompleted = true
					};

					unspecified = model;
				}

				return model;
			}
		}

		public AcsCode()
		{
			Children = new List<AcsCode>();
		}

		static string baseSqlQuery
			=> "SELECT ACS.ID as Id, ACS.GROUPID as GroupId, ACS.PARENTID as ParentId, ACS.CODE as Code, ACS.DESCRIPTION as Description, ACS.ISCOMPLETEDCODE as IsCompleted"
			   + Environment.NewLine + "FROM ACS";

		public static AcsCode GetByQuestionId(int id)
		{
			var sql = new StringBuilder()
				.AppendLine(baseSqlQuery)
				.AppendLine("JOIN QUESTIONSACS Q ON Q.ACSID = ACS.ID")
				.AppendLine("WHERE Q.QUESTIONID=?")
				.ToString();
			// Questions with no linked code get the shared Unspecified instance instead of null.
			return DSDatabase.RunSingleQuery<AcsCode>(sql, id) ?? Unspecified;
		}

		/// <summary>
		/// Returns the top-level codes of a filtered tree and, as a side effect, rebuilds both
		/// static caches from the current session and settings.
		/// </summary>
		public static IEnumerable<AcsCode> ListBySelectedOptions()
		{
			var acsCodes = DSDatabase.RunQuery<AcsCode>(baseSqlQuery).ToList();
			acsCodes.Add(Unspecified);

			var keyedCodes = acsCodes.ToDictionary(x => x.Id);
			var hierarchy = acsCodes.Where(x => x.ParentId != 0);
			foreach (var code in hierarchy)
			{
				// Each non-root code's ParentId must match a loaded row, or the dictionary lookup
				// throws.
				keyedCodes[code.ParentId].Children.Add(code);
			}

			// Counts are computed on the full, unfiltered tree so that each total includes every
			// descendant.
			questionCountCache = GetQuestionCountCache(keyedCodes);

			// Reloads fresh objects because the first pass already filled their Children; this
			// pass reads QuestionCount, which now uses the new cache, to drop empty codes unless
			// the user asked to see them.
			acsCodes = DSDatabase.RunQuery<AcsCode>(baseSqlQuery).ToList();
			acsCodes.Add(Unspecified);

			keyedCodes = acsCodes.ToDictionary(x => x.Id);
			hierarchy = acsCodes.Where(x => x.ParentId != 0);
			foreach (var code in hierarchy)
			{
				if (UserSetting.ShowUnpopulatedAcsCodes || code.QuestionCount > 0)
				{
					keyedCodes[code.ParentId].Children.Add(code);
				}
			}

			// State is computed over the filtered tree, so hidden empty leaves do not count
			// against a parent being fully checked.
			codeStateCache = GetCodesStateCache(keyedCodes);

			// If no root qualifies, callers get an empty list rather than null.
			var rootCode = acsCodes.Where(x => x.ParentId == 0).Where(x => x.QuestionCount > 0 || UserSetting.ShowUnpopulatedAcsCodes).FirstOrDefault();
			return rootCode?.Children ?? new List<AcsCode>();
		}

		public static int[] GetIdsForSelectedOptions() => ListBySelectedOptions().Flatten(c => c.Children).Select(c => c.Id).ToArray();

		public static Dictionary<int, AcsCode> GetCacheByQuestionIds(IEnumerable<int> ids)
		{
			if (ids == null || !ids.Any()) return new Dictionary<int, AcsCode>();

			var sql = new StringBuilder()
				.AppendLine("SELECT ACS.ID as Id, GROUPID as GroupId, PARENTID as ParentId, CODE as Code, DESCRIPTION as Description, ISCOMPLETEDCODE as IsCompleted, Q.QuestionId AS QuestionId")
				.AppendLine("FROM ACS")
				.AppendLine("JOIN QUESTIONSACS Q ON Q.ACSID = ACS.ID")
				.AppendLine("WHERE Q.QUESTIONID IN (" + string.Join(",", ids.Select(id => id.ToString()).Distinct().ToArray()) + ')')
				.ToString();

			// Keyed by question ID, so each question must appear in only one row; a question
			// linked to two codes would make ToDictionary throw.
			return DSDatabase.RunQuery(sql).ToDictionary(x => Convert.ToInt32(x["QuestionId"]), x => new AcsCode
			{
				Id = Convert.ToInt32(x["Id"]),
				ParentId = Convert.ToInt32(x["ParentId"]),
				GroupId = Convert.ToInt32(x["GroupId"]),
				Code = Convert.ToString(x["Code"]),
				Description = Convert.ToString(x["Description"]),
				IsCompleted = Convert.ToBoolean(x["IsCompleted"])
			});
		}

		// The 'SessionManager.Current.AcsCodeIds' is expected to contain only leaf node ids
		static Dictionary<int, AcsState> GetCodesStateCache(Dictionary<int, AcsCode> keyedCodes)
		{
			// Starts every code in the tree as Unchecked; selected leaves are then marked Checked.
			var codeStateCache = keyedCodes.Keys.ToDictionary(x => x, x => AcsState.Unchecked);

			var selectedCodeIds = SessionManager.Current.AcsCodeIds;
			foreach (var id in selectedCodeIds)
				codeStateCache[id] = AcsState.Checked;

			// Revisits each selected ID and all of its ancestors. A node is Checked only if every
			// leaf below it is; a selected leaf has no children, so All over the empty set keeps
			// it Checked. For example, a parent with leaves A and B, where only A is selected,
			// becomes Indeterminate.
			foreach (var id in GetListWithParents(selectedCodeIds.ToArray()).Select(x => x.Id))
			{
				var isChecked = keyedCodes[id].Children.Flatten(x => x.Children).Where(x => x.Children.Count == 0).All(x => codeStateCache[x.Id] == AcsState.Checked);
				codeStateCache[id] = isChecked ? AcsState.Checked : AcsState.Indeterminate;
			}

			return codeStateCache;
		}

		static AcsCode[] GetListWithParents(int[] ids)
		{
			if (ids == null || ids.Length == 0)
				return new AcsCode[0];

			// A recursive query walks up from each given ID through ParentId until no parent row
			// is found; DISTINCT removes ancestors reached from more than one starting ID.
			var sql = new StringBuilder()
				.AppendLine("WITH cteR AS")
				.AppendLine("(")
				.AppendLine("SELECT ID, GROUPID, PARENTID, CODE, DESCRIPTION, ISCOMPLETEDCODE")
				.AppendLine("FROM ACS WHERE ID IN (" + string.Join(",", ids.Select(id => id.ToString()).Distinct().ToArray()) + ')')
				.AppendLine("UNION ALL")
				.AppendLine("SELECT ACS.ID, ACS.GROUPID, ACS.PARENTID, ACS.CODE, ACS.DESCRIPTION, ACS.ISCOMPLETEDCODE")
				.AppendLine("FROM cteR JOIN ACS ON cteR.ParentId = ACS.ID")
				.AppendLine(")")
				.AppendLine("SELECT DISTINCT cteR.ID as Id, cteR.GROUPID as GroupId, cteR.PARENTID as ParentId, cteR.CODE as Code, cteR.DESCRIPTION as Description, cteR.ISCOMPLETEDCODE as IsCompleted")
				.AppendLine("FROM ACS JOIN cteR ON ACS.ID = cteR.ID")
				.ToString();

			return DSDatabase.RunQuery<AcsCode>(sql);
		}

		static Dictionary<int, int> GetQuestionCountCache(Dictionary<int, AcsCode> keyedCodes)
		{
			var questionCountCache = keyedCodes.Keys.ToDictionary(x => x, x => 0);

			var criterias = QuestionFilter.CriteriesHelper.GetCriteriaListForQuestionSelection();
			var filteredQuestions = Question.Filter(criterias, SessionManager.Current.TestId);

			var questionCountsForAcsCodes = DSDatabase.RunQuery(
				new StringBuilder()
				.AppendLine("SELECT ACSID, count(QuestionID) as QuestionCount")
				.AppendLine("FROM QuestionsACS")
				.AppendLine($"WHERE QuestionID IN ({string.Join(", ", filteredQuestions.Select(x => x.Id).Distinct().ToArray())})")
				.AppendLine("GROUP BY ACSID")
				.ToString()
			)
			.ToDictionary(r => Convert.ToInt32(r["ACSID"]), r => Convert.ToInt32(r["QuestionCount"]));

			// Questions in the filtered set without any code link are counted under Unspecified.
			var filteredQuestionCountWithoutCodes = filteredQuestions.Count() - questionCountsForAcsCodes.Values.Sum();
			questionCountCache[Unspecified.Id] = filteredQuestionCountWithoutCodes;

			foreach (var codesKeyId in keyedCodes.Keys)
			{
				if (questionCountsForAcsCodes.ContainsKey(codesKeyId))
					questionCountCache[codesKeyId] = questionCountsForAcsCodes[codesKeyId];
			}

			// Sums use a snapshot of each code's own count, because updating in place would add
			// totals already rolled up into a child. For example, parent P owns 0, child C owns 3
			// and grandchild G owns 2: C becomes 5, and P becomes 0 + 3 + 2 = 5, not 10.
			var ownQuestionCounts = new Dictionary<int, int>(questionCountCache);
			foreach (var codesKeyId in keyedCodes.Keys)
			{
				var childrenQuestionSum = keyedCodes[codesKeyId].Children.Flatten(x => x.Children).Sum(x => ownQuestionCounts[x.Id]);
				questionCountCache[codesKeyId] = questionCountCache[codesKeyId] + childrenQuestionSum;
			}

			return questionCountCache;
		}

		static int GetUnspecifiedParentId()
		{
			// Returns 0, leaving Unspecified as a root of its own, when ACS codes are disabled or
			// no root row exists.
			if (!Setting.IsAcsCodesEnabled) return 0;

			var sql = new StringBuilder()
				.AppendLine(baseSqlQuery)
				.AppendLine("WHERE PARENTID=0 LIMIT 1")
				.ToString();
			return DSDatabase.RunSingleQuery<AcsCode>(sql)?.Id ?? 0;
		}

		public static int[] GetQuestionIdsByAcsId(int acsId)
		{
			var sql = new StringBuilder()
				.AppendLine("SELECT QuestionId as Id FROM QuestionsACS WHERE ACSID=?");

			// Duplicate question links are collapsed.
			return DSDatabase.RunQuery(sql.ToString(), acsId)
							 .Select(x => Convert.ToInt32(x["Id"].ToString()))
							 .Distinct()
							 .ToArray();
		}

		public static AcsCode[] GetListByNames(string[] names)
		{
			// Only the first name is checked for blankness.
			if (names.Length == 0 || string.IsNullOrWhiteSpace(names[0]))
				return new AcsCode[0];

			var whereClause = new StringBuilder();
			var parameters = new List<object>();
			var firstEntry = true;
			foreach (var name in names)
			{
				if (firstEntry)
				{
					firstEntry = false;
				}
				else
				{
					whereClause.Append(" OR ");
				}

				// Each name becomes a prefix match, so "PA.I" matches "PA.I.A" and "PA.I.B"; all
				// names are joined with OR.
				whereClause.Append("CODE LIKE ?");
				parameters.Add(name + "%");
			}

			// The Id column holds the question ID, not the code ID, and only rows whose code is
			// completed are returned.
			var sql = "SELECT QuestionsACS.QuestionId as Id, ACS.Code as Code FROM QuestionsACS LEFT JOIN ACS ON QuestionsACS.ACSID = ACS.ID"
					  + Environment.NewLine
					  + "WHERE"
					  + Environment.NewLine + "(" + whereClause.ToString() + ")"
					  + Environment.NewLine
			+ "AND isCompletedCode=1";

			return DSDatabase.RunQuery<AcsCode>(sql, parameters.ToArray());
		}

		public static AcsCode[] GetAvailableList()
			=> DSDatabase.RunQuery<AcsCode>(baseSqlQuery + " WHERE isCompletedCode=1");

		public static AcsCode GetById(int acsCodeId)
			=> DSDatabase.RunSingleQuery<AcsCode>(baseSqlQuery + "  WHERE isCompletedCode=1 AND ID=?", acsCodeId);

		/// <summary>
		/// Only Unspecified is cleared; the two static caches stay as they are until
		/// ListBySelectedOptions runs again.
		/// </summary>
		public static void ResetMemoization()
		{
			unspecified = null;
		}

		/// <summary>
		/// Writes only the ID, the code and the formatted name; the JsonProperty attributes above
		/// apply to Newtonsoft serialization, not to this method.
		/// </summary>
		public string ToJson()
		{
			var jsonBuilder = new JsonBuilder();
			jsonBuilder.WriteObject
			(
				jb => jsonBuilder
					.WriteProperty("id", Id)
					.WriteProperty("code", Code)
					.WriteProperty("formattedName", FormattedCodeDescription)
			);
			return jsonBuilder.ToString();
		}
	}
}
