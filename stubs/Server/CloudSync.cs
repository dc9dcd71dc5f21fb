// Stand-in for the maker's cloud API, /script/cloudsync/default.aspx, whose whole query is one blob encrypted by
// DSEncryptorDecryptor (decrypted here with the client's own stand-in code). A caller is known by the email, group and
// app of its query. It serves what the library reaches while it runs locked: `rename` and `delete` of a cloud session
// the store holds (table Sessions), `telemetry` (keeps the rows of the uploaded gzip of a SQLite file, table Telemetry),
// and a plain sign-in stand-in: `checkuserinfo` answers the account of table Accounts whose email and password match,
// `deleteuserdata` removes the caller's stored sessions. The session transfers (list, copytocloud, sync, savesettings)
// stop at the library's unlock gate and are not served.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CommonLibrary.EncryptorDecryptor;
using CommonLibrary.Extensions;
using Newtonsoft.Json;
using SQLite;

namespace GroundSchool.StandIn
{
    public partial class StandInServer
    {
        private void AddCloudRoutes()
        {
            using (var db = Store())
            {
                db.Execute("CREATE TABLE IF NOT EXISTS Accounts (Id INTEGER PRIMARY KEY, Email TEXT, Password TEXT, FirstName TEXT, LastName TEXT)");
                db.Execute("CREATE TABLE IF NOT EXISTS Sessions (Id INTEGER, Email TEXT, GroupId INTEGER, AppId INTEGER, Name TEXT)");
                db.Execute("CREATE TABLE IF NOT EXISTS Telemetry (Email TEXT, GroupId INTEGER, AppId INTEGER, Name TEXT, Content TEXT, Date TEXT)");
            }
            routes["/script/cloudsync/default.aspx"] = CloudSync;
        }

        private void CloudSync(HttpListenerContext context)
        {
            var query = new Dictionary<string, string>();
            try
            {
                var blob = context.Request.RawUrl.Split(new[] { '?' }, 2)[1];
                foreach (var pair in DSEncryptorDecryptor.Decrypt(Uri.UnescapeDataString(blob)).Split('&'))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    query[kv[0]] = Uri.UnescapeDataString(kv[1]);
                }
                query["email"] = query["email"].FromHex();
                query["password"] = query.ContainsKey("password") ? query["password"].FromHex() : "";
            }
            catch (Exception)
            {
                Send(context, 400, "The query could not be read");
                return;
            }

            string action, sessionId;
            query.TryGetValue("action", out action);
            query.TryGetValue("sessionid", out sessionId);
            var caller = "Email=? AND GroupId=? AND AppId=?";
            var callerArgs = new object[] { query["email"], query["groupid"], query["appid"] };
            using (var db = Store())
            {
                switch (action)
                {
                    case "rename":
                        var renamed = db.Execute("UPDATE Sessions SET Name=? WHERE Id=? AND " + caller, new object[] { query["newname"], sessionId }.Concat(callerArgs).ToArray());
                        Send(context, renamed > 0 ? 200 : 404, renamed > 0 ? "OK" : $"There is no session {sessionId} in the cloud.");
                        break;
                    case "delete":
                        db.Execute("DELETE FROM Sessions WHERE Id=? AND " + caller, new object[] { sessionId }.Concat(callerArgs).ToArray());
                        Send(context, 200, "OK");
                        break;
                    case "deleteuserdata":
                        db.Execute("DELETE FROM Sessions WHERE " + caller, callerArgs);
                        Send(context, 200, "OK");
                        break;
                    case "telemetry":
                        KeepTelemetry(db, FormPart(context, "db"), callerArgs);
                        Send(context, 200, "OK");
                        break;
                    case "checkuserinfo":
                        var account = db.Query<Account>("SELECT * FROM Accounts WHERE Email=? AND Password=?", query["email"], query["password"]).FirstOrDefault();
                        if (account == null)
                        {
                            Send(context, 401, "Invalid email or password");
                        }
                        else
                        {
                            Send(context, 200, JsonConvert.SerializeObject(account));
                        }
                        break;
                    default:
                        Send(context, 400, $"The action '{action}' is not served here.");
                        break;
                }
            }
        }

        /// <summary>Adds the TELEMETRY rows of the uploaded database (a gzip of a SQLite file) to the store, with the caller.</summary>
        private void KeepTelemetry(SQLiteConnection store, byte[] upload, object[] callerArgs)
        {
            var zipped = Path.Combine(DataFolder, Guid.NewGuid().ToString("N") + ".gz");
            var unzipped = Path.ChangeExtension(zipped, ".db");
            try
            {
                File.WriteAllBytes(zipped, upload);
                var unzip = CommonLibrary.Compression.Compression.UnzipFile(zipped, unzipped);
                if (unzip.IsFailure)
                {
                    throw new InvalidDataException(unzip.Error);
                }
                List<TelemetryRow> rows;
                using (var db = new SQLiteConnection(unzipped, SQLiteOpenFlags.ReadOnly))
                {
                    rows = db.Query<TelemetryRow>("SELECT NAME AS Name, CONTENT AS Content, DATE AS Date FROM TELEMETRY");
                }
                store.RunInTransaction(() => rows.ForEach(r =>
                    store.Execute("INSERT INTO Telemetry VALUES (?, ?, ?, ?, ?, ?)", callerArgs.Concat(new object[] { r.Name, r.Content, r.Date }).ToArray())));
            }
            finally
            {
                File.Delete(zipped);
                File.Delete(unzipped);
            }
        }

        private class Account
        {
            public long Id { get; set; }
            public string Email { get; set; }
            [JsonIgnore]
            public string Password { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
        }

        private class TelemetryRow
        {
            public string Name { get; set; }
            public string Content { get; set; }
            public string Date { get; set; }
        }
    }
}
