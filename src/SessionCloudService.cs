/*
 * Moves test sessions between the local user database and a cloud API reached through
 * IApiCloudService: list, rename, delete, download all and upload one. Upload copies the user
 * database to a temporary file, cuts it down to the session tables and one session's rows,
 * compresses it and sends it. Download compresses the device database, sends it and receives a
 * compressed database in return, which is unpacked, validated and then copied over the device
 * file. The list, download and upload paths run on a pool thread, start with the API's
 * precondition check and chain steps through Result; download and upload end with Cleanup through
 * OnBoth. All temporary files use fixed names in one folder, so overlapping sync or upload calls
 * share the same files.
 */
using CommonLibrary;
using GroundSchool.Core.Contracts.Services;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CommonLibrary.Exceptions;
using System.Collections.Generic;
using CommonLibrary.FileSystem;
using GroundSchool.Core.Ralrevia;
using CommonLibrary.Compression;
using System.Linq;
using GroundSchool.Core.Database.Validation;
using GroundSchool.Core.ViewModels;

namespace GroundSchool.Core
{
    public class SessionCloudService : ISessionCloudService
    {
        private IApiCloudService apiCloudService;
        /// <summary>
        /// The sync paths are properties, so they reread the temporary root on each access. The
        /// user.gz and GridComCtu.ocx paths are fields computed once, when the instance is
        /// constructed.
        /// </summary>
        private string SyncDbName => Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "sync.db");
        private bool ExistsSyncDb => DSFile.Exists(SyncDbName);
        private string SyncDbZippedName => Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "sync.gz");
        private bool ExistsSyncDbZipped => DSFile.Exists(SyncDbZippedName);
        private string UserDbZippedName = Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "user.gz");
        private bool ExistsUserDbZipped => DSFile.Exists(UserDbZippedName);
        private string UnzippedUserDbName = Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "GridComCtu.ocx");
        private bool ExistsUnzippedUserDb => DSFile.Exists(UnzippedUserDbName);
        /// <summary>
        /// Tables kept in the upload copy. SETTING is kept whole; the others are filtered down to
        /// one session in CreateDbForSession.
        /// </summary>
        private string[] sessionTableNames = new[] { "SESSION", "CHAPTER", "QUESTION", "QUIZ", "SETTING" };
        /// <summary>
        /// Key under which the temporary copy is registered with DSDatabase, so the queries that
        /// strip it use that context.
        /// </summary>
        private string SyncDbContext = "SYNC_TEMP";

        /// <summary>
        /// A null service is rejected at construction, so later calls can use it without checks.
        /// </summary>
        public SessionCloudService(IApiCloudService apiCloudService)
        {
            if (apiCloudService == null)
            {
                throw new ArgumentException(nameof(apiCloudService));
            }

            this.apiCloudService = apiCloudService;
        }

        /// <summary>
        /// Sends the session id and new name as request headers and calls the API without
        /// CheckPreconditions. Any non-OK status becomes a failure whose message is the response
        /// body.
        /// </summary>
        public async Task<Result> RenameAsync(long sessionId, string name)
        {
            var headers = new Dictionary<string, string>
            {
                { "sessionid", sessionId.ToString() },
                { "newname", name }
            };

            var result = await apiCloudService.CallApiAsync(
                CloudAction.Rename,
                response =>
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        // The body is read by blocking on a pool-thread task, because the callback
                        // is synchronous.
                        return Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                    }
                    return Result.Ok("OK");
                },
                headers);

            return result;
        }

        /// <summary>
        /// Same pattern as RenameAsync, with only the session id header.
        /// </summary>
        public async Task<Result> DeleteAsync(long sessionId)
        {
            var headers = new Dictionary<string, string>
            {
                { "sessionid", sessionId.ToString() }
            };

            var result = await apiCloudService.CallApiAsync(
                CloudAction.Delete,
                response =>
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        return Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                    }
                    return Result.Ok("OK");
                },
                headers);

            return result;
        }

        /// <summary>
        /// Gets Test Sessions from cloud
        /// </summary>
        public async Task<Result<SessionViewModel[]>> GetListAsync()
        {
            // Precondition check, then the list request. No temporary files are made here, so no
            // Cleanup runs.
            var sessions = await Task.Run(() => apiCloudService.CheckPreconditions().OnSuccess(() => GetSessionsList()));
            return sessions;
        }

        /// <summary>
        /// Sync all sessions from cloud and add to local db
        /// </summary>
        public async Task<Result> GetAllSessionsAsync()
        {
            // Cleanup is attached with OnBoth after the sync step, so it sits at the end of the
            // chain whatever the earlier steps returned.
            var result = await Task.Run(() =>
                                      apiCloudService.CheckPreconditions()
                                      .OnSuccess(() => GetAllSessionsFromCloud())
                                      .OnBoth(() => Cleanup())
                                      );

            return result;
        }

        /// <summary>
        /// Upload specified session to cloud
        /// </summary>
        public async Task<Result> UploadSessionAsync(long sessionId)
        {
            // Same shape as GetAllSessionsAsync, with the upload as the main step.
            var result = await Task.Run(() =>
                                      apiCloudService.CheckPreconditions()
                                      .OnSuccess(() => UploadSessionToCloud(sessionId))
                                      .OnBoth(() => Cleanup())
                                      );

            return result;
        }

        #region Private methods
        /// <summary>
        /// Get all sessions from cloud, keeping device's user settings
        /// </summary>
        private Result GetAllSessionsFromCloud()
        {
            // Steps in order: compress the device database to user.gz and check that file exists;
            // upload it and receive the sync.gz path; unzip that into the GridComCtu.ocx path;
            // validate; then copy over the device file. Validation sits before the copy so the
            // device file is replaced only after the downloaded database has passed it.
            var deviceUserDbFile = DataManager.UserDbName;

            var result = Compression.ZipFile(deviceUserDbFile, UserDbZippedName)
                                                .Ensure(() => ExistsUserDbZipped, RalreviaHelper.TextConstants.CLOUD_SYNC_ERROR)
                                                .OnSuccess(() => GetUserDbWithCloudSessions(UserDbZippedName))
                                                .OnSuccess(syncDbZippedName => Compression.UnzipFile(syncDbZippedName, UnzippedUserDbName))
                                                .OnSuccess(() => UserDbValidator.Validate(UnzippedUserDbName))
                                                .OnSuccess(() =>
                                                         {
                                                             // The overwrite flag is true, so the existing device
                                                             // database is replaced.
                                                             DSFile.Copy(UnzippedUserDbName, deviceUserDbFile, default(SafeStorageFolder), true);
                                                         });

            return result;
        }

        /// <summary>
        /// Copy specified session and all related info to cloud db
        /// </summary>
        private Result UploadSessionToCloud(long sessionId) => Compression.ZipFile(CreateDbForSession(sessionId), SyncDbZippedName)
                                            .Ensure(() => ExistsSyncDbZipped, RalreviaHelper.TextConstants.CLOUD_SYNC_ERROR)
                                            .OnSuccess(() => UploadSession(SyncDbZippedName));

        /// <summary>
        /// Cleanup of temporary sync files
        /// </summary>
        private void Cleanup()
        {
            // Deletes each of the four temporary files only if it exists. This covers files from
            // both download and upload, whichever ran.
            if (ExistsSyncDb)
            {
                DSFile.Delete(SyncDbName);
            }
            if (ExistsSyncDbZipped)
            {
                DSFile.Delete(SyncDbZippedName);
            }

            if (ExistsUserDbZipped)
            {
                DSFile.Delete(UserDbZippedName);
            }

            if (ExistsUnzippedUserDb)
            {
                DSFile.Delete(UnzippedUserDbName);
            }
        }

        /// <summary>
        /// Copy specified session data into new Sync database
        /// </summary>
        private string CreateDbForSession(long sessionId)
        {
            // The copy overwrites any leftover sync.db. The copy is registered under its own
            // context, and its tables are listed from sqlite_master, skipping SQLite's internal
            // sqlite_sequence.
            DSFile.Copy(DataManager.UserDbName, SyncDbName, default(SafeStorageFolder), true);
            DSDatabase.SetDB(SyncDbName, SyncDbContext, false);
            var userTables = DSDatabase.Context[SyncDbContext].RunQuery("SELECT tbl_name FROM sqlite_master WHERE type='table' AND tbl_name<>'sqlite_sequence'");

            foreach (var tableRec in userTables)
            {
                // Names are upper-cased before matching the upper-case list, so a table stored as
                // "quiz" is kept; any table not in the list is dropped.
                var tableName = tableRec["tbl_name"].ToString().ToUpperInvariant();
                if (!sessionTableNames.Contains(tableName))
                {
                    DSDatabase.Context[SyncDbContext].ExecuteNonQuery("DROP TABLE " + tableName);
                }
            }

            foreach (var table in sessionTableNames)
            {
                // SETTING has no per-session filter, so all its rows travel with the upload.
                if (table == "SETTING")
                {
                    continue;
                }
                // SESSION is keyed by ID and the other tables by SESSIONID. For sessionId 7 this
                // runs "DELETE FROM QUIZ WHERE SESSIONID<>?" with 7, leaving only session 7's
                // rows.
                var sessionField = table == "SESSION" ? "ID" : "SESSIONID";
                DSDatabase.Context[SyncDbContext].ExecuteNonQuery("DELETE FROM " + table + $" WHERE {sessionField}<>?", sessionId);
            }

            // VACUUM rebuilds the file so space freed by the drops and deletes is released before
            // compression.
            DSDatabase.Context[SyncDbContext].ExecuteNonQuery("VACUUM");

            return SyncDbName;
        }

        /// <summary>
        /// Download db from Cloud
        /// </summary>
        private Result<string> GetUserDbWithCloudSessions(string filePath) => Task.Run(() => GetUserDbWithCloudSessionsAsync(filePath)).Result;

        /// <summary>
        /// Sends the zipped device database with the Sync action. On OK, the response bytes are
        /// written to sync.gz and that path becomes the value for the unzip step. Its synchronous
        /// wrapper blocks on it so it fits the Result chain.
        /// </summary>
        private async Task<Result<string>> GetUserDbWithCloudSessionsAsync(string filePath)
        {
            var result = await apiCloudService.CallApiAsync(filePath, CloudAction.Sync, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                }

                var bytes = Task.Run(async () => await response.Content.ReadAsByteArrayAsync()).Result;
                DSFile.WriteAllBytes(SyncDbZippedName, bytes);
                return Result.Ok(SyncDbZippedName);
            });

            return result;
        }

        /// <summary>
        /// Upload session file to cloud
        /// </summary>
        private Result UploadSession(string filePath) => Task.Run(() => UploadSessionAsync(filePath)).Result;

        /// <summary>
        /// Sends the zipped session database with the CopyToCloud action. The "OK" value only marks
        /// success; the caller uses nothing from it.
        /// </summary>
        private async Task<Result> UploadSessionAsync(string filePath)
        {
            var result = await apiCloudService.CallApiAsync(filePath, CloudAction.CopyToCloud, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                }
                return Result.Ok("OK");
            });

            return result;
        }

        /// <summary>
        /// Get user's session list from cloud
        /// </summary>
        private Result<SessionViewModel[]> GetSessionsList() => Task.Run(() => GetSessionsListAsync()).Result;

        /// <summary>
        /// Requests the List action with no headers. On OK, the body is passed to
        /// SessionViewModel.FromJson; on failure, the body text becomes the error of the
        /// array-typed Result.
        /// </summary>
        private async Task<Result<SessionViewModel[]>> GetSessionsListAsync()
        {
            var syncResult = await apiCloudService.CallApiAsync(
                CloudAction.List,
                response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return Result.Ok(Task.Run(async () => await response.Content.ReadAsStringAsync()).Result);
                    }
                    return Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                },
                null);

            // The string-typed failure is rewrapped, because the caller expects a Result of
            // SessionViewModel[].
            if (syncResult.IsFailure)
            {
                return Result.Fail<SessionViewModel[]>(syncResult.Error);
            }

            var sessions = SessionViewModel.FromJson(syncResult.Value);

            return Result.Ok<SessionViewModel[]>(sessions);
        }
        #endregion
    }
}
