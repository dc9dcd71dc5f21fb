/*
 * Handles site-license login, logout and the license console checks. LogInAsync validates the
 * credentials, stores them in UserSetting and fetches the account user, then connects it and
 * resets the default session. It then syncs cloud data and sets the logged-in flag only after
 * every step succeeds. LogOutAsync uploads settings before clearing the stored credentials.
 * CanUseAppAsync and RegisterSeatAsync post the unlock user's email, a device id and the unlock
 * code to the console and read the reply through CheckResponse.
 */
using CommonLibrary.Network;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels.UserDatabase;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using GroundSchool.Core.Unlock;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace GroundSchool.Core.Services
{
    public class SiteLicenseService : ISiteLicenseService
    {
        private IAccountService accountService;
        private ISyncCloudService syncCloudService;
        private ISettingCloudService settingCloudService;
        private IDataService dataService;
        private Reachability reachability;
        /// <summary>
        /// Resolved once, when the service is constructed.
        /// </summary>
        private string baseUrl = DataModels.Setting.ServerUrl("https://vendor.example/sitelicenseconsole/api");

        public SiteLicenseService(IAccountService accountService,
                                  ISyncCloudService syncCloudService,
                                  ISettingCloudService settingCloudService,
                                  IDataService dataService,
                                  Reachability reachability)
        {
            if (accountService == null)
            {
                throw new ArgumentException("accountService");
            }
            if (syncCloudService == null)
            {
                throw new ArgumentException("syncCloudService");
            }
            if (settingCloudService == null)
            {
                throw new ArgumentException("settingCloudService");
            }
            if (dataService == null)
            {
                throw new ArgumentException("dataService");
            }
            if (reachability == null)
            {
                throw new ArgumentException("reachability");
            }

            this.accountService = accountService;
            this.syncCloudService = syncCloudService;
            this.settingCloudService = settingCloudService;
            this.dataService = dataService;
            this.reachability = reachability;
        }

        public bool IsLoggedIn
        {
            get
            {
                return UserSetting.IsSiteLicenseLoggedIn;
            }
        }

        public async Task<CommonLibrary.Exceptions.Result> LogInAsync(string email, string password)
        {
            var result = this.accountService.IsValidCredentials(email, password);
            if (result.IsFailure)
            {
                return result;
            }

            // Credentials must be stored before IsAccountValidAsync, because ApiCloudService
            // builds its request URL from UserSetting.Email and UserSetting.Password.
            UserSetting.UnlockEmail = this.GetUserEmail();
            UserSetting.Email = email;
            UserSetting.Password = password;

            var accountValidity = await this.accountService.IsAccountValidAsync();
            // An early return leaves the new email and password stored while IsSiteLicenseLoggedIn
            // keeps its previous value.
            if (accountValidity.IsFailure)
            {
                return accountValidity;
            }

            // The user is connected and the default session reset before syncing;
            // SyncUserDataAsync then loads the default session again after fetching.
            accountValidity.Value.Connect();
            SessionManager.ResetDefault();

            var syncResult = await this.syncCloudService.SyncUserDataAsync();
            if (syncResult.IsFailure)
            {
                return syncResult;
            }

            // Set only after validation, account lookup and sync have all succeeded.
            UserSetting.IsSiteLicenseLoggedIn = true;
            return CommonLibrary.Exceptions.Result.Ok();
        }

        public async Task LogOutAsync()
        {
            SessionManager.ClearAutosave();
            // Sent while credentials are still stored, since the upload's preconditions and URL
            // need them; the send's Result is ignored and the state below is cleared either way.
            await settingCloudService.SendSettingsAsync();
            UserSetting.Email = string.Empty;
            UserSetting.Password = string.Empty;
            UserSetting.CurrentUserId = 0;
            UserSetting.StudyStatusResultsLoaded = false;
            UserSetting.IsSiteLicenseLoggedIn = false;
        }

        public async Task<CommonLibrary.Exceptions.Result> CanUseAppAsync()
        {
            // The same host probe as ApiCloudService, but with the site-license message.
            if (!this.reachability.IsHostReachable(DataModels.Setting.ServerUrl("http://www.examprep.example/")))
            {
                return CommonLibrary.Exceptions.Result.Fail(TextConstants.SITE_LICENSE_VERSION_REQUIRE_INTERNET);
            }

            string url = baseUrl + "/canuseapp";
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("email", this.GetUserEmail()),
                new KeyValuePair<string, string>("deviceId", this.GetDeviceId()),
                new KeyValuePair<string, string>("unlockCode", this.GetSiteLicenseUnlockCode()),
            });

            var result = await this.dataService.PostAsync(url, content);

            // validateResponse makes a 200 count only when its body decrypts to this install's
            // unlock code.
            return this.CheckResponse(result, validateResponse: true);
        }

        public async Task<CommonLibrary.Exceptions.Result> RegisterSeatAsync()
        {
            if (!this.reachability.IsHostReachable(DataModels.Setting.ServerUrl("http://www.examprep.example/")))
            {
                return CommonLibrary.Exceptions.Result.Fail(TextConstants.SITE_LICENSE_VERSION_REQUIRE_INTERNET);
            }

            string url = baseUrl + "/seats/register";
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("email", this.GetUserEmail()),
                new KeyValuePair<string, string>("deviceId", this.GetDeviceId()),
                new KeyValuePair<string, string>("deviceName", this.GetDeviceName()),
                new KeyValuePair<string, string>("unlockCode", this.GetSiteLicenseUnlockCode()),
            });

            var result = await this.dataService.PostAsync(url, content);

            // Any 200 counts as success here; the body is not read.
            return this.CheckResponse(result);
        }

        private CommonLibrary.Exceptions.Result CheckResponse(CommonLibrary.Exceptions.Result<HttpResponseMessage> responseResult, bool validateResponse = false)
        {
            // A failure from the data service, such as a transport error, is returned unchanged.
            if (responseResult.IsFailure)
            {
                return responseResult;
            }

            if (responseResult.Value.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (validateResponse)
                {
                    var contentResult = Task.Run(() => responseResult.Value.Content.ReadAsStringAsync()).Result;
                    // Example: a 200 body that decrypts to the same unlock code gives Ok; any
                    // other text gives DEVICE_VALIDATION_FAILED.
                    if (CommonLibrary.EncryptorDecryptor.DSEncryptorDecryptor.Decrypt(contentResult, true) == this.GetSiteLicenseUnlockCode())
                    {
                        return CommonLibrary.Exceptions.Result.Ok();
                    }
                    return CommonLibrary.Exceptions.Result.Fail(TextConstants.DEVICE_VALIDATION_FAILED);
                }
                else
                {
                    return CommonLibrary.Exceptions.Result.Ok();
                }
            }
            else
            {
                // For a non-200 status the raw body text becomes the error message.
                var contentResult = Task.Run(() => responseResult.Value.Content.ReadAsStringAsync()).Result;
                return CommonLibrary.Exceptions.Result.Fail(contentResult);
            }
        }

        private string GetDeviceId()
        {
            // The id is derived from the machine's MAC address through the DeviceId builder, so it
            // depends on the network adapters present.
            return DeviceId.DeviceIdBuilderExtensions.AddMacAddress(new DeviceId.DeviceIdBuilder()).ToString();
        }

        private string GetDeviceName()
        {
            return Environment.MachineName;
        }

        private string GetUserEmail()
        {
            return UnlockManager.User.Email;
        }

        private string GetSiteLicenseUnlockCode()
        {
            return UnlockManager.Instance.GetSiteLicenseUnlockCode();
        }
    }
}
