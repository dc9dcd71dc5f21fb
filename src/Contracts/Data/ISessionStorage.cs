/*
 * Declares storage of study sessions by numeric id: saving, loading, removing and existence
 * checks, plus lists of local and of cloud sessions as view models.
 */
namespace GroundSchool.Core.Contracts.Data
{
    public interface ISessionStorage
    {
        void SaveSession(StudySession studySession, long prefferedId = -1);
        StudySession LoadSession(long id);
        void RemoveSession(long id);
        bool Exists(long sessionId);
        ViewModels.SessionViewModel[] GetLocalSessionsList();

        ViewModels.SessionViewModel[] GetCloudSessionsList();
    }
}
