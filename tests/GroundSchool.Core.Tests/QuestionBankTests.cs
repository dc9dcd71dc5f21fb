/*
 * Checks reading the sample question bank through the data model: groups, tests, chapters,
 * questions, answers, references, subject matter codes, ACS codes and the language service. Tests
 * add rows through TestHost.MainSql. They steer selection through SessionManager.Current, whose
 * chapter, stack and ACS choices decide what ListBySelectedOptions returns. While the group is
 * locked, the counts cover only demo questions. LinkSpanishQuestion21To20 is internal and static,
 * so other test classes can call it.
 */
using System.Linq;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class QuestionBankTests : StartedTest
    {
        /// <summary>Adds question 21 (answers 211..213, correct 212) as the Spanish version of question 20.</summary>
        internal static void LinkSpanishQuestion21To20()
        {
            // The sample database has no LanguageLinked table, and without it the service reports
            // a single language. Both rows share ChainID 1, which ties question 20 to question 21.
            TestHost.MainSql("CREATE TABLE LanguageLinked (QuestionID INTEGER NOT NULL, ChainID INTEGER NOT NULL, Language TEXT NOT NULL)");
            TestHost.MainSql("INSERT INTO LanguageLinked VALUES (20, 1, 'ENGLISH'), (21, 1, 'SPANISH')");
            TestHost.MainSql("INSERT INTO Questions (QuestionID, QuestionText, Explanation) VALUES (21, 'Las cuatro fuerzas son', 'Sustentacion, peso, empuje y resistencia.')");
            TestHost.MainSql("INSERT INTO Answers (AnswerID, QuestionID, AnswerText, IsCorrect, SortBy) VALUES (211, 21, 'a', 0, 1), (212, 21, 'b', 1, 2), (213, 21, 'c', 0, 3)");
        }

        [Fact]
        public void TheSampleBankIsBrowsedFromGroupToAnswers()
        {
            // The sample data holds exactly one group.
            var group = Group.GetList().Single();
            Assert.Equal("1 Private Pilot PVT 26", $"{group.Id} {group.Name} {group.Abbreviation} {group.AppId}");
            Assert.Equal(new[] { 1 }, Group.GetInstalledIds());
            var test = Test.GetListByGroupId(1).Single();
            Assert.Equal("Private Pilot Airplane - PAR", test.FormattedNameAbbreviation);
            // The five questions are 20 to 100 in steps of 20.
            Assert.Equal(5, test.QuestionCount);

            // The count in each chapter name covers demo questions: 3 in chapter 1 (20, 40, 60)
            // and 2 in chapter 2 (80, 100).
            Assert.Equal(new[] { "Aerodynamics Only 3 in demo mode", "Weather Only 2 in demo mode" },
                         Chapter.ListBySelectedOptions().Select(c => c.FormattedName).ToArray());

            Assert.Equal(new[] { 20, 40, 60, 80, 100 }, Question.GetList(1).Select(q => q.Id).OrderBy(i => i).ToArray());
            var question = Question.GetById(60);
            Assert.True(question.LockAnswers);
            Assert.Equal(1, question.ChapterId);
            Assert.Equal("An increase in angle of attack, below the critical angle, increases", question.GetText());
            Assert.Equal("Both lift and induced drag grow with the angle of attack.", question.GetExplanation());
            Assert.Equal(new[] { 601, 602, 603 }, Answer.GetListByQuestionId(60).Select(a => a.Id).ToArray());
            Assert.Equal(601, Answer.GetAnswerByQuestionId(60).Id);
            Assert.Equal("drag only.", Answer.GetById(603).GetText());
            Assert.Equal("Pilot's Handbook of Aeronautical Knowledge, chapter 5", Reference.GetListByQuestionId(40).Single().Name);
            Assert.Empty(Reference.GetListByQuestionId(60));
            Assert.Equal("PLT512 - Weather theory", SubjectMatterCode.GetByQuestionId(80).FormattedCodeDescription);

            var languages = TinyIoCContainer.Current.Resolve<ILanguageService>();
            Assert.False(languages.IsMultiLanguage);
            Assert.Equal("ENGLISH", languages.GetDefaultLanguage().Name);
            // With only one language, asking for another language returns the same question id.
            Assert.Equal(60, languages.GetQuestionIdForCurrentLanguage(60, "SPANISH"));
        }

        [Fact]
        public void ChapterCountsWhileLockedKeepOnlyDemoQuestionsOfEnabledStacksAndListEmptyChaptersLast()
        {
            // SortBy 0 would put Navigation first, but it is listed last because it has no demo
            // questions.
            TestHost.MainSql("INSERT INTO Chapters (ChapterID, ChapterName, GroupID, SortBy) VALUES (3, 'Navigation', 1, 0)");
            // Questions 30 and 50 are not demo questions, so while locked they add nothing to any
            // chapter's count.
            TestHost.MainSql("INSERT INTO Questions (QuestionID, QuestionText) VALUES (30, 'not demo'), (50, 'not demo')");
            TestHost.MainSql("INSERT INTO QuestionsTests (QuestionID, TestID, LinkChapter) VALUES (30, 1, 2), (50, 1, 3)");
            Stack.Populate(new[] { 30, 50 }, 1);
            // Moves question 100 into stack 5, which the enabled stacks 1 to 4 leave out. That
            // cuts chapter 2 to one demo question (80).
            Stack.SetForQuestionId(5, 100);
            SessionManager.Current.EnabledStacks = Enumerable.Range(1, 4).ToList();

            var chapters = Chapter.ListBySelectedOptions();

            Assert.Equal(new[] { "Aerodynamics Only 3 in demo mode", "Weather Only 1 in demo mode", "Navigation 0 in demo mode" },
                         chapters.Select(c => c.FormattedName).ToArray());
            // The id list still includes the empty chapter 3.
            Assert.Equal(new[] { 1, 2, 3 }, Chapter.GetIdsForSelectedOptions());
            // With only a NullCriteria, the count ignores the lock and the stacks: chapter 2 holds
            // 80, 100 and 30.
            Assert.Equal(3, Question.CountForChapter(2, new System.Collections.Generic.List<QuestionFilter.ICriteria> { new QuestionFilter.NullCriteria() }));
            Assert.Equal("{\"id\":3,\"name\":\"Navigation\",\"formattedName\":\"Navigation 0 in demo mode\",\"questionCountText\":\"0 in demo mode\"," +
                         "\"groupId\":1,\"parentId\":0,\"score\":-1,\"children\":[]}", chapters[2].ToJson());
        }

        [Fact]
        public void SubjectMatterCodesByNamesKeepOnlyLearningStatementCodesForEveryName()
        {
            // Clearing IsLSC on code 1 hides it from every lookup below, including lookup by id.
            TestHost.MainSql("UPDATE SubjectMatterCodes SET IsLSC=0 WHERE ID=1");

            Assert.Equal(new[] { "PLT512" }, SubjectMatterCode.GetListByNames(new[] { "PLT242", "PLT512" }).Select(c => c.Code).ToArray());
            Assert.Equal(new[] { "PLT512" }, SubjectMatterCode.GetAvailableList().Select(c => c.Code).ToArray());
            Assert.Null(SubjectMatterCode.GetById(1));
        }

        [Fact]
        public void AcsCodesFormATreeWithQuestionCountsAndCheckStates()
        {
            // One area, PA.I, sits under the root PA with three leaf codes. K3 has no linked
            // questions.
            TestHost.MainSql("INSERT INTO ACS (ID, GroupID, ParentID, Code, Description, IsCompletedCode) VALUES " +
                             "(1, 1, 0, 'PA', 'Private', 0), (2, 1, 1, 'PA.I', 'Preflight', 0), (3, 1, 2, 'PA.I.A.K1', 'Lift', 1), " +
                             "(4, 1, 2, 'PA.I.A.K2', 'Weather', 1), (5, 1, 2, 'PA.I.A.K3', 'Unused', 1)");
            TestHost.MainSql("INSERT INTO QuestionsACS (QuestionID, ACSID) VALUES (20, 3), (40, 3), (80, 4)");
            // Only K1 is selected, which leaves the area partially checked.
            SessionManager.Current.AcsCodeIds = new System.Collections.Generic.List<int> { 3 };

            var area = AcsCode.ListBySelectedOptions().Single();

            // The area's 3 is the sum of its leaves: 2 for K1 plus 1 for K2. K3 has no questions
            // and is not among the children.
            Assert.Equal("PA.I 3 PartiallyChecked", $"{area.Code} {area.QuestionCount} {area.State}");
            Assert.Equal(new[] { "PA.I.A.K1 2 Checked", "PA.I.A.K2 1 Unchecked" },
                         area.Children.Select(c => $"{c.Code} {c.QuestionCount} {c.State}").ToArray());
            // Unspecified counts the sample questions with no ACS link: 60 and 100.
            Assert.Equal(2, AcsCode.Unspecified.QuestionCount);
            Assert.Equal(new[] { 20, 40 }, AcsCode.GetQuestionIdsByAcsId(3).OrderBy(i => i).ToArray());
            // The returned ids are questions 20, 40 and 80, which are linked to K1 and K2, whose
            // codes both start with PA.I.A.
            Assert.Equal(new[] { 20, 40, 80 }, AcsCode.GetListByNames(new[] { "PA.I.A" }).Select(c => c.Id).OrderBy(i => i).ToArray());

            // a code listed before its parent, and selected leaves at different depths under one area
            TestHost.MainSql("INSERT INTO ACS (ID, GroupID, ParentID, Code, Description, IsCompletedCode) VALUES " +
                             "(7, 1, 1, 'PA.II', 'Navigation', 0), (6, 1, 7, 'PA.II.A', 'Charts', 0), (8, 1, 7, 'PA.II.K1', 'Pilotage', 1), (9, 1, 6, 'PA.II.A.K1', 'Sectional', 1)");
            TestHost.MainSql("INSERT INTO QuestionsACS (QuestionID, ACSID) VALUES (60, 8), (100, 9)");
            // PA.II.K1 sits directly under the area and PA.II.A.K1 one level deeper. These two are
            // PA.II's only leaves and both are selected, so the area is fully checked with count 2
            // (questions 60 and 100).
            SessionManager.Current.AcsCodeIds = new System.Collections.Generic.List<int> { 3, 8, 9 };

            // Last() is PA.II, the second area.
            var navigation = AcsCode.ListBySelectedOptions().Last();
            Assert.Equal("PA.II 2 Checked", $"{navigation.Code} {navigation.QuestionCount} {navigation.State}");
        }

        [Fact]
        public void ALanguageLinkedTableGivesTheQuestionInTheChosenLanguageAndTheExplanationInItsOwn()
        {
            LinkSpanishQuestion21To20();
            var languages = TinyIoCContainer.Current.Resolve<ILanguageService>();

            Assert.True(languages.IsMultiLanguage);
            Assert.Equal(new[] { "ENGLISH", "SPANISH" }, languages.GetLanguagesForQuestionId(21).Select(l => l.Name).ToArray());
            // The question language is Spanish and the explanation language English. Question 20
            // therefore takes its text from linked question 21 but keeps its own English
            // explanation.
            UserSetting.CurrentQuestionLanguage = "SPANISH";
            UserSetting.CurrentExplanationLanguage = "ENGLISH";
            var question = Question.GetById(20);

            Assert.Equal("Las cuatro fuerzas son", question.GetText());
            Assert.Equal("Lift, weight, thrust and drag act on an airplane in flight.", question.GetExplanation());
        }
    }
}
