/*
 * Fetches in-app messages from a server and keeps the last non-empty reply in user settings as an
 * offline cache. GetAllMessagesAsync posts a JSON summary of the app, the user and the current
 * test as form field p. It parses the reply into messages ordered by priority and date, then
 * stores or clears the cached text. If sending or parsing throws, it parses the cached JSON
 * instead, or returns an empty list, so both paths return Ok. GetRecentMessagesAsync narrows that
 * list to messages whose Guid is not among the viewed ids.
 */
using GroundSchool.Core.Contracts.Services;
using System.Collections.Generic;
using GroundSchool.Core.ViewModels;
using System.Threading.Tasks;
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq;
using GroundSchool.Core.DataModels.UserDatabase;
using System.Net.Http.Headers;
using CommonLibrary.Exceptions;
using GroundSchool.Core.Classes;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.Services
{
    public class MessageService : IMessageService
    {
        public async Task<Result<IEnumerable<MessageViewModel>>> GetAllMessagesAsync()
        {
            var options = GetMessageOptions();

            try
            {
                using (var client = new HttpClient())
                {
                    var json = JsonConvert.SerializeObject(options);

                    var content = new MultipartFormDataContent
                    {
                        { new StringContent(json), "p" }
                    };

                    var url = Setting.ServerUrl("https://www.messages.example/script/appmessages/default.aspx");

                    var response = await client.PostAsync(url, content);

                    // The body is parsed whatever the status code; text that is not a message
                    // array makes the deserializer throw, which leads to the cached fallback.
                    var stringResult = await response.Content.ReadAsStringAsync();

                    var messages = GetOrderedMessagesFromJson(stringResult);

                    // An empty reply clears the cache, so a later failed call shows no messages
                    // instead of older ones.
                    if (messages.Any())
                    {
                        UserSetting.CachedMessagesJson = stringResult;
                    }
                    else
                    {
                        UserSetting.CachedMessagesJson = string.Empty;
                    }

                    return Result.Ok(messages);
                }
            }
            catch 
            {
                if (string.IsNullOrWhiteSpace(UserSetting.CachedMessagesJson))
                {
                    return Result.Ok<IEnumerable<MessageViewModel>>(new List<MessageViewModel>());
                }

                var messages = GetOrderedMessagesFromJson(UserSetting.CachedMessagesJson);
                return Result.Ok(messages);
            }
        }

        private IEnumerable<MessageViewModel> GetOrderedMessagesFromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new List<MessageViewModel>();
            }

            // Dates in the reply are month first, then day, then year, with a 24-hour time.
            var messages = JsonConvert.DeserializeObject<IEnumerable<MessageViewModel>>(json,
                new IsoDateTimeConverter { DateTimeFormat = "MM-dd-yyyy HH:mm:ss" });

            // Critical messages come first, then high ones, then newest first within each group;
            // the sort is lazy and runs each time the result is enumerated.
            var orderedMessages = messages.OrderByDescending(m => m.IsCritical).ThenByDescending(m => m.IsHigh).ThenByDescending(m => m.Date);
            return orderedMessages;
        }

        public async Task<Result<IEnumerable<MessageViewModel>>> GetRecentMessagesAsync()
        {
            var allMessages = await GetAllMessagesAsync();
            if (allMessages.IsFailure)
            {
                return allMessages;
            }

            var viewedMessagesIds = UserSetting.ViewedMessagesIds;

            return Result.Ok(allMessages.Value.Where(m => !viewedMessagesIds.Contains(m.Guid)));
        }

        private MessageOptions GetMessageOptions()
        {
            // The three timestamps are cut to the hour in yyyyMMddHH form.
            var options = new MessageOptions
            {
                OSVersion = System.Environment.OSVersion.ToString(),
                AppName = "GS",
                AppVersion = ApplicationData.Instance.ApplicationVersion,
                RalreviaId = Setting.VersionId.ToString(),
                GroupId = Setting.GroupId.ToString(),
                TestId = SessionManager.Current.TestId.ToString(),
                DatabaseVersion = Setting.DateOfRelease.ToString("yyyyMMddHH"),
                UserEmail = UserSetting.Email,
                LastUpdate = UserSetting.LastUpdateDate.ToString("yyyyMMddHH"),
                LastSync = UserSetting.LastSyncDate.ToString("yyyyMMddHH"),
                Platform = "WIN",
            };

            return options;
        }
    }
}
