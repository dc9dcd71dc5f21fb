/*
 * Uploads a trimmed copy of the user database to the cloud as saved settings. SendSettingsAsync
 * runs on a worker thread and first calls the API preconditions. Only if they pass does it build
 * the copy, gzip it and post it through the file overload of CallApiAsync with
 * CloudAction.SaveSettings. Cleanup then deletes the temporary files through OnBoth. The copy
 * lives at setting.db in the temporary root folder and is registered under the "SETTING" database
 * context for trimming.
 */
using CommonLibrary.Extensions;
using CommonLibrary.FileSystem;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using System;
using System.IO;
using System.Threading.Tasks;

namespace GroundSchool.Core.Services
{
    public class SettingCloudService : ISettingCloudService
    {
        private IApiCloudService apiCloudService;
        private CommonLibrary.Network.Reachability reachability;

        /// <summary>
        /// Both working files have fixed names in the temporary root folder, so every send reuses
        /// and overwrites the same paths.
        /// </summary>
        private string SettingDbName
        {
            get
            {
                return Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "setting.db");
            }
        }

        private bool ExistsSettingDb
        {
            get
            {
                return CommonLibrary.FileSystem.DSFile.Exists(this.SettingDbName);
            }
        }

        private string SettingDbZippedName
        {
            get
            {
                return Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "setting.gz");
            }
        }

        private bool ExistsSettingDbZipped
        {
            get
            {
                return CommonLibrary.FileSystem.DSFile.Exists(this.SettingDbZippedName);
            }
        }

        /// <summary>
        /// Context key for the copied database; every trimming query goes through
        /// DSDatabase.Context with this key so it runs against the copy, not the user database.
        /// </summary>
        private string SettingDbContext = "SETTING";

        public SettingCloudService(IApiCloudService apiCloudService, CommonLibrary.Network.Reachability reachability)
        {
            if (apiCloudService == null)
            {
                throw new ArgumentException("apiCloudService");
            }
            if (reachability == null)
            {
                throw new ArgumentException("reachability");
            }

            this.apiCloudService = apiCloudService;
            this.reachability = reachability;
        }

        public async Task<CommonLibrary.Exceptions.Result> SendSettingsAsync()
        {
            return await Task.Run(() =>
            {
                return apiCloudService.CheckPreconditions()
                                                          .OnSuccess(() => SendSettingDb())
                                                          .OnBoth(() => Cleanup());
            });
        }

        private CommonLibrary.Exceptions.Result SendSettingDb()
        {
            // Blocks until the upload finishes; this already runs inside SendSettingsAsync's
            // Task.Run, so the caller's thread is not held. On OK the body is not read and the
            // value is just "OK".
            var result = Task.Run(async () =>
            {
                // CreateDbForSetting returns the path of the prepared copy; it is compressed to
                // setting.gz and only the compressed file is uploaded.
                CommonLibrary.Compression.Compression.ZipFile(this.CreateDbForSetting(), this.SettingDbZippedName);
                return await this.apiCloudService.CallApiAsync(this.SettingDbZippedName, CloudAction.SaveSettings, (response) =>
                {
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        return CommonLibrary.Exceptions.Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                    }
                    else
                    {
                        return CommonLibrary.Exceptions.Result.Ok<string>("OK");
                    }
                });
            }).Result;

            return result;
        }

        private string CreateDbForSetting()
        {
            // The final true overwrites a setting.db left from an earlier run.
            CommonLibrary.FileSystem.DSFile.Copy(DataManager.UserDbName, this.SettingDbName, CommonLibrary.SafeStorageFolder.TemporaryData, true);
            DSDatabase.SetDB(this.SettingDbName, SettingDbContext, false);

            // sqlite_sequence is excluded because SQLite manages it internally and does not allow
            // it to be dropped.
            var tables = DSDatabase.Context[SettingDbContext].RunQuery("SELECT tbl_name FROM sqlite_master WHERE type='table' AND tbl_name<>'sqlite_sequence'");
            foreach (var table in tables)
            {
                string tableName = table["tbl_name"].ToString().ToUpperInvariant();
                // Names are upper-cased so the match ignores case; every table except these six is
                // dropped from the copy.
                switch (tableName)
                {
                    case "SETTING":
                    case "SESSION":
                    case "CHAPTER":
                    case "FAVORITE":
                    case "MARK":
                    case "STACK":
                        break;

                    default:
                        DSDatabase.Context[SettingDbContext].ExecuteNonQuery("DROP TABLE IF EXISTS " + tableName);
                        break;
                }
            }
            // Only session 0 rows are kept. In MARK, STACK and FAVORITE a row must also belong to
            // the current user: with CurrentUserId 7, a MARK row survives only with SESSIONID 0
            // and APPUSERID 7.
            DSDatabase.Context[SettingDbContext].ExecuteNonQuery("DELETE FROM SESSION WHERE ID<>0");
            DSDatabase.Context[SettingDbContext].ExecuteNonQuery("DELETE FROM CHAPTER WHERE SESSIONID<>0");
            DSDatabase.Context[SettingDbContext].ExecuteNonQuery("DELETE FROM MARK WHERE SESSIONID<>0 OR APPUSERID<>" + UserSetting.CurrentUserId);
            DSDatabase.Context[SettingDbContext].ExecuteNonQuery("DELETE FROM STACK WHERE SESSIONID<>0 OR APPUSERID<>" + UserSetting.CurrentUserId);
            DSDatabase.Context[SettingDbContext].ExecuteNonQuery("DELETE FROM FAVORITE WHERE SESSIONID<>0 OR APPUSERID<>" + UserSetting.CurrentUserId);
            // VACUUM rebuilds the file without the dropped tables and deleted rows, so the copy
            // that gets zipped is smaller.
            DSDatabase.Context[SettingDbContext].ExecuteNonQuery("VACUUM");
            return this.SettingDbName;
        }

        private void Cleanup()
        {
            // Either file can be absent, for example when preconditions failed before anything was
            // created, so each one is checked before deleting.
            if (this.ExistsSettingDb)
            {
                CommonLibrary.FileSystem.DSFile.Delete(this.SettingDbName);
            }

            if (this.ExistsSettingDbZipped)
            {
                CommonLibrary.FileSystem.DSFile.Delete(this.SettingDbZippedName);
            }
        }
    }
}
