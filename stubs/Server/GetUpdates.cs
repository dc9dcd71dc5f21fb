// Stand-in for the maker's update server, /orelglobal/app/getupdates.asp: `initial=1` serves its main database,
// `lu=<MM/dd/yyyy>` an update database built with SQL from its main database, `audio=1&qid=<code>` the audio file of
// a question. Its data folder holds main.db (the current release), audio/<code>.mp3, and releases/, where it keeps a
// copy of each release it has published so that it can tell what changed since the release a client has.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using SQLite;

namespace GroundSchool.StandIn
{
    public partial class StandInServer
    {
        private static readonly string[] ReleaseDateFormats = { "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy h:mm:ss tt", "M/dd/yyyy h:mm:ss tt", "MM/d/yyyy h:mm:ss tt" };

        /// <summary>The server's current main database, in the schema of the library's main.db.</summary>
        public string MainDbPath => Path.Combine(DataFolder, "main.db");

        private string ReleasesFolder => Directory.CreateDirectory(Path.Combine(DataFolder, "releases")).FullName;

        private void AddUpdateRoutes()
        {
            routes["/orelglobal/app/getupdates.asp"] = GetUpdates;
            if (File.Exists(MainDbPath))
            {
                PublishRelease();
            }
        }

        private void GetUpdates(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            if (query["audio"] == "1")
            {
                var file = Path.Combine(DataFolder, "audio", Path.GetFileName(query["qid"] ?? "") + ".mp3");
                if (File.Exists(file))
                {
                    Send(context, 200, File.ReadAllBytes(file), "audio/mpeg");
                }
                else
                {
                    Send(context, 404, "No audio for this question");
                }
            }
            else if (query["initial"] == "1")
            {
                PublishRelease();
                Send(context, 200, File.ReadAllBytes(MainDbPath));
            }
            else if (query["lu"] != null)
            {
                Send(context, 200, BuildUpdate(DateTime.ParseExact(query["lu"], "MM/dd/yyyy", CultureInfo.InvariantCulture)));
            }
            else
            {
                Send(context, 400, "initial=1, lu=<MM/dd/yyyy> or audio=1&qid=<code> expected");
            }
        }

        /// <summary>Keeps a copy of the current release (named by its AppDateOfRelease) and returns its release date.</summary>
        private DateTime PublishRelease()
        {
            DateTime release;
            using (var db = new SQLiteConnection(MainDbPath, SQLiteOpenFlags.ReadOnly))
            {
                var value = db.ExecuteScalar<string>("SELECT SValue FROM tblSettings WHERE SName LIKE 'AppDateOfRelease'");
                release = DateTime.ParseExact(value.Trim(), ReleaseDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            var copy = Path.Combine(ReleasesFolder, release.ToString("yyyyMMddHHmmss") + ".db");
            if (!File.Exists(copy))
            {
                File.Copy(MainDbPath, copy);
            }
            return release;
        }

        /// <summary>
        /// The update database for a client whose data is of the date given: the current release compared with itself
        /// when that date is not older than the release (nothing to apply, so no AppDateOfRelease), otherwise with the
        /// newest release published by that date (every row, when there is none).
        /// </summary>
        private byte[] BuildUpdate(DateTime lastUpdate)
        {
            var release = PublishRelease();
            var since = lastUpdate >= release.Date
                ? MainDbPath
                : Directory.GetFiles(ReleasesFolder, "*.db")
                           .Where(f => DateTime.ParseExact(Path.GetFileNameWithoutExtension(f), "yyyyMMddHHmmss", CultureInfo.InvariantCulture).Date <= lastUpdate)
                           .OrderBy(f => f)
                           .LastOrDefault();

            var path = Path.Combine(DataFolder, Guid.NewGuid().ToString("N") + ".update");
            try
            {
                using (var db = new SQLiteConnection(path))
                {
                    db.Execute("ATTACH DATABASE ? AS cur", MainDbPath);
                    if (since != null)
                    {
                        db.Execute("ATTACH DATABASE ? AS old", since);
                    }
                    db.RunInTransaction(() => FillUpdate(db, since != null));
                }
                return File.ReadAllBytes(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Every table of the main database with the rows to apply (INSERT OR REPLACE by the client), tblDeleted with
        /// the keys of the rows gone, and for the question link tables (no key, QuestionID first) all the current links
        /// of each question whose links changed, with a tblDeleted row that clears its old ones.
        /// </summary>
        private static void FillUpdate(SQLiteConnection db, bool hasOld)
        {
            db.Execute("CREATE TABLE 'tblDeleted' ('TableName' TEXT, 'DelID' INTEGER)");
            var tables = db.QueryScalars<string>("SELECT name FROM cur.sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite%' AND name NOT LIKE 'tblDeleted'");
            foreach (var table in tables)
            {
                db.Execute(db.ExecuteScalar<string>("SELECT sql FROM cur.sqlite_master WHERE type='table' AND name=?", table));

                var t = $"\"{table}\"";
                var columns = db.Query<Column>($"PRAGMA cur.table_info({t})");
                var key = columns.Where(c => c.Pk > 0).ToList();
                var added = $"SELECT * FROM cur.{t}" + (hasOld ? $" EXCEPT SELECT * FROM old.{t}" : "");
                var removed = $"SELECT * FROM old.{t} EXCEPT SELECT * FROM cur.{t}";

                if (key.Count == 0 && string.Equals(columns[0].Name, "QuestionID", StringComparison.OrdinalIgnoreCase))
                {
                    var questions = $"SELECT QuestionID FROM ({added})" + (hasOld ? $" UNION SELECT QuestionID FROM ({removed})" : "");
                    db.Execute($"INSERT INTO tblDeleted SELECT ?, QuestionID FROM ({questions})", table);
                    db.Execute($"INSERT INTO {t} SELECT * FROM cur.{t} WHERE QuestionID IN ({questions})");
                    continue;
                }

                db.Execute($"INSERT INTO {t} {added}");
                if (hasOld && key.Count == 1 && key[0].Type.StartsWith("INT", StringComparison.OrdinalIgnoreCase))
                {
                    var k = $"\"{key[0].Name}\"";
                    db.Execute($"INSERT INTO tblDeleted SELECT ?, {k} FROM old.{t} WHERE {k} NOT IN (SELECT {k} FROM cur.{t})", table);
                }
            }

            // The audio step of the client reads Questions.AudioStatus (1: the audio of the question changed).
            var questionColumns = db.Query<Column>("PRAGMA main.table_info(Questions)");
            if (questionColumns.Count > 0 && !questionColumns.Any(c => string.Equals(c.Name, "AudioStatus", StringComparison.OrdinalIgnoreCase)))
            {
                db.Execute("ALTER TABLE Questions ADD COLUMN AudioStatus INTEGER NOT NULL DEFAULT 0");
            }
        }

        private class Column
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public int Pk { get; set; }
        }
    }
}
