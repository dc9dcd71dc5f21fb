/*
 * Builds the query string for the data download. Every request carries the group id and code, a
 * sqlite flag of 1, the application version and a "win" device tag. A Replace update then adds
 * initial=1, while a Patch update adds the release date read from the current main database as lu.
 */
using System;
using System.Globalization;
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;

using SQLite;


namespace GroundSchool.Core.Network.Update
{
    public class DataUpdateUrl : UpdateUrl
    {
        public DataUpdateUrl(UpdateConfig updateConfig)
        {
            AddParameter("gid", updateConfig.GroupId);
            AddParameter("gcode", updateConfig.GroupCode);
            AddParameter("sqlite", 1);
            AddParameter("v", ApplicationData.Instance.ApplicationVersion);
            AddParameter("device", "win");

            // Only Replace and Patch add parameters here; any other type sends just the base set.
            switch (updateConfig.DataUpdateType)
            {
                case UpdateTask.DataUpdateType.Replace:
                    AddParameter("initial", 1);
                    break;
                case UpdateTask.DataUpdateType.Patch:
                    var dateOfRelease = GetDateOfRelease(updateConfig);
                    // The invariant culture keeps the month/day/year digits and slash separators
                    // the same whatever the device locale.
                    AddParameter("lu", dateOfRelease.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
                    break;
            }
        }

        /// <summary>
        /// With a main database name set, it registers that file under the RELEASE_DATE context and
        /// reads its stored release date; with a blank name it returns Setting.DateOfRelease.
        /// </summary>
        DateTime GetDateOfRelease(UpdateConfig updateConfig)
        {
            // Last updated
            if (!string.IsNullOrWhiteSpace(updateConfig.MainDbName))
            {
                DSDatabase.SetDB(updateConfig.MainDbName, "RELEASE_DATE");
                return Setting.GetDbReleaseDate("RELEASE_DATE");
            }
            else
            {
                // Force full update
                return Setting.DateOfRelease;
            }
        }
    }
}
