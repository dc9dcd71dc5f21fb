// Stand-in for the maker's score-reporting server, /script/studystatus.asp (the URL the app reads from tblSettings
// AppShareResultsUrl): ACTION=RESULTSREPORT keeps the shared report (table Reports: the user's code uc, uc2, APPID,
// TESTNAME, RESULTSSCORE, RESULTSTITLE and the RESULTSDETAILS XML) and answers "Thank you". Its other pages are opened
// in a browser, never requested by the library, and are not served.
using System;
using System.Net;

namespace GroundSchool.StandIn
{
    public partial class StandInServer
    {
        private void AddStudyStatusRoutes()
        {
            using (var db = Store())
            {
                db.Execute("CREATE TABLE IF NOT EXISTS Reports (Uc TEXT, Uc2 TEXT, AppId INTEGER, TestName TEXT, Score INTEGER, Title TEXT, Details TEXT, Received TEXT)");
            }
            routes["/script/studystatus.asp"] = StudyStatus;
        }

        private void StudyStatus(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            if (query["ACTION"] != "RESULTSREPORT" || string.IsNullOrEmpty(query["uc"]))
            {
                Send(context, 400, "ACTION=RESULTSREPORT with the user's code uc expected");
                return;
            }
            using (var db = Store())
            {
                db.Execute("INSERT INTO Reports VALUES (?, ?, ?, ?, ?, ?, ?, ?)", query["uc"], query["uc2"], query["APPID"], query["TESTNAME"],
                           query["RESULTSSCORE"], query["RESULTSTITLE"], query["RESULTSDETAILS"], DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            Send(context, 200, "Thank you");
        }
    }
}
