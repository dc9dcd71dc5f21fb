/*
 * Answers language questions from the LANGUAGELINKED table, where rows sharing a CHAINID are
 * language versions of one question. IsMultiLanguage checks whether the test in the current
 * session has any linked question. When it has none, the lookup methods fall back to the given
 * question id or to English. Records from DSDatabase become Language objects by reading their
 * Language column.
 */
using GroundSchool.Core.Contracts.Services;
using System.Collections.Generic;
using GroundSchool.Core.DataModels;
using SQLite;
using System.Linq;
using System.Text;

namespace GroundSchool.Core.Services
{
    public class LanguageService : ILanguageService
    {
        public bool IsMultiLanguage
        {
            get
            {
                if (!DSDatabase.TableExists("LANGUAGELINKED"))
                {
                    return false;
                }

                // MAX over the left join is NULL when none of the test's questions is linked,
                // giving 0/1 = 0; otherwise it is n/n, for example 57/57 = 1, which is read as
                // true.
                var sql = new StringBuilder()
                    .AppendLine("SELECT IFNULL(MAX(LanguageLinked.QuestionID),0)/ IFNULL(MAX(LanguageLinked.QuestionID), 1) isMultiLangTest")
                    .AppendLine("FROM QuestionsTests LEFT JOIN LanguageLinked ON QuestionsTests.QuestionID = LanguageLinked.QuestionID")
                    .AppendLine("WHERE TestID=?").ToString();
                
                return DSDatabase.GetScalar<bool>(sql,
                                                    new object[] { SessionManager.Current.TestId });
            }

        }

        public IEnumerable<Language> GetLanguagesForQuestionId(int questionId)
        {
            var sql = new StringBuilder()
                        .AppendLine("SELECT LANGUAGE")
                        .AppendLine("FROM LANGUAGELINKED")
                        .AppendLine("WHERE CHAINID IN")
                        .AppendLine("(SELECT CHAINID FROM LANGUAGELINKED WHERE QUESTIONID=?)").ToString();

            // The chain includes the given question itself, so its own language is in the list.
            var records = DSDatabase.RunQuery(sql, questionId);

            
            return records.Select(x => RecordToLanguage(x)).ToArray();
        }
        
        public int GetQuestionIdForCurrentLanguage(int questionId, string languageVariant)
        {
            if (IsMultiLanguage)
            {
                var sql = "SELECT QUESTIONID, LANGUAGE FROM LANGUAGELINKED WHERE CHAINID IN (SELECT CHAINID FROM LANGUAGELINKED WHERE QUESTIONID=?) AND LANGUAGE LIKE ?";

                var changedQuestionId = DSDatabase.GetScalar<int>(sql, questionId, languageVariant);

                // Zero is taken as no match for the language, so the original question is kept.
                if (changedQuestionId != 0)
                {
                    return changedQuestionId;
                }
            }

            return questionId;
        }
        
        public IEnumerable<Language> GetAvailableLanguages()
        {
            const string sql = "SELECT DISTINCT LANGUAGE FROM LANGUAGELINKED";
            var records = DSDatabase.RunQuery(sql);
            return records.Select(x => RecordToLanguage(x)).ToArray();
        }

        public Language GetDefaultLanguage()
        {
            if (!IsMultiLanguage)
            {
                return new Language
                {
                    Name = "ENGLISH"
                };
            }

            // There is no ORDER BY, so the first language is whatever the database returns first.
            return GetAvailableLanguages().FirstOrDefault();
        }

        private Language RecordToLanguage(DSGenericRecord record)
        {
            return new Language
            {
                Name = record["Language"].ToString()
            };
        }
    }
}
