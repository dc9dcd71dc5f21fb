namespace GroundSchool.Core.QuestionFilter
{
    /// <summary>
    /// Defines the contract for all criterias to be met in order to be considered a valid question
    /// </summary>
    public interface ICriteria
    {
        /// <summary>
        /// Filters the given collection based on the criteria
        /// </summary>
        /// <param name="questions">The questions to filter</param>
        /// <returns>The filtered collection</returns>
        GroundSchool.Core.DataModels.Question[] MeetCriteria(GroundSchool.Core.DataModels.Question[] questions);
    }
}
