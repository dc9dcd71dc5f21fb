using System;
using System.Linq;

namespace GroundSchool.Core.Database.Migrations
{
	/// <summary>
	/// Provides handling of database schema evolution
	/// </summary>
	public abstract class DbMigration
	{
		/// <summary>
		/// Private, so subclasses must go through the context constructor. It only starts the
		/// version at 0.
		/// </summary>
		private DbMigration()
		{
			schemaVersion = 0;
		}

		protected DbMigration(string contextName) : this()
		{
			this.contextName = contextName;
			// Both statements use IF NOT EXISTS, so building a migration on an existing database
			// keeps its stored properties.
			DSDatabase.Context[contextName].ExecuteNonQuery("CREATE TABLE IF NOT EXISTS DATABASEPROPERTIES(ID INTEGER PRIMARY KEY AUTOINCREMENT,PROPERTYNAME VARCHAR(255) NOT NULL DEFAULT '',PROPERTYVALUE VARCHAR(255) NOT NULL DEFAULT '')");
			// This unique index is what makes INSERT OR REPLACE in WriteSchemaVersion overwrite
			// the SCHEMA_VERSION row instead of adding a second one.
			DSDatabase.Context[contextName].ExecuteNonQuery("CREATE UNIQUE INDEX IF NOT EXISTS IDX_DATABASEPROPERTIES_PROPERTYNAME ON DATABASEPROPERTIES (PROPERTYNAME)");
		}

		private void ReadSchemaVersion()
		{
			var versionStr = DSDatabase.Context[contextName].GetScalar<string>("SELECT PROPERTYVALUE FROM DATABASEPROPERTIES WHERE PROPERTYNAME='SCHEMA_VERSION'");
			// A missing, empty or non-numeric value is treated as version 0.
			if (versionStr == null || !int.TryParse(versionStr, out schemaVersion))
			{
				schemaVersion = 0;
			}
		}

		private void WriteSchemaVersion()
		{
			DSDatabase.Context[contextName].ExecuteNonQuery($"INSERT OR REPLACE INTO DATABASEPROPERTIES (PROPERTYNAME,PROPERTYVALUE) VALUES ('SCHEMA_VERSION','{schemaVersion}')");
		}

		/// <summary>
		/// Read the stored schema version, run the pending migrations and store the new schema version
		/// </summary>
		public void Migrate()
		{
			ReadSchemaVersion();
			// RunMigrations must raise schemaVersion as it applies each step, because the value it
			// leaves is what gets stored. If it throws, no version is written.
			RunMigrations();
			WriteSchemaVersion();
		}

		/// <summary>
		/// Perform any migrations needed while the database schema is older than the latest version
		/// </summary>
		protected abstract void RunMigrations();

		/// <summary>
		/// Add a column to the table if it does not exist yet
		/// </summary>
		/// <param name="pTableName">the table where the column will be added</param>
		/// <param name="pColumnName">the column name to be added, if it is not already there</param>
		/// <param name="pTypeString">the string defining the sqllite type of the column</param>
		/// <returns>returns true if the column is created, returns false if it already exists or if there was an error</returns>
		protected bool AddColumnIfNotExists(string pTableName, string pColumnName, string pTypeString)
		{
			return AddColumnIfNotExists(pTableName, pColumnName, pTypeString, null);
		}

		/// <summary>
		/// Add a column to the table if it does not exist yet
		/// </summary>
		/// <param name="pTableName">the table where the column will be added</param>
		/// <param name="pColumnName">the column name to be added, if it is not already there</param>
		/// <param name="pTypeString">the string defining the sqllite type of the column</param>
		/// <param name="pDefaultString">the string defining the default value of the column. Specify string.Empty if the default value is provided from elsewhere. Specify null for no default value</param>
		/// <returns>returns true if the column is created, returns false if it already exists or if there was an error</returns>
		protected bool AddColumnIfNotExists(string pTableName, string pColumnName, string pTypeString, string pDefaultString)
		{
			var result = false;
			try
			{
				// A null default gives a nullable column. Otherwise the column is NOT NULL with
				// the given default, as in "ADD COLUMN SHUFFLE INTEGER NOT NULL DEFAULT 0".
				var sql = $"ALTER TABLE {pTableName} ADD COLUMN {pColumnName} {pTypeString} {(pDefaultString == null ? "NULL" : "NOT NULL DEFAULT " + pDefaultString)}";
				// Existence is not checked first. SQLite rejects a duplicate column and the catch
				// returns false, so any other error also gives false.
				DSDatabase.Context[contextName].ExecuteNonQuery(sql);
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		protected string contextName;
		protected int schemaVersion;
	}
}
