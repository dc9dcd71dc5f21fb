/*
 * Updates per-question audio once the data update has been downloaded. It registers the update,
 * user and main databases under fixed context names and copies the bundled user.db into place if
 * the user database is missing. Audio files for ids that the update's tblDeleted lists under the
 * audio table are deleted, and audio records for questions flagged AudioStatus=1 in the update are
 * reset to Empty. It then walks every question in the main database, downloading audio not
 * available for the group and saving each record's new status. The config is kept in a field, so
 * each call overwrites the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonLibrary.FileSystem;
using CommonLibrary.Network;

using SQLite;

using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.Network.Update
{
    class NormalAudioUpdateMethod: IAudioUpdateMethod
    {
        /// <summary>
        /// The value of tblDeleted.TableName that marks a row as deleted audio.
        /// </summary>
        const string questionAudioUpdateTableName = "tblQuestionAudioUpdate";

        /// <summary>
        /// These are context keys for DSDatabase; MAIN_UPDATE and UPDATE are the same keys
        /// PatchMethod uses, so both register the same files under them.
        /// </summary>
        private readonly string MainDbContext = "MAIN_UPDATE";
        private readonly string UserDbContext = "USER_UPDATE";
        private readonly string UpdateDbContext = "UPDATE";

        private UpdateConfig config;

        public void UpdateAudio(UpdateConfig config)
        {
            this.config = config;

            // Without a downloaded update file the method does nothing at all, including the
            // download of missing audio.
            if (DSFile.Exists(config.UpdateDbName))
            {
                // SetDB
                DSDatabase.SetDB(config.UpdateDbName,UpdateDbContext);
                DSDatabase.SetDB(config.UserDbName,UserDbContext);
                DSDatabase.SetDB(config.MainDbName,MainDbContext);

                // Install UserDb if needed
                InstallUserDbIfNeeded();

                // Cleanup audio
                CleanupAudioFiles();

                // Mark audio that needs update
                MarkAudioThatNeedUpdate();

                // Finally: download audio files
                DownloadAudioFiles();
            }
        }

        private void InstallUserDbIfNeeded()
        {
            // The copy happens only when the file is absent, so an existing user database is never
            // overwritten.
            if (!DSFile.Exists(config.UserDbName))
            {
                // Copy original user database
                var originalFile = ApplicationData.Instance.GetFullPathInAssetsFolder("user.db");
                DSFile.Copy(originalFile,config.UserDbName);
            }
        }

        void MarkAudioThatNeedUpdate()
        {
            // Reads from the update database, but the status change below is saved into the user
            // database.
            var questionIds = DSDatabase.Context[UpdateDbContext]
                                        .RunQuery("SELECT QuestionID FROM Questions WHERE AudioStatus=1")
                                        .Select(x => Convert.ToInt32(x["QuestionID"]))
                                        .ToArray();

            foreach (var qid in questionIds)
            {
                var audio = GetAudioForQuestionId(qid);

                if (audio != null)
                {
                    audio.Status = Audio.AudioStatus.Empty;
                    DSDatabase.Context[UserDbContext].Save(audio);
                }
            }
        }

        private void DownloadAudioFiles()
        {
            var questionIds = GetQuestionIds();

            float updateStatus = 0.0f;
            // Example: 200 questions give 0.5 per question. With no questions this is float
            // infinity, but the loop then never runs.
            var progressPerStep = (float)100.0 / questionIds.Count;

            var totalCount = questionIds.Count;
            var currentCount = 0;

            foreach (var qid in questionIds)
            {
                // Checked once per question; it throws OperationCanceledException, which
                // AudioUpdateState turns into a cancelled step.
                config.TokenSource.Token.ThrowIfCancellationRequested();

                var audio = GetAudioForQuestionId(qid);

                if (!IsAudioAvailable(audio))
                {
                    var url = new AudioUpdateUrl(UpdateTask.AudioUpdateType.Normal, qid);
                    var urlString = url.GetUrlString();

                    try
                    {
                        // Update audio
                        var fileName = GetAudioFileName(audio);
                        NetworkHelper.DownloadFile(urlString,fileName,config.TokenSource.Token, null, 5000);

                        audio.Status = Audio.AudioStatus.NeedDecryption;
                    }
                    catch
                    {
                        // A download error for one question does not stop the loop; the record is
                        // marked Empty and the next question is tried.
                        audio.Status = Audio.AudioStatus.Empty;
                    }
                    finally
                    {
                        // The record is saved whether the download succeeded or failed.
                        DSDatabase.Context[UserDbContext].Save(audio);
                    }
                }

                // Update status bar
                currentCount += 1;
                // Progress counts every question, including those skipped because their audio is
                // already available.
                updateStatus += progressPerStep;

                config.UpdateTaskUI.SetStatus(TaskStatus.Working,
                                          string.Format("Updating Audio File {0} of {1}", currentCount, totalCount), (int)updateStatus);
            }
        }

        private string GetAudioFileName(Audio audio)
        {
            return audio.GetFullNameForGroupId(config.GroupId);
        }

        private Audio GetAudioForQuestionId(int questionId)
        {
            return Audio.ReadOrCreate(questionId, UserDbContext);
        }

        private bool IsAudioAvailable(Audio audio)
        {
            return audio.AvailableForGroup(config.GroupId);
        }

        List<int> GetQuestionIds()
        {
            return DSDatabase.Context[MainDbContext]
                            .RunQuery("SELECT QuestionID FROM Questions")
                            .Select(x => Convert.ToInt32(x["QuestionID"]))
                            .ToList();
        }

        private void CleanupAudioFiles()
        {
            var deletedIds = GetDeleteIds();

            float updateStatus = 0.0f;
            // With an empty list this is infinity, but the loop below then doesn't run.
            var progressPerStep = (float)100.0 / deletedIds.Count;

            foreach (var deleteId in deletedIds)
            {
                // The path comes from Audio.PathForId for the id, group and user context; a file
                // already gone is skipped.
                var key = GetPathForAudioId(deleteId);

                if (DSFile.Exists(key))
                {
                    DSFile.Delete(key);
                }

                updateStatus += progressPerStep;

                config.UpdateTaskUI.SetStatus(TaskStatus.Working, "Cleanup audio ...", (int)updateStatus);
            }
        }

        private string GetPathForAudioId(int deleteId)
        {
            return Audio.PathForId(deleteId,config.GroupId,UserDbContext);
        }

        List<int> GetDeleteIds()
        {
            return DSDatabase.Context[UpdateDbContext]
                                .RunQuery("SELECT DelID FROM tblDeleted WHERE TableName=?", questionAudioUpdateTableName)
                                .Select(x => Convert.ToInt32(x["DelID"]))
                                .ToList();
        }
    }
}
