/*
 * Drives the Recipients and TextBoxEx WinForms controls inside a shown form. Key presses are
 * simulated by invoking the protected Control.OnKeyPress through reflection. Recipient entries
 * come from typed text, AddEntry and the clipboard, and a RecipientAdding handler sets each
 * entry's display text and validity. Assertions read the control's RecipientInfos and the labels
 * in its first child, a FlowLayoutPanel, whose last control is the text box used for typing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CALBEREL.XpGUI;
using Xunit;

namespace WinFormsTools.Tests
{
    public class XpGUITests
    {
        /// <summary>
        /// Sends one character through OnKeyPress; in these tests ';' and '\r' end the text typed
        /// so far as an entry.
        /// </summary>
        private static void Press(Control a_control, char a_key) =>
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(a_control, new object[] { new KeyPressEventArgs(a_key) });

        [Fact]
        public void Recipients_makes_entries_from_typed_text_and_outside_data_and_marks_the_invalid_ones()
        {
            using (var form = new Form())
            {
                var recipients = new Recipients();
                // as the fax/SMS dialogs do: the handler names and judges each new recipient
                recipients.RecipientAdding += (s, e) =>
                {
                    // Typed entries keep their typed text, while entries that bring data show that
                    // data's string form.
                    if (e.Data != null)
                        e.DisplayText = e.Data.ToString();
                    // Accepts an optional plus followed by digits and spaces, so "+49 30 1234" is
                    // valid and "Anna" is not.
                    e.Valid = Regex.IsMatch(e.DisplayText, @"^\+?[0-9 ]+$");
                };
                form.Controls.Add(recipients);
                form.Show();
                var panel = (FlowLayoutPanel)recipients.Controls[0];
                void Type(string a_text, char a_end)
                {
                    // Always types into the panel's last control, which is the text box again
                    // after every added entry.
                    var textBox = (TextBox)panel.Controls[panel.Controls.Count - 1];
                    textBox.Text = a_text;
                    Press(textBox, a_end);
                }
                Type("+49 30 1234", ';');
                // The surrounding spaces are trimmed, as the "Anna" expected below shows.
                Type("  Anna ", '\r');
                // Whitespace-only text adds no entry, which leaves three recipients in total.
                Type("   ", ';');
                recipients.AddEntry(new RecipientInfo("040 5678"));

                RecipientInfo[] infos = recipients.RecipientInfos;
                Assert.Equal(new[] { "+49 30 1234", "Anna", "040 5678" }, infos.Select(i => i.DisplayText));
                Assert.Equal(new[] { true, false, true }, infos.Select(i => i.Valid));
                Label[] labels = panel.Controls.OfType<Label>().ToArray();
                Assert.Equal(new[] { "+49 30 1234", "Anna", "040 5678" }, labels.Select(l => l.Text));
                // An invalid entry's label is red and a valid one's is black.
                Assert.Equal(Color.Red.ToArgb(), labels[1].ForeColor.ToArgb());
                Assert.Equal(Color.Black.ToArgb(), labels[0].ForeColor.ToArgb());
                Assert.IsAssignableFrom<TextBox>(panel.Controls[panel.Controls.Count - 1]);
            }
        }

        [Fact]
        public void Recipients_shows_the_display_text_an_added_recipient_brings()
        {
            using (var form = new Form())
            {
                var recipients = new Recipients();
                form.Controls.Add(recipients);
                form.Show();
                // No RecipientAdding handler is attached, so the DisplayText the info carries is
                // kept.
                recipients.AddEntry(new RecipientInfo { DisplayText = "Anna Berg" });

                Assert.Equal("Anna Berg", recipients.RecipientInfos.Single().DisplayText);
                Assert.Equal("Anna Berg", ((FlowLayoutPanel)recipients.Controls[0]).Controls.OfType<Label>().Single().Text);
            }
        }

        [Fact]
        public void Recipients_pastes_copied_recipients_but_no_other_types_from_the_clipboard()
        {
            using (var form = new Form())
            {
                var recipients = new Recipients();
                recipients.RecipientAdding += (s, e) => e.DisplayText = e.Data.ToString();
                form.Controls.Add(recipients);
                form.Show();
                recipients.AddEntry(new RecipientInfo("040 5678"));
                // Invokes a non-public, parameterless instance method of the control by name.
                void Call(string a_method) =>
                    typeof(Recipients).GetMethod(a_method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(recipients, null);
                Call("SelectAllEntries");
                Call("CopyToClipboard");
                // Pasting the copied selection still leaves the single entry.
                Call("InsertFromClipboard");
                Assert.Equal(new[] { "040 5678" }, recipients.RecipientInfos.Select(i => i.DisplayText));

                using (var ms = new MemoryStream())
                {
                    // Serializes a list whose one recipient carries a Version as its data, a type
                    // other than the copied recipients, and puts it on the clipboard as Base64
                    // under the recipients' format name.
                    new BinaryFormatter().Serialize(ms, new List<RecipientInfo> { new RecipientInfo(new Version(1, 2)) });
                    Clipboard.SetData("CALBEREL.XpFaxDotNet.RecipientInfos", Convert.ToBase64String(ms.ToArray()));
                }
                Call("InsertFromClipboard");
                // The foreign data is not pasted, so the entries stay unchanged.
                Assert.Equal(new[] { "040 5678" }, recipients.RecipientInfos.Select(i => i.DisplayText));
            }
        }

        [Fact]
        public void TextBoxEx_shows_its_hint_while_empty_and_unfocused()
        {
            using (var form = new Form())
            {
                var button = new Button();
                var box = new TextBoxEx { Hint = " Subject ", HintForeColor = Color.Gray };
                form.Controls.Add(button);
                form.Controls.Add(box);
                form.Show();
                // The hint " Subject " appears trimmed as Text while the box is empty and
                // unfocused, and TextFormatted stays empty.
                Assert.Equal("Subject", box.Text);
                Assert.Equal(string.Empty, box.TextFormatted);
                Assert.Equal(Color.Gray.ToArgb(), box.ForeColor.ToArgb());

                // Focus clears the hint text and drops the hint color.
                box.Focus();
                Assert.Equal(string.Empty, box.Text);
                Assert.NotEqual(Color.Gray.ToArgb(), box.ForeColor.ToArgb());
                // Moving focus to the button brings the hint back.
                button.Focus();
                Assert.Equal("Subject", box.Text);

                // TextFormatted trims " Offer " to "Offer", and real text is not drawn in the hint
                // color.
                box.TextFormatted = " Offer ";
                Assert.Equal("Offer", box.TextFormatted);
                Assert.NotEqual(Color.Gray.ToArgb(), box.ForeColor.ToArgb());
            }
        }
    }
}
