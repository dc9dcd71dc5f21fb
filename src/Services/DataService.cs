/*
 * Wraps HTTP GET and POST in a Result so transport errors come back as values rather than
 * exceptions. Each call builds its own HttpClient that asks for JSON, sends the request and
 * returns Ok with the response. An exception while sending becomes Fail carrying only the
 * exception message.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using CommonLibrary.Exceptions;
using GroundSchool.Core.Contracts.Services;
using System.Net.Http.Headers;

namespace GroundSchool.Core.Services
{
    public class DataService : IDataService
    {
        public async Task<Result<HttpResponseMessage>> GetAsync(string url)
        {
            var client = CreateHttpClient();

            try
            {                
                var response = await client.GetAsync(url);
                // Ok means only that a response arrived; an error status code is still returned
                // here, so callers must check it.
                return Result.Ok(response);
            }
            catch (Exception exception)
            {
                return Result.Fail<HttpResponseMessage>(exception.Message);
            }
        }

        public async Task<Result<HttpResponseMessage>> PostAsync(string url, HttpContent content)
        {
            var client = CreateHttpClient();

            try
            {
                var response = await client.PostAsync(url, content);
                return Result.Ok(response);
            }
            catch (Exception exception)
            {
                return Result.Fail<HttpResponseMessage>(exception.Message);
            }
        }

        private HttpClient CreateHttpClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
