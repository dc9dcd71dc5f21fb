/*
 * Brings the USER database schema up to version 6 through numbered steps. Each step runs only
 * while the stored version is below its number and then raises the version, so a database at
 * version 3 runs steps 4 to 6 in order. The base Migrate reads the version before this runs and
 * saves it afterwards. Tables use IF NOT EXISTS and columns go through AddColumnIfNotExists, so
 * repeating a step does no harm.
 */
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;

namespace GroundSchool.Core.Database.Migrations
{
	public class UserDbMigration : DbMigration
	{
		public UserDbMigration() : base("USER")
		{
		}

		/// <summary>
		/// Perform migrations to current schema version needed to bring the schema up to date
		/// </summary>
		protected override void RunMigrations()
		{
			// 1st migration creates DELETEHISTORY
			if (schemaVersion < 1)
			{
				// IF NOT EXISTS lets this succeed on a database that already has the table.
				DSDatabase.Context[contextName].ExecuteNonQuery("CREATE TABLE IF NOT EXISTS DELETEHISTORY(ID INTEGER NOT NULL DEFAULT 0,TABLENAME VARCHAR(255) NOT NULL DEFAULT '', DELETEDID INTEGER NOT NULL DEFAULT 0, PRIMARY KEY(ID))");
				schemaVersion = 1;
			}

			// 2nd migration creates SYNCHRONIZED, APPID columns
			if (schemaVersion < 2)
			{
				// If the column already exists, the ALTER fails and AddColumnIfNotExists returns
				// false without throwing, so the version still advances.
				AddColumnIfNotExists("SESSION", "SYNCHRONIZED", "INTEGER", "0");
				// Existing rows get the Setting.VersionId of the app running the migration.
				AddColumnIfNotExists("SESSION", "APPID", "INTEGER", Setting.VersionId.ToString());

				schemaVersion = 2;
			}

			// 3rd migration creates TELEMETRY
			if (schemaVersion < 3)
			{
				DSDatabase.Context[contextName].ExecuteNonQuery("CREATE TABLE IF NOT EXISTS TELEMETRY(ID INTEGER NOT NULL DEFAULT 0,NAME VARCHAR(50) NOT NULL DEFAULT '', CONTENT TEXT NOT NULL DEFAULT '', DATE TEXT NOT NULL DEFAULT '', PRIMARY KEY(ID))");
				schemaVersion = 3;
			}

			// 4th migration creates RESULT, RESULTCHAPTER
			if (schemaVersion < 4)
			{
				// ID has no AUTOINCREMENT, so callers must supply it, as StudyResult.Save does
				// with DSDatabase.GetUniqueId.
				DSDatabase.Context[contextName].ExecuteNonQuery("CREATE TABLE IF NOT EXISTS RESULT(ID INTEGER NOT NULL DEFAULT 0, TESTID INTEGER NOT NULL DEFAULT 0, GROUPID INTEGER NOT NULL DEFAULT 0, APPID INTEGER NOT NULL DEFAULT 0, TITLE VARCHAR(255) NOT NULL DEFAULT '', SCORE INTEGER NOT NULL DEFAULT 0, DURATION INTEGER NOT NULL DEFAULT 0, ISSIMULATED INTEGER NOT NULL DEFAULT 0, SEQUENCE TEXT NOT NULL DEFAULT '', DATE TEXT NOT NULL DEFAULT '', SYNCHRONIZED INTEGER NOT NULL DEFAULT 0, PRIMARY KEY(ID))");
				DSDatabase.Context[contextName].ExecuteNonQuery("CREATE TABLE IF NOT EXISTS RESULTCHAPTER(ID INTEGER NOT NULL DEFAULT 0, RESULTID INTEGER NOT NULL DEFAULT 0, CHAPTERID INTEGER NOT NULL DEFAULT 0, ASKED INTEGER NOT NULL DEFAULT 0, ANSWERED INTEGER NOT NULL DEFAULT 0, CORRECT INTEGER NOT NULL DEFAULT 0, SEQUENCE TEXT NOT NULL DEFAULT '', PRIMARY KEY(ID))");

				schemaVersion = 4;
			}

			// 5th migration creates USER and APPUSERID in MARK, STACK, RESULT, SESSION, FAVORITE
			if (schemaVersion < 5)
			{
				DSDatabase.Context[contextName].ExecuteNonQuery("CREATE TABLE IF NOT EXISTS USER(ID INTEGER NOT NULL DEFAULT 0, EMAIL VARCHAR(255) NOT NULL DEFAULT '', FIRSTNAME VARCHAR(255) NOT NULL DEFAULT '', LASTNAME VARCHAR(255) NOT NULL DEFAULT '', PRIMARY KEY(ID))");
				// INSERT OR IGNORE keeps any existing row with ID 0. Otherwise it seeds the
				// default user that pre-existing data is assigned to.
				DSDatabase.Context[contextName].ExecuteNonQuery("INSERT OR IGNORE INTO USER(ID, EMAIL) VALUES (?, ?)", User.DefaultId, User.DefaultName);

				// Default 0 assigns every existing row in these tables to the default user,
				// User.DefaultId.
				AddColumnIfNotExists("MARK", "APPUSERID", "INTEGER", "0");
				AddColumnIfNotExists("STACK", "APPUSERID", "INTEGER", "0");
				AddColumnIfNotExists("RESULT", "APPUSERID", "INTEGER", "0");
				AddColumnIfNotExists("SESSION", "APPUSERID", "INTEGER", "0");
				AddColumnIfNotExists("FAVORITE", "APPUSERID", "INTEGER", "0");

				schemaVersion = 5;
			}

			// 6th migration creates QUESTIONSELECTIONMODE in SESSION, ACS
			if (schemaVersion < 6)
			{
				DSDatabase.Context[contextName].ExecuteNonQuery("CREATE TABLE IF NOT EXISTS ACS(ID INTEGER NOT NULL DEFAULT 0, SESSIONID INTEGER NOT NULL DEFAULT 0, ACSID INTEGER NOT NULL DEFAULT 0, PRIMARY KEY(ID))");

				AddColumnIfNotExists("SESSION", "QUESTIONSELECTIONMODE", "INTEGER", "0");
				
				// A new step belongs after this one, guarded by schemaVersion < 7 and ending by
				// setting the version to 7.
				schemaVersion = 6;
			}

			// all migrations must be complete at this point
		}
	}
}
