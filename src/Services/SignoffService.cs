/*
 * Decides whether a study session may use sign-off mode and builds the sign-off text for a
 * finished test. CanEnable rejects sessions limited to image-related questions, sessions with
 * fewer than five enabled stacks, and sessions missing any chapter from the current selection.
 * IsSimulatedTest adds simulated-test mode and a minimum question count on top. The key is a
 * tagged text block that is passed through LoTransform and then hex-encoded.
 */
using CommonLibrary.Exceptions;
using CommonLibrary.Extensions;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using GroundSchool.Core.Unlock;
using System;
using System.Text;

namespace GroundSchool.Core.Services
{
    public class SignoffService : ISignoffService
    {
        public Result CanEnable(StudySession session)
        {
            if (session.OnlyImageRelatedQuestions)
            {
                return Result.Fail(TextConstants.SIGNOFF_MODE_FIGURES_ALERT);
            }

            const int requiredStacks = 5;
            if (session.EnabledStacks.Count < requiredStacks)
            {
                return Result.Fail(TextConstants.SIGNOFF_MODE_STACKS_ALERT);
            }

            // Every chapter returned by Chapter.ListBySelectedOptions must be in the session: 11
            // chapter ids against 12 listed chapters fails.
            if (session.ChapterIds.Count < Chapter.ListBySelectedOptions().Length)
            {
                return Result.Fail(TextConstants.SIGNOFF_MODE_CHAPTERS_ALERT);
            }

            return Result.Ok();
        }

        public string CreateSignOffKey(string testAbbreviation, int score)
        {
            // Each field is a "<%NAME=value::>" line after a header tag. UNIQUE uses "hh", a
            // 12-hour hour with no AM/PM, so 3:05 and 15:05 on the same day give the same trailing
            // "0305".
            return new StringBuilder()
                .AppendLine("<%GROUNDSCHOOLSIGNOFFKEY%>")
                .AppendLine("<%ABBREVIATION=" + testAbbreviation + "::>")
                .AppendLine("<%WHEN=" + DateTime.Now.ToString("MM/dd/yyyy") + "::>")
                .AppendLine("<%FIRSTNAME=" + UnlockManager.User.FirstName + "::>")
                .AppendLine("<%LASTNAME=" + UnlockManager.User.LastName + "::>")
                .AppendLine($"<%SCORE={score}::>")
                .AppendLine("<%UNIQUE=" + DateTime.Now.ToString("MMddyyyyhhmm") + "::>")
                .AppendLine("<%REGNAME=" + UnlockManager.User.FirstName + " " + UnlockManager.User.LastName + "::>")
                .AppendLine("<%REGEMAIL=" + UnlockManager.User.Email + "::>")
                .ToString()
                .LoTransform("SIGNOFF_TRANSFORM_KEY_PLACEHOLDER")
                .ToHex();
        }

        public string GetSignoffFormattedText(Test test, int score)
        {
            // The key sits alone between the cut lines, and each key line ends with a line break
            // from AppendLine.
            return new StringBuilder()
                .AppendLine("KEY DATE: " + DateTime.Now.ToString("MM/dd/yyyy"))
                .AppendLine("TEST: " + test.FormattedNameAbbreviation)
                .AppendLine("VERSION: 2.0")
                .AppendLine("-- CUT BELOW THIS LINE --")
                .AppendLine(CreateSignOffKey(test.Abbreviation, score))
                .AppendLine("-- CUT ABOVE THIS LINE --")
                .ToString();
        }

        public bool IsSimulatedTest(StudySession session)
        {
            StudyMode studyMode = session.StudyMode;
            // The session must also pass CanEnable, and its question count must reach
            // Setting.NumberOfQuestions: 60 against a setting of 60 qualifies.
            return this.CanEnable(session).IsSuccess && studyMode.IsSimulatedTest && (studyMode.NumberOfQuestions >= Setting.NumberOfQuestions);
        }
    }
}
