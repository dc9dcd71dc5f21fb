using System;
using System.Linq;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Ralrevia;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class SettingsTests : StartedTest
    {
        [Fact]
        public void AppSettingsComeFromTblSettingsAndTextConst()
        {
            // These values come from the seeded tblSettings and TextConst rows.
            Assert.Equal(1, Setting.GroupId);
            Assert.Equal(26, Setting.VersionId);
            Assert.False(Setting.ShouldDecryptContent);
            Assert.Equal("PVT", Setting.VersionName);
            Assert.Equal("FAA", Setting.FamilyName);
            Assert.Equal("www.example.com", Setting.HomeHostName);
            Assert.Equal(new DateTime(2024, 1, 1), Setting.DateOfRelease);
            Assert.Equal(60, Setting.NumberOfQuestions);
            Assert.Equal(120, Setting.AllowedMinutes);
            Assert.Equal(new[] { "PVT" }, RalreviaHelper.TextConstants.AVAILABLE_GROUPS);
            // Reset the memoized settings so the deletion is seen. A missing AppHomeUrl gives an
            // empty host name.
            TestHost.MainSql("DELETE FROM tblSettings WHERE SName='AppHomeUrl'");
            Setting.ResetMemoization();
            Assert.Equal("", Setting.HomeHostName);
        }

        [Fact]
        public void TheFamilyDefaultMenuReachesEveryActionIncludingTheCloud()
        {
            var items = Setting.MenuItems.ToList();

            Assert.Equal(new[] { MenuAction.PrepareForTest, MenuAction.LoadSession, MenuAction.CheckForUpdates, MenuAction.UnlockApp,
                                 MenuAction.DauntlessCloud, MenuAction.AboutTheTest, MenuAction.AviationLibrary },
                         items.Select(i => i.Action).ToArray());
            // The cloud item appears only on MacOS and the Windows Store. The first item appears
            // on every platform.
            Assert.Equal("RALDAVIA_CLOUD_TITLE", items[4].LabelConstantName);
            Assert.Equal(new[] { TargetPlatform.MacOS, TargetPlatform.WindowsStore }, items[4].Platforms.ToArray());
            Assert.Equal(Enum.GetValues(typeof(TargetPlatform)).Cast<TargetPlatform>().ToArray(), items[0].Platforms.ToArray());
        }

        [Fact]
        public void AMenuStructureInTextConstReplacesTheDefault()
        {
            // Each line is icon|label|action, with an optional platform list. The blank line is
            // skipped.
            TestHost.MainSql("INSERT INTO TextConst (ConstName, ConstValue) VALUES ('MAIN_MENU_STRUCTURE', ?)",
                             "MENU_ICON_6|AVIATION_LIBRARY_TITLE|AVIATION_LIBRARY_ACTION|IOS,ANDROID\r\n\r\nMENU_ICON_5|CLOUD_TITLE|DAUNTLESS_CLOUD_ACTION\r\nMENU_ICON_1|OTHER_TITLE|NO_SUCH_ACTION");
            // Both caches are reset so the new TextConst row is read.
            RalreviaHelper.ResetMemoization();
            Setting.ResetMemoization();

            var items = Setting.MenuItems.ToList();

            // The unknown action NO_SUCH_ACTION falls back to PrepareForTest.
            Assert.Equal(new[] { MenuAction.AviationLibrary, MenuAction.DauntlessCloud, MenuAction.PrepareForTest }, items.Select(i => i.Action).ToArray());
            Assert.Equal(new[] { TargetPlatform.iOS, TargetPlatform.Android }, items[0].Platforms.ToArray());
            // With no platform list, an item is shown on all five platforms, 0 to 4.
            Assert.Equal("{\"iconConstantName\":\"MENU_ICON_1\",\"labelConstantName\":\"OTHER_TITLE\",\"action\":0,\"platforms\":[0,1,2,3,4]}", items[2].ToJson());
        }

        [Fact]
        public void TypedUserSettingsAreWrittenAndReadBack()
        {
            Assert.True(UserSetting.IsAutoSync);
            Assert.Equal(DateTime.MinValue, UserSetting.LastUpdateDate);

            UserSetting.IsAutoSync = false;
            // A repeat count of 0 reads back as 1.
            UserSetting.QuestionRepeatCount = 0;
            UserSetting.ReviewFontSize = 18;
            // Minutes and seconds are not kept, so 05:06:07 reads back as 05:00:00.
            UserSetting.LastUpdateDate = new DateTime(2026, 3, 4, 5, 6, 7);
            UserSetting.ViewedMessagesIds = new System.Collections.Generic.HashSet<string> { "a", "b" };
            // Reset the memoized values so the reads below come from storage.
            UserSetting.ResetMemoization();

            Assert.False(UserSetting.IsAutoSync);
            Assert.Equal(1, UserSetting.QuestionRepeatCount);
            Assert.Equal(18, UserSetting.ReviewFontSize);
            Assert.Equal(new DateTime(2026, 3, 4, 5, 0, 0), UserSetting.LastUpdateDate);
            Assert.Equal(new[] { "a", "b" }, UserSetting.ViewedMessagesIds.OrderBy(x => x));
            // The font size is stored as text under review_font_size.
            Assert.Equal("18", UserSetting.GetSettingValue("review_font_size", ""));
        }
    }
}
