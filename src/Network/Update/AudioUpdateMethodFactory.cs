/*
 * Maps an audio update type to an update method object.
 */
namespace GroundSchool.Core.Network.Update
{
	public class AudioUpdateMethodFactory
	{
		public static IAudioUpdateMethod GetUpdateMethod(UpdateTask.AudioUpdateType updateTaskType)
		{
			switch (updateTaskType)
			{
				case UpdateTask.AudioUpdateType.Normal:
					return new NormalAudioUpdateMethod();
				// Unknown types fall back to the normal method too.
				default:
					return new NormalAudioUpdateMethod();
			}
		}
	}
}
