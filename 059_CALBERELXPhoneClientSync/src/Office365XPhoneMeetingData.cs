/*
 * Carries the data that CreateEvent needs to create a meeting. ToString lists every property
 * except Body, one line each.
 */
using CALBEREL.Atlas;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALBEREL.XPhone.ClientSync
{
    public class Office365XPhoneMeetingData
    {
        public ATGuid ConferenceGuid { get; set; }
        public ATGuid OwnerGuid { get; set; }
        public string Body { get; set; }
        public string Subject { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public CultureInfo Culture { get; set; }
        public string InviterEmail { get; set; }
        public string InviterName { get; set; }

        /// <summary>
        /// Calls ToString on Subject, Culture, InviterEmail and InviterName, so each must be
        /// non-null or this throws NullReferenceException. The dates are formatted with the current
        /// thread culture, not with Culture.
        /// </summary>
        public override string ToString()
        {
            StringBuilder t_strb = new StringBuilder();

            t_strb.Append("ConferenceGuid: ");
            t_strb.Append(ConferenceGuid.ToString());
            t_strb.AppendLine();

            t_strb.Append("OwnerGuid: ");
            t_strb.Append(OwnerGuid.ToString());
            t_strb.AppendLine();


            t_strb.Append("Subject: ");
            t_strb.Append(Subject.ToString());
            t_strb.AppendLine();

            t_strb.Append("StartDateTime: ");
            t_strb.Append(StartDateTime.ToString());
            t_strb.AppendLine();

            t_strb.Append("EndDateTime: ");
            t_strb.Append(EndDateTime.ToString());
            t_strb.AppendLine();

            t_strb.Append("Culture: ");
            t_strb.Append(Culture.ToString());
            t_strb.AppendLine();

            t_strb.Append("InviterEmail: ");
            t_strb.Append(InviterEmail.ToString());
            t_strb.AppendLine();

            t_strb.Append("InviterName: ");
            t_strb.Append(InviterName.ToString());
            t_strb.AppendLine();

            return t_strb.ToString();
        }
    }
}
