/*
 * Runs the data update end to end against a StandInServer. Each test edits the server's copy of
 * main.db through ServerSql, then Update builds an UpdateTask from the default config with a Ui
 * that records every status line, starts it and returns it. The server copy is taken from the
 * packaged asset before the constructor adds AppServerURL to the local main database, so the
 * server's data lacks that row. Assertions read the Ui log, the task's flags and the local data
 * right after Start returns, so they rely on Start finishing the update first. A hook on the Ui
 * can cancel the task from inside a status report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonLibrary.EncryptorDecryptor;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Network;
using GroundSchool.Core.Network.Update;
using GroundSchool.Core.QuestionFilter;
using GroundSchool.Example;
using GroundSchool.StandIn;
using SQLite;
using TinyIoC;
using Xunit;

namespace GroundSchool.Core.Tests
{
    /// <summary>The data update against the stand-in update server, which starts with the packaged main.db.</summary>
    public class DataUpdateTests : StartedTest, IDisposable
    {
        /// <summary>
        /// Suffix that each completed message in these tests ends with.
        /// </summary>
        private const string BackToMenu = " You will now be returned to the main menu.";
        private readonly StandInServer server;
        private readonly Ui ui = new Ui();

        public DataUpdateTests()
        {
            var serverFolder = TestHost.NewFolder();
            // Local and server data start identical, so any difference the update finds comes from
            // the test's own ServerSql edits.
            File.Copy(ApplicationData.Instance.GetFullPathInAssetsFolder("main.db"), Path.Combine(serverFolder, "main.db"));
            server = new StandInServer(serverFolder);
            // The address row is added only to the local database, not to the server's copy made
            // just above.
            TestHost.MainSql("INSERT INTO tblSettings (SName, SValue) VALUES ('AppServerURL', ?)", server.Url);
        }

        public void Dispose() => server.Dispose();

        [Fact]
        public void APatchAppliesTheChangedRowsAndDeletesTheRemovedOnes()
        {
            // Changes a question text, removes answer 203 and question 100 with its QuestionsTests
            // rows, and changes the release setting.
            ServerSql("UPDATE Questions SET QuestionText='The forces on an airplane in flight are' WHERE QuestionID=20",
                      "DELETE FROM Answers WHERE AnswerID=203",
                      "DELETE FROM Questions WHERE QuestionID=100",
                      "DELETE FROM QuestionsTests WHERE QuestionID=100",
                      "UPDATE tblSettings SET SValue='2/1/2024 12:00:00 AM' WHERE SName='AppDateOfRelease'");

            var task = Update();

            Assert.Equal("Completed: Your data has been updated." + BackToMenu, ui.Log.Last());
            Assert.Equal("The forces on an airplane in flight are", Question.GetById(20).GetText());
            // Answer 203 is gone locally too, so rows missing on the server are deleted rather
            // than kept.
            Assert.Equal(new[] { 201, 202 }, Answer.GetListByQuestionId(20).Select(a => a.Id).ToArray());
            // Sorted because the order of GetList is not part of the check.
            Assert.Equal(new[] { 20, 40, 60, 80 }, Question.GetList().Select(q => q.Id).OrderBy(id => id).ToArray());
            Assert.Equal(0, DSDatabase.GetScalar<int>("SELECT count(*) FROM QuestionsTests WHERE QuestionID=100"));
            Assert.Equal(new DateTime(2024, 2, 1), Setting.DateOfRelease);
            // The downloaded update database is removed once it has been applied.
            Assert.False(File.Exists(task.Config.UpdateDbName));
        }

        [Fact]
        public void AReplaceCopiesTheServersMainDatabaseOverTheOwnAndALaterPatchDeletesWhatItBrought()
        {
            ServerSql("UPDATE Questions SET QuestionText='Replaced' WHERE QuestionID=20",
                      "INSERT INTO Answers (AnswerID, QuestionID, AnswerText, IsCorrect, SortBy) VALUES (204, 20, 'd', 0, 4)",
                      "UPDATE tblSettings SET SValue='3/1/2024 12:00:00 AM' WHERE SName='AppDateOfRelease'");

            Update(replace: true);

            // Replace mode reports its own step.
            Assert.Contains("Working: Replacing database...", ui.Log);
            Assert.Equal("Completed: Your data has been updated." + BackToMenu, ui.Log.Last());
            Assert.Equal("Replaced", Question.GetById(20).GetText());
            Assert.Equal(new[] { 201, 202, 203, 204 }, Answer.GetListByQuestionId(20).Select(a => a.Id).ToArray());
            Assert.Equal(new DateTime(2024, 3, 1), Setting.DateOfRelease);
            // After the replace, the local AppServerURL is empty, because the whole local main
            // database now comes from the server's copy, which never had that row.
            Assert.Equal("", Setting.GetSettingValue("AppServerURL", ""));

            ServerSql("DELETE FROM Answers WHERE AnswerID=204",
                      "UPDATE tblSettings SET SValue='4/1/2024 12:00:00 AM' WHERE SName='AppDateOfRelease'");
            // Adds the address back so the second update can reach the server.
            TestHost.MainSql("INSERT INTO tblSettings (SName, SValue) VALUES ('AppServerURL', ?)", server.Url);

            Update();

            // Answer 204, brought by the replace, is deleted by the patch once the server drops
            // it.
            Assert.Equal(new[] { 201, 202, 203 }, Answer.GetListByQuestionId(20).Select(a => a.Id).ToArray());
            Assert.Equal(new DateTime(2024, 4, 1), Setting.DateOfRelease);
        }

        [Fact]
        public void DataOfTheServersReleaseIsUpToDateAndWhileLockedTheAudioStepIsSkipped()
        {
            // The server's data has no changes, so the update finds nothing to apply.
            var task = Update();

            Assert.True(task.IsUpToDate);
            Assert.Equal("Completed: Your data is up to date." + BackToMenu, ui.Log.Last());
            // The audio step does not run here, unlike in the test that registers AudioPurchased.
            Assert.DoesNotContain("Working: Updating audio ...", ui.Log);
            // A successful run records LastUpdateDate; the two-hour window only requires that the
            // value is recent.
            Assert.True(UserSetting.LastUpdateDate > DateTime.Now.AddHours(-2));
            Assert.Equal("The four forces acting on an airplane in flight are", Question.GetById(20).GetText());
        }

        [Fact]
        public void AnUnreachableServerFailsTheUpdate()
        {
            server.Dispose();

            var task = Update();

            Assert.True(task.IsFailed);
            // Exactly two status lines appear: connecting, then the failure.
            Assert.Equal(new[] { "Working: Connecting ...", "Failed: Remote server is unreachable. Please check your network connection." }, ui.Log.ToArray());
            // A failed update leaves LastUpdateDate unset.
            Assert.Equal(DateTime.MinValue, UserSetting.LastUpdateDate);
        }

        [Fact]
        public void ACancelDuringTheDownloadStopsTheUpdateAndRemovesTheDownload()
        {
            ServerSql("UPDATE Questions SET QuestionText='Replaced' WHERE QuestionID=20");

            // Cancels inside the first status whose text starts with the download prefix. Replace
            // mode is used so that, without the cancel, the server change would overwrite the
            // local text.
            var task = Update(replace: true, cancelOn: "Working: Downloading file");

            Assert.True(task.IsCancelled);
            Assert.Equal("Cancelled: Update canceled", ui.Log.Last());
            // Neither a failure nor the replace step follows the cancel.
            Assert.DoesNotContain(ui.Log, s => s.StartsWith("Failed") || s.StartsWith("Working: Replacing"));
            Assert.False(File.Exists(task.Config.UpdateDbName));
            // The local data keeps its original text.
            Assert.Equal("The four forces acting on an airplane in flight are", Question.GetById(20).GetText());
        }

        [Fact]
        public void WithAudioPurchasedTheAudioStepDownloadsTheAudioTheServerHolds()
        {
            // Audio ids: the test's own encoding data, 8 characters for each question id from 1 to 32769.
            var codes = string.Concat(Enumerable.Range(1, 32769).Select(id => $"Q{id:D7}"));
            // Stores the codes encrypted under EncodingData; id 20 gives "Q0000020" through the D7
            // format, matching the file name written on the server.
            TestHost.MainSql("INSERT INTO tblSettings (SName, SValue) VALUES ('EncodingData', ?)", DSEncryptorDecryptor.Encrypt(codes));
            Directory.CreateDirectory(Path.Combine(server.DataFolder, "audio"));
            File.WriteAllText(Path.Combine(server.DataFolder, "audio", "Q0000020.mp3"), "ID3 audio of question 20");
            File.WriteAllText(Path.Combine(server.DataFolder, "audio", "Q0000060.mp3"), "ID3 audio of question 60");
            // Registers an ApplicationData that reports the audio as purchased, so the audio step
            // runs.
            TinyIoCContainer.Current.Register<ApplicationData>(new AudioPurchased(Folder));

            Update();

            Assert.Contains("Working: Updating audio ...", ui.Log);
            // Five audio steps, matching the five question ids checked below.
            Assert.Contains("Working: Updating Audio File 5 of 5", ui.Log);
            Assert.Equal("Completed: Your data is up to date." + BackToMenu, ui.Log.Last());
            // Status 1 is set only for the two questions whose files the server holds.
            Assert.Equal(new[] { 20, 60 }, new[] { 20, 40, 60, 80, 100 }.Where(id => Audio.ForQuestionId(id).Status == 1).ToArray());
            Assert.Equal("ID3 audio of question 60", File.ReadAllText(Audio.PathForId(60)));
            // No file is written for a question the server has no audio for.
            Assert.False(File.Exists(Audio.PathForId(40)));
        }

        [Fact]
        public void TheAudioOfAQuestionCountsWhenItIsAvailableAndItsFileHoldsSound()
        {
            // The fresh user database has no audio yet, and PathForId answers an empty string for
            // a question without a record.
            Assert.False(Audio.IsAvailable);
            Assert.Equal("", Audio.PathForId(20));

            // ReadOrCreate gives a record that is stored only once it is saved to the USER
            // database.
            var created = Audio.ReadOrCreate(20);
            created.Status = (int)Audio.StatusVariant.Available;
            DSDatabase.Context["USER"].Save(created);
            File.WriteAllText(created.FullName, "ID3 audio of question 20");
            // Question 40 is saved with its default status, not Available.
            DSDatabase.Context["USER"].Save(Audio.ReadOrCreate(40));
            var tooShort = Audio.ReadOrCreate(60);
            tooShort.Status = (int)Audio.StatusVariant.Available;
            DSDatabase.Context["USER"].Save(tooShort);
            // Question 60 is Available, but its file holds only three characters.
            File.WriteAllText(tooShort.FullName, "ID3");

            Assert.True(Audio.IsAvailable);
            // Reading 20 again returns the saved record rather than a new one.
            Assert.Equal(created.UniqueName, Audio.ReadOrCreate(20).UniqueName);
            Assert.Equal(created.FullName, Audio.PathForId(20));
            // Compared after GetFullPath, so only the resolved location has to match.
            Assert.Equal(created.FullName, Path.GetFullPath(Audio.PathForId(20, Setting.GroupId, "USER")));
            // AudioCriteria keeps only 20: 40 is not Available, and 60's three-character file does
            // not count as sound.
            Assert.Equal(new[] { 20 }, new AudioCriteria().MeetCriteria(Question.GetList()).Select(q => q.Id).ToArray());
        }

        private UpdateTask Update(bool replace = false, string cancelOn = null)
        {
            var config = UpdateConfig.Default.WithUpdateTaskUI(ui);
            var task = new UpdateTask(replace ? config.WithReplaceDataUpdateType() : config);
            // The hook is set before Start so it sees the first status; Cancel then runs inside
            // the same call that reports that status.
            ui.OnStatus = line =>
            {
                if (cancelOn != null && line.StartsWith(cancelOn))
                {
                    task.Cancel();
                }
            };
            task.Start();
            return task;
        }

        private void ServerSql(params string[] statements)
        {
            // One connection runs all the statements in the given order.
            using (var db = new SQLiteConnection(server.MainDbPath))
            {
                foreach (var statement in statements)
                {
                    db.Execute(statement);
                }
            }
        }

        /// <summary>The caller's part of an update: it shows each status; this one keeps them as "Status: text".</summary>
        private class Ui : ITaskUI
        {
            /// <summary>
            /// Each entry is the TaskStatus name and the text, joined by ": ".
            /// </summary>
            public readonly List<string> Log = new List<string>();
            public Action<string> OnStatus = line => { };

            /// <summary>
            /// progressValue is not recorded.
            /// </summary>
            public void SetStatus(TaskStatus status, string text, float progressValue = -1)
            {
                Log.Add($"{status}: {text}");
                // The hook receives the line just added.
                OnStatus(Log.Last());
            }
        }

        /// <summary>A caller whose user has bought the audio: this test's own answer to the purchase check.</summary>
        private class AudioPurchased : ExampleApplicationData
        {
            public AudioPurchased(string baseFolder) : base(baseFolder)
            {
            }

            /// <summary>
            /// Reports the audio as purchased for every group id, including null.
            /// </summary>
            public override bool IsAudioPurchased(int? groupId = null) => true;
        }
    }
}
