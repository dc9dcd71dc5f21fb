/*
 * Exercises the session, sync, settings, account, site licence, telemetry, message and
 * result-sharing services against a StandInServer, whose address each test writes into the main
 * settings before any service is resolved. Tests reach the services through the TinyIoC container,
 * then read the server's own SQLite store through the Server helper to see what each call changed
 * there. xUnit builds a new instance for every test, and with it a new server in a new folder, and
 * Dispose stops that server afterwards. Several tests stop the server early so that it can no
 * longer be reached.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Extensions;
using GroundSchool.Core.Ralrevia;
using GroundSchool.StandIn;
using SQLite;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    /// <summary>The cloud sessions, account, site licence, telemetry and messages against the stand-in server.</summary>
    public class CloudServiceTests : StartedTest, IDisposable
    {
        /// <summary>
        /// Expected Error text of every cloud call that is turned away in these tests; it is
        /// compared as an exact string.
        /// </summary>
        private static string Demo => RalreviaHelper.TextConstants.CLOUD_SESSION_DEMO_MESSAGE;
        /// <summary>
        /// Each test instance gets its own folder, so rows that one test writes to the server store
        /// are never seen by another.
        /// </summary>
        private readonly StandInServer server = new StandInServer(TestHost.NewFolder());

        public CloudServiceTests()
        {
            // The services read AppServerURL from the main settings table, so this row points them
            // at this instance's server.
            TestHost.MainSql("INSERT INTO tblSettings (SName, SValue) VALUES ('AppServerURL', ?)", server.Url);
            // The rows the tests insert on the server carry this same email, so the user's
            // sessions, account and telemetry match only while it is set.
            UserSetting.Email = "pilot@example.com";
        }

        public void Dispose() => server.Dispose();

        private static T Resolve<T>() where T : class => TinyIoCContainer.Current.Resolve<T>();

        /// <summary>Runs SQL on the server's store; answers the column V of the rows, joined by " | ".</summary>
        private string Server(string sql, params object[] args)
        {
            // A fresh connection on each call sees whatever the services wrote just before it.
            using (var db = new SQLiteConnection(server.StorePath))
            {
                // Only a column aliased V is mapped into Row, so every query must name its result
                // V. No rows give an empty string, which is how the tests assert that a table is
                // empty.
                return string.Join(" | ", db.Query<Row>(sql, args).Select(r => r.V));
            }
        }

        /// <summary>
        /// Holds the one mapped column for Server; sqlite-net fills the property by matching the
        /// column name.
        /// </summary>
        private class Row
        {
            public string V { get; set; }
        }

        /// <summary>
        /// Saves the shared SessionManager.Current after giving it question 20, the name and the
        /// Synchronized flag, and returns the id the service answers. A second call in the same
        /// test changes and saves that same current object again.
        /// </summary>
        private static async Task<long> SaveSession(string name, bool synchronized)
        {
            var session = SessionManager.Current;
            session.Questions = new[] { Question.GetById(20) };
            session.Name = name;
            session.Synchronized = synchronized;
            return await Resolve<ISessionService>().SaveAsync(session);
        }

        [Fact]
        public async Task WhileLockedSessionTransfersStopAtTheUnlockGateAndRenameAndDeleteGoToTheServer()
        {
            var sessions = Resolve<ISessionService>();
            // An unsynchronized session stays local: each cloud call below answers with Demo, and
            // the local list still holds only this id.
            var local = await SaveSession("Wings", false);
            Assert.Equal(Demo, (await sessions.GetCloudListAsync()).Error);
            Assert.Equal(Demo, (await sessions.CopyToCloudAsync(local)).Error);
            Assert.Equal(new[] { local }, (await sessions.GetLocalListAsync()).Select(s => s.Id).ToArray());
            Assert.Equal(Demo, (await Resolve<ISyncCloudService>().SyncUserDataAsync()).Error);
            // The refused sync leaves LastSyncDate at MinValue, so no sync time is recorded.
            Assert.Equal(DateTime.MinValue, UserSetting.LastSyncDate);
            Assert.Equal(Demo, (await Resolve<ISettingCloudService>().SendSettingsAsync()).Error);

            var cloud = await SaveSession("Wings", true);
            // A server row with the saved id makes the server hold this synchronized session, so
            // rename and delete can reach it.
            Server("INSERT INTO Sessions VALUES (?, 'pilot@example.com', 1, 26, 'Wings')", cloud);
            // The padded name comes back as "Flaps" both on the server and locally, so it is
            // trimmed before it is stored.
            Assert.True((await sessions.RenameAsync(cloud, " Flaps ")).IsSuccess);
            Assert.Equal("Flaps", Server("SELECT Name AS V FROM Sessions"));
            Assert.Equal("Flaps", (await sessions.LoadAsync(cloud)).Value.Name);
            Assert.True((await sessions.DeleteAsync(cloud)).IsSuccess);
            // The delete removes the server row and the local copy alike.
            Assert.Equal("", Server("SELECT Name AS V FROM Sessions"));
            Assert.Null(Resolve<Contracts.Data.ISessionStorage>().LoadSession(cloud));
        }

        [Fact]
        public async Task ACloudSessionTheServerDoesNotHoldOrCannotReachIsLeftAsItWas()
        {
            var sessions = Resolve<ISessionService>();
            var cloud = await SaveSession("Wings", true);

            // With no server row, the rename fails with a message naming the id, and the local
            // name stays unchanged.
            Assert.Equal($"There is no session {cloud} in the cloud.", (await sessions.RenameAsync(cloud, "Flaps")).Error);
            Assert.Equal("Wings", (await sessions.LoadAsync(cloud)).Value.Name);

            // Once the server is stopped, the delete fails with the reachability message and keeps
            // the local session.
            server.Dispose();
            Assert.Equal(RalreviaHelper.TextConstants.CLOUD_REACHABILITY_MESSAGE, (await sessions.DeleteAsync(cloud)).Error);
            Assert.Equal("Wings", (await sessions.LoadAsync(cloud)).Value.Name);
        }

        [Fact]
        public async Task TheAccountIsCheckedAndItsDataDeletedWhileTheSiteLicenceIsRefused()
        {
            // The asserted user below reads id 7, the email, and the first and last names from
            // this row; the third value is the same password the test sets below.
            Server("INSERT INTO Accounts VALUES (7, 'pilot@example.com', 'secret', 'Amelia', 'Earhart')");
            // Sessions for two emails let the test see that deleting the account removes only this
            // user's session.
            Server("INSERT INTO Sessions VALUES (1, 'pilot@example.com', 1, 26, 'Wings'), (2, 'other@example.com', 1, 26, 'Other')");
            UserSetting.Password = "secret";
            var account = Resolve<IAccountService>();

            var user = (await account.IsAccountValidAsync()).Value;
            Assert.Equal("7 pilot@example.com Amelia Earhart", $"{user.Id} {user.Email} {user.FirstName} {user.LastName}");
            Assert.True((await account.DeleteAccountAsync()).IsSuccess);
            Assert.Equal("Other", Server("SELECT Name AS V FROM Sessions"));

            var licence = Resolve<ISiteLicenseService>();
            // Both site licence calls fail for this account.
            Assert.False((await licence.CanUseAppAsync()).IsSuccess);
            Assert.False((await licence.RegisterSeatAsync()).IsSuccess);
        }

        [Fact]
        public async Task ASiteLicenceLogInChecksTheAccountThenStopsAtTheUnlockGateAndALogOutForgetsTheUser()
        {
            Server("INSERT INTO Accounts VALUES (7, 'pilot@example.com', 'secret', 'Amelia', 'Earhart')");
            var licence = Resolve<ISiteLicenseService>();

            // Text that is not an email is refused with a format error.
            Assert.Equal("Invalid email format", (await licence.LogInAsync("pilot", "secret")).Error);
            // A wrong password fails and leaves CurrentUserId at 0.
            Assert.False((await licence.LogInAsync("pilot@example.com", "wrong")).IsSuccess);
            Assert.Equal(0, UserSetting.CurrentUserId);
            // With the right password the call still ends in Demo, yet CurrentUserId is already 7.
            // So the account is checked and stored before the refusal, and IsLoggedIn stays false.
            Assert.Equal(Demo, (await licence.LogInAsync("pilot@example.com", "secret")).Error);
            Assert.Equal(7, UserSetting.CurrentUserId);
            Assert.False(licence.IsLoggedIn);

            await licence.LogOutAsync();
            // "  0" is two spaces and then 0: logout empties the email and the password and resets
            // the user id.
            Assert.Equal("  0", $"{UserSetting.Email} {UserSetting.Password} {UserSetting.CurrentUserId}");
            // Connecting a User that holds only the email brings back id 7, so Connect finds the
            // id from the email and not from what logout cleared.
            new User { Email = "pilot@example.com" }.Connect();
            Assert.Equal(7, UserSetting.CurrentUserId);
        }

        [Fact]
        public async Task TelemetryIsSentToTheServerAndCleanedAfterItsOk()
        {
            var telemetry = Resolve<ITelemetryService>();
            Assert.False(telemetry.HasRecords);
            telemetry.Track("START", "started");
            // An exception is tracked as its own record, stored under the name EXCEPTION.
            telemetry.Track(new InvalidOperationException("broken"));
            Assert.True(telemetry.HasRecords);

            Assert.True((await telemetry.SendAsync()).IsSuccess);

            Assert.False(telemetry.HasRecords);
            // Rows reach the server in tracking order, each with the user's email, GroupId 1 and
            // AppId 26.
            Assert.Equal("pilot@example.com 1 26 START | pilot@example.com 1 26 EXCEPTION", Server("SELECT Email||' '||GroupId||' '||AppId||' '||Name AS V FROM Telemetry"));
            Assert.Equal("started", Server("SELECT Content AS V FROM Telemetry WHERE Name='START'"));
            // Content holds the exception's ToString text, which begins with the type name and the
            // message.
            Assert.Contains("System.InvalidOperationException: broken", Server("SELECT Content AS V FROM Telemetry WHERE Name='EXCEPTION'"));
            // Records wait in telemetry.* files in the temporary folder, and none remain after a
            // successful send.
            Assert.Empty(Directory.GetFiles(ApplicationData.Instance.TemporaryRootFolder, "telemetry.*"));
        }

        [Fact]
        public async Task TelemetryIsKeptWhileTheServerCannotBeReached()
        {
            var telemetry = Resolve<ITelemetryService>();
            telemetry.Track("START", "started");
            server.Dispose();

            // With the server stopped, SendAsync still reports success, but HasRecords stays true,
            // so the records are kept for a later send.
            Assert.True((await telemetry.SendAsync()).IsSuccess);
            Assert.True(telemetry.HasRecords);
        }

        [Fact]
        public async Task MessagesOfTheGroupComeMostImportantFirstAndTheViewedOnesAreNotRecent()
        {
            // The last value of each row decides whether it is served: rows with 0 and 1 come
            // back, while x, with 2, does not.
            Server("INSERT INTO Messages VALUES ('n1', 'Old news', 'a', '2024-01-02 08:00:00', 'NORMAL', 0), ('n2', 'News', 'b', '2024-03-01 09:30:00', 'NORMAL', 1), " +
                   "('h', 'Update', 'c', '2024-01-01 00:00:00', 'HIGH', 1), ('c', 'Outage', 'd', '2023-12-01 00:00:00', 'CRITICAL', 0), ('x', 'Other', 'e', '2024-05-01 00:00:00', 'NORMAL', 2)");
            var service = Resolve<IMessageService>();

            var all = (await service.GetAllMessagesAsync()).Value.ToArray();
            // The order is CRITICAL, then HIGH, then NORMAL, with the newer n2 before n1.
            Assert.Equal(new[] { "c", "h", "n2", "n1" }, all.Select(m => m.Guid).ToArray());
            // Date is parsed from the server's text into a DateTime.
            Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), all[2].Date);

            all[0].MarkAsViewed();
            all[2].MarkAsViewed();
            // c was marked viewed yet stays recent, while the viewed n2 drops out.
            Assert.Equal(new[] { "c", "h", "n1" }, (await service.GetRecentMessagesAsync()).Value.Select(m => m.Guid).ToArray());
            // marking a list skips its critical messages and marks the others
            all.MarkMessagesAsViewed();
            Assert.Equal(new[] { "c" }, all.GetRecentMessages().Select(m => m.Guid).ToArray());
        }

        [Fact]
        public async Task TheLastMessagesServedAreCachedForWhenTheServerCannotBeReached()
        {
            var service = Resolve<IMessageService>();
            UserSetting.CachedMessagesJson = "[{\"Guid\":\"old\",\"Date\":\"01-01-2024 00:00:00\",\"Importance\":\"NORMAL\"}]";
            // A reachable server with no messages answers with an empty list.
            Assert.Empty((await service.GetAllMessagesAsync()).Value);
            // The cache is overwritten with an empty value; the "?" default would come back only
            // if the setting were missing.
            Assert.Equal("", UserSetting.GetSettingValue("CACHED_MESSAGES_JSON", "?", "USER"));

            Server("INSERT INTO Messages VALUES ('h', 'Update', 'c', '2024-01-01 00:00:00', 'HIGH', 1)");
            Assert.Equal("h", (await service.GetAllMessagesAsync()).Value.Single().Guid);
            server.Dispose();
            // After the server stops, the last served list comes from the cache.
            Assert.Equal("h", (await service.GetAllMessagesAsync()).Value.Single().Guid);

            UserSetting.CachedMessagesJson = "";
            // With the cache cleared and no server, the answer is an empty list rather than a
            // failed Value.
            Assert.Empty((await service.GetAllMessagesAsync()).Value);
        }

        [Fact]
        public void AResultIsSharedOnlyWithAnEmailAndTheStudyStatusLinksCarryTheUsersCode()
        {
            TestHost.MainSql("INSERT INTO tblSettings (SName, SValue) VALUES ('AppShareResultsUrl', ?)", server.Url + "/script/studystatus.asp");
            // Makes Setting read the share address again instead of a value it kept from earlier.
            Setting.ResetMemoization();
            UserSetting.Email = "";
            // Without an email, ShareResult sends no report, so the server's Reports table stays
            // empty.
            StudyStatus.ShareResult(1, null);
            Assert.Equal("", Server("SELECT Uc AS V FROM Reports"));

            UserSetting.Email = "a@b.co";
            // The expected links use a fixed host and uc value rather than the share address set
            // above. Each link is the study status link, with an ACTION query appended to all but
            // the first.
            var url = "http://www.testprep.example/script/studystatus.asp?uc=97.64.98.46.99.111";
            Assert.Equal(new[] { url, url + "&ACTION=INVITEINSTRUCTOR", url + "&ACTION=MYINSTRUCTORSLIST", url + "&ACTION=INVITESTUDENT" },
                         new[] { StudyStatus.MyStudyStatusUrl, StudyStatus.InviteInstructorUrl, StudyStatus.ManageListOfInstructorsUrl, StudyStatus.InviteStudentUrl });
        }
    }
}
