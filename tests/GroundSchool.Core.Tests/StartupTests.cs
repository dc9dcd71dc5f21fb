using System.IO;
using System.Linq;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class StartupTests : StartedTest
    {
        private static int StackRows => DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM STACK WHERE SESSIONID=0");

        [Fact]
        public void ConnectOnAnEmptyFolderCopiesBacksUpMigratesAndFillsTheStacks()
        {
            Assert.True(File.Exists(DataManager.UserDbName));
            Assert.True(File.Exists(ApplicationData.Instance.GetFullPathInDbBackupFolder("GridComCtu_0.ocx")));
            DSDatabase.Context["USER"].ExecuteNonQuery("UPDATE DATABASEPROPERTIES SET PROPERTYVALUE='4' WHERE PROPERTYNAME='SCHEMA_VERSION'");
            new Database.Migrations.UserDbMigration().Migrate();
            Assert.Equal("6", DSDatabase.Context["USER"].GetScalar<string>("SELECT PROPERTYVALUE FROM DATABASEPROPERTIES WHERE PROPERTYNAME='SCHEMA_VERSION'"));
            Assert.Equal(SessionManager.DefaultSessionName, SessionManager.Current.Name);
            Assert.Equal(1, SessionManager.Current.TestId);
            Assert.Equal(DSDatabase.GetScalar<int>("SELECT count(*) FROM Questions"), StackRows);
        }

        [Fact]
        public void TheMainDatabaseIsRecentUntilThePackageIsNewer()
        {
            Assert.True(DataManager.IsMainDbRecent);
            Assert.Equal(2024010100, DataManager.GetPackageDbVersion());

            TestHost.MainSql("UPDATE tblSettings SET SValue='6/15/2023 12:00:00 AM' WHERE SName='AppDateOfRelease'");
            Setting.ResetMemoization();

            Assert.Equal(2023061500, DataManager.GetMainDbVersion());
            Assert.False(DataManager.IsMainDbRecent);
        }

        [Fact]
        public void ACorruptUserDatabaseIsRestoredFromTheNewestValidBackup()
        {
            UserSetting.QuestionRepeatCount = 4;
            DataManager.Connect();
            DataManager.Connect();
            File.WriteAllText(ApplicationData.Instance.GetFullPathInDbBackupFolder("GridComCtu_2.ocx"), "not a database");
            File.WriteAllText(DataManager.UserDbName, "not a database");

            DataManager.Connect();

            Assert.Equal(4, UserSetting.QuestionRepeatCount);
        }

        [Fact]
        public void WithNoValidBackupTheUserDatabaseFallsBackToTheAsset()
        {
            UserSetting.QuestionRepeatCount = 4;
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM STACK");
            foreach (var backup in Directory.GetFiles(ApplicationData.Instance.DbBackupFolder))
            {
                File.Delete(backup);
            }
            File.WriteAllText(DataManager.UserDbName, "not a database");

            DataManager.Connect();

            Assert.Equal(1, UserSetting.QuestionRepeatCount);
            Assert.Equal(DSDatabase.GetScalar<int>("SELECT count(*) FROM Questions"), StackRows);
        }
    }
}
