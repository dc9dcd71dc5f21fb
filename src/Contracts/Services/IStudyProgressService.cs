/*
 * Declares progress tracking. Saving a quiz result returns its id, and everything can be reset.
 * Progress, series descriptors and chapter scores are read per test. GetStudyProgress uses
 * chapterId 0 when no chapter is given.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using System.Threading.Tasks;
    using CommonLibrary.Exceptions;
    using StudyProgress;

    public interface IStudyProgressService
    {
        long SaveResult(QuizResult quizResult);
	    void ResetAll();
        ProgressResult GetStudyProgress(string progressVariant, int testId, int chapterId = 0);
        ProgressSeriesDescriptor GetProgressSeriesDescriptor(string progressVariant, int testId);
        int GetScoreForChapter(int testId, int chapterId);
        Task<Result> GetStudyStatusResultsAsync();
    }
}
