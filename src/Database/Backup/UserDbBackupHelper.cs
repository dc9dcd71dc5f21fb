/*
 * Binds the backup rotation to the user database, keeps three copies and validates candidates with
 * UserDbValidator. The static entry points each build a fresh helper. CreateBackup discards the
 * success flag.
 */
using GroundSchool.Core.Database.Validation;

namespace GroundSchool.Core.Database.Backup
{
    public class UserDbBackupHelper : DbBackupHelper
    {
        /// <summary>
        /// Three is the number of backups kept after each new copy.
        /// </summary>
        public UserDbBackupHelper() : base(DataManager.UserDbName, 3)
        {
        }

        #region CreateBackup

        public static void CreateBackup()
        {
            new UserDbBackupHelper().CreateBackupInternal();
        }

        #endregion

        #region RestoreBackup

        public static bool RestoreBackup()
        {
            return new UserDbBackupHelper().RestoreBackupInternal();
        }

        #endregion

        /// <summary>
        /// Maps success to an empty string, which the restore loop treats as valid. Otherwise it
        /// returns the validator's message.
        /// </summary>
        protected override string GetValidationError(string pFileFullPath)
        {
            var result = UserDbValidator.Validate(pFileFullPath);
            if (result.IsSuccess)
            {
                return string.Empty;
            }
            return result.Error;
        }
    }
}
