/*
 * Runs a data and audio update as a chain of state objects. Each state receives this task and can
 * switch the current state through CurrentState, SetStepFailed or SetStepCancel. Start calls every
 * step on whichever state is current at that moment, so after a switch the remaining calls go to
 * the failed or cancelled state object. CompleteUpdate then reports success or cancellation.
 */
using System;
using CommonLibrary;
using GroundSchool.Core.DataModels.UserDatabase;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core.Network.Update
{
	public class UpdateTask
	{
		public enum DataUpdateType { Replace, Patch }
		public enum AudioUpdateType { Normal }

		private IUpdateState currentState;

		public UpdateConfig Config { get; }
		public DataUpdateType CurrentDataUpdateType => Config.DataUpdateType;
		public AudioUpdateType CurrentAudioUpdateType => Config.AudioUpdateType;
		public ITaskUI UpdateTaskUI => Config.UpdateTaskUI;
		public IUpdateState CurrentState { set { currentState = value; } }

		public CheckReachabilityState CheckReachabilityState { get; }
		public DownloadUpdateState DownloadUpdateState { get; }
		public UpdateDatabaseState UpdateDatabaseState { get; }
		public RemoveUpdateDatabaseState RemoveUpdateDatabaseState { get; }
		public AudioUpdateState AudioUpdateState { get; }
		public UpdateFailedState UpdateFailedState { get; }
		public UpdateCancelledState UpdateCancelledState { get; }
		/// <summary>
		/// These compare references with the single shared state instances created in the
		/// constructor.
		/// </summary>
		public bool IsCancelled => currentState == UpdateCancelledState;
		public bool IsFailed => currentState == UpdateFailedState;

		public bool IsUpToDate { get; set; }
		public bool ExistsUpdateDb => CommonLibrary.FileSystem.DSFile.Exists(Config.UpdateDbName);

		/// <summary>
		/// The token source is set up before the states are created, and checking reachability is
		/// the first state.
		/// </summary>
		public UpdateTask(UpdateConfig updateConfig)
		{
			Config = updateConfig;
			Config.SetupCancellationTokenSource();

			CheckReachabilityState		= new CheckReachabilityState(this);
			DownloadUpdateState			= new DownloadUpdateState(this);
			UpdateDatabaseState			= new UpdateDatabaseState(this);
			RemoveUpdateDatabaseState	= new RemoveUpdateDatabaseState(this);
			AudioUpdateState			= new AudioUpdateState(this);
			UpdateFailedState			= new UpdateFailedState(this);
			UpdateCancelledState		= new UpdateCancelledState(this);

			currentState = CheckReachabilityState;
		}

		/// <summary>
		/// The steps run in a fixed order, and each call goes to the current state, which an
		/// earlier step may have replaced.
		/// </summary>
		public void Start()
		{
			currentState.CheckReachability();
			currentState.DownloadUpdate();
			currentState.UpdateDatabase();
			currentState.AudioUpdate();
			currentState.RemoveUpdateDatabase();
			CompleteUpdate();
		}

		void CompleteUpdate()
		{
			// A failure gets no message here because SetStepFailed has already reported one.
			if (!IsFailed && !IsCancelled)
			{
				UserSetting.LastUpdateDate = DateTime.Now;
				var statusMessage = IsUpToDate ? TextConstants.DATA_IS_UPTODATE : TextConstants.UPDATE_SUCCESSFULL;
				statusMessage += " You will now be returned to the main menu.";
				UpdateTaskUI.SetStatus(TaskStatus.Completed, statusMessage, -1);
			}
			else if (IsCancelled)
			{
				UpdateTaskUI.SetStatus(TaskStatus.Cancelled, "Update canceled", -1);
			}
		}

		public void SetStepFailed(string message = "Update failed")
		{
			UpdateTaskUI.SetStatus(TaskStatus.Failed, message, -1);
			currentState = UpdateFailedState;
		}

		public void SetStepCancel()
		{
			currentState = UpdateCancelledState;
		}

		/// <summary>
		/// The state switches to cancelled before the token is signalled, so IsCancelled is already
		/// true when cancellation reaches running work.
		/// </summary>
		public void Cancel()
		{
			SetStepCancel();
			Config.TokenSource.Cancel(true);
		}
	}
}
