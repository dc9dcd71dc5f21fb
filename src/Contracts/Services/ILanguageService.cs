/*
 * Declares language lookup for questions: available and default languages, the languages of one
 * question id, and mapping a question id to its counterpart for a language variant.
 */
namespace GroundSchool.Core.Contracts.Services
{
    using System.Collections.Generic;
    using DataModels;

    public interface ILanguageService
    {
        bool IsMultiLanguage { get; }

        IEnumerable<Language> GetAvailableLanguages();

        IEnumerable<Language> GetLanguagesForQuestionId(int questionId);

        Language GetDefaultLanguage();

        int GetQuestionIdForCurrentLanguage(int questionId, string languageVariant);
    }
}
