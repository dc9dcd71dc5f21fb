/*
 * Holds platform, app, user and sync details as plain settable strings. No field is parsed,
 * checked or given a default here.
 */
namespace GroundSchool.Core.Classes
{
	public class MessageOptions
	{
		public string Platform { get; set; }

		public string OSVersion { get; set; }

		public string AppName { get; set; }

		public string AppVersion { get; set; }

		public string RalreviaId { get; set; }

		public string GroupId { get; set; }

		public string TestId { get; set; }

		public string LastUpdate { get; set; }

		public string DatabaseVersion { get; set; }

		public string LastSync { get; set; }

		public string UserEmail { get; set; }
	}
}
