/*
 * Runs the database step. It first records in the task's IsUpToDate whether the downloaded
 * database carries a release-date setting. It then applies the update with the strategy chosen by
 * the task's CurrentDataUpdateType and calls DataManager.Connect after the main database has been
 * written. Unless the task was cancelled, it moves on to the audio state. Every exception,
 * including one after a cancel, is reported as a failed step with its message.
 */
using CommonLibrary.FileSystem;
using GroundSchool.Core.DataModels;

using System;

using SQLite;

namespace GroundSchool.Core.Network.Update
{
    public class UpdateDatabaseState : IUpdateState
    {
        UpdateTask updateTask;
        ITaskUI updateTaskUI;

        public UpdateDatabaseState(UpdateTask updateTask)
        {
            this.updateTask = updateTask;
            updateTaskUI = updateTask.UpdateTaskUI;
        }

        public void CheckReachability()
        {
            // need for interface, not used in this state
            updateTask.SetStepFailed("Update failed");
        }

        public void DownloadUpdate()
        {
            // need for interface, not used in this state
            updateTask.SetStepFailed("Update failed");
        }

        public void UpdateDatabase()
        {
            updateTaskUI.SetStatus(TaskStatus.Working, "Updating database ...", -1);

            try
            {
                // Runs before the update method so IsUpToDate reflects the downloaded file; it
                // registers the UPDATE context, which PatchMethod registers again.
                CheckIfDatabaseUpToDate();

                DataUpdateMethodFactory
                    .GetUpdateMethod(updateTask.CurrentDataUpdateType)
                    .UpdateDatabase(updateTask.Config);

                // Connect is called only after the replace or patch has finished writing the main
                // database.
                DataManager.Connect();

                if (!updateTask.IsCancelled)
                {
                    updateTask.CurrentState = updateTask.AudioUpdateState;
                }
            }
            catch (Exception e)
            {
                updateTask.SetStepFailed(e.Message);
            }

        }

        private void CheckIfDatabaseUpToDate()
        {
            DSDatabase.SetDB(updateTask.Config.UpdateDbName, "UPDATE");
            // LIKE without wildcards matches 'AppDateOfRelease' exactly, ignoring ASCII case.
            var sqlStatement = "SELECT SValue FROM TBLSETTINGS WHERE SName LIKE 'AppDateOfRelease'";
            var newReleaseDateString = DSDatabase.Context["UPDATE"].GetScalar<string>(sqlStatement);

            // A missing or blank value sets IsUpToDate to true, and any non-blank value sets it to
            // false.
            updateTask.IsUpToDate = string.IsNullOrWhiteSpace(newReleaseDateString);
        }

        public void RemoveUpdateDatabase()
        {
            // need for interface, not used in this state
            updateTask.SetStepFailed("Update failed");
        }

        public void AudioUpdate()
        {
            // need for interface, not used in this state
            updateTask.SetStepFailed("Update failed");
        }
    }
}
