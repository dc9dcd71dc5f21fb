using System;

namespace GroundSchool.Core.Network.Update
{
    /// <summary>
    /// State in which only AudioUpdate does any work. Calling any other step here marks the step
    /// failed.
    /// </summary>
    public class AudioUpdateState : IUpdateState
    {
        UpdateTask updateTask;
        ITaskUI updateTaskUI;

        public AudioUpdateState(UpdateTask updateTask)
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
            // need for interface, not used in this state
            updateTask.SetStepFailed("Update failed");
        }

        public void RemoveUpdateDatabase()
        {
            // need for interface, not used in this state
            updateTask.SetStepFailed("Update failed");
        }

        /**
         * Steps for Audio update:
         * 1) Check if we need to update 
         * 2) Get audio update files and save to safe storage folder /Audio
         * */
        public void AudioUpdate()
        {
            // Check if user purchased audio and if audio is up to date
            if (ApplicationData.Instance.IsAudioPurchased(updateTask.Config.GroupId))
            {
                updateTaskUI.SetStatus(TaskStatus.Working, "Updating audio ...", -1);

                try
                {
                    AudioUpdateMethodFactory
                      .GetUpdateMethod(updateTask.CurrentAudioUpdateType)
                      .UpdateAudio(updateTask.Config);

                    // The task moves on to cleanup only if it was not cancelled. After a cancel,
                    // the current state is left unchanged.
                    if (!updateTask.IsCancelled)
                    {
                        updateTask.CurrentState = updateTask.RemoveUpdateDatabaseState;
                    }
                }
                catch (Exception e)
                {
                    // An exception thrown while the task is cancelled is recorded as a cancel, not
                    // as a failure.
                    if (updateTask.IsCancelled)
                    {
                        updateTask.SetStepCancel();
                    }
                    else
                    {
                        updateTask.SetStepFailed(e.Message);
                    }
                }
            }
            else
            {
                // No audio for user, skip step
                if (!updateTask.IsCancelled)
                {
                    // Users without purchased audio still go on to the removal of the temporary
                    // update database.
                    updateTask.CurrentState = updateTask.RemoveUpdateDatabaseState;
                }
            }
        }
    }
}
