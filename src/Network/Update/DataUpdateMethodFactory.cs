/*
 * Maps a data update type to the strategy that applies the downloaded database: Patch gives a new
 * PatchMethod, and Replace gives a new ReplaceMethod.
 */
namespace GroundSchool.Core.Network.Update
{
    public class DataUpdateMethodFactory
    {
        public static IDataUpdateMethod GetUpdateMethod(UpdateTask.DataUpdateType updateTaskType)
        {
            switch(updateTaskType)
            {
                case UpdateTask.DataUpdateType.Replace:
                    return new ReplaceMethod();
                case UpdateTask.DataUpdateType.Patch:
                    return new PatchMethod();
				// Any other enum value also falls back to a full replace.
				default:
                    return new ReplaceMethod();
            }
        }
    }
}
