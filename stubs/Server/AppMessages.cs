// Stand-in for the maker's app-message server, /script/appmessages/default.aspx: it reads the MessageOptions the app
// posts (form field `p`, JSON) and answers the JSON array of the messages of table Messages (Guid, Subject, Body,
// Date as yyyy-MM-dd HH:mm:ss, Importance CRITICAL/HIGH/NORMAL, GroupId: 0 for every group) for the app's group,
// newest first, with the dates written MM-dd-yyyy HH:mm:ss.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GroundSchool.StandIn
{
    public partial class StandInServer
    {
        private void AddMessageRoutes()
        {
            using (var db = Store())
            {
                db.Execute("CREATE TABLE IF NOT EXISTS Messages (Guid TEXT PRIMARY KEY, Subject TEXT, Body TEXT, Date TEXT, Importance TEXT, GroupId INTEGER)");
            }
            routes["/script/appmessages/default.aspx"] = AppMessages;
        }

        private void AppMessages(HttpListenerContext context)
        {
            var options = FormPart(context, "p");
            if (options == null)
            {
                Send(context, 400, "The form field p (the app's MessageOptions) is missing.");
                return;
            }
            var groupId = (string)JObject.Parse(Encoding.UTF8.GetString(options))["GroupId"];

            using (var db = Store())
            {
                var messages = db.Query<Message>("SELECT * FROM Messages WHERE GroupId=0 OR GroupId=? ORDER BY Date DESC", groupId)
                    .Select(m => new
                    {
                        m.Guid,
                        m.Subject,
                        m.Body,
                        Date = DateTime.ParseExact(m.Date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                        m.Importance,
                    });
                Send(context, 200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(messages)), "application/json; charset=utf-8");
            }
        }

        private class Message
        {
            public string Guid { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            public string Date { get; set; }
            public string Importance { get; set; }
        }
    }
}
