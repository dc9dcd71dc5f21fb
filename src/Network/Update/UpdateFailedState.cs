using CommonLibrary.FileSystem;

namespace GroundSchool.Core.Network.Update
{
    /// <summary>
    /// State after a failure. Other steps do nothing, and only RemoveUpdateDatabase removes the
    /// leftover update database.
    /// </summary>
    public class UpdateFailedState : IUpdateState
    {
        private UpdateTask updateTask;
        private ITaskUI updateTaskUI;

        public UpdateFailedState(UpdateTask updateTask)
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
            // Unlike the other cleanup states, this one sets no status message before deleting.
            try
            {
                if (updateTask.ExistsUpdateDb)
                {
                    DSFile.Delete(updateTask.Config.UpdateDbName);
                }
            }
            catch (System.Exception e)
            {
                updateTask.SetStepFailed(e.Message);
            }
        }

        public void AudioUpdate()
        {
            // need for interface, not used in this state
        }
    }
}
