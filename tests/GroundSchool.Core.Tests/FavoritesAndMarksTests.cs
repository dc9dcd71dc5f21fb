/*
 * Checks favorites and marks kept in the USER database. Toggling adds or removes a row for a
 * question, and each removal writes a DELETEHISTORY row naming its table and record id. The
 * overloads taking a session id and a user id keep a separate set of rows, which is deleted
 * together with that session.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels.UserDatabase;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class FavoritesAndMarksTests : StartedTest
    {
        /// <summary>
        /// The id is the favorite's or mark's own record id, not the question id.
        /// </summary>
        private static int Deleted(string table, long? id) =>
            DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM DELETEHISTORY WHERE TABLENAME=? AND DELETEDID=?", table, id);

        [Fact]
        public void ToggledQuestionsAreFavoritesOrMarksUntilToggledAgain()
        {
            Favorite.Toggle(20);
            Favorite.Toggle(60);
            Mark.Toggle(40);

            Assert.Equal(new[] { true, false, true }, new[] { 20, 40, 60 }.Select(Favorite.IsFavorite).ToArray());
            Assert.Equal(new[] { false, true, false }, new[] { 20, 40, 60 }.Select(Mark.IsMarked).ToArray());
            Assert.Equal(new[] { 20, 60 }, Favorite.GetQuestionList().Select(q => q.Id).OrderBy(i => i).ToArray());
            Assert.Equal(new[] { 20, 60 }, Favorite.GetQuestionsCache().OrderBy(i => i).ToArray());
            Assert.Equal(new[] { 40 }, Mark.GetQuestionsCache().ToArray());

            // The record ids are read while the rows still exist, since the toggles below remove
            // them.
            var favorite = Favorite.ForQuestionId(20).Id;
            var mark = Mark.ForQuestionId(40).Id;
            Favorite.Toggle(20);
            Mark.Toggle(40);
            Assert.False(Favorite.IsFavorite(20));
            Assert.False(Mark.IsMarked(40));
            // Exactly one history row is written for each removed record.
            Assert.Equal(new[] { 1, 1 }, new[] { Deleted("FAVORITE", favorite), Deleted("MARK", mark) });
        }
        [Fact]
        public async Task FavoritesAndMarksBelongToTheirSessionAndGoWithIt()
        {
            var user = UserSetting.CurrentUserId;
            var service = TinyIoCContainer.Current.Resolve<ISessionService>();
            var saved = await service.SaveAsync(SessionManager.Current);
            Favorite.Toggle(20);
            Favorite.Toggle(80);
            // The favorite, mark and stack for question 40 belong to the saved session, so the
            // plain IsFavorite(40) below stays false.
            Favorite.Toggle(40, saved, user);
            Mark.Toggle(40, saved, user);
            Stack.ForQuestionId(40, saved, user);
            Assert.Equal(new[] { false, true }, new[] { Favorite.IsFavorite(40), Favorite.IsFavorite(40, saved, user) });
            Assert.Equal(new[] { 40 }, Favorite.GetQuestionList(saved, user).Select(q => q.Id).ToArray());

            // counts is read at indexes 1 to 5; the 1 at index 5 comes from question 80, which is
            // set to stack 5 here.
            Stack.SetForQuestionId(5, 80);
            SessionManager.Current.ChapterIds = new List<int> { 1, 2 };
            var counts = Stack.GetFavoritesQuestionCountForStacks();
            Assert.Equal(new[] { 0, 0, 1, 0, 1 }, Enumerable.Range(1, 5).Select(i => counts[i]).ToArray());

            // 60 was never a favorite, so only 20 is removed and only one FAVORITE history row
            // appears.
            Favorite.Remove(new[] { 20, 60 });
            Assert.Equal(new[] { 80 }, Favorite.GetQuestionsCache().ToArray());
            Assert.Equal(1, DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM DELETEHISTORY WHERE TABLENAME='FAVORITE'"));

            // Deleting the session takes its favorite, mark and stack rows with it, while the
            // plain favorite 80 stays.
            await service.DeleteAsync(saved);
            Assert.Equal(new[] { false, false, true }, new[] { Favorite.IsFavorite(40, saved, user), Mark.IsMarked(40, saved, user), Favorite.IsFavorite(80) });
            Assert.Equal(0, DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM STACK WHERE SESSIONID=?", saved));
        }
    }
}
