using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Ralrevia;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class SessionServiceTests : StartedTest
    {
        private static ISessionService Service => TinyIoCContainer.Current.Resolve<ISessionService>();

        /// <summary>
        /// Three questions: 601 and 202 are correct and 402 is wrong. The final MoveNext opens a
        /// fourth quiz that is left unanswered.
        /// </summary>
        private static StudySession Studied()
        {
            var session = SessionManager.Current;
            session.ChapterIds = new List<int> { 1 };
            session.Questions = new[] { 60, 20, 40 }.Select(Question.GetById).ToArray();
            var adapter = new QuizAdapter(session);
            adapter.MoveNext();
            adapter.QuizSolved(601);
            adapter.MoveNext();
            adapter.QuizSolved(202);
            adapter.MoveNext();
            adapter.QuizSolved(402);
            adapter.MoveNext();
            return session;
        }

        [Fact]
        public async Task ASavedSessionIsListedLoadedRenamedAndDeleted()
        {
            var session = Studied();
            session.Name = "Aerodynamics";
            var before = DateTime.Now;
            var id = await Service.SaveAsync(session);
            // The id is the local time as MMddHHmmssfff. For example, 4 Mar 05:06:07.089 gives
            // 304050607089, since the leading zero is lost in the long.
            Assert.InRange(id, long.Parse(before.ToString("MMddHHmmssfff")), long.Parse(DateTime.Now.ToString("MMddHHmmssfff")));

            var listed = (await Service.GetLocalListAsync()).Single();
            Assert.Equal(new object[] { id, "Aerodynamics", "Private Pilot" }, new object[] { listed.Id, listed.Name, listed.GroupName });

            var loaded = (await Service.LoadAsync(id)).Value;
            Assert.Equal(new[] { 60, 20, 40 }, loaded.Questions.Select(q => q.Id).ToArray());
            Assert.Equal(new[] { 1 }, loaded.ChapterIds.ToArray());
            // Study 1 asks continuously: the fourth quiz (60 again, unanswered) is not kept.
            Assert.Equal(new[] { "60:601:Correct", "20:202:Correct", "40:402:Wrong" },
                loaded.Quizes.Select(q => $"{q.Question.Id}:{q.UserAnswer}:{q.Status}").ToArray());
            Assert.Equal(1, loaded.Position);

            // The new name is trimmed before it is stored.
            Assert.True((await Service.RenameAsync(id, "  Wings ")).IsSuccess);
            Assert.Equal("Wings", (await Service.GetLocalListAsync()).Single().Name);

            Assert.True((await Service.DeleteAsync(id)).IsSuccess);
            Assert.Empty(await Service.GetLocalListAsync());
            // Deleting records the session in DELETEHISTORY and removes its quizzes.
            Assert.Equal(1, DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM DELETEHISTORY WHERE TABLENAME='SESSION' AND DELETEDID=?", id));
            Assert.Equal(0, DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM QUIZ WHERE SESSIONID=?", id));
        }
        [Fact]
        public async Task TheDefaultSessionKeepsItsSettingsAndTheAutosaveKeepsTheRun()
        {
            var session = Studied();
            session.StudyMode = new LearningMode();
            session.EnabledStacks = new List<int> { 2, 4 };
            // SaveDefault keeps the settings only. The questions and quizzes are saved by
            // Autosave.
            SessionManager.SaveDefault();
            SessionManager.Autosave();

            SessionManager.LoadDefault();
            var loaded = SessionManager.Current;
            // LoadDefault replaces Current with a new instance.
            Assert.NotSame(session, loaded);
            Assert.Equal(new object[] { StudyMode.Variant.Learning, "2,4", 1, 0, 0, 0 }, new object[] { StudyMode.GetStudyModeVariant(loaded.StudyMode),
                string.Join(",", loaded.EnabledStacks), loaded.ChapterIds.Single(), loaded.Questions.Length, loaded.Quizes.Count, loaded.Position });
            // An empty stack list round-trips as empty instead of falling back to all stacks.
            loaded.EnabledStacks = new List<int>();
            SessionManager.SaveDefault();
            SessionManager.LoadDefault();
            Assert.Empty(SessionManager.Current.EnabledStacks);

            Assert.True(SessionManager.IsAutosaveExists);
            // The autosave is not listed among the local sessions.
            Assert.Empty(await Service.GetLocalListAsync());
            // Learning asks until each is correct once: the wrong and the unanswered quizzes are not kept.
            var autosaved = (await Service.LoadAsync(SessionManager.AutosaveSessionId)).Value;
            Assert.Equal(new object[] { 3, 2, 1 }, new object[] { autosaved.Questions.Length, autosaved.Quizes.Count, autosaved.Position });

            SessionManager.ClearAutosave();
            Assert.False(SessionManager.IsAutosaveExists);
            // Clearing the autosave records id -2 in DELETEHISTORY.
            Assert.Equal(1, DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM DELETEHISTORY WHERE TABLENAME='SESSION' AND DELETEDID=-2"));
        }

        [Fact]
        public async Task ASessionWithoutQuestionsNotSavedHereOrOfAnotherUserDoesNotLoad()
        {
            // A session without questions still gets an id, but it refuses to load.
            var empty = await Service.SaveAsync(SessionManager.Current);
            Assert.Equal(RalreviaHelper.TextConstants.SESSION_WITHOUT_QUESTIONS, (await Service.LoadAsync(empty)).Error);

            // Any other id, or a session of another user, is looked for among the cloud sessions,
            // which stop at the unlock gate while locked.
            Assert.True(Service.IsCloudSession(empty + 1));
            Assert.Equal(RalreviaHelper.TextConstants.CLOUD_SESSION_DEMO_MESSAGE, (await Service.LoadAsync(empty + 1)).Error);
            var studied = await Service.SaveAsync(Studied());
            // After the user switch, the earlier session is neither listed nor loadable locally.
            UserSetting.CurrentUserId = 5;
            Assert.Empty(await Service.GetLocalListAsync());
            Assert.Equal(RalreviaHelper.TextConstants.CLOUD_SESSION_DEMO_MESSAGE, (await Service.LoadAsync(studied)).Error);
        }
    }
}
