/*
 * Collects telemetry records and uploads them. Track stores a name and its content through
 * Telemetry. SendAsync copies the user database to a temporary file, strips it down to the
 * TELEMETRY table, gzips it and posts it through IApiCloudService. Local records are cleaned only
 * after a successful upload, and the temporary files are removed once the call returns a result.
 */
using CommonLibrary.Compression;
using CommonLibrary.Exceptions;
using CommonLibrary.Extensions;
using CommonLibrary.FileSystem;
using CommonLibrary.Network;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.ViewModels;
using Polly;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace GroundSchool.Core
{
    public class TelemetryService : ITelemetryService
    {
        private IApiCloudService apiCloudService;
        private Reachability reachbility;

        private string TelemetryDbName => Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "telemetry.db");
        private bool ExistsTelemetryDb => DSFile.Exists(TelemetryDbName);

        private string TelemetryDbZippedName => Path.Combine(ApplicationData.Instance.TemporaryRootFolder, "telemetry.gz");
        private bool ExistsTelemetryDbZipped => DSFile.Exists(TelemetryDbZippedName);

        private string TelemetryDbContext = "TELEMETRY";

        /// <summary>
        /// Both dependencies are required; a null argument throws ArgumentException naming that
        /// argument.
        /// </summary>
        public TelemetryService(IApiCloudService apiCloudService, Reachability reachbility)
        {
            if (apiCloudService == null)
            {
                throw new ArgumentException("apiCloudService");
            }
            if (reachbility == null)
            {
                throw new ArgumentException("reachbility");
            }

            this.apiCloudService = apiCloudService;
            this.reachbility = reachbility;
        }

        public bool HasRecords
        {
            get
            {
                return Telemetry.HasRecords();
            }
        }

        /// <summary>
        /// A null exception is ignored. Otherwise the exception text with line breaks turned into
        /// HTML, the application version and name, and the OS and runtime versions are recorded as
        /// one "EXCEPTION" entry.
        /// </summary>
        public void Track(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            var stb = new StringBuilder();

            stb.Append("<p><b>Exception:</b><br/>" + exception.ToString().ToHtmlNewLine() + "</p>")
                .Append("<p><b>Version:</b> " + ApplicationData.Instance.ApplicationVersion + "</p>")
                .Append("<p><b>Name:</b> " + ApplicationData.Instance.ApplicationName + "</p>")
                .Append($"<p><b>OS Version:</b> {Environment.OSVersion}</p>")
                .Append($"<p><b>Environment Version:</b> {Environment.Version}</p>");

            var content = stb.ToString();
            Track("EXCEPTION", content);
        }

        public void Track(string name, string content)
        {
            Telemetry.Track(name, content);
        }

        public async Task<Result> SendAsync()
        {
            // With no records or an unreachable server, nothing is sent and an OK result is
            // returned.
            if (HasRecords && reachbility.IsHostReachable(DataModels.Setting.ServerUrl("http://www.examtrainer.example/")))
            {
                Compression.ZipFile(CreateDbForTelemetry(), TelemetryDbZippedName);

                var call = await apiCloudService.CallApiAsync(TelemetryDbZippedName, CloudAction.Telemetry, response => 
                {
                    // A non-OK status fails the call with the response body text, which is read
                    // synchronously because the callback itself is not async.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        var error = Task.Run(async () => { return await response?.Content?.ReadAsStringAsync(); }).Result;
                        return Result.Fail<string>(error);
                    }
                    return Result.Ok("OK"); 
                });
                
                // Records stay in place after a failed upload, so they are included in the next
                // SendAsync.
                if (call.IsSuccess)
                {
                    Telemetry.Clean();
                }
                CleanUp();
                
                return call;
            }
            return Result.Ok();
        }

        private string CreateDbForTelemetry()
        {
            // Prepare database 
            DSFile.Copy(DataManager.UserDbName, TelemetryDbName, overwrite: true);

            // Re-open database
            DSDatabase.SetDB(TelemetryDbName, TelemetryDbContext, isReadOnly: false);
            // Drops every table except TELEMETRY; the internal sqlite_sequence table is left out
            // of the query. Names are upper-cased so the comparison ignores case, and VACUUM then
            // shrinks the file before it is zipped.
            foreach (var item in DSDatabase.Context[TelemetryDbContext].RunQuery("SELECT tbl_name FROM sqlite_master WHERE type='table' AND tbl_name<>'sqlite_sequence'"))
            {
                var tableName = item["tbl_name"].ToString().ToUpperInvariant(); ;
                if (tableName != "TELEMETRY")
                {
                    DSDatabase.Context[TelemetryDbContext].ExecuteNonQuery($"DROP TABLE IF EXISTS {tableName}");
                }
            }
            DSDatabase.Context[TelemetryDbContext].ExecuteNonQuery("VACUUM");

            return TelemetryDbName;
        }

        private void CleanUp()
        {
            // Prepare database
            if (ExistsTelemetryDb)
            {
                DSFile.Delete(TelemetryDbName);
            }

            if (ExistsTelemetryDbZipped)
            {
                DSFile.Delete(TelemetryDbZippedName);
            }
        }
    }
}
