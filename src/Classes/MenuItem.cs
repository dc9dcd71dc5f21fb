/*
 * Turns a multi-line text list of menu entries into MenuItem objects and writes each one back out
 * as JSON. Each non-blank line holds up to four pipe-separated fields: icon constant, label
 * constant, action code and a comma-separated list of platform codes. Two private switch helpers
 * map the action and platform codes to MenuAction and TargetPlatform values. ToJson writes those
 * enum values as integers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Linq;
using CommonLibrary;

namespace GroundSchool.Core.Classes
{
	public class MenuItem : IJsonSerializable
	{
		public string IconConstantName { get; set; }

		public string LabelConstantName { get; set; }

		public IEnumerable<TargetPlatform> Platforms { get; set; }

		public MenuAction Action { get; set; }

		/// <summary>
		/// A null, empty or whitespace input returns an empty list. Otherwise each non-blank line
		/// yields exactly one item, in input order.
		/// </summary>
		public static IEnumerable<MenuItem> GetItemsFromString(string menuItems)
		{
			List<MenuItem> items = new List<MenuItem>();

			if (!String.IsNullOrWhiteSpace(menuItems))
			{
				// Splitting on both "\r\n" and "\n" accepts either line ending. A trailing newline
				// only adds a blank line, which the next check skips.
				string[] itemLines = menuItems.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

				foreach (string line in itemLines)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						// Fields past the fourth are ignored. Missing fields come back null from
						// ElementAtOrDefault and become empty strings. For example,
						// "icon|label|LOAD_SESSION_ACTION" gives LoadSession with every platform.
						List<string> itemValues = line.Split('|').ToList();

						MenuItem item = new MenuItem()
						{
							IconConstantName = itemValues.ElementAtOrDefault(0) ?? string.Empty,
							LabelConstantName = itemValues.ElementAtOrDefault(1) ?? string.Empty,
							Action = GetActionForString(itemValues.ElementAtOrDefault(2) ?? string.Empty),
							Platforms = GetPlatformsForString(itemValues.ElementAtOrDefault(3) ?? string.Empty)
						};

						items.Add(item);
					}
				}
			}

			return items;
		}

		/// <summary>
		/// An empty string means every TargetPlatform value. Otherwise only the listed codes are
		/// returned.
		/// </summary>
		private static IEnumerable<TargetPlatform> GetPlatformsForString(string platformsString)
		{
			if (String.IsNullOrWhiteSpace(platformsString))
			{
				return (TargetPlatform[])Enum.GetValues(typeof(TargetPlatform));
			}

			var items = platformsString.Split(',');

			var platforms = new List<TargetPlatform>();
			foreach (var item in items)
			{
				// Codes must match exactly, with no trimming and in upper case. "WIN,IOS" gives
				// Windows and iOS, but "WIN, IOS" or "win" drops those entries, and an all-unknown
				// list gives an empty result.
				switch (item)
				{
					case "WIN":
						platforms.Add(TargetPlatform.Windows);
						break;
					case "WINSTORE":
						platforms.Add(TargetPlatform.WindowsStore);
						break;
					case "MACOS":
						platforms.Add(TargetPlatform.MacOS);
						break;
					case "IOS":
						platforms.Add(TargetPlatform.iOS);
						break;
					case "ANDROID":
						platforms.Add(TargetPlatform.Android);
						break;
				}
			}

			return platforms;
		}

		private static MenuAction GetActionForString(string action)
		{
			switch (action)
			{
				case "PREPARE_FOR_TEST_ACTION":
					return MenuAction.PrepareForTest;

				case "LOAD_SESSION_ACTION":
					return MenuAction.LoadSession;

				case "CHECK_FOR_UPDATES_ACTION":
					return MenuAction.CheckForUpdates;

				case "UNLOCKING_APP_ACTION":
					return MenuAction.UnlockApp;

				case "ABOUT_THE_TEST_ACTION":
					return MenuAction.AboutTheTest;

				case "AVIATION_LIBRARY_ACTION":
					return MenuAction.AviationLibrary;

				// Both cloud codes resolve to the same action.
				case "DAUNTLESS_CLOUD_ACTION":
				case "RALDAVIA_CLOUD_ACTION":
					return MenuAction.DauntlessCloud;

				// Unknown or empty action codes fall back to PrepareForTest, so parsing never
				// fails on this field.
				default:
					return MenuAction.PrepareForTest;
			}
		}

		/// <summary>
		/// Writes both constant names as strings and the action as its integer value. It then adds
		/// a platforms array made of the integer value of each platform.
		/// </summary>
		public string ToJson()
		{
			JsonBuilder content = new JsonBuilder();
			content.WriteObject(jb =>
			{
				jb
					.WriteProperty("iconConstantName", IconConstantName, true)
					.WriteProperty("labelConstantName", LabelConstantName, true)
					.WriteProperty("action", (Int32)Action, true).WriteComma();
				jb.WriteArray("platforms", Platforms.Select(p => (Int32)p));
			});

			return content.ToString();
		}
	}

}
