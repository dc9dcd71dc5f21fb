/*
 * Reads subject matter codes, which questions reference through their LSCID column, and formats
 * each as "code - description". Single lookups go either through a question or through the code's
 * id. GetCacheByQuestionIds fetches the codes of many questions in one query and keys them by
 * question id. The list and id lookups return only rows flagged ISLSC=1, while the question-based
 * lookups do not apply that flag. ToJson writes the id, the code and the formatted text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core.DataModels
{
    public class SubjectMatterCode : CommonLibrary.IJsonSerializable
    {
        private const string baseSqlQuery = "SELECT ID as Id, CODE as Code, DESCRIPTION as Description FROM SUBJECTMATTERCODES";

        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }

        public string FormattedCodeDescription
        {
            // Trim removes any leading or trailing spaces and hyphens. An empty description
            // therefore leaves just the code, and an empty code leaves just the description. Such
            // characters are also stripped from the outer ends of the code or description
            // themselves.
            get { return $"{Code} - {Description}".Trim(" - ".ToCharArray()); }
        }

        public static SubjectMatterCode GetByQuestionId(int id)
        {
            // LIMIT 1 keeps a single code if the join matches more than one row.
            return DSDatabase.RunSingleQuery<SubjectMatterCode>(baseSqlQuery + Environment.NewLine +
                                                  "JOIN QUESTIONS Q ON Q.LSCID = SUBJECTMATTERCODES.ID " + Environment.NewLine +
                                                  "WHERE Q.QUESTIONID=? LIMIT 1", new object[] { id });
        }

        public static Dictionary<int, SubjectMatterCode> GetCacheByQuestionIds(int[] ids)
        {
            // A null or empty array yields an empty dictionary without querying.
            if (ids == null || ids.Length == 0) { return new Dictionary<int, SubjectMatterCode>(); }

            // Rows are read by column name and mapped by hand, because QuestionId has no matching
            // property to map onto. Duplicate ids are removed before the IN list is built.
            return DSDatabase.RunQuery(
                new System.Text.StringBuilder()
                    .AppendLine("SELECT DISTINCT ID as Id, CODE as Code, DESCRIPTION as Description, Q.QuestionId AS QuestionId")
                    .AppendLine("FROM SUBJECTMATTERCODES")
                    .AppendLine("JOIN QUESTIONS Q ON Q.LSCID = SUBJECTMATTERCODES.ID")
                    .AppendLine("WHERE Q.QUESTIONID IN (" + string.Join(",", ids.Select(id => id.ToString()).Distinct().ToArray()) + ")")
                    .ToString())
                .ToDictionary(x => Convert.ToInt32(x["QuestionId"]),
                              y => new SubjectMatterCode { Id = Convert.ToInt32(y["Id"]),
                                                            Code = Convert.ToString(y["Code"]),
                                                            Description = Convert.ToString(y["Description"]) });
        }

        public static SubjectMatterCode[] GetAvailableList()
        {
            // Only codes with ISLSC=1 are returned, unlike the question-based lookups above.
            return DSDatabase.RunQuery<SubjectMatterCode>("SELECT ID as Id, CODE as Code, DESCRIPTION as Description FROM SUBJECTMATTERCODES WHERE ISLSC=1", new object[] { });
        }

        public static SubjectMatterCode[] GetListByNames(string[] names)
        {
            // names must not be null; an empty array returns an empty array without querying.
            if (names.Length == 0) { return new SubjectMatterCode[] { }; }
            var ors = new System.Text.StringBuilder();
            var first = true;
            foreach (var n in names)
            {
                if (first) { first = false; }
                else { ors.Append(" OR "); }
                // Each name adds one "CODE LIKE ?" joined with OR, so each name binds to its own
                // placeholder in order. For example, names {"A1","B2"} build (CODE LIKE ? OR CODE
                // LIKE ?). Names are matched as LIKE patterns.
                ors.Append("CODE LIKE ?");
            }

            // The OR group is wrapped in parentheses so that AND ISLSC=1 applies to every
            // alternative.
            return DSDatabase.RunQuery<SubjectMatterCode>(baseSqlQuery + Environment.NewLine +
                                                  "WHERE" + Environment.NewLine +
                                                  "(" + ors.ToString() + ")" + Environment.NewLine +
                                                  "AND ISLSC=1", names.Cast<object>().ToArray());
        }
        public static SubjectMatterCode GetById(int pId)
        {
            return DSDatabase.RunSingleQuery<SubjectMatterCode>("SELECT ID as Id, CODE as Code, DESCRIPTION as Description FROM SUBJECTMATTERCODES WHERE ISLSC=1 AND ID=?", new object[] { pId });
        }

        public string ToJson()
        {
            var jb = new CommonLibrary.JsonBuilder();
            jb.WriteObject(jbr => jbr
                                  .WriteProperty("id", this.Id)
                                  .WriteProperty("code", this.Code)
                                  .WriteProperty("formattedName", this.FormattedCodeDescription));
            return $"{jb}";
        }
        
    }
}
