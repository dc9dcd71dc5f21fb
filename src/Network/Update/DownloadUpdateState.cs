/*
 * Runs the download step. It builds a DataUpdateUrl from the task's config and streams the file to
 * Config.UpdateDbName under the config's cancellation token, reporting megabytes and percent
 * through a progress callback. The total length reported by that callback is stored in
 * Config.FileLength, which ReplaceMethod later validates against. The task moves on to the
 * database state only when the task is not cancelled and the length exceeds 6 bytes. Other
 * outcomes fail the step, and exceptions become a cancel or a failure depending on IsCancelled.
 */
using System;
using CommonLibrary.Network;
using CommonLibrary.Extensions;

using SQLite;

namespace GroundSchool.Core.Network.Update
{
    public class DownloadUpdateState : IUpdateState
    {
        UpdateTask updateTask;
        ITaskUI updateTaskUI;

        public DownloadUpdateState(UpdateTask updateTask)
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
            updateTaskUI.SetStatus(TaskStatus.Working, "Downloading updates ...", -1);

            // Save new db in temporary folder
            var url = new DataUpdateUrl(updateTask.Config);
            var urlString = url.GetUrlString();
            // The token is read once here; a later SetupCancellationTokenSource call swaps in a
            // new source whose cancel does not reach this download.
            var token = updateTask.Config.TokenSource.Token;

            try
            {
                // Written by the callback; if the callback never runs it stays 0, and the length
                // check below then takes the failure branch.
                var dbFileLength = 0.0;

                NetworkHelper.DownloadFile(urlString,
                                      updateTask.Config.UpdateDbName,
                                      token, (fileLength, currentLength) =>
                                      {
                                          dbFileLength = fileLength;

                                          // Example: 3,000,000 of 12,000,000 bytes gives 3,000,000
                                          // / 12,000,000 * 100 = 25.
                                          var progress = (int)(currentLength / fileLength * 100.0);

                                          var text = $"Downloading file...   "
                                              + currentLength.BytesToMegabytes().ToString("F") + " / "
                                              + fileLength.BytesToMegabytes().ToString("F") + " Mb";

                                          updateTaskUI.SetStatus(TaskStatus.Working, text, progress);
                                      });

                // The fractional part is dropped by the cast to long.
                updateTask.Config.FileLength = (long)dbFileLength;

                // Both a cancelled task and a total of 6 bytes or fewer go to the else branch and
                // are reported as "no data".
                if (!updateTask.IsCancelled && updateTask.Config.FileLength > 6)
                {
                    updateTask.CurrentState = updateTask.UpdateDatabaseState;
                }
                else
                {
                    updateTask.SetStepFailed("no data");
                }
            }
            catch (Exception e)
            {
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
