namespace GroundSchool.Core.Contracts.Services
{
    using CommonLibrary.Exceptions;
    using GroundSchool.Core.DataModels.UserDatabase;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    ///   Executes CALLs to the Cloud api server
    /// </summary>
    public interface IApiCloudService
    {
        /// <summary>
        ///   Executes CALLs to the Cloud api server
        /// </summary>
        Task<Result<string>> CallApiAsync(
            string filePath, CloudAction action,
            Func<HttpResponseMessage, Result<string>> mapResponse);

        /// <summary>
        ///   Supports only CloudActions without filePath 
        /// </summary>
        Task<Result<string>> CallApiAsync(
            CloudAction action, Func<HttpResponseMessage, Result<string>> responseHandler,
            Dictionary<string, string> parameters = null);

        /// <summary>
        /// Synchronous, unlike both CallApiAsync overloads. It reports through a Result that
        /// callers test rather than an exception.
        /// </summary>
        Result CheckPreconditions();
    }
}
