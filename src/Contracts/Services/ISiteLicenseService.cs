namespace GroundSchool.Core.Contracts.Services
{
    using CommonLibrary.Exceptions;
    using System.Linq;
    using System.Threading.Tasks;

    public interface ISiteLicenseService
    {
        /// <summary>
        /// Synchronous read of login state, separate from the async calls below.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Failures come back in Result; LogOutAsync returns no Result.
        /// </summary>
        Task<Result> LogInAsync(string email, string password);

        /// <summary>
        /// Log out from server account and returns this computer name to the pool of available names.
        /// </summary>
        Task LogOutAsync();

        /// <summary>
        /// Check allowed dates and additional requests to the server account.
        /// Identify concurency limits.
        /// </summary>
        Task<Result> CanUseAppAsync();

        /// <summary>
        /// Registers concurenct seat (name) for the current user (email).
        /// </summary>
        Task<Result> RegisterSeatAsync();
    }
}
