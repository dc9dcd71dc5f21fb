using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary.Extensions;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class SignoffTests : StartedTest
    {
        private static ISignoffService signoff => TinyIoCContainer.Current.Resolve<ISignoffService>();

        [Fact]
        public void TheSignoffKeyCarriesTestAndScoreWithTheLockedProgramsEmptyUser()
        {
            var today = DateTime.Now.ToString("MM/dd/yyyy");
            var key = signoff.CreateSignOffKey("PAR", 85);

            Assert.Matches("^[0-9a-f]+$", key);
            // The key is hex. Decoded and transformed, it gives one tag per line.
            var lines = key.FromHex().LoTransform("SIGNOFF_TRANSFORM_KEY_PLACEHOLDER").Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // While locked, the first and last names stay empty.
            Assert.Equal(new[] { "<%GROUNDSCHOOLSIGNOFFKEY%>", "<%ABBREVIATION=PAR::>", $"<%WHEN={today}::>", "<%FIRSTNAME=::>", "<%LASTNAME=::>", "<%SCORE=85::>" },
                         lines.Take(6).ToArray());
            // UNIQUE holds twelve digits.
            Assert.Matches(@"^<%UNIQUE=\d{12}::>$", lines[6]);
            // REGNAME holds a single space. The trailing newline leaves a final empty element.
            Assert.Equal(new[] { "<%REGNAME= ::>", "<%REGEMAIL=::>", "" }, lines.Skip(7).ToArray());

            var text = signoff.GetSignoffFormattedText(Test.GetById(1), 85).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { $"KEY DATE: {today}", "TEST: Private Pilot Airplane - PAR", "VERSION: 2.0", "-- CUT BELOW THIS LINE --" }, text.Take(4).ToArray());
            Assert.Matches("^[0-9a-f]+$", text[4]);
            Assert.Equal(new[] { "-- CUT ABOVE THIS LINE --", "" }, text.Skip(5).ToArray());
        }

        [Fact]
        public void SignoffNeedsFiguresAllStacksAndChaptersAndCountsOnlyAFullSimulatedTest()
        {
            var session = SessionManager.Current;
            session.ChapterIds = new List<int> { 1 };
            // The checks run in order: figures, then stacks, then chapters. Each error appears
            // only once the earlier checks pass.
            session.EnabledStacks.Remove(5);
            session.OnlyImageRelatedQuestions = true;

            Assert.StartsWith("Signoff Mode is not available when you have selected questions without reference figures.", signoff.CanEnable(session).Error);
            session.OnlyImageRelatedQuestions = false;
            Assert.StartsWith("Signoff Mode is not available when you have less than all of the 'question stacks' enabled.", signoff.CanEnable(session).Error);
            session.EnabledStacks.Add(5);
            Assert.StartsWith("In order to enable signoff mode, you must have all of the available subject areas selected.", signoff.CanEnable(session).Error);
            session.ChapterIds.Add(2);
            Assert.True(signoff.CanEnable(session).IsSuccess);

            Assert.False(signoff.IsSimulatedTest(session));
            session.StudyMode = StudyMode.GetStudyMode(StudyMode.Variant.SimulatedTest);
            Assert.True(signoff.IsSimulatedTest(session));
            // Only a simulated test of the full 60 questions counts. 59 does not.
            session.StudyMode.NumberOfQuestions = 59;
            Assert.False(signoff.IsSimulatedTest(session));
        }
    }
}
