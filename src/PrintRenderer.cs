/*
 * Base class for the printable HTML reports. A subclass's Render builds its body markup, passes it
 * to WrapBaseContent, then hands the finished page to SaveReport, which writes it to the directory
 * given at construction and returns the file path. GetImageSrc and WrapBaseContent both depend on
 * schemeName, so images in the body and in the frame use the same form.
 */
using CommonLibrary.Extensions;
using CommonLibrary.FileSystem;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Ralrevia;
using System;
using System.IO;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core
{
    public abstract class PrintRenderer
    {
        /// <summary>
        /// Target folder for saved reports. It is combined with a generated file name in
        /// SaveReport.
        /// </summary>
        private string directory;
        public abstract string Render();
        /// <summary>
        /// "file" makes image sources file URLs. An empty value switches GetImageSrc to inline
        /// base64 data URIs. The value is also passed to Images.RenderEmbeded and, in
        /// QuestionPrintRenderer, to Explanation.ForQuestion.
        /// </summary>
        protected string schemeName = "file";

        public PrintRenderer(string directory)
        {
            this.directory = directory;
        }

        /// <summary>
        /// Places the body inside a fixed page. The page has a header row with the test name and
        /// host name, a notice block with the license type and licensee, and a footer.
        /// </summary>
        protected string WrapBaseContent(string content)
        {
            string licenseeName = string.Empty;

            // Format slots: {0} test name, {1} host name, {2} license type, {3} licensee name, {4}
            // the body content, {5} the current year. The body is inserted through a format
            // argument, so braces inside it are not parsed as placeholders.
            string basePrintBody = string.Format(
                "<html>" +
                "<head>" +
                "<meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\">" +
                "</head>" +
                "<body background=\"<%print_watermark%>\">" +
                "<br>" +
                "<!--The contents of this file are Copyright 1997 - {5} Northwind Publishing and/or its parents, subsidiaries, or contractors.-->" +
                "<center>" +
                "<center></center>" +
                "<table width=\"95%%\">" +
                "<tbody>" +
                "<tr align=\"LEFT\">" +
                "<td align=\"LEFT\"><b><font size=\"4\" face=\"Arial, Helvetica, sans-serif\">{0}<!--Test Name--></font></b></td>" +
                "<td align=\"RIGHT\"><font size=\"4\" face=\"Arial, ARIAL\"><b><i>{1}</i></b></font></td>" +
                "</tr>" +
                "</tbody>" +
                "</table>" +
                "<table bgcolor=\"#CCCCCC\" border=\"1\" cellpadding=\"4\" width=\"95%%\">" +
                "<tbody>" +
                "<tr bgcolor=\"#CCCCCC\">" +
                "<td><font size=\"4\" face=\"Arial, Helvetica, sans-serif\">Much, most, " +
                "or all of the data, organization, and electronic encoding of the text, images, " +
                "and other material presented below is <nobr>(c) 1997-{5}</nobr> Northwind Publishing." +
                "<p>This document is to be used ONLY as study material supplemental to " +
                "Northwind Publishing's series of FAA Knowledge test prep software by the " +
                "person or persons described in the following paragraph.  Any other " +
                "use, including attempts at operational uses such as utilizing the data " +
                "provided for flight or flight planning purposes, is strictly prohibited.  " +
                "Re-publishing this data, for example, by placing this document or a document " +
                "materially derived from this document on a public web page or by incorporating " +
                "the data provided here into another product is strictly prohibited." +
                "</p>" +
                "</font>" +
                "<p><font size=\"4\" face=\"Arial, Helvetica, sans-serif\">This document was created under a {2}<!-- license type -->" +
                " licence of the GroundSchool software issued to {3}.  Use of this document " +
                "by other persons is not permitted under the licencing agreement under " +
                "which the GroundSchool software was purchased.</font></p>" +
                "</td>" +
                "</tr>" +
                "</tbody>" +
                "</table>" +
                "</center>" +
                "<p>{4}<!--Page body--></p>" +
                "<center>" +
                "<table bgcolor=\"#CCCCCC\" border=\"1\" cellpadding=\"3\" width=\"95%%\">" +
                "<tbody>" +
                "<tr align=\"CENTER\">" +
                "<td><font size=\"4\" face=\"Arial, Helvetica, sans-serif\">This document was created " +
                "by Northwind Publishing's GroundSchool software.  <nobr></nobr></font></td>" +
                "</tr>" +
                "</tbody>" +
                "</table>" +
                "</center>" +
                "<br>" +
                "<br>" +
                "</body>" +
                "</html>", SessionManager.Current.TestName, Setting.HomeHostName, Setting.LicenseType, licenseeName, content, DateTime.Now.Year);
            // The whole assembled page is passed through Images.RenderEmbeded with the same
            // scheme, so whatever that call handles inside the body is covered too.
            return Images.RenderEmbeded(basePrintBody, schemeName);
        }
        /// <summary>
        /// Returns a value for an img src attribute.
        /// </summary>
        protected string GetImageSrc(GroundSchool.Core.DataModels.Image image)
        {
            string imageSrc = string.Empty;
            // Any non-empty scheme takes the file URL branch, not only "file".
            if (schemeName != string.Empty)
            {
                imageSrc = Images.ForId(image.Id);
                imageSrc = imageSrc.ToFileUrl();
            }
            else
            {
                // The data URI is always labelled image/png, whatever the stored format.
                string base64 = Images.ToBase64(image);
                imageSrc = "data:image/png;base64," + base64;
            }

            return imageSrc;
        }
        /// <summary>
        /// The file name uses the local time to the second, giving 14 digits after "report-". Two
        /// reports rendered within the same second get the same path. Returns the full path so the
        /// caller can open the report.
        /// </summary>
        protected string SaveReport(string content)
        {

            string fileName = string.Format("report-{0}.html", DateTime.Now.ToString("yyyyMMddHHmmss"));
            string file = Path.Combine(this.directory, fileName);
            DSFile.WriteAllText(file, content);

            return file;
        }
    }
}
