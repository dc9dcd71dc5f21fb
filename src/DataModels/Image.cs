/*
 * Maps rows of the IMAGES table to Image objects and writes them as JSON. ToJson gives the id, a
 * combined name and description, and the scale. The reference-image methods add the section from
 * ReferenceImagesCollection and a path from Images.ForId, which is turned into a URL with the
 * given scheme when it is not empty. String values pass through JsonEscapeString before being
 * placed between quotes.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using SQLite;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using GroundSchool.Core.Utils;

using CommonLibrary;
using CommonLibrary.Extensions;

namespace GroundSchool.Core.DataModels
{
    public class Image : IJsonSerializable
    {
	    #region Constants
		
        /// <summary>
        /// DESC is quoted because it is an SQL keyword.
        /// </summary>
        const string baseSqlQuery = "SELECT ID as Id, IMAGENAME as Name, \"DESC\" as Description, PixelsPerNM FROM IMAGES";
		
	    #endregion

        #region Properties

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public double PixelsPerNM { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns Name alone when it equals Description, otherwise "Name - Description". TrimEnd
        /// removes any trailing spaces and hyphens, so "Chart" with an empty description gives
        /// "Chart", and hyphens or spaces ending a description are stripped too.
        /// </summary>
        public string FormattedNameDescription
        {
            get
            {
                return (Name != Description)
                    ? (Name + " - " + Description).TrimEnd(" - ".ToCharArray())
                    : Name;
            }
        }

        #endregion

	    #region Static methods
		
        public static Image GetById(int id)
        {
            return DSDatabase.RunSingleQuery<Image>(baseSqlQuery + @" WHERE ID=?", id);
        }

        public static Image[] GetList(int[] ids)
        {
            if (ids == null || ids.Length == 0)
                return new Image[0];

            return DSDatabase.RunQuery<Image>(baseSqlQuery + @" WHERE ID IN (" + string.Join(@",", ids.Select(id => id.ToString()).Distinct().ToArray()) + @")");
        }

        #endregion
		
        #region Serialization and Deserialization

        public string ToJson()
        {
            StringBuilder json = new StringBuilder();
            json.Append(@"{");
            json.AppendFormat(@"""id"":{0},", Id);
            json.AppendFormat(@"""formattedName"":""{0}"",", FormattedNameDescription.JsonEscapeString());
            // Here the scale is a quoted string formatted in the current culture.
            // GetReferenceImageJson instead writes it as an unquoted invariant-culture number.
            json.AppendFormat(@"""pixelsPerNM"":""{0}""", PixelsPerNM);
            json.Append(@"}");
            return json.ToString();
        }

        /// <summary>
        /// Puts a comma before every element except the first, so an empty array gives [].
        /// </summary>
        public static string GetReferenceImageListJson(Image[] images, string schemeName)
        {
            StringBuilder json = new StringBuilder();
            json.Append(@"[");
            bool first = true;
            foreach (Image image in images)
            {
                if (first) first = false; else json.Append(@",");
                json.Append(GetReferenceImageJson(image, schemeName));
            }
            json.Append(@"]");
            return json.ToString();
        }

        public static string GetReferenceImageJson(Image image, string schemeName)
        {
            StringBuilder json = new StringBuilder();
            json.Append(@"{");
            json.AppendFormat(@"""id"":{0},", image.Id);
            json.AppendFormat(@"""name"":""{0}"",", image.Name.JsonEscapeString());
            string sectionName = ReferenceImagesCollection.Instance.GetSectionNameForImageId(image.Id);
            json.AppendFormat(@"""section"":""{0}"",", sectionName.JsonEscapeString());
            // The invariant culture keeps a dot as the decimal separator regardless of the device
            // locale; 3.5 is written as 3.50.
            json.AppendFormat(@"""pixelsPerNM"":{0},", image.PixelsPerNM.ToString(@"0.00", CultureInfo.InvariantCulture));
            string imagePath = Images.ForId(image.Id);
            // An empty path is left empty rather than being turned into a scheme URL.
            if (imagePath != string.Empty)
            {
                imagePath = imagePath.ToSchemeUrl(schemeName);
            }
            json.AppendFormat(@"""path"":""{0}""", imagePath.JsonEscapeString());
            json.Append(@"}");
            return json.ToString();
        }

        #endregion
    }
}
