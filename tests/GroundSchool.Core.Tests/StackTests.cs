using System.Collections.Generic;
using System.Linq;
using GroundSchool.Core.DataModels.UserDatabase;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class StackTests : StartedTest
    {
        /// <summary>
        /// Lists the stack rows of one session (0 by default) as question:stack, sorted by question
        /// id.
        /// </summary>
        private static string Stacks(long sessionId = 0) => string.Join(",", DSDatabase.Context["USER"].List<Stack>()
            .Where(s => s.SessionId == sessionId).OrderBy(s => s.QuestionId).Select(s => $"{s.QuestionId}:{s.StackNumber}"));

        [Fact]
        public void QuestionsStartInStackThreeAndAreCountedWhereTheyAreMoved()
        {
            // A question with no row starts in stack 3.
            Assert.Equal(3, Stack.ForQuestionId(20).StackNumber);
            Stack.MoveHigher(new[] { 20, 40 });
            Stack.MoveLower(new[] { 60 });
            Stack.SetForQuestionId(5, 80);

            SessionManager.Current.ChapterIds = new List<int> { 1, 2 };
            var counts = Stack.GetQuestionCountForStacks();
            // Stack 1 is empty. Stack 2 holds 60, stack 3 holds 100, stack 4 holds 20 and 40, and
            // stack 5 holds 80.
            Assert.Equal(new[] { 0, 1, 1, 2, 1 }, Enumerable.Range(1, 5).Select(i => counts[i]).ToArray());
        }

        [Fact]
        public void StackNumbersStayWithinOneToFive()
        {
            // 9 and 0 are ignored, moves stop at stacks 5 and 1, and stack 6 in Populate is
            // ignored.
            Stack.SetForQuestionId(9, 20);
            Stack.SetForQuestionId(0, 40);
            Stack.SetForQuestionId(5, 60);
            Stack.MoveHigher(60);
            Stack.SetForQuestionId(1, 80);
            Stack.MoveLower(80);
            Stack.Populate(new[] { 100 }, 6);
            Assert.Equal("20:3,40:3,60:5,80:1,100:3", Stacks());

            // Populate overwrites the stacks already set for 20 and 40.
            Stack.Populate(new[] { 20, 40 }, 2);
            Assert.Equal("20:2,40:2,60:5,80:1,100:3", Stacks());
            Stack.PopulateDefaults();
            Assert.Equal("20:3,40:3,60:3,80:3,100:3", Stacks());
        }

        [Fact]
        public void UpdateConsistencyFollowsTheQuestionsOfTheMainDatabase()
        {
            Assert.True(Stack.IsConsistent);
            Stack.SetForQuestionId(5, 20);
            // A new question without a stack row breaks consistency. Updating adds it at stack 3
            // and keeps 20 at stack 5.
            TestHost.MainSql("INSERT INTO Questions (QuestionID, QuestionText, Explanation, SourceID, LockAnswers, LSCID) VALUES (120, 'q', 'e', 'PAR-0120', 0, 1)");
            Assert.False(Stack.IsConsistent);
            Stack.UpdateConsistency();
            Assert.Equal("20:5,40:3,60:3,80:3,100:3,120:3", Stacks());

            // Rows of deleted questions are dropped.
            TestHost.MainSql("DELETE FROM Questions WHERE QuestionID IN (100, 120)");
            Stack.UpdateConsistency();
            Assert.Equal("20:5,40:3,60:3,80:3", Stacks());
            Assert.True(Stack.IsConsistent);

            // A question asked in another session gets its own row there; removing that session leaves the default's.
            Assert.Equal(3, Stack.ForQuestionId(40, 7, UserSetting.CurrentUserId).StackNumber);
            Stack.RemoveAllForSession(7);
            Assert.Equal("", Stacks(7));
            // Removing the default session's rows breaks consistency. Updating rebuilds them all
            // at stack 3, so 20 loses its stack 5.
            Stack.RemoveAllForSession(SessionManager.DefaultSessionId);
            Assert.False(Stack.IsConsistent);
            Stack.UpdateConsistency();
            Assert.Equal("20:3,40:3,60:3,80:3", Stacks());
        }
    }
}
