/*
 * Manages study sessions across local storage and a cloud service. A session counts as cloud when
 * it is missing locally or flagged Synchronized. Rename and delete act on the cloud first and
 * touch local storage only after that succeeds. Loading reads local storage first and falls back
 * to a cloud download that fills local storage, then reads it again. Copies are always saved under
 * a freshly generated id, and the source session is left in place.
 */
using CommonLibrary.Exceptions;
using GroundSchool.Core.Contracts.Data;
using GroundSchool.Core.Contracts.Services;
using System;
using System.Threading.Tasks;

namespace GroundSchool.Core
{
    public class SessionService : ISessionService
    {
        private ISessionStorage sessionStorage;

        private ISessionCloudService cloudService;

        /// <summary>
        /// Both dependencies are required. A null one throws before anything is stored.
        /// </summary>
        public SessionService(ISessionStorage sessionStorage, ISessionCloudService cloudService)
        {
            if (sessionStorage == null) throw new ArgumentException(nameof(sessionStorage));
            if (cloudService == null) throw new ArgumentException(nameof(cloudService));

            this.sessionStorage = sessionStorage;
            this.cloudService = cloudService;
        }

        /// <summary>
        /// The name is trimmed before comparing and saving, so a null name throws. For a cloud
        /// session, the local copy is renamed only after the cloud rename succeeds, and a cloud
        /// failure is returned with local data unchanged.
        /// </summary>
        public async Task<Result> RenameAsync(long sessionId, string name)
        {
            return await Task.Run(async () =>
            {
                name = name.Trim();

                if (IsCloudSession(sessionId))
                {
                    return (await cloudService.RenameAsync(sessionId, name))
                        .OnSuccess(() => RenameLocal(sessionId, name));
                }
                
                RenameLocal(sessionId, name);
                return Result.Ok();
            });
        }

        /// <summary>
        /// Saves nothing when the session is missing locally or already has this name.
        /// </summary>
        private void RenameLocal(long sessionId, string name)
        {
            StudySession session = sessionStorage.LoadSession(sessionId);
            if (session != null && session.Name != name)
            {
                session.Name = name;
                sessionStorage.SaveSession(session, sessionId);
            }
        }

        /// <summary>
        /// The new id is taken before the source is loaded, so it is used up even if loading fails.
        /// The copy is flagged Synchronized, saved locally and then uploaded by id. If the upload
        /// fails, the local copy is removed so no unsynchronized entry is left marked as cloud.
        /// </summary>
        public async Task<Result<long>> CopyToCloudAsync(long sessionId)
        {
            long newSessionId = DSDatabase.GetUniqueId();
            Result<StudySession> sessionRes = await GetSessionAsync(sessionId);
            if (sessionRes.IsFailure)
            {
                return Result.Fail<long>(sessionRes.Error);
            }

            StudySession session = sessionRes.Value;
            session.Synchronized = true;
            sessionStorage.SaveSession(session, newSessionId);
            Result res = await cloudService.UploadSessionAsync(newSessionId);
            if (res.IsFailure)
            {
                sessionStorage.RemoveSession(newSessionId);
                return Result.Fail<long>(res.Error);
            }

            return Result.Ok<long>(newSessionId);
        }

        /// <summary>
        /// Same load path as LoadAsync, so a cloud session is fetched first. The copy is unflagged
        /// and saved under a new id, which makes IsCloudSession treat it as local.
        /// </summary>
        public async Task<Result<long>> CopyToLocalAsync(long sessionId)
        {
            return (await GetSessionAsync(sessionId))
                 .OnSuccess(session =>
                 {
                     session.Synchronized = false;
                     long newSessionId = DSDatabase.GetUniqueId();
                     sessionStorage.SaveSession(session, newSessionId);
                     return Result.Ok<long>(newSessionId);
                 });
        }

