/*
 * Checks unlock handling while the program stays locked. UnlockManager reads and writes its stored
 * unlock data through the IConfettiRepository that the start registered. The tests see that
 * nothing is unlocked and that input without markers is refused. Marked input that holds no
 * product is stored but unlocks nothing, an update from the StandInServer leaves the stored data
 * as it was, and Relock clears it.
 */
using System.IO;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Ralrevia;
using GroundSchool.Core.Unlock;
using GroundSchool.StandIn;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    /// <summary>The program runs locked: no unlock data ships or is made here, and the tests keep it so.</summary>
    public class UnlockTests : StartedTest
    {
        /// <summary>
        /// Resolved from the container at each use, so it reads the store that this test's start
        /// registered.
        /// </summary>
        private static IConfettiRepository Registry => TinyIoCContainer.Current.Resolve<IConfettiRepository>();

        [Fact]
        public void WhileLockedNoGroupAudioOrSiteLicenceIsUnlockedAndTheUnlockUserIsEmpty()
        {
            // Names group PVT as audio free; Audio.IsAudioFree(1) is then true, while the unlock
            // manager still reports no free audio access for group 1.
            TestHost.MainSql("INSERT INTO TextConst (ConstName, ConstValue, GroupID, TestID) VALUES ('AUDIO_FREE_GROUPS', 'PVT', 0, 0)");
            var unlock = UnlockManager.Instance;

            Assert.Equal("", Registry.Load());
            Assert.Equal(new[] { false, false, false, false, false, false },
                         new[] { unlock.IsGroupUnlocked(1), unlock.IsCurrentGroupUnlocked, unlock.IsAtLeastOneGroupUnlocked, unlock.IsGroupHasAudioAccess(1), unlock.IsGroupHasFreeAudioAccess(1), unlock.IsSiteLicense });
            Assert.True(Audio.IsAudioFree(1));
            // Concatenated so one assertion checks that the code, the email and the trimmed name
            // are all empty.
            Assert.Equal("", unlock.GetSiteLicenseUnlockCode() + UnlockManager.User.Email + UnlockManager.User.FullName.Trim());
        }

        [Fact]
        public void UnlockDataThatHoldsNoProductIsStoredAndRelockedAndTheRefusingServerChangesNothing()
        {
            var unlock = UnlockManager.Instance;
            // Text without the markers is refused, and processing it leaves the store empty.
            Assert.False(unlock.IsValidConfetti("no unlock data here"));
            unlock.ProcessConfetti("no unlock data here");
            Assert.Equal("", Registry.Load());

            // One byte of data, within its markers, is too short to hold any product, whatever the key.
            Assert.True(unlock.IsValidConfetti("&lt;CONFETTI&gt; 4 1 &lt;/CONFETTI&gt;"));
            unlock.ProcessConfetti("&lt;CONFETTI&gt; 4 1 &lt;/CONFETTI&gt;");
            Assert.Equal("41", Registry.Load());
            Assert.False(unlock.IsCurrentGroupUnlocked);
            // stored in the tests' own registry, not in the user's
            Assert.True(Directory.Exists(Path.Combine(TestHost.UserRegistry, "CurrentUser", "software", "vb and vba program settings", "groundschool", "reg")));

            using (var server = new StandInServer(TestHost.NewFolder()))
            {
                // Points the confetti URL at the StandInServer, whose reply leaves the stored data
                // unchanged.
                TestHost.MainSql("INSERT INTO TextConst (ConstName, ConstValue, GroupID, TestID) VALUES ('CONFETTI_URL', ?, 0, 0)", server.Url + "/script/confetti.asp");
                // The memoized URL is reset so the new row is read.
                RalreviaHelper.ResetMemoization();
                unlock.UpdateConfettiFromServer();
            }
            Assert.Equal("41", Registry.Load());
            Assert.False(unlock.IsCurrentGroupUnlocked);

            // Relock empties the store.
            unlock.Relock();
            Assert.Equal("", Registry.Load());
        }
    }
}
