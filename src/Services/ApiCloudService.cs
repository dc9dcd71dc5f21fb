/*
 * Wraps calls to the cloud sync endpoint. Each call probes host reachability first, then opens a
 * fresh HttpClient set up by InitializeClient and requests a URL built by UrlFromAction. That URL
 * carries the action plus stored user details, encrypted into a single query string. The raw
 * response goes to the caller's handler, which turns it into a Result<string>. One overload POSTs
 * a file from temporary storage as multipart form data; the other sends a GET with optional extra
 * parameters. CheckPreconditions gates uploads on unlock state, site-license credentials and
 * reachability.
 */
using CommonLibrary.Exceptions;
using CommonLibrary.Extensions;
using CommonLibrary.FileSystem;
using CommonLibrary.Network;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using GroundSchool.Core.Unlock;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace GroundSchool.Core.Services
{
    public class ApiCloudService : IApiCloudService
    {
        private Reachability reachability;

        public ApiCloudService(Reachability reachability)
        {
            if (reachability == null)
            {
                throw new ArgumentException("reachability");
            }

            this.reachability = reachability;
        }

        public async Task<Result<string>> CallApiAsync(string filePath, CloudAction action, Func<HttpResponseMessage, Result<string>> responseHandler)
        {
            // When the host is unreachable no request is made and the handler is never invoked.
            if (!this.reachability.IsHostReachable(Setting.ServerUrl("http://www.examprep.example/")))
            {
                return Result.Fail<string>(TextConstants.CLOUD_REACHABILITY_MESSAGE);
            }

            try
            {
                using (var client = new HttpClient())
                {
                    this.InitializeClient(client);

                    MultipartFormDataContent form = new MultipartFormDataContent();
                    // The whole file is read from the TemporaryData storage folder; a missing or
                    // unreadable file ends in the catch below.
                    ByteArrayContent content = new ByteArrayContent(DSFile.ReadAllBytes(filePath, CommonLibrary.SafeStorageFolder.TemporaryData));
                    // The part is named "db" and carries only the file's base name, e.g.
                    // "setting.gz" for a full temporary path.
                    content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "db", FileName = System.IO.Path.GetFileName(filePath) };
                    form.Add(content);

                    // The URL is relative ("default.aspx?..."), so it is resolved against the
                    // BaseAddress set in InitializeClient.
                    var response = await client.PostAsync(this.UrlFromAction(action), form);
                    // The handler runs inside the using block, so it must read whatever it needs
                    // from the response before returning.
                    return responseHandler.Invoke(response);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the handler, is reduced to a failed
                // Result holding only its message.
                return Result.Fail<string>(ex.Message);
            }
        }

        public async Task<Result<string>> CallApiAsync(CloudAction action, Func<HttpResponseMessage, Result<string>> responseHandler, Dictionary<string, string> parameters = null)
        {
            if (!this.reachability.IsHostReachable(Setting.ServerUrl("http://www.examprep.example/")))
            {
                return Result.Fail<string>(TextConstants.CLOUD_REACHABILITY_MESSAGE);
            }

            try
            {
                using (var client = new HttpClient())
                {
                    this.InitializeClient(client);

                    // A null parameters dictionary means only the standard action, email, group,
                    // app, password and device pairs are sent.
                    var response = await client.GetAsync(this.UrlFromAction(action, parameters));
                    return responseHandler.Invoke(response);
                }
            }
            catch (Exception ex)
            {
                return Result.Fail<string>(ex.Message);
            }
        }

        public Result CheckPreconditions()
        {
            List<Result> results = new List<Result>();

            // A locked group fails with the demo message. The credential check runs only for an
            // unlocked site-license install, and it requires both a stored email and a stored
            // password.
            if (!UnlockManager.Instance.IsCurrentGroupUnlocked)
            {
                results.Add(Result.Fail(TextConstants.CLOUD_SESSION_DEMO_MESSAGE));
            }
            else if (UnlockManager.Instance.IsSiteLicense)
            {
                if (string.IsNullOrWhiteSpace(UserSetting.Email) || string.IsNullOrWhiteSpace(UserSetting.Password))
                {
                    results.Add(Result.Fail(TextConstants.CLOUD_SESSION_USER_CREDENTIALS));
                }
            }

            // Precondition failures are returned without touching the network; reachability is
            // probed only once they all pass.
            if (results.Count > 0)
            {
                return Result.Combine(results);
            }
            else if (!this.reachability.IsHostReachable(Setting.ServerUrl("http://www.examprep.example/")))
            {
                return Result.Fail(TextConstants.CLOUD_REACHABILITY_MESSAGE);
            }
            return Result.Ok();
        }

        #region Helpers

        private void InitializeClient(HttpClient client)
        {
            // The trailing slash matters: by Uri rules a relative "default.aspx?..." replaces the
            // last path segment of a base without one.
            client.BaseAddress = new Uri(Setting.ServerUrl("https://www.vendor.example/script/cloudsync/"));
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
        }

        private string UrlFromAction(CloudAction action, Dictionary<string, string> parameters = null)
        {
            // Example for CloudAction.SaveSettings:
            // "action=savesettings&email=<hex>&groupid=<GroupId>&appid=<VersionId>", then the
            // optional password pair, "&device=win" and any extra pairs.
            StringBuilder parameterBuilder = new StringBuilder()
                                                .Append("action=" + this.GetActionString(action))
                                                .Append("&email=" + Uri.EscapeDataString(this.GetHexUserEmail()))
                                                .Append($"&groupid={Setting.GroupId}")
                                                .Append($"&appid={Setting.VersionId}");

            // The password pair is omitted entirely when no password is stored; the value is
            // hex-encoded before escaping.
            if (!string.IsNullOrWhiteSpace(UserSetting.Password))
            {
                parameterBuilder.Append("&password=" + Uri.EscapeDataString(UserSetting.Password.ToHex()));
            }

            parameterBuilder.Append("&device=win");

            if (parameters != null)
            {
                foreach (var kvPair in parameters)
                {
                    // Only values are escaped; keys are appended as given.
                    parameterBuilder.Append("&" + kvPair.Key + "=" + Uri.EscapeDataString(kvPair.Value));
                }
            }

            // The whole parameter string is encrypted as one value and escaped, so the request
            // carries a single opaque query after default.aspx?.
            return $"default.aspx?{Uri.EscapeDataString(CommonLibrary.EncryptorDecryptor.DSEncryptorDecryptor.Encrypt(parameterBuilder.ToString()))}";
        }

        private string GetHexUserEmail()
        {
            string email = UserSetting.Email;

            // Falls back to the unlocked user's email when no email is stored in UserSetting.
            if (string.IsNullOrWhiteSpace(email))
            {
                email = UnlockManager.User.Email;
            }
            return email.ToHex();
        }

        private string GetActionString(CloudAction action)
        {
            // Example: CloudAction.DeleteUserData becomes "deleteuserdata".
            return action.ToString().ToLowerInvariant();
        }
        #endregion
    }
}
