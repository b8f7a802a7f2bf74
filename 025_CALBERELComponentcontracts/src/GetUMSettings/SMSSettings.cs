/*
 * Holds the SMS sending options: domain, sender number, confirmation flags, length limits and
 * delivery data. ToString prints the main ones as one log line.
 */
using System;

namespace CALBEREL.Component.contracts.GetUMSettings
{
    public class SMSSettings
    {
        public string SMSDomain { get; set; }
        public string SMSSenderNumber { get; set; }
        public bool IsConfirmationOnSuccess { get; set; }
        public bool IsConfirmationOnFailure { get; set; }
        public bool IsEditSMSSenderNumber { get; set; }
        public int MaxNumberOfCharacters { get; set; }
        public int MaxNumberOfCombinedSMS { get; set; }
        public string XpDelivery { get; set; }
        public DateTime XpDateTime { get; set; }

        /// <summary>
        /// MaxNumberOfCharacters defaults to 160 and MaxNumberOfCombinedSMS to 0. XpDateTime takes
        /// the local clock time at construction, so instances created at different moments hold
        /// different values.
        /// </summary>
        public SMSSettings()
        {
            SMSDomain = string.Empty;
            SMSSenderNumber = string.Empty;
            IsConfirmationOnFailure = false;
            IsConfirmationOnSuccess = false;
            IsEditSMSSenderNumber = false;
            MaxNumberOfCharacters = 160;
            MaxNumberOfCombinedSMS = 0;
            XpDelivery = string.Empty;
            XpDateTime = DateTime.Now;
        }

        public override string ToString()
        {
            // The line covers SMSDomain through MaxNumberOfCombinedSMS in placeholders {0} to {6};
            // XpDelivery and XpDateTime are not part of it.
            return string.Format("SMSDomain: '{0}' SMSSenderNumber: '{1}' IsConfirmationOnFailure: '{2}' IsConfirmationOnSuccess: '{3}' IsEditSMSSenderNumber: '{4}' MaxNumberOfCharacters: '{5}' MaxNumberOfCombinedSMS: '{6}'", SMSDomain, SMSSenderNumber, IsConfirmationOnFailure, IsConfirmationOnSuccess, IsEditSMSSenderNumber, MaxNumberOfCharacters, MaxNumberOfCombinedSMS);
        }
    }
}