        /// <summary>
        /// A failed cloud delete returns early and keeps the local entry. Otherwise the entry is
        /// removed locally, including for local-only sessions.
        /// </summary>
        public async Task<Result> DeleteAsync(long sessionId)
        {
            return await Task.Run(async () =>
            {
                if (IsCloudSession(sessionId))
                {
                    Result res = await cloudService.DeleteAsync(sessionId);
                    if (res.IsFailure)
                        return res;
                }

                sessionStorage.RemoveSession(sessionId);
                return Result.Ok();
            });
        }

        /// <summary>
        /// If the cloud list fails, the locally held cloud sessions are returned instead, but only
        /// when the current group is unlocked and that list is non-empty. Otherwise the failure is
        /// passed on.
        /// </summary>
        public async Task<Result<ViewModels.SessionViewModel[]>> GetCloudListAsync()
        {
            Result<ViewModels.SessionViewModel[]> sessions = await cloudService.GetListAsync();
            if (sessions.IsFailure)
            {
                if (Unlock.UnlockManager.Instance.IsCurrentGroupUnlocked)
                {
                    var local = sessionStorage.GetCloudSessionsList();
                    if (local != null && local.Length > 0)
                    {
                        return Result.Ok(local);
                    }
                }
            }
            return sessions;
        }

        public async Task<ViewModels.SessionViewModel[]> GetLocalListAsync()
        {
            return await Task.Run(() => sessionStorage.GetLocalSessionsList());
        }

        public async Task<Result<StudySession>> LoadAsync(long sessionId)
        {
            return await GetSessionAsync(sessionId);
        }

        /// <summary>
        /// Always stores a new entry under a fresh id, never replacing an existing one. The caller
        /// keeps the returned id.
        /// </summary>
        public async Task<long> SaveAsync(StudySession session)
        {
            return await Task.Run(() =>
            {
                long id = DSDatabase.GetUniqueId();
                sessionStorage.SaveSession(session, id);
                return id;
            });
        }

        /// <summary>
        /// An id with no local record is treated as cloud. This routes unknown ids to the cloud
        /// service in RenameAsync and DeleteAsync.
        /// </summary>
        public bool IsCloudSession(long sessionId)
        {
            StudySession session = sessionStorage.LoadSession(sessionId);
            return session == null || session.Synchronized;
        }

        /// <summary>
        /// A session found locally is used as is. A missing one triggers the cloud fallback. In
        /// either case, a session with a null or empty question list is returned as a failure.
        /// </summary>
        private async Task<Result<StudySession>> GetSessionAsync(long sessionId)
        {
            return await Task.Run(async () =>
            {
                StudySession session = sessionStorage.LoadSession(sessionId);
                if (session == null)
                {
                    var res = (await GetSessionFromCloudAsync(sessionId)).OnSuccess(s => session = s);
                    if (res.IsFailure)
                    {
                        return res;
                    }
                }
                // The null-conditional also covers a session that is still null at this point.
                if (session?.Questions == null || session.Questions.Length == 0)
                {
                    return Result.Fail<StudySession>(Ralrevia.RalreviaHelper.TextConstants.SESSION_WITHOUT_QUESTIONS);
                }
                return Result.Ok(session);
            });
        }

        /// <summary>
        /// Fetches all cloud sessions, then looks the id up in local storage again. It succeeds
        /// only if that id is present locally after the download, and otherwise fails with the
        /// not-available message.
        /// </summary>
        private async Task<Result<StudySession>> GetSessionFromCloudAsync(long sessionId)
        {
            return (await cloudService.GetAllSessionsAsync())
                .OnSuccess(() =>
                {
                    StudySession session = sessionStorage.LoadSession(sessionId);
                    if (session == null)
                    {
                        return Result.Fail<StudySession>(Ralrevia.RalreviaHelper.TextConstants.CLOUD_SESSION_IS_NOT_AVAILABLE);
                    }
                    return Result.Ok(session);
                });
        }
    }
}
