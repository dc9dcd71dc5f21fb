/*
 * Records named telemetry entries with a UTC timestamp in the TELEMETRY table of the USER context,
 * reports whether any exist, and deletes all of them.
 */
using System;

namespace GroundSchool.Core.DataModels.UserDatabase {
	public class Telemetry {
		public static bool HasRecords() {
            // True as soon as at least one row exists.
            return DSDatabase.Context["USER"].GetScalar<int>("SELECT count(*) FROM TELEMETRY") > 0;
		}

		public static void Track(string name, string content)
		{
            // Values are bound to the placeholders, and DATE always holds UTC time.
            DSDatabase.Context["USER"].ExecuteNonQuery("INSERT INTO TELEMETRY (NAME,CONTENT, DATE) VALUES(?,?,?)", name, content, DateTime.UtcNow);
		}

		public static void Clean() {
            DSDatabase.Context["USER"].ExecuteNonQuery("DELETE FROM TELEMETRY");
		}
	}
}
