/*
 * Declares a single asynchronous upload of settings, reporting success or failure through a
 * Result.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using CommonLibrary.Exceptions;
    using System.Net.Http;
    using System.Threading.Tasks;

    public interface ISettingCloudService
    {
        Task<Result> SendSettingsAsync();
    }
}
