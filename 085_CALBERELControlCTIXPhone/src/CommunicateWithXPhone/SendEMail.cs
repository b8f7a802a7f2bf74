/*
 * Copies a contract-level e-mail request field by field into the Commander API's e-mail type and
 * hands it to the API over a channel opened for this one call.
 */
using CALBEREL.Atlas.TPL;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.XPhone.Commander.Api;
using System;

namespace CALBEREL.ControlCTI.XPhone.CommunicateWithXPhone
{
    internal class SendEMail
    {
        public event Action<string> Out_Log_Error;

        private const string LogPrefix = "ControlCTI.XPhone.SendEMail - ";

        /// <summary>
        /// Async void: the caller resumes at the first await and gets no result, and any exception
        /// from mapping or sending is written to the error log instead.
        /// </summary>
        public async void In_Execute(SendEMailData a_data)
          {
            try
            {
                // Flags are converted through their integer value, so both enums must use the same
                // numeric value for each flag.
                CommanderEMailData data = new CommanderEMailData
                {
                    Flags = (CommanderEMailDataFlags)(int)a_data.Flags,
                    From = a_data.From,
                    To = a_data.To,
                    Cc = a_data.Cc,
                    Bcc = a_data.Bcc,
                    Subject = a_data.Subject,
                    Body = a_data.Body,
                    Path2Attachment = a_data.Path2Attachment,
                    Options = a_data.Options,
                    ReceivedDateTime = a_data.ReceivedDateTime,
                    NumberOfPages = a_data.NumberOfPages,
                    SenderId = a_data.SenderId,
                    FaxNumber = a_data.FaxNumber
                };

                using (CommanderApiChannel api = new CommanderApiChannel(TimeSpan.FromSeconds(10)))
                {
                    await api.SendEmailAsync(data).ContinueWithThreadPool();
                }
            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
        }
    }
}
