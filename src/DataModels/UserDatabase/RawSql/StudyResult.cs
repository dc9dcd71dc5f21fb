/*
 * Stores and queries quiz results for the current user in the USER database, in a parent RESULT
 * row with one RESULTCHAPTER row per study area. Save writes the parent row with bound parameters
 * and then sends all chapter rows in one batch. Every reader and ResetAll filters by
 * UserSetting.CurrentUserId, so results saved under one user are invisible to another.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace GroundSchool.Core.DataModels.UserDatabase.RawSql
{
	public class StudyResult
	{
		public static long Save(QuizResult quizResult)
		{
			// The id is taken before any insert, because the chapter rows below must carry it as
			// RESULTID.
			long resultId = DSDatabase.GetUniqueId();

			// Duration is truncated to whole seconds by the int cast, so 90.9 s is stored as 90.
			// ISSIMULATED is stored as 1 or 0, DATE is UTC, and SYNCHRONIZED starts at 0.
			DSDatabase.Context["USER"].ExecuteNonQuery("INSERT INTO RESULT (ID, TESTID, GROUPID, APPID, APPUSERID, TITLE, SCORE, DURATION, ISSIMULATED, SEQUENCE, DATE, SYNCHRONIZED) VALUES(?,?,?,?,?,?,?,?,?,?,?,?)",
				resultId, SessionManager.Current.TestId, SessionManager.Current.GroupId, Setting.VersionId, UserSetting.CurrentUserId, quizResult.Title, quizResult.Score, (int)quizResult.ElapsedTime.TotalSeconds, SessionManager.Current.StudyMode.IsSimulatedTest ? 1 : 0, quizResult.Sequence, DateTime.UtcNow, 0
			);

			List<string> insertStatements = new List<string>();

			foreach (KeyValuePair<int, ResultChartEntry> chapter in quizResult.StudyAreas)
			{
				// Values are formatted straight into the SQL text. The sequence is quoted and has
				// each single quote doubled, so a'b is written as 'a''b'.
				insertStatements.Add(String.Format("INSERT INTO RESULTCHAPTER (RESULTID, CHAPTERID, ASKED, ANSWERED, CORRECT, SEQUENCE) VALUES({0},{1},{2},{3},{4},'{5}')", resultId, chapter.Key, chapter.Value.Total, chapter.Value.Answered, chapter.Value.Correct, Convert.ToString(chapter.Value.Sequence)?.Replace("'", "''")));
			}

			// The batch runs after the RESULT row exists, so every chapter row points at a stored
			// result.
			DSDatabase.Context["USER"].RunBatch(insertStatements);

			return resultId;
		}

		public static string GetSequence(int testId, int chapterId = 0)
		{
			string sql = string.Empty;

			// A positive chapterId reads that chapter's sequences through the join. Zero or a
			// negative value reads the whole-test sequence from RESULT.
			if (chapterId > 0)
			{
				sql = new StringBuilder()
					.AppendLine("SELECT RESULT.ID, RESULTCHAPTER.SEQUENCE")
					.AppendLine("FROM RESULT INNER JOIN RESULTCHAPTER ON RESULT.ID = RESULTCHAPTER.RESULTID")
					.AppendLine(String.Format("WHERE RESULT.TESTID={0} AND RESULTCHAPTER.CHAPTERID={1} AND APPUSERID={2}", testId, chapterId, UserSetting.CurrentUserId))
					.AppendLine("ORDER BY RESULT.DATE")
					.ToString();
			}
			else
			{
				sql = new StringBuilder()
					.AppendLine("SELECT RESULT.ID, RESULT.SEQUENCE")
					.AppendLine("FROM RESULT")
					.AppendLine(String.Format("WHERE RESULT.TESTID={0} AND APPUSERID={1}", testId, UserSetting.CurrentUserId))
					.AppendLine("ORDER BY RESULT.DATE")
					.ToString();
			}

			DSGenericRecordList results = DSDatabase.Context["USER"].RunQuery(sql);

			// No matching results gives an empty string rather than null.
			if (results.Count <= 0)
			{
				return string.Empty;
			}

			StringBuilder sequence = new StringBuilder();

			// Sequences are joined in date order with no separator, so "AB" followed by "C" gives
			// "ABC".
			foreach (DSGenericRecord record in results)
			{
				sequence.Append(record["SEQUENCE"]);
			}

			return sequence.ToString();
		}

		public static List<Tuple<int, DateTime>> GetSimulated(int testId)
		{
			string sql = new StringBuilder()
				.AppendLine("SELECT RESULT.SCORE, RESULT.DATE")
				.AppendLine("FROM RESULT")
				.AppendLine(String.Format("WHERE RESULT.TESTID={0} AND ISSIMULATED=1 AND APPUSERID={1}", testId, UserSetting.CurrentUserId))
				.AppendLine("ORDER BY RESULT.DATE")
				.ToString();

			DSGenericRecordList results = DSDatabase.Context["USER"].RunQuery(sql);

			if (results.Count <= 0)
			{
				return new List<Tuple<int, DateTime>>();
			}

			List<Tuple<int, DateTime>> simulatedTests = new List<Tuple<int, DateTime>>();

			foreach (DSGenericRecord record in results)
			{
				// Each row becomes a (score, date) pair, oldest first, because of the ORDER BY
				// above.
				simulatedTests.Add(Tuple.Create(Convert.ToInt32(record["SCORE"]), Convert.ToDateTime(record["DATE"])));
			}

			return simulatedTests;
		}

		public static Chapter[] GetChapters(int testId)
		{
			string sql = new StringBuilder()
				.AppendLine("SELECT DISTINCT RESULTCHAPTER.CHAPTERID")
				.AppendLine("FROM RESULT")
				.AppendLine("INNER JOIN RESULTCHAPTER ON RESULT.ID = RESULTCHAPTER.RESULTID")
				.AppendLine(String.Format("WHERE RESULT.TESTID={0} AND RESULT.APPUSERID={1}", testId, UserSetting.CurrentUserId))
				.ToString();

			DSGenericRecordList results = DSDatabase.Context["USER"].RunQuery(sql);

			if (results.Count <= 0)
			{
				return new Chapter[] { };
			}

			// DISTINCT makes each chapter id appear once before the ids are passed to
			// Chapter.GetList.
			return Chapter.GetList(results.Select(x => Convert.ToInt32(x["CHAPTERID"])).ToArray());
		}

		public static void ResetAll()
		{
			string sql;

			// Chapter rows are deleted first, while their parent RESULT ids can still be found by
			// the subquery.
			sql = String.Format("DELETE FROM RESULTCHAPTER WHERE RESULTID IN (SELECT ID FROM RESULT WHERE APPUSERID={0})", UserSetting.CurrentUserId);
			DSDatabase.Context["USER"].RunQuery(sql);

			sql = String.Format("DELETE FROM RESULT WHERE APPUSERID={0}", UserSetting.CurrentUserId);
			DSDatabase.Context["USER"].RunQuery(sql);
		}
	}
}
