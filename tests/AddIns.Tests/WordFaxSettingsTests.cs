/*
 * Drives the Word fax settings dialog from a timer and checks what GetSettings returns. It also
 * round-trips the settings through BinaryFormatter. While GetSettings shows the dialog, the
 * timer's Tick runs in the dialog's message loop, finds the form by name in Application.OpenForms,
 * fills it in and presses send twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CALBEREL.AddIn.Word.Fax.GetSettings;
using CALBEREL.Component.contracts.Fax;
using Xunit;

namespace AddIns.Tests
{
    [Collection("Registry")]
    public class WordFaxSettingsTests
    {
        /// <summary>
        /// Searches nested controls too; Single throws when the name matches no control or more
        /// than one, so a renamed control fails the test at once.
        /// </summary>
        private static T Find<T>(Control a_parent, string a_name) where T : Control => (T)a_parent.Controls.Find(a_name, true).Single();

        [Fact]
        public void Settings_dialog_refuses_a_send_time_in_the_past_and_returns_the_chosen_settings()
        {
            var initData = new WordGetSettingsInitData
            {
                FieldNames = new[] { "Name", "Telefax" },
                SenderData = new Dictionary<string, string> { { "Name", "Doe" } },
                FaxCoverPageListServer = new List<FaxCoverPage>(),
                IsEditFaxFormat = true
            };
            // Tomorrow at 09:00 is always in the future and a whole hour, so the exact comparison
            // with SendTime at the end can hold.
            var sendTime = DateTime.Now.AddDays(1).Date.AddHours(9);
            // Stays null if the form was never found, and that fails the assertion on it.
            bool? refused = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The timer polls every 100 ms until the form is open; earlier ticks return
                // without stopping it.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Name == "WordFaxSettingsForm");
                if (form == null) return;
                timer.Stop();
                Find<TextBox>(form, "textSubject").Text = "Offer";
                Find<RadioButton>(form, "radioTransPrioHigh").Checked = true;
                Find<RadioButton>(form, "radioSpecificDate").Checked = true;
                // One hour ago with a specific date chosen: send must leave the form open, and its
                // visibility is recorded as the refusal.
                Find<DateTimePicker>(form, "dateTimeSend").Value = DateTime.Now.AddHours(-1);
                Find<Button>(form, "buttonSend").PerformClick();
                refused = form.Visible;

                // A future time lets the second press accept the settings and close the form, so
                // GetSettings can return.
                Find<DateTimePicker>(form, "dateTimeSend").Value = sendTime;
                Find<Button>(form, "buttonSend").PerformClick();
            };
            timer.Start();

            var result = new FaxSettingsExecute().GetSettings(initData, new WordFaxSettings());

            Assert.True(refused);
            Assert.Equal(eGetSettingsDialogResult.ApplyAndSendFax, result.DialogResult);
            Assert.Equal("Telefax", result.Settings.FieldFaxNumber);
            Assert.Equal("Offer", result.Settings.Subject);
            Assert.Equal(eFaxPriority.High, result.Settings.Priority);
            Assert.Equal(eSendTimeOption.AtSpecificTime, result.Settings.SendTimeOptions);
            Assert.Equal(sendTime, result.Settings.SendTime);
        }

        [Fact]
        public void Settings_round_trip_through_the_binary_formatter_with_their_cover_page()
        {
            var settings = new WordFaxSettings { Subject = "Offer" };
            // The cover page entry shows that the nested dictionary is serialized along with the
            // settings.
            settings.CoverPage.FieldNames.Add(CoverPageSettings.FIELD_COMPANY, "Firma");
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new System.IO.MemoryStream();
            formatter.Serialize(stream, settings);
            stream.Position = 0;
            var copy = (WordFaxSettings)formatter.Deserialize(stream);
            Assert.Equal("Offer", copy.Subject);
            Assert.Equal("Firma", copy.CoverPage.FieldNames[CoverPageSettings.FIELD_COMPANY]);
        }
    }
}
