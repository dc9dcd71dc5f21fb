/*
 * Validates a main database file, requiring seven content tables and an exact byte size.
 */
using CommonLibrary.Exceptions;
using System;

namespace GroundSchool.Core.Database.Validation
{
    public class MainDbValidator : DBValidator
    {
        public MainDbValidator(string fileFullPath) : base(fileFullPath, new string[] { "Answers", "Chapters", "Images", "Questions", "tblSettings", "Tests", "TextConst" })
        {
        }

        /// <summary>
        /// Exceptions from construction or validation are returned as a failed result, so callers
        /// get a Result rather than an exception.
        /// </summary>
        public static Result Validate(string fileFullPath, long dbSize)
        {
            try
            {
                var validator = new MainDbValidator(fileFullPath);
                return validator.Validate(dbSize);
            }
            catch (Exception e)
            {
                return Result.Fail($"Database validation failed: {e.Message}");
            }
        }
    }
}
