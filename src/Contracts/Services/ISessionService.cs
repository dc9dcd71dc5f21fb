/*
 * Declares session handling across local and cloud storage: listing both, saving and loading,
 * copying either way with the new id returned, renaming, deleting, and telling from an id whether
 * a session is held in the cloud.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using System.Threading.Tasks;
    using CommonLibrary.Exceptions;
    using ViewModels;

    public interface ISessionService
    {
        Task<Result<SessionViewModel[]>> GetCloudListAsync();
        Task<SessionViewModel[]> GetLocalListAsync();
        /// <summary>
        /// Unlike the other calls here, saving returns the id as a plain long with no Result
        /// wrapper.
        /// </summary>
        Task<long> SaveAsync(StudySession session);
        Task<Result<StudySession>> LoadAsync(long sessionId);
        Task<Result<long>> CopyToCloudAsync(long sessionId);
        Task<Result<long>> CopyToLocalAsync(long sessionId);
        Task<Result> RenameAsync(long sessionId, string name);
        Task<Result> DeleteAsync(long sessionId);
        bool IsCloudSession(long sessionId);
    }
}
