/*
 * Declares sign-off support: whether a session qualifies, whether it is a simulated test, and
 * building a key and display text from a test and a score.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using CommonLibrary.Exceptions;
    using GroundSchool.Core.DataModels;

    public interface ISignoffService
    {
        Result CanEnable(StudySession session);
        bool IsSimulatedTest(StudySession session);
        string CreateSignOffKey(string testAbbreviation, int score);
        string GetSignoffFormattedText(Test test, int score);
    }
}
