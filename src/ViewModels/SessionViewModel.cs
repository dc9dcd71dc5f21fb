/*
 * Holds one session's fields and converts them to and from JSON; FromJson returns sessions sorted
 * by group.
 */
using CommonLibrary;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace GroundSchool.Core.ViewModels
{
    public class SessionViewModel : CommonLibrary.IJsonSerializable
    {
        #region Properties

        public long Id { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Synchronized { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }

        #endregion

        #region Methods

        public string ToJson()
        {
            var jsonBuilder = new JsonBuilder();

            jsonBuilder.WriteObject(jb =>
            {
                jb
                .WriteProperty("id", this.Id, true)
                .WriteProperty("name", this.Name, true)
                .WriteProperty("label", this.Label, true)
                .WriteProperty("synchronized", this.Synchronized, true)
                .WriteProperty("groupId", this.GroupId, true)
                .WriteProperty("groupName", this.GroupName, true);
            });

            return jsonBuilder.ToString();
        }

        public static SessionViewModel[] FromJson(string jsonString)
        {
            // Blank text and the literal JSON null or empty array return an empty array without
            // calling the deserializer.
            if (String.IsNullOrWhiteSpace(jsonString) || jsonString == "null" || jsonString == "[]")
            {
                return new SessionViewModel[] { };
            }

            var sessions = JsonConvert.DeserializeObject<SessionViewModel[]>(jsonString);

            // A null result from the deserializer also becomes an empty array, so callers never
            // receive null.
            if (sessions == null)
            {
                return new SessionViewModel[] { };
            }
            // OrderBy is stable, so sessions in the same group keep the order they had in the
            // JSON.
            return sessions.OrderBy(s => s.GroupId).ToArray();
        }

        #endregion
    }
}
