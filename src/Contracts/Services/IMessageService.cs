/*
 * Declares asynchronous retrieval of message view models, either all of them or only recent ones,
 * each wrapped in a Result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonLibrary.Exceptions;
using GroundSchool.Core.ViewModels;

namespace GroundSchool.Core.Contracts.Services
{
    public interface IMessageService
    {
        Task<Result<IEnumerable<MessageViewModel>>> GetAllMessagesAsync();
        Task<Result<IEnumerable<MessageViewModel>>> GetRecentMessagesAsync();
    }
}
