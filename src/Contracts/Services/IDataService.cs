/*
 * Declares HTTP GET and POST by URL, each returning the response message wrapped in a Result.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using System.Net.Http;
    using System.Threading.Tasks;
    using CommonLibrary.Exceptions;

    public interface IDataService
    {
        Task<Result<HttpResponseMessage>> GetAsync(string url);
        Task<Result<HttpResponseMessage>> PostAsync(string url, HttpContent content);
    }
}
