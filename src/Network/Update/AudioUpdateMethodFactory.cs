namespace GroundSchool.Core.Network.Update
{
	public class AudioUpdateMethodFactory
	{
		public static IAudioUpdateMethod GetUpdateMethod(UpdateTask.AudioUpdateType updateTaskType)
		{
			IAudioUpdateMethod result;
			switch (updateTaskType)
			{
				case UpdateTask.AudioUpdateType.Normal:
					result = new NormalAudioUpdateMethod();
					break;
				default:
					result = new NormalAudioUpdateMethod();
					break;
			}
			return result;
		}
	}
}
