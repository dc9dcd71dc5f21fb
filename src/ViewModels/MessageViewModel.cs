/*
 * View models for in-app messages. Each one's importance text sets its flags and colour, and
 * MarkAsViewed adds its Guid to the user's viewed list. The subclasses supply fixed subjects,
 * bodies and ids, and two of them mark themselves viewed as soon as they are built.
 */
using CommonLibrary;
using System;
using System.Linq;
using GroundSchool.Core.DataModels;
using UserDatabase = GroundSchool.Core.DataModels.UserDatabase;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;

namespace GroundSchool.Core.ViewModels
{
    public class MessageViewModel
    {
        public string Guid { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime Date { get; set; }
        public string Importance { get; set; }
        /// <summary>
        /// Importance is upper-cased before comparing, so "High" and "HIGH" give the same flags.
        /// </summary>
        public bool IsCritical { get { return Importance.ToUpperInvariant() == "CRITICAL"; } }
        public bool IsHigh { get { return Importance.ToUpperInvariant() == "HIGH"; } }
        public bool IsNormal { get { return Importance.ToUpperInvariant() == "NORMAL"; } }
        public string FormattedDate { get { return Date.ToString("dd MMM"); } }
        /// <summary>
        /// Critical and high each get their own colour; normal and any other value fall through to
        /// the last one.
        /// </summary>
        public string HexColor
        {
            get
            {
                if (this.IsCritical)
                    return "#d0021b";

                if (this.IsHigh)
                    return "#f5a623";

                return "#006ee7";
            }
        }

        /// <summary>
        /// Critical messages are never recorded, so they always stay unviewed. Other messages are
        /// added only once, and the list is assigned back so the user setting receives the change.
        /// </summary>
        public void MarkAsViewed()
        {
            if (IsCritical)
                return;

            var viewedMessagesIds = UserDatabase.UserSetting.ViewedMessagesIds;

            if (!viewedMessagesIds.Contains(this.Guid))
            {
                viewedMessagesIds.Add(this.Guid);
                UserDatabase.UserSetting.ViewedMessagesIds = viewedMessagesIds;
            }
        }
    }

    public class PrivacyMessage : MessageViewModel
    {
        public PrivacyMessage()
        {
            this.Subject = TextConstants.MOBILE_PRIVACY_POLICY_TITLE;
            this.Body = TextConstants.MOBILE_PRIVACY_POLICY_BODY;
            this.Guid = "095413576765483B85B0248B5A6CC5B8";
            // Dated by the policy's last change rather than by the current time.
            this.Date = TextConstants.MOBILE_PRIVACY_POLICY_LASTMOD.Date;
            this.Importance = "HIGH";
        }
    }

    public class TransferredToNewAppMessage : MessageViewModel
    {
        public TransferredToNewAppMessage(bool isICloudAvailable)
        {
            this.Subject = TextConstants.MOBILE_NEWAPP_TITLE;
            this.Body = isICloudAvailable ? TextConstants.MOBILE_NEWAPP_BODY : TextConstants.MOBILE_NEWAPP_BODY_NOICLOUD;
            this.Guid = "de5969b76e7c430096c2879b05a2a296";
            this.Date = DateTime.Now;
            this.Importance = "HIGH";
            // Calling this in the constructor records the Guid as viewed as soon as an instance is
            // made.
            this.MarkAsViewed();
        }
    }

    public class ContainerAppMessage : MessageViewModel
    {
        public ContainerAppMessage()
        {
            this.Subject = "Safelog";
            this.Body = "<p></p>" +
                        "This app needs to have access to your iCloud settings. " +
                        "Please enable iCloud Drive on your iPhone. " +
                        "If you do not do this, you may lose access to your purchased content on this devices. ";
            // Each message has a fixed Guid of its own, which MarkAsViewed uses to avoid adding
            // duplicates.
            this.Guid = "de5969b76e7c430096c2879b05a2a210";
            this.Date = DateTime.Now;
            this.Importance = "HIGH";
            this.MarkAsViewed();
        }
    }
}
