/*
 * Holds the host name and matching root URL as shared string constants.
 */
namespace GroundSchool.Core.Network
{
	public class Constants
	{
		public const string FaaTestHost = "www.examprep.example";       
		public const string FaaTestRootUrl = "http://www.examprep.example/"; 
	}


}
