/*
 * Lists the references linked to a question through the QUESTIONSREFERENCES table, each with its
 * id and its text as Name.
 */
using System;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core.DataModels
{
    public class Reference
    {
        private const string baseSqlQuery = "SELECT REFS.REFID as Id, REFS.REFTEXT as Name FROM REFS";

        public int Id { get; set; }
        public string Name { get; set; }

        public static Reference[] GetListByQuestionId(int id)
        {
            // The inner JOIN keeps only references that have a link row for the given question id.
            return DSDatabase.RunQuery<Reference>(baseSqlQuery + Environment.NewLine +
                                                  "JOIN QUESTIONSREFERENCES QR ON QR.REFID = REFS.REFID " + Environment.NewLine +
                                                  "WHERE QR.QUESTIONID=?", new object[] { id });
        }
    }
}
