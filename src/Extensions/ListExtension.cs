/*
 * Helper extensions for lists and for message view models. Shuffle randomizes a list in place.
 * ToggleValue adds or removes items depending on a flag. The message helpers filter messages by
 * importance or viewed status, render them as one HTML page, and mark the non-critical ones as
 * viewed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.ViewModels;

namespace GroundSchool.Core.Extensions
{
	public static class ListExtensions
	{
		/// <summary>
		/// Each pass moves randomly chosen elements into a temporary list, which yields a random
		/// order; the order is then repeated numberOfTimesToShuffle times. An empty list is left
		/// unchanged.
		/// </summary>
		public static void Shuffle<T>(this List<T> list, int numberOfTimesToShuffle = 3)
		{
			var tempList = new List<T>();
			var rnd = new Random();

			for (var j = 0; j < numberOfTimesToShuffle; j++)
			{
				while (list.Count > 0)
				{
					var x = rnd.Next(list.Count);
					tempList.Add(list[x]);
					list.RemoveAt(x);
				}

				list.AddRange(tempList);
				tempList.Clear();
			}
		}

		public static void ToggleValue<T>(this IList<T> list, T value, bool option)
		{
			ToggleValue(list, new List<T> { value }, option);
		}

		/// <summary>
		/// Values already present are not added twice, and removal takes out only the first
		/// matching occurrence.
		/// </summary>
		public static void ToggleValue<T>(this IList<T> list, IList<T> values, bool option)
		{
			foreach (var item in values)
			{
				var found = list.Contains(item);
				if (option)
				{
					if (!found)
					{
						list.Add(item);
					}
				}
				else
				{
					if (found)
					{
						list.Remove(item);
					}
				}
			}
		}

		/// <summary>
		/// ToList runs each filter immediately, once, instead of on every enumeration.
		/// </summary>
		public static IEnumerable<MessageViewModel> GetNormalImportanceMessages(this IEnumerable<MessageViewModel> messages) => messages.Where(m => m.IsNormal).ToList();
		public static IEnumerable<MessageViewModel> GetHighImportanceMessages(this IEnumerable<MessageViewModel> messages) => messages.Where(m => m.IsHigh).ToList();
		public static IEnumerable<MessageViewModel> GetCriticalImportanceMessages(this IEnumerable<MessageViewModel> messages) => messages.Where(m => m.IsCritical).ToList();

		public static string GetHtmlContent(this MessageViewModel message) => GetHtmlContent(new [] {message}, false);
		/// <summary>
		/// In the all-messages view, each header uses the message's colour with white text; a
		/// single message gets a white header. Subject and date are HTML-encoded, but Body is
		/// inserted as is, so its markup renders.
		/// </summary>
		public static string GetHtmlContent(this IEnumerable<MessageViewModel> messages, bool isAllMessages)
		{
			var sb = new System.Text.StringBuilder();

			sb.AppendLine("<html>");
			sb.AppendLine("<head><meta name=\"viewport\" content=\"initial-scale=1, ,maximum-scale=1, user-scalable=no, width=device-width\"></head>");

			foreach (var message in messages)
			{
				var bgColor = isAllMessages ? message.HexColor : "#FFFFFF";
				var subjectColor = isAllMessages ? "#FFFFFF" : "#000000";
				var timeStampColor = isAllMessages ? "#FFFFFF" : "#006ee7";

				sb.Append("<table style='width:100%;position:relative;font-weight:bold;font-size:18px;padding:2px 10px;background-color:" + bgColor + ";'><tr><td style='width:100%;'><div style='color:" + subjectColor + ";'>" + System.Net.WebUtility.HtmlEncode(message.Subject) + "</div></td><td nowrap><span style='float:right;color:" + timeStampColor + "'>" + System.Net.WebUtility.HtmlEncode(message.FormattedDate) + "</span></td></tr></table>");
				sb.Append("<div class='message-body' style='margin: -12px 10px 25px 10px;font-size:16px;'>" + message.Body + "</div>");
			}

			sb.AppendLine("</html>");
			return sb.ToString();
		}

		public static void MarkMessagesAsViewed(this IEnumerable<MessageViewModel> messages)
		{
			foreach (var message in messages)
			{
				// Critical messages stay unviewed, so they keep showing up as recent.
				if (message.IsCritical) continue;
				message.MarkAsViewed();
			}
		}

		public static IEnumerable<MessageViewModel> GetRecentMessages(this IEnumerable<MessageViewModel> messages)
		{
			var viewedMessagesIds = UserSetting.ViewedMessagesIds;
			// The filter is lazy and runs against the viewed-ID list fetched at call time.
			return messages.Where(m => !viewedMessagesIds.Contains(m.Guid));
		}
	}
}
