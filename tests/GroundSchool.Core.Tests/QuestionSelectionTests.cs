/*
 * Checks how questions are chosen. It covers ICriteria objects passed to Question.Filter, lists
 * that CriteriesHelper builds from the session's chapter, stack, figure and ACS choices, and
 * LookupService, which adds test and demo criteria to the ones it is given. The constructor adds
 * question 30 outside the demo set. That lets each test show where the locked state drops it and
 * where a criterion keeps it. Ids sorts the results because order is not under test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.QuestionFilter;
using GroundSchool.Core.Unlock;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class QuestionSelectionTests : StartedTest
    {
        public QuestionSelectionTests()
        {
            // question 30 is not a demo question (id not divisible by 20); it sits in chapter 1 and stack 1 like the others
            TestHost.MainSql("INSERT INTO Questions (QuestionID, QuestionText, Explanation, SourceID, LSCID) VALUES (30, 'The four forces in a turn are', '', 'PAR-0030', 1)");
            TestHost.MainSql("INSERT INTO QuestionsTests (QuestionID, TestID, LinkChapter) VALUES (30, 1, 1)");
            Stack.Populate(new[] { 30 }, 1);
        }

        static int[] Ids(IEnumerable<Question> questions) => questions.Select(q => q.Id).OrderBy(i => i).ToArray();

        /// <summary>
        /// Takes the criteria as params and wraps them in the list that Question.Filter expects.
        /// </summary>
        static int[] Filter(params ICriteria[] criteria) => Ids(Question.Filter(criteria.ToList()));

        [Fact]
        public void TheSelectedChaptersGiveTheirDemoQuestionsWhileLocked()
        {
            var session = SessionManager.Current;
            session.ChapterIds = new List<int> { 1 };

            Assert.False(UnlockManager.Instance.IsCurrentGroupUnlocked);
            // The list for the selected options applies the demo limit and drops 30.
            // ChaptersAndTestCriteria alone keeps it.
            Assert.Equal(new[] { 20, 40, 60 }, Ids(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions())));
            Assert.Equal(new[] { 20, 30, 40, 60 }, Filter(new ChaptersAndTestCriteria(1, 1)));
        }

        [Fact]
        public void EmptySelectionsStacksFiguresAndAcsCodesNarrowTheSelection()
        {
            var session = SessionManager.Current;
            session.ChapterIds = new List<int> { 1, 2 };
            // Moves question 100 into stack 5, outside the enabled stacks 1 to 4, so it drops out.
            Stack.SetForQuestionId(5, 100);
            session.EnabledStacks = new List<int> { 1, 2, 3, 4 };
            Assert.Equal(new[] { 20, 40, 60, 80 }, Ids(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions())));

            session.OnlyImageRelatedQuestions = true;
            // With OnlyImageRelatedQuestions set, Refer keeps the questions that refer to a figure
            // (only 40) and Omit keeps the others.
            session.ImageReferVariant = ImageReferOption.Refer;
            Assert.Equal(new[] { 40 }, Ids(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions())));
            session.ImageReferVariant = ImageReferOption.Omit;
            Assert.Equal(new[] { 20, 60, 80 }, Ids(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions())));
            // The stack list for stack 5 reaches question 100 even though EnabledStacks leaves
            // stack 5 out.
            Assert.Equal(new[] { 100 }, Ids(Question.Filter(CriteriesHelper.GetCriteriaListForStack(5, true))));

            session.EnabledStacks = new List<int>();
            // An empty stack list, and below it an empty chapter list, select nothing rather than
            // everything.
            Assert.Empty(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions()));
            session.EnabledStacks = new List<int> { 1, 2, 3, 4, 5 };
            session.OnlyImageRelatedQuestions = false;
            session.ChapterIds = new List<int>();
            Assert.Empty(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions()));

            TestHost.MainSql("INSERT INTO ACS (ID, GroupID, ParentID, Code, IsCompletedCode) VALUES (1, 1, 0, 'PA', 0), (3, 1, 1, 'PA.I.A.K1', 1)");
            TestHost.MainSql("INSERT INTO QuestionsACS (QuestionID, ACSID) VALUES (20, 3), (30, 3)");
            // In ACS mode the empty chapter list no longer matters. K1 links questions 20 and 30,
            // but the demo limit drops 30.
            session.QuestionSelectionMode = QuestionSelectionMode.ACSCode;
            session.AcsCodeIds = new List<int> { 3 };
            Assert.Equal(new[] { 20 }, Ids(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions())));
            // The Unspecified code picks the demo questions that have no ACS link.
            session.AcsCodeIds = new List<int> { AcsCode.Unspecified.Id };
            Assert.Equal(new[] { 40, 60, 80, 100 }, Ids(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions())));
            session.AcsCodeIds = new List<int>();
            Assert.Empty(Question.Filter(CriteriesHelper.GetCriteriaListForSelectedOptions()));
        }

        [Fact]
        public void EachCriterionKeepsTheQuestionsItNames()
        {
            TestHost.MainSql("INSERT INTO Tests (TestID, TestName, TestAbbr, GroupID) VALUES (2, 'Other', 'OTH', 1)");
            TestHost.MainSql("INSERT INTO QuestionsTests (QuestionID, TestID, LinkChapter) VALUES (80, 2, 2)");

            // Search ignores case. It finds 20 and 30 by question text, and 40 by the word
            // perpendicular, which appears only in question 40's explanation.
            Assert.Equal(new[] { 20, 30 }, Filter(new ContainingTextCriteria("FOUR FORCES")));
            Assert.Equal(new[] { 40 }, Filter(new ContainingTextCriteria("perpendicular")));
            Assert.Equal(new[] { 100 }, Filter(new ContainingTextCriteria("coriolis")));
            Assert.Equal(new[] { 40 }, Filter(new QuestionIdCriteria(40)));
            // The unknown id 7 is ignored.
            Assert.Equal(new[] { 20, 80 }, Filter(new QuestionIdsCriteria(new[] { 80, 20, 7 })));
            // The source id is trimmed and matched without regard to case.
            Assert.Equal(new[] { 60 }, Filter(new FaaQuestionIdCriteria(" par-0060 ")));
            // Part of a code is enough: 512 finds the questions with PLT512.
            Assert.Equal(new[] { 80, 100 }, Filter(new StatementCodeCriteria("512")));
            // Only question 80 is linked to test 2, by the insert above.
            Assert.Equal(new[] { 80 }, Filter(new TestCriteria(2)));
            Assert.Equal(new[] { 80, 100 }, Filter(new ChaptersCriteria(2)));
            // Combined with GetDemoCriteriaForQuestionSelection, the NullCriteria still returns
            // all six questions, including 30.
            Assert.Equal(new[] { 20, 30, 40, 60, 80, 100 }, Filter(new NullCriteria(), CriteriesHelper.GetDemoCriteriaForQuestionSelection()));
            // The chapters give 20 to 100, and test 2 narrows them to 80.
            Assert.Equal(new[] { 80 }, Filter(new ChaptersAndTestCriteria(new[] { 1, 2 }, 2)));

            // Adds audio rows for questions 20 and 40 with mp3 files of 7 and 6 bytes. Only 20
            // passes AudioCriteria.
            DSDatabase.Context["USER"].ExecuteNonQuery("INSERT INTO AUDIO (QUESTIONID, STATUS, UNIQUENAME) VALUES (20, 1, 'A20'), (40, 1, 'A40')");
            File.WriteAllBytes(Path.Combine(ApplicationData.Instance.AudioFolder, "A20.mp3"), new byte[7]);
            File.WriteAllBytes(Path.Combine(ApplicationData.Instance.AudioFolder, "A40.mp3"), new byte[6]);
            Assert.Equal(new[] { 20 }, Filter(new AudioCriteria()));
        }

        [Fact]
        public void LookupCombinesItsCriteriaWithTheTestAndTheDemoCriteria()
        {
            var none = new List<string>();

            // A first argument of 0 applies no test filter. The added demo criteria drop 30 from
            // this text search, unlike the bare criterion in the previous test.
            Assert.Equal(new[] { 20 }, Ids(LookupService.GetQuestionListForCriteria(0, none, "four forces", "", 0)));
            Assert.Equal(new[] { 40 }, Ids(LookupService.GetQuestionListForCriteria(1, none, "", "par-0040", 0)));
            // Question 40 is not in test 2, so nothing comes back.
            Assert.Empty(LookupService.GetQuestionListForCriteria(2, none, "", "par-0040", 0));
            Assert.Equal(new[] { 80, 100 }, Ids(LookupService.GetQuestionListForCriteria(0, new List<string> { "PLT512" }, "", "", 0)));
            Assert.Equal(new[] { 60 }, Ids(LookupService.GetQuestionListForCriteria(0, none, "", "", 60)));
            Assert.Equal(new[] { 20, 40, 60, 80, 100 }, Ids(LookupService.GetQuestionListForCriteria(0, none, "", "", 0)));

            // Of the listed questions 80 and 20, only 80 is in chapter 2.
            Assert.Equal(new[] { 80 }, Ids(LookupService.GetQuestionListForCriteria(new[] { 2 }, none, "", 0, new[] { 80, 20 })));
            // An empty chapter array puts no limit on chapters, and code 242 matches questions 20,
            // 40 and 60.
            Assert.Equal(new[] { 20, 40, 60 }, Ids(LookupService.GetQuestionListForCriteria(new int[0], new List<string> { "242" }, "", 0)));
            // Question 30 is in chapter 1 but falls to the demo limit.
            Assert.Empty(LookupService.GetQuestionListForCriteria(new[] { 1 }, none, "", 30));
        }
    }
}
