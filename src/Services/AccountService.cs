/*
 * Checks account input locally and reaches the cloud API through IApiCloudService to delete the
 * account or fetch user info. Each cloud call passes a handler that reads the response body as
 * text. A non-OK status becomes a failed Result carrying that text, and OK becomes a success
 * holding it. IsAccountValidAsync then parses that text as JSON into a User.
 */
using CommonLibrary.Exceptions;
using CommonLibrary.Extensions;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels.UserDatabase;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace GroundSchool.Core.Services
{
    public class AccountService : IAccountService
    {
        private IApiCloudService apiCloudService;

        public AccountService(IApiCloudService apiCloudService)
        {
            if (apiCloudService == null)
            {
                throw new ArgumentException("apiCloudService");
            }
            this.apiCloudService = apiCloudService;
        }

        public async Task<Result> DeleteAccountAsync()
        {
            var result = await apiCloudService.CallApiAsync(CloudAction.DeleteUserData, (response) =>
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    // The handler delegate is synchronous, so the body read is run on the thread
                    // pool and waited on with .Result before the Result is built.
                    return Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                }
                return Result.Ok<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
            }, null);

            // On success the body text is dropped; only the error text from a failure is passed
            // on.
            if (result.IsFailure)
            {
                return Result.Fail(result.Error);
            }

            return Result.Ok();
        }

        public async Task<Result<User>> IsAccountValidAsync()
        {
            var checkUserInfoResult = await apiCloudService.CallApiAsync(CloudAction.CheckUserInfo, (response) =>
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return Result.Fail<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
                }
                return Result.Ok<string>(Task.Run(async () => await response?.Content?.ReadAsStringAsync()).Result);
            });

            if (checkUserInfoResult.IsFailure)
            {
                return Result.Fail<User>(checkUserInfoResult.Error);
            }

            // The OK body is expected to be a JSON User object; text that deserializes to null
            // gets the generic failure message below.
            var model = Newtonsoft.Json.JsonConvert.DeserializeObject<User>(checkUserInfoResult.Value);

            if (model == null)
            {
                return Result.Fail<User>(@"Unable to check user info.");
            }

            return Result.Ok(model);
        }

        public Result IsValidCredentials(string email, string password)
        {
            // Both checks run before combining, so missing email and missing password can be
            // reported together.
            return Result.Combine(this.IsValidEmail(email), this.IsValidPassword(password));
        }
        public Result IsValidEmail(string email)
        {
            List<string> errorMessages = new List<string>();
            // A null or blank email counts as missing and skips the format check, so at most one
            // message is added here.
            if (String.IsNullOrWhiteSpace(email))
            {
                errorMessages.Add("Missing email address");
            }
            else if (!email.IsValidEmail())
            {
                errorMessages.Add("Invalid email format");
            }

            if (errorMessages.Count > 0)
            {
                return Result.Fail(String.Join(Environment.NewLine, errorMessages.ToArray()));
            }
            return Result.Ok();
        }

        /// <summary>
        /// Only presence is checked; any password with a non-blank character passes.
        /// </summary>
        public Result IsValidPassword(string password)
        {
            if (!String.IsNullOrWhiteSpace(password))
            {
                return Result.Ok();
            }

            return Result.Fail("Missing password");
        }
    }
}
