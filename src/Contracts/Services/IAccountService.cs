/*
 * Declares account checks. Email and password inputs are validated synchronously and each returns
 * a Result. Account verification and deletion are asynchronous, and verification yields the User
 * when it succeeds.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using CommonLibrary.Exceptions;
    using GroundSchool.Core.DataModels.UserDatabase;
    using System.Net.Http;
    using System.Threading.Tasks;

    public interface IAccountService
    {
        Result IsValidCredentials(string email, string password);
        Result IsValidEmail(string email);
        Result IsValidPassword(string password);
        Task<Result<User>> IsAccountValidAsync();
        Task<Result> DeleteAccountAsync();
    }
}
