/*
 * Fetches all of the user's sessions from the cloud and, on success, reloads the default session
 * and records the sync time.
 */
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using System;
using System.Threading.Tasks;

namespace GroundSchool.Core.Services
{
    public class SyncCloudService : ISyncCloudService
    {
        private ISessionCloudService sessionCloudService;

        public SyncCloudService(ISessionCloudService sessionCloudService)
        {
            if (sessionCloudService == null)
            {
                throw new ArgumentException("sessionCloudService");
            }

            this.sessionCloudService = sessionCloudService;
        }

        public async Task<CommonLibrary.Exceptions.Result> SyncUserDataAsync()
        {
            // On failure nothing local changes, and LastSyncDate keeps its earlier value.
            var getAllSessionsResult = await this.sessionCloudService.GetAllSessionsAsync();
            if (getAllSessionsResult.IsFailure)
            {
                return getAllSessionsResult;
            }

            SessionManager.LoadDefault();
            // Local time, stamped only after the fetch and reload have finished.
            UserSetting.LastSyncDate = DateTime.Now;
            return getAllSessionsResult;
        }
    }
}
