/*
 * Holds the settings every update step reads: data and audio update types, the UI to report to,
 * the main, user and update database paths, group id and code, downloaded file length and the
 * cancellation source. Default creates a fresh instance from DataManager and Setting values with
 * Patch and Normal types. The With methods change that same instance and return it for chaining.
 */
using System.IO;
using System.Threading;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.Network.Update
{
    public class UpdateConfig
    {
        public UpdateTask.DataUpdateType DataUpdateType { get; private set; }
        public UpdateTask.AudioUpdateType AudioUpdateType { get; private set; }

        public ITaskUI UpdateTaskUI { get; private set; }

        public string MainDbName { get; private set; }
        public string UserDbName { get; private set; }
        public string UpdateDbName { get; private set; }

        public int GroupId { get; private set; }
        public string GroupCode { get; private set; }

        /// <summary>
        /// This is the only public setter: DownloadUpdateState writes the downloaded length and
        /// ReplaceMethod reads it for validation.
        /// </summary>
        public long FileLength { get; set; }

        public CancellationTokenSource TokenSource { get; private set; }

        /// <summary>
        /// Private, so instances come only from Default.
        /// </summary>
        UpdateConfig()
        {
            DataUpdateType = UpdateTask.DataUpdateType.Patch;
            AudioUpdateType = UpdateTask.AudioUpdateType.Normal;

            MainDbName = DataManager.MainDbName;
            UserDbName = DataManager.UserDbName;

            // The default download target is update.db in the application's temporary root folder.
            UpdateDbName = Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "update.db");

            // Who are we?
            GroupId = Setting.GroupId;
            GroupCode = Setting.VersionName;

            TokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Every read builds a new instance, so a chain of With calls must start from a single
        /// Default read.
        /// </summary>
        public static UpdateConfig Default
        {
            get {return new UpdateConfig();}
        }

        public void SetupCancellationTokenSource()
        {
            // Replaces the source; tokens already taken from the old source are not cancelled
            // through the new one.
            TokenSource = new CancellationTokenSource();
        }

        public UpdateConfig WithDataUpdateType(UpdateTask.DataUpdateType dataUpdateType)
        {
            DataUpdateType = dataUpdateType;
            return this;
        }

        public UpdateConfig WithReplaceDataUpdateType()
        {
            return WithDataUpdateType(UpdateTask.DataUpdateType.Replace);
        }

        public UpdateConfig WithAudioUpdateType(UpdateTask.AudioUpdateType audioUpdateType)
        {
            AudioUpdateType = audioUpdateType;
            return this;
        }

        public UpdateConfig WithUpdateTaskUI(ITaskUI updateTaskUI)
        {
            UpdateTaskUI = updateTaskUI;
            return this;
        }

        public UpdateConfig WithGroup(int groupId)
        {
            // The id is set even when no group is found; paths and code then keep their current
            // values.
            GroupId = groupId;
            var group = Group.GetById(groupId);
            if (group != null)
            {
                MainDbName = group.MainDbName;
                UserDbName = group.UserDbName;
                // When a group is found, its path replaces the default temporary update.db.
                UpdateDbName = group.UpdateDbName;
                GroupCode = group.Abbreviation;
            }
            return this;
        }
    }
}
