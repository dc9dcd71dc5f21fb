/*
 * Replaces the main database with the downloaded file. The file is first checked by
 * MainDbValidator against the length recorded in Config.FileLength, and a failure throws
 * InvalidDataException carrying the validator's error. The file is then copied over MainDbName
 * with overwrite; nothing happens if no update file exists.
 */
using System.IO;
using CommonLibrary.FileSystem;
using GroundSchool.Core.Database.Validation;

namespace GroundSchool.Core.Network.Update
{
    public class ReplaceMethod : IDataUpdateMethod
    {
        public void UpdateDatabase(UpdateConfig config)
        {
            if (DSFile.Exists(config.UpdateDbName))
            {
                var validationResult = MainDbValidator.Validate(config.UpdateDbName,config.FileLength);
                if (validationResult.IsFailure)
                {
                    throw new InvalidDataException(validationResult.Error);
                }

                // Move downloaded DB to main db location
                if (config.UpdateTaskUI != null)
                {
                    // UI reporting is optional here; a null UpdateTaskUI skips the status update.
                    config.UpdateTaskUI.SetStatus(TaskStatus.Working, "Replacing database...", -1f);
                }

                DSFile.Copy(config.UpdateDbName, config.MainDbName, CommonLibrary.SafeStorageFolder.None, overwrite: true);
            }
        }
    }
}
