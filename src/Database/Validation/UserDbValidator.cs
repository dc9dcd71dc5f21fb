/*
 * Validates a user database file, requiring nine tables and skipping the size check.
 */
using CommonLibrary.Exceptions;
using System;

namespace GroundSchool.Core.Database.Validation
{
    public class UserDbValidator : DBValidator
    {
        UserDbValidator(string fileFullPath) : base(fileFullPath, new string[] { "AUDIO", "CHAPTER", "FAVORITE", "MARK", "QUESTION", "QUIZ", "SESSION", "SETTING", "STACK" })
        {
        }

        /// <summary>
        /// The constructor is private, so this is the only way in. Any exception becomes a failed
        /// result.
        /// </summary>
        public static Result Validate(string fileFullPath)
        {
            try
            {
                var validator = new UserDbValidator(fileFullPath);
                return validator.Validate();
            }
            catch (Exception e)
            {
                return Result.Fail($"Database validation failed: {e.Message}");
            }
        }
    }
}
