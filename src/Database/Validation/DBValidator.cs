/*
 * Checks that a database file is usable before it is relied on. In order, it checks that the file
 * exists, opens it under the VALIDATOR context, runs count(*) on each required table and, if
 * asked, compares the file size. The first failing check returns Result.Fail with a message, and
 * only a file that passes all of them gets Result.Ok. Subclasses supply the table list.
 */
using CommonLibrary.Exceptions;
using CommonLibrary.FileSystem;
using System;
using System.Collections.Generic;

namespace GroundSchool.Core.Database.Validation
{
    public class DBValidator
    {
        protected string fileFullPath;
        protected IEnumerable<string> tablesToBePresent;

        protected DBValidator(string fileFullPath, IEnumerable<string> tablesToBePresent)
        {
            this.fileFullPath = fileFullPath;
            this.tablesToBePresent = tablesToBePresent;
        }

        /// <summary>
        /// A null table list skips the table checks, and a null dbSize skips the size check.
        /// </summary>
        protected Result Validate(long? dbSize = null)
        {
            if (!DSFile.Exists(fileFullPath))
            {
                return Result.Fail("Database file doesn't exist");
            }

            try
            {
                // Opening failures become a failed result instead of an exception.
                DSDatabase.SetDB(fileFullPath, "VALIDATOR", false);
            }
            catch (Exception e)
            {
                return Result.Fail($"Failed opening database file: {e.Message}");
            }
            if (tablesToBePresent != null)
            {
                foreach (var tableName in tablesToBePresent)
                {
                    // Null or blank names in the list are skipped.
                    if (!string.IsNullOrWhiteSpace(tableName))
                    {
                        try
                        {
                            // Table names are appended to the SQL unquoted, so they must be plain
                            // identifiers.
                            var result = DSDatabase.Context["VALIDATOR"].RunQuery("SELECT count(*) FROM " + tableName);
                            if (result == null)
                            {
                                return Result.Fail("Failed counting records in table " + tableName);
                            }
                        }
                        catch (Exception e)
                        {
                            return Result.Fail($"Failed accessing table {tableName}: {e.Message}");
                        }
                    }
                }
            }
            if (dbSize != null)
            {
                long downloadedDbSize = 0;
                try
                {
                    downloadedDbSize = DSFile.GetFileSize(fileFullPath);
                }
                catch
                {
                    return Result.Fail("Failed accessing update database.");
                }

                // The size must match to the byte: an expected 1024 against an actual 1023 fails.
                if (dbSize.Value != downloadedDbSize)
                {
                    return Result.Fail("Update database is not valid.");
                }
            }
            return Result.Ok();
        }
    }
}
