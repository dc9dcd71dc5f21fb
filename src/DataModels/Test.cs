/*
 * Reads tests, each with a name, an abbreviation and a group, and reports how many questions each
 * test holds. Question counts for every test of the configured group are loaded in one grouped
 * query on first use. They are kept in a static dictionary shared by all Test instances until
 * ResetMemoization clears it. ToJson includes the count, so the first test to be serialized
 * triggers that query. ShouldShowTestSelection combines the group's test count with session and
 * group settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core.DataModels
{
    public class Test : CommonLibrary.IJsonSerializable
    {
        private const string baseSqlQuery = "SELECT TestID as Id, TestName as Name, TestAbbr as Abbreviation, GroupID as GroupId FROM Tests";

        /// <summary>
        /// Maps test id to question count; shared across instances and filled lazily.
        /// </summary>
        private static Dictionary<int, int> questionCountCache;

        public int Id { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public int GroupId { get; set; }

        public string FormattedNameAbbreviation
        {
            get
            {
                return $"{Name} - {Abbreviation}".Trim(" - ".ToCharArray());
            }
        }

        private Dictionary<int, int> QuestionCountCache
        {
            // The cache is built for Setting.GroupId, not for this test's GroupId, so a test
            // outside the configured group reports 0.
            get { return questionCountCache ?? (questionCountCache = GetQuestionCountCache()); }
        }

        public int QuestionCount
        {
            get
            {
                if (!QuestionCountCache.ContainsKey(Id))
                {
                    return 0;
                }

                return QuestionCountCache[Id];
            }
        }

        private Dictionary<int, int> GetQuestionCountCache()
        {
            var tests = Test.GetListByGroupId(Setting.GroupId);

            var sb = new StringBuilder();
            // The subquery keeps only question ids found in the join of Questions and
            // QuestionsTests, so links to questions absent from Questions are not counted.
            sb.AppendLine("SELECT TestID, count(QuestionID) as QuestionCount")
                .AppendLine("FROM QuestionsTests")
                .AppendLine("WHERE TestID IN (" + string.Join(",", tests.Select(x => x.Id).Distinct().ToArray()) + ")")
                .AppendLine("AND QuestionID IN(SELECT DISTINCT Questions.QuestionID FROM Questions INNER JOIN QuestionsTests ON QuestionsTests.QuestionID = Questions.QuestionID)")
                .AppendLine("GROUP BY TestID");

            return DSDatabase.RunQuery(sb.ToString()).ToDictionary(r => Convert.ToInt32(r["TestID"]), r => Convert.ToInt32(r["QuestionCount"]));
        }

        public static Test GetById(int id)
        {
            return DSDatabase.RunSingleQuery<Test>(baseSqlQuery + " WHERE TestID=?", new object[] { id });
        }

        public static Test[] GetListByGroupId(int groupId)
        {
            var sql = baseSqlQuery;
            // Only group ids from 1 to 99 filter by group and sort by SORTBY. Any other value
            // returns every test in unspecified order. The parameter array is passed in both
            // cases.
            if (groupId > 0 && groupId < 100)
            {
                sql += " WHERE GroupID=? ORDER BY SORTBY";
            }

            var tests = DSDatabase.RunQuery<Test>(sql, new object[] { groupId });
            if (Setting.Is5X5Family)
            {
                // When Is5X5Family is true, tests whose names start with "OLD" move to the end.
                // OrderBy is stable, so the other tests keep their relative order.
                tests = tests.OrderBy(t => t.Name.StartsWith("OLD")).ToArray();
            }

            return tests;
        }

        public static int GetFirstTestId(int groupId)
        {
            var first = GetListByGroupId(groupId).FirstOrDefault();
            // Returns 0 when the group has no tests.
            return first?.Id ?? 0;
        }
        public static Test GetByAbbreviation(string abbreviation)
        {
            // The abbreviation is trimmed and upper-cased before matching, and a null argument
            // throws.
            abbreviation = abbreviation.Trim().ToUpperInvariant();

            return DSDatabase.RunSingleQuery<Test>(baseSqlQuery + " WHERE TESTABBR=?", new object[] { abbreviation });
        }

        public string ToJson()
        {
            var jb = new CommonLibrary.JsonBuilder();
            jb.WriteObject(jbr =>  jbr.WriteProperty("id", this.Id)
                                      .WriteProperty("name", this.Name)
                                      .WriteProperty("abbreviation", this.Abbreviation)
                                      .WriteProperty("groupId", this.GroupId)
                                      .WriteProperty("questionCount", this.QuestionCount));

            return $"{jb}";
        }

        public static bool ShouldShowTestSelection
        {
            get
            {
                var tests = GetListByGroupId(Setting.GroupId);

                // Selection is hidden when the session selects a test by default. Otherwise it is
                // shown when the app has several groups or the group has more than one test. The
                // test list is queried on every access.
                return !SessionManager.Current.SelectTestByDefault && (Setting.MoreThanOneGroupPerApp || tests.Length > 1);
            }
        }

        public static void ResetMemoization()
        {
            Test.questionCountCache = null;
        }
    }
}
