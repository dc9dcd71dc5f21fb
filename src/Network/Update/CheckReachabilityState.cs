/*
 * Runs the first update step. It shows a connecting status, resolves a Reachability service from
 * the shared TinyIoC container and asks whether the update server host can be reached. On success
 * it moves the task's CurrentState to the download state, and on an unreachable host it fails the
 * step with a network message. The other interface methods fail the step, because they don't
 * belong to this state.
 */
using CommonLibrary.Network;
using System;
using TinyIoC;

namespace GroundSchool.Core.Network.Update
{
    public class CheckReachabilityState : IUpdateState
    {
        private UpdateTask updateTask;
        private ITaskUI updateTaskUI;

        public CheckReachabilityState(UpdateTask updateTask)
        {
            this.updateTask = updateTask;
            updateTaskUI = updateTask.UpdateTaskUI;
        }

        public void CheckReachability()
        {
            try
            {
                updateTaskUI.SetStatus(TaskStatus.Working, "Connecting ...", -1);

                var reachability = TinyIoCContainer.Current.Resolve<Reachability>();

                if(reachability.IsHostReachable(DataModels.Setting.ServerUrl("http://www.update-server.example/")))
                {
                    // If a cancel arrives during the check, CurrentState is left unchanged and the
                    // task does not advance.
                    if (!updateTask.IsCancelled)
                    {
                        updateTask.CurrentState = updateTask.DownloadUpdateState;
                    }
                }
                else
                {
                    updateTask.SetStepFailed("Remote server is unreachable. Please check your network connection.");
                }
            }
            catch (Exception e)
            {
                // An exception raised after a cancel is reported as a cancelled step, not as an
                // error message.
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

        public void AudioUpdate()
        {
            // need for interface, not used in this state
            updateTask.SetStepFailed("Update failed");
        }
    }
}
