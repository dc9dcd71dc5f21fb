/*
 * Declares cloud-side session operations keyed by session id: listing, fetching all, uploading,
 * renaming and deleting, each returning a task of Result.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using CommonLibrary.Exceptions;
    using System.Threading.Tasks;
    using ViewModels;
    public interface ISessionCloudService
    {
        Task<Result<SessionViewModel[]>> GetListAsync();
        Task<Result> GetAllSessionsAsync();
        Task<Result> UploadSessionAsync(long sessionId);
        Task<Result> RenameAsync(long sessionId, string name);
        Task<Result> DeleteAsync(long sessionId);
    }
}
