/*
 * Wraps a language name so that it can be written as a single-property JSON object.
 */
using CommonLibrary;

namespace GroundSchool.Core.DataModels
{
	public class Language : IJsonSerializable
	{
		public string Name { get; set; }

		public string ToJson()
		{
			var jsonBuilder = new JsonBuilder();
			jsonBuilder.WriteObject
			(
				jb => jsonBuilder
					.WriteProperty("name", Name)
			);
			return jsonBuilder.ToString();
		}
	}
}
