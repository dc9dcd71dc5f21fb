/*
 * Applies a downloaded update database to the main database in place. Both files must exist; it
 * then registers them under fixed context names. In the first phase it clears main rows that the
 * update will resupply or that tblDeleted lists: question subtables, LanguageLinked chains and
 * deletions by parsed primary key. In the second phase it creates tables that exist only in the
 * update and copies every update row into main with INSERT OR REPLACE. Progress is reported
 * through the task UI per table or per deleted row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommonLibrary.Extensions;
using CommonLibrary.FileSystem;

using SQLite;

namespace GroundSchool.Core.Network.Update
{
    public class PatchMethod : IDataUpdateMethod
    {
        private readonly string MainDbContext = "MAIN_UPDATE";
        private readonly string UpdateDbContext = "UPDATE";

        ITaskUI updateTaskUI;

        /// <summary>
        /// Built lazily on first read and kept for this instance's lifetime; keys are upper-case
        /// table names and values are primary-key column names.
        /// </summary>
        Dictionary<string, string> primaryKeyForTable;
        Dictionary<string, string> PrimaryKeyForTable
        {
            get
            {
                if (primaryKeyForTable == null)
                {
                    primaryKeyForTable = new Dictionary<string, string>();

                    // Make a list with all tables and primary keys
                    var sqlStatement = "SELECT tbl_name FROM sqlite_master WHERE type='table'";

                    var records = DSDatabase.Context[MainDbContext].RunQuery(sqlStatement);

                    // retrieve primary key for table
                    foreach (var record in records)
                    {
                        var tableName = record["tbl_name"].ToString();
                        var tablePkSelect = "SELECT sql FROM sqlite_master WHERE tbl_name = ? AND type = 'table'";

                        var tableDefinition = DSDatabase.Context[MainDbContext].GetScalar<string>(tablePkSelect, tableName);
                        // Collects single-quoted names from the CREATE statement, e.g. CREATE
                        // TABLE 'Questions' ('QuestionID' INTEGER PRIMARY KEY, ...) yields
                        // 'Questions' and 'QuestionID', so the key is QuestionID.
                        var regex = new Regex("'(.*?)'");
                        var match = regex.Matches(tableDefinition);
                        // A table with fewer than two quoted names gets no entry, and its
                        // tblDeleted rows are then skipped in CleanupDb.
                        if (match != null && match.Count >= 2)
                        {
                            // Primary key is second match, first defines table id for reference
                            tableName = tableName.ToUpperInvariant();
                            primaryKeyForTable[tableName] = match[1].Value.Trim("'".ToCharArray());
                        }
                    }
                }

                return primaryKeyForTable;
            }
        }

        public void UpdateDatabase(UpdateConfig config)
        {
            updateTaskUI = config.UpdateTaskUI;

            // If either file is missing nothing happens and no error is raised.
            if (DSFile.Exists(config.UpdateDbName) && DSFile.Exists(config.MainDbName))
            {
                DSDatabase.SetDB(config.UpdateDbName, UpdateDbContext);
                DSDatabase.SetDB(config.MainDbName, MainDbContext);

                // Cleanup must run before the copy, so that rows removed here are re-inserted from
                // the update and not deleted afterwards.
                CleanupDb();
                UpdateDb();
            }
        }

        void UpdateDb()
        {
            // Runs first, so that the table list read next already includes newly created tables
            // and UpdateTable finds them in main.
            EnsureMainDbHasAllTables();

            // Get all tables for Main Db and insert/update records
            var tables = GetTableNames(MainDbContext);
            var step = 1;
            var count = tables.Count();
            foreach (var tableName in tables)
            {
                UpdateTable(tableName, step++, count);
            }
        }

        private void EnsureMainDbHasAllTables()
        {
            // HashSet uses ordinal comparison here, so a name differing from a main table only in
            // case counts as missing.
            var mainTableNames = GetTableNames(MainDbContext).ToHashSet();

            foreach (var tableName in GetTableNames(UpdateDbContext))
            {
                var notExistsInMain = !mainTableNames.Contains(tableName);
                var isNotDeletedTable = $"{tableName}".ToUpperInvariant() != "TBLDELETED";
                if (notExistsInMain && isNotDeletedTable)
                {
                    var sqlCommand = "SELECT sql FROM sqlite_master WHERE tbl_name = ? AND type = 'table'";

                    var sqlQuery = DSDatabase.Context[UpdateDbContext].GetScalar<string>(sqlCommand, tableName);
                    if (string.IsNullOrWhiteSpace(sqlQuery))
                    {
                        // This returns from the whole method, so missing tables after this one are
                        // not created.
                        return;
                    }

                    // The update's own CREATE statement is run against main, giving the new table
                    // the same schema.
                    DSDatabase.Context[MainDbContext].ExecuteNonQuery(sqlQuery);
                }
            }
        }

        private IEnumerable<string> GetTableNames(string contextName)
        {
            return DSDatabase.Context[contextName]
                                .RunQuery("SELECT tbl_name FROM sqlite_master WHERE type='table'")
                                .Select(x => Convert.ToString(x["tbl_name"]));
        }

        private void UpdateTable(string tableName, int currentStep, int numberOfSteps)
        {
            tableName = tableName.ToUpperInvariant();

            // No need for update of tblDeleted table
            if (tableName == "TBLDELETED")
            {
                return;
            }

            // Fields are in main, but not in Update table
            var columnNames = GetColumnNamesForTable(tableName);

            // Get all records for that table from Update Db
            var sqlQuery = $"SELECT {string.Join(",", columnNames)} FROM {tableName}";
            // Columns come from main's schema, so columns that exist only in the update are
            // dropped, and each main column must exist in the update table for this SELECT to
            // succeed.
            var records = DSDatabase.Context[UpdateDbContext].RunQuery(sqlQuery);

            // Status
            float updateStatus = 0.0f;
            // With zero records this is infinity, but the loop then never runs.
            var progressPerRecord = (float)100.0 / records.Count;

            foreach (var record in records)
            {
                // Make insert sql
                var list = new List<string>();
                var parameters = new List<object>();
                // One placeholder per value, in main's column order; e.g. three columns give
                // VALUES (?,?,?), which matches main's table because there is no column list.
                for (int i = 0; i < record.Count; ++i)
                {
                    var parameter = "?";
                    list.Add(parameter);
                    parameters.Add(record.ElementAt(i).Value);
                }

                // INSERT OR REPLACE overwrites a row whose primary or unique key already exists
                // and inserts any other row.
                var insertSql = $"INSERT OR REPLACE INTO {tableName} VALUES ({string.Join(",", list)})";

                // Write to main
                DSDatabase.Context[MainDbContext].ExecuteNonQuery(insertSql, parameters.ToArray());

                // Update status bar
                updateStatus += progressPerRecord;

                updateTaskUI.SetStatus(TaskStatus.Working,
                              string.Format("Updating tables {0} of {1} ...", currentStep, numberOfSteps), (int)updateStatus);
            }
        }

        void CleanupDb()
        {
            // Subtable cleanup runs before tblDeleted handling.
            CleanupQuestionsSubtables();

            // Handel tblDeleted table
            var recordSet = DSDatabase.Context[UpdateDbContext].RunQuery("SELECT TableName, DelID FROM tblDeleted");

            // Status
            float updateStatus = 0.0f;
            var progressPerStep = (float)100.0 / recordSet.Count;

            foreach (var record in recordSet)
            {
                string tableName = Convert.ToString(record["TableName"]).ToUpperInvariant();
                int delId = Convert.ToInt32(record["DelID"]);

                if (PrimaryKeyForTable.ContainsKey(tableName))
                {
                    // The parsed primary-key column is used as the column name, and DelID is bound
                    // as a parameter.
                    DSDatabase.Context[MainDbContext].ExecuteNonQuery($"DELETE FROM {tableName} WHERE {PrimaryKeyForTable[tableName]}=?", delId);
                }

                // Update status bar
                updateStatus += progressPerStep;

                updateTaskUI.SetStatus(TaskStatus.Working, "Cleanup ...", (int)updateStatus);
            }
        }

        void CleanupQuestionsSubtables()
        {
            CleanupQuestionsSubtable("QuestionsRefImages");
            CleanupQuestionsSubtable("QuestionsReferences");
            CleanupQuestionsSubtable("QuestionsTests");

            CleanupLanguageLinked();
        }

        /// <summary>
        /// Deletes all main rows for question ids present in the same update table, so the update's
        /// copy becomes the full set; e.g. ids 7 and 9 give DELETE ... WHERE QuestionID IN (7,9).
        /// </summary>
        void CleanupQuestionsSubtable(string tableName)
        {
            var questionIds = GetQuestionIdsForTable(tableName);

            // An empty id list would make IN () invalid SQL, so nothing is run.
            if (questionIds == null || questionIds.Length == 0)
            {
                return;
            }

            var statement = $"DELETE FROM {tableName} WHERE QuestionID IN ({string.Join(",", questionIds)})";

            DSDatabase.Context[MainDbContext].ExecuteNonQuery(statement);
        }

        void CleanupLanguageLinked()
        {
            if (DSDatabase.Context[UpdateDbContext].TableExists("LanguageLinked"))
            {
                var questionIds = GetQuestionIdsForTable("LanguageLinked");

                if (questionIds == null || questionIds.Length == 0)
                {
                    return;
                }

                // ChainIDs are looked up through main's Questions table as it stands before the
                // row copy.
                var deleteStatement = $"DELETE FROM LanguageLinked WHERE ChainID IN (SELECT ChainID FROM Questions WHERE QuestionID IN ({string.Join(", ", questionIds)}))";

                DSDatabase.Context[MainDbContext].ExecuteNonQuery(deleteStatement);
            }
        }

        int[] GetQuestionIdsForTable(string tableName)
        {
            var selectStatement = $"SELECT QuestionID FROM {tableName}";

            var query = DSDatabase.Context[UpdateDbContext]
                                  .RunQuery(selectStatement)
                                  .Select(x => Convert.ToInt32(x["QuestionID"]))
                                  .ToArray();

            return query;
        }

        IEnumerable<string> GetColumnNamesForTable(string tableName)
        {
            return DSDatabase.Context[MainDbContext]
                                 .RunQuery($"PRAGMA TABLE_INFO('{tableName}')")
                                 .Select(x => Convert.ToString(x["name"]))
                                 .ToArray();
        }
    }
}
