/*
 * Builds the score-reporting links for the current user and sends a finished quiz's result to the
 * configured share URL. Sharing is skipped unless a share URL is set and a user email is stored.
 * BuildShareResultsUrl packs the result into an XML fragment carried in one query parameter, and
 * ShareResult sends the request and checks the reply text. The test name and simulated flag come
 * from SessionManager.Current, so they describe the active session rather than the quiz result
 * passed in.
 */
using CommonLibrary.Extensions;
using GroundSchool.Core.DataModels;
using UserDatabase = GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Ralrevia;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using GroundSchool.Core.Services;
using GroundSchool.Core.Unlock;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace GroundSchool.Core
{
    public class StudyStatus
    {
        public enum ShareVariant
        {
            Newer,
            Automatically,
            Prompt
        }

        private static bool CanShareResult {
            get
            {
                return (!String.IsNullOrEmpty(Setting.ShareResultUrl) && IsCredentialsAvailable);
            }
        }

        public static bool IsCredentialsAvailable
        {
            get
            {
                return (UserDatabase.UserSetting.Email != String.Empty);
            }
        }

        public static string MyStudyStatusUrl
        {
            get
            {
                // The uc parameter carries the email passed through EncryptByCharCode, the same
                // form the share URL sends as uc.
                string shortEmail = UserDatabase.UserSetting.Email.EncryptByCharCode();
                return TextConstants.SCOREREPORTING_PUBLICURL + "?uc=" + shortEmail;
            }
        }


        public static string InviteInstructorUrl
        {
            get
            {
                // MyStudyStatusUrl already contains the ? and the uc parameter, so each action
                // link appends with &.
                return MyStudyStatusUrl + "&ACTION=INVITEINSTRUCTOR";
            }
        }
        public static string ManageListOfInstructorsUrl
        {
            get
            {
                return MyStudyStatusUrl + "&ACTION=MYINSTRUCTORSLIST";
            }
        }

        public static string InviteStudentUrl
        {
            get
            {
                return MyStudyStatusUrl + "&ACTION=INVITESTUDENT";
            }
        }

        public static void ShareResult(long resultId, QuizResult quizResult)
        {
            if (!CanShareResult) { return; }

            // The reply is read as UTF-8 and must contain the text Thank. Any other reply, like a
            // failing request, reaches the caller as an exception.
            using (WebResponse response = WebRequest.Create(BuildShareResultsUrl(quizResult)).GetResponse())
            using (Stream readStream = response.GetResponseStream())
            {
                StreamReader sr = new StreamReader(readStream, System.Text.Encoding.UTF8);
                String resp = sr.ReadToEnd();
                if (!resp.Contains("Thank")) { throw new Exception(); }
            }
        }

        private static string BuildShareResultsUrl(
            QuizResult quizResult)
        {
            StringBuilder chapters = new StringBuilder();
            // Each study area becomes an empty element such as <chapter name="Weather" asked="10"
            // answered="9" correct="7" sequence="2"></chapter>. Only the name is XML-escaped.
            foreach (KeyValuePair<Int32, ResultChartEntry> pair in quizResult.StudyAreas)
            {
                ResultChartEntry cd = pair.Value;
                chapters.Append("<chapter");
                chapters.AppendFormat(" name=\"{0}\"", cd.Name.EscapeXml());
                chapters.AppendFormat(" asked=\"{0}\"", cd.Total);
                chapters.AppendFormat(" answered=\"{0}\"", cd.Answered);
                chapters.AppendFormat(" correct=\"{0}\"", cd.Correct);
                chapters.AppendFormat(" sequence=\"{0}\"", cd.Sequence);

                chapters.Append("></chapter>");
            }

            StringBuilder resultDetails = new StringBuilder();
            resultDetails.Append("<?xml version =\"1.0\"?>");
            resultDetails.Append("<resultDetails");
            resultDetails.AppendFormat(" name=\"{0}\"", SessionManager.Current.TestName.EscapeXml());
            
            SignoffService signoff = new SignoffService();
            resultDetails.AppendFormat(" simulated=\"{0}\"", (signoff.IsSimulatedTest(SessionManager.Current) ? "yes" : "no"));
            resultDetails.AppendFormat(" duration=\"{0}\"", (int)quizResult.ElapsedTime.TotalSeconds);
            resultDetails.AppendFormat(" score=\"{0}\"", quizResult.Score);
            resultDetails.AppendFormat(" sequence=\"{0}\"", quizResult.Sequence);
            resultDetails.Append(">");

            // The finished XML is URL-escaped again into RESULTSDETAILS, so names are escaped
            // twice: once for XML attributes and once for the query string.
            resultDetails.AppendFormat("<chapters>{0}</chapters>", chapters.ToString());
            resultDetails.Append("</resultDetails>");

            StringBuilder urlText = new StringBuilder();
            urlText.Append(Setting.ShareResultUrl);
            urlText.Append("?ACTION=RESULTSREPORT&FRAGMENT=YES");
            urlText.AppendFormat("&TESTNAME={0}", Uri.EscapeDataString(SessionManager.Current.TestName));
            urlText.AppendFormat("&RESULTSSCORE={0}", Uri.EscapeDataString(quizResult.Score.ToString()));
            urlText.AppendFormat("&RESULTSDETAILS={0}", Uri.EscapeDataString(resultDetails.ToString()));
            urlText.AppendFormat("&RESULTSTITLE={0}", Uri.EscapeDataString(quizResult.Title));
            urlText.AppendFormat("&APPID={0}", Uri.EscapeDataString(Setting.VersionId.ToString()));
            // uc identifies the stored user. Under a site license, uc2 adds the licensed user's
            // email in the same encoded form.
            urlText.AppendFormat("&uc={0}", UserDatabase.UserSetting.Email.EncryptByCharCode());
            if (UnlockManager.Instance.IsSiteLicense)
            {
                urlText.AppendFormat("&uc2={0}", UnlockManager.User.Email.EncryptByCharCode());
            }
            return urlText.ToString();
        }
    }

}
