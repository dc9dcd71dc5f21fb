using CommonLibrary.FileSystem;
using System;

namespace GroundSchool.Core.Network.Update
{
    /// <summary>
    /// Other steps are empty here, so calling them after a cancel does nothing. Only
    /// RemoveUpdateDatabase deletes the temporary file.
    /// </summary>
    public class UpdateCancelledState : IUpdateState
    {
        private UpdateTask updateTask;
        private ITaskUI updateTaskUI;

        public UpdateCancelledState(UpdateTask updateTask)
        {
            this.updateTask = updateTask;
            updateTaskUI = updateTask.UpdateTaskUI;
        }

        public void CheckReachability()
        {
            // need for interface, not used in this state
        }

        public void DownloadUpdate()
        {
            // need for interface, not used in this state
        }

        public void UpdateDatabase()
        {
            // need for interface, not used in this state
        }

        public void RemoveUpdateDatabase()
        {
            updateTaskUI.SetStatus(TaskStatus.Working, "Removing temporary files ...", -1);
            try
            {
                if (updateTask.ExistsUpdateDb)
                {
                    DSFile.Delete(updateTask.Config.UpdateDbName);
                }
            }
            catch (Exception e)
            {
                // A cleanup error is reported through SetStepFailed even though the task was
                // cancelled.
                updateTask.SetStepFailed(e.Message);
            }
        }

        public void AudioUpdate()
        {
            // need for interface, not used in this state
        }
    }
}
