/*
 * Checks how RalreviaHelper.TextConstants resolves text constants from the main database's
 * TextConst rows, and how settings read them. Rows inserts raw rows with SQL into the fresh
 * database each test starts with. Where a test changes data after a value was first read, it
 * resets the memoized values. The tests cover precedence among common, group and test rows,
 * switching the current test, nested constant tokens, coded defaults and the driving app's
 * fallback text.
 */
using System;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Ralrevia;
using Xunit;
using TextConstants = GroundSchool.Core.Ralrevia.RalreviaHelper.TextConstants;

namespace GroundSchool.Core.Tests
{
    public class TextConstantTests : StartedTest
    {
        /// <summary>
        /// Takes the VALUES tuples as one SQL string, so a single call can add several rows in one
        /// statement.
        /// </summary>
        private static void Rows(string values) =>
            TestHost.MainSql("INSERT INTO TextConst (ConstName, ConstValue, GroupID, TestID, LastMod) VALUES " + values);

        [Fact]
        public void AGroupRowOverridesTheCommonOneAndATestRowTheGroupOne()
        {
            // The start's current group is 1 and its current test is 1 in group 1, so rows for
            // group 2 or test 2 have no effect, as ELSEWHERE shows.
            Rows("('GREETING', 'all', 0, 0, NULL), ('GREETING', 'group', 1, 0, NULL), ('GREETING', 'other group', 2, 0, NULL), " +
                 "('FAREWELL', 'group', 1, 0, NULL), ('FAREWELL', 'test', 1, 1, NULL), ('FAREWELL', 'other test', 0, 2, NULL), " +
                 "('ELSEWHERE', 'other group', 2, 0, NULL)");

            Assert.Equal("group", TextConstants.ForName("GREETING"));
            // Names match regardless of case, and the test row beats the group row.
            Assert.Equal("test", TextConstants.ForName("farewell"));
            // A name with no row that applies and no coded default gives an empty string.
            Assert.Equal("", TextConstants.ForName("ELSEWHERE"));
        }

        [Fact]
        public void TheTestsNumbersAreReadAgainForTheCurrentTest()
        {
            // Adds test 2 to group 1 so the current test can switch to it.
            TestHost.MainSql("INSERT INTO Tests (TestID, TestName, TestAbbr, GroupID, SortBy) VALUES (2, 'Private Pilot Helicopter', 'PRH', 1, 2)");
            Rows("('NUMBER_OF_QUESTIONS', '30', 0, 2, NULL), ('PASSINGPERCENTAGE', '80', 0, 2, NULL)");
            // Before the switch, the values come from the start's data, not from the new rows for
            // test 2.
            Assert.Equal(60, Setting.NumberOfQuestions);
            Assert.Equal("70", TextConstants.PASSINGPERCENTAGE);

            // Changing the test id alone is enough: no reset is called, and the session's study
            // mode takes up the new count as well.
            SessionManager.Current.TestId = 2;

            Assert.Equal(30, Setting.NumberOfQuestions);
            Assert.Equal("80", TextConstants.PASSINGPERCENTAGE);
            Assert.Equal(30, SessionManager.Current.StudyMode.NumberOfQuestions);
        }

        [Fact]
        public void EmbeddedConstantsAreReplacedUpToFiveLevelsDeep()
        {
            // Tokens sit in triple braces; spaces inside them are trimmed, and an unknown name
            // becomes empty.
            Rows("('OUTER', '<{{{ INNER }}}|{{{MISSING}}}>', 0, 0, NULL), ('INNER', 'in', 0, 0, NULL), ('LOOP', 'x{{{LOOP}}}', 0, 0, NULL)");

            Assert.Equal("<in|>", TextConstants.ForName("OUTER"));
            // depths 0 to 5 each replace the token with the next depth; depth 6 drops it: seven x
            Assert.Equal("xxxxxxx", TextConstants.ForName("LOOP"));
        }

        [Fact]
        public void CodedDefaultsStandInUntilTheDatabaseHasARow()
        {
            // With no rows, these names return values set in code, and the privacy date also has a
            // coded default.
            Assert.Equal("Raldavia Cloud", TextConstants.ForName("RALDAVIA_CLOUD_TITLE"));
            Assert.StartsWith("Signoff Mode is not available when you have less than all of the 'question stacks' enabled.", TextConstants.SIGNOFF_MODE_STACKS_ALERT);
            Assert.StartsWith("'Question Stacks' are a neat feature", TextConstants.QUESTION_STACKS_HELP_TEXT);
            Assert.Equal(new DateTime(2000, 1, 1), TextConstants.MOBILE_PRIVACY_POLICY_LASTMOD);

            // The help text comes from the row named HELP_QuestionStacks-Body, and the privacy
            // date comes from the LastMod column of the privacy body row.
            Rows("('RALDAVIA_CLOUD_TITLE', 'My Cloud', 0, 0, NULL), ('SIGNOFF_MODE_STACKS_ALERT', 'Select every stack.', 0, 0, NULL), " +
                 "('HELP_QuestionStacks-Body', 'Stacks sort questions.', 0, 0, NULL), ('MOBILE_PRIVACY_POLICY_BODY', '<p>Notice</p>', 0, 0, '2023-05-06T07:08:09')");
            // Earlier reads are memoized, so without this reset the coded defaults would still be
            // returned.
            RalreviaHelper.ResetMemoization();

            Assert.Equal("My Cloud", TextConstants.ForName("RALDAVIA_CLOUD_TITLE"));
            Assert.Equal("Select every stack.", TextConstants.SIGNOFF_MODE_STACKS_ALERT);
            Assert.Equal("Stacks sort questions.", TextConstants.QUESTION_STACKS_HELP_TEXT);
            Assert.Equal(new DateTime(2023, 5, 6, 7, 8, 9), TextConstants.MOBILE_PRIVACY_POLICY_LASTMOD);
        }

        [Fact]
        public void ADrivingAppWithoutAnAboutTextShowsTheTakingText()
        {
            // Sets the app family to DRIVE; no about text row is added.
            TestHost.MainSql("UPDATE tblSettings SET SValue='DRIVE' WHERE SName='AppFamilyName'");
            Rows("('TAKING', 'Book at <%CATSURL%>', 0, 0, NULL)");
            // Both caches are cleared because a setting and the text rows changed after the start.
            Setting.ResetMemoization();
            RalreviaHelper.ResetMemoization();

            // The <%CATSURL%> placeholder is replaced, and the about text falls back to the taking
            // text.
            Assert.Equal("Book at http://www.catstest.com", TextConstants.TAKINGHTML);
            Assert.Equal("Book at http://www.catstest.com", TextConstants.ABOUTTESTHTML);
        }
    }
}
