/*
 * Builds the update request URL: it starts from the server base with the app ID, then takes more
 * query parameters or edits numeric ones in place. ChangeUrl replaces the whole URL, which drops
 * all of the parameters.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Extensions;

namespace GroundSchool.Core.Network.Update
{
	public abstract class UpdateUrl
	{
		private StringBuilder updateUrlBuilder;
		private const string updatesBaseUrl = "http://updates.example/orelglobal/app/getupdates.asp?";

		public UpdateUrl()
		{
			updateUrlBuilder = new StringBuilder(Setting.ServerUrl(updatesBaseUrl));
			AddParameter("appid", Setting.VersionId);
		}

		public void AddParameter(string name, string value)
		{
			// Only the first parameter follows "?" directly; later ones are joined with "&".
			// Values are percent-escaped, so "a b" becomes "a%20b".
			updateUrlBuilder.AppendFormat("{0}{1}={2}", updateUrlBuilder.EndsWith("?") ? "" : "&", name, Uri.EscapeDataString(value));
		}

		public void AddParameter(string name, int value)
		{
			AddParameter(name, value.ToString());
		}

		public void ChangeParameter(string name, int value)
		{
			// If the name/value pair doesn't exist, then the paramter is not added
			var regex = new Regex(string.Format(name + @"=\d+"), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
			var match = regex.Match(updateUrlBuilder.ToString());
			if (match.Success)
			{
				var oldNameValue = match.Groups[0].Value;
				updateUrlBuilder.Replace(oldNameValue, name + '=' + value.ToString());
			}
		}

		public void ChangeUrl()
		{
			updateUrlBuilder.Clear();
			updateUrlBuilder.Append("http://www.updates.example/orelglobal/tmp/GS_Container.db");
		}

		public string GetUrlString() => updateUrlBuilder.ToString();
	}
}
