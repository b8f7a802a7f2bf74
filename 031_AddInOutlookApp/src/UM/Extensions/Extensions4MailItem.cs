/*
 * Extension methods over Outlook mail items that classify a message by its message class, read and
 * write MAPI properties through the item's PropertyAccessor, inspect and edit attachments and
 * recipients, and read values from custom form controls in an open inspector. Intermediate COM
 * objects are released through ReleaseComObjectSafe.Execute in finally blocks, so an object passed
 * to a callback is only valid while that callback runs. Get_Recipients is the exception and hands
 * matching recipients to the caller. Many COM-touching methods catch exceptions and fall back to a
 * default such as false, an empty list or no change, while Set_Property lets failures propagate.
 * Has_Attachments, Has_No_Attachments and Remove_Attachment go through Get_Attachments, and
 * Has_Invalid_Attachments walks items with Iterate_Attachments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using CALBEREL.AddIn.Common;
using AddInOutlookApp.Common.Extensions;
using AddinOutlookApp;
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using AddInOutlookApp.UM.MailItems;
using CALBEREL.Atlas.Log;
using System.Reflection;
using static CALBEREL.Atlas.Log.ATLogLevel;
using AddInOutlookApp.Common;
using ConditionType = AddInOutlookApp.UM.MailItems.ParseTransportMessageHeaders.Headers;
using Exception = System.Exception;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4MailItem
    {
        /// <summary>
        /// Maps the item's importance to a lowercase word; any value other than high or normal,
        /// including low, yields "low".
        /// </summary>
        public static string Get_Importance(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            switch (a_olMailItem.Importance)
            {
                case Microsoft.Office.Interop.Outlook.OlImportance.olImportanceHigh:
                    return "high";
                case Microsoft.Office.Interop.Outlook.OlImportance.olImportanceNormal:
                    return "normal";
                case Microsoft.Office.Interop.Outlook.OlImportance.olImportanceLow:
                default:
                    return "low";
            }
        }

        /// <summary>
        /// Reads the integer stored under the named MAPI property, clears bit 0x2000 with the
        /// 0xDFFF mask and writes the result back; for example 0x2001 becomes 0x0001. The mask also
        /// clears every bit above 0xFFFF, so 0x12001 becomes 0x0001. Any failure in reading,
        /// parsing or writing is ignored and leaves the item unchanged.
        /// </summary>
        public static void RemoveBit_SideEffect_HasScript(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            PropertyAccessor olPropertyAccessor = null;
            try
            {
                olPropertyAccessor = a_olMailItem.PropertyAccessor;
                int outlook_MessageFlags = int.Parse(olPropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85100003").ToString());
                outlook_MessageFlags &= 0xDFFF;
                olPropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85100003", outlook_MessageFlags);
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olPropertyAccessor });
            }
        }

        /// <summary>
        /// Case-insensitive substring test on the message class, so a class that contains the SMS
        /// class name plus a further suffix also matches.
        /// </summary>
        public static bool Is_SMS(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            return !string.IsNullOrEmpty(a_olMailItem.MessageClass)
                && a_olMailItem.MessageClass.ToLower().Contains("IPM.Note.CALBEREL.SMS".ToLower());
        }

        /// <summary>
        /// Same substring test as Is_SMS; because "IPM.Note.CALBEREL.FaxDR" contains the fax class
        /// name, fax delivery and non-delivery report classes also return true here.
        /// </summary>
        public static bool Is_Fax(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            return !string.IsNullOrEmpty(a_olMailItem.MessageClass)
                && a_olMailItem.MessageClass.ToLower().Contains("IPM.Note.CALBEREL.Fax".ToLower());
        }

        /// <summary>
        /// Same case-insensitive substring test as Is_SMS, against the voice class name.
        /// </summary>
        public static bool Is_Voice(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            return !string.IsNullOrEmpty(a_olMailItem.MessageClass)
                && a_olMailItem.MessageClass.ToLower().Contains("IPM.Note.CALBEREL.Voice".ToLower());
        }

        /// <summary>
        /// Unlike the Is_SMS family, this uses exact, case-sensitive comparisons against eight
        /// report classes, so a class differing only in letter case returns false.
        /// </summary>
        public static bool Is_DeliveryReport(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            string a_messageClass = a_olMailItem.MessageClass;
            if (string.IsNullOrEmpty(a_messageClass))
                return false;
            return a_messageClass == "IPM.Note.CALBEREL.DR"
                || a_messageClass == "IPM.Note.CALBEREL.DRForward"
                || a_messageClass == "IPM.Note.CALBEREL.FaxDR"
                || a_messageClass == "IPM.Note.CALBEREL.FaxDRForward"
                || a_messageClass == "IPM.Note.CALBEREL.FaxNDR"
                || a_messageClass == "IPM.Note.CALBEREL.FaxNDRForward"
                || a_messageClass == "IPM.Note.CALBEREL.NDR"
                || a_messageClass == "IPM.Note.CALBEREL.NDRForward";
        }

        /// <summary>
        /// Copies the Text of the message text box on the active inspector's form into Body. It
        /// reads whatever inspector is active, which need not be one showing this item. With no
        /// active inspector, no text box or any failure, Body is left as it was; a null Text sets
        /// an empty body.
        /// </summary>
        public static void Assign_Message_2_MailItems_Body(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            Microsoft.Office.Interop.Outlook.Inspector olInspector = null;
            object olControls = null;
            object txtBox = null;

            try
            {
                olInspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                if (olInspector == null) return;

                olInspector.GetFormControls((x) =>
                {
                    olControls = x;

                    // If the lookup fails, GetControlItem logs the error and never calls back, so
                    // txtBox stays null and the method returns at the next check.
                    olControls.GetControlItem(Consts.OLForm_SMSIn_ControlNames.Txt_Message, (txt) =>
                    {
                        txtBox = txt;
                    });
                });

                if (txtBox == null) return;
                // The control is reached by late binding, so Text is read by name through
                // reflection rather than through a typed interface.
                object olText = txtBox.GetType().InvokeMember("Text",
                       System.Reflection.BindingFlags.GetProperty, null, txtBox, new object[] { });
                a_olMailItem.Body = olText == null ? string.Empty : olText.ToString();
                return;
            }
            catch (Exception) { return; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olInspector, olControls, txtBox });
            }
        }

        /// <summary>
        /// Get_Attachments swallows errors without calling back, so both this method and
        /// Has_Attachments return false when the collection cannot be read; the two are not strict
        /// opposites.
        /// </summary>
        public static bool Has_No_Attachments(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            bool retVal = false;
            a_olMailItem.Get_Attachments((Microsoft.Office.Interop.Outlook.Attachments olAttachments) =>
            {
                if (olAttachments.Count == 0)
                    retVal = true;
            });
            return retVal;
        }

        public static bool Has_Attachments(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            bool retVal = false;
            a_olMailItem.Get_Attachments((Microsoft.Office.Interop.Outlook.Attachments olAttachments) =>
            {
                if (olAttachments.Count > 0)
                    retVal = true;
            });
            return retVal;
        }

        /// <summary>
        /// Passes the item's Attachments collection to the callback and releases it afterwards, so
        /// the callback must not keep it. An exception from fetching the collection or from the
        /// callback is swallowed.
        /// </summary>
        static void Get_Attachments(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            Action<Microsoft.Office.Interop.Outlook.Attachments> out_olAttachments)
        {
            Microsoft.Office.Interop.Outlook.Attachments olAttachments = null;
            try
            {
                olAttachments = a_olMailItem.Attachments;
                out_olAttachments(olAttachments);
                return;
            }
            catch (Exception) { return; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olAttachments });
            }
        }

        /// <summary>
        /// Walks attachments with 1-based indexes, passing each attachment and its index to the
        /// callback and stopping as soon as the callback returns false. An error ends the walk
        /// silently.
        /// </summary>
        public static void Iterate_Attachments(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            Func<Microsoft.Office.Interop.Outlook.Attachment, int, bool> out_olAttachment_continue)
        {
            Microsoft.Office.Interop.Outlook.Attachments olAttachments = null;
            Microsoft.Office.Interop.Outlook.Attachment olAttachment = null;

            try
            {
                olAttachments = a_olMailItem.Attachments;

                for (int i = 1; i <= olAttachments.Count; i++)
                {
                    // Releases the previous attachment before fetching the next, so an attachment
                    // handed to the callback is usable only during that call; on the first pass
                    // the variable is still null.
                    ReleaseComObjectSafe.Execute(new object[] { olAttachment });

                    olAttachment = olAttachments[i];
                    if (!out_olAttachment_continue(olAttachment, i)) break;
                }
                return;
            }
            catch (Exception) { return; }
            finally
            {
                // Releases the last attachment fetched, whether the loop finished, broke early or
                // threw.
                ReleaseComObjectSafe.Execute(new object[] { olAttachments, olAttachment });
            }
        }

        /// <summary>
        /// Reports whether any attachment is neither PDF nor TIFF, and collects every file name as
        /// a quoted list such as "'a.pdf', 'b.doc', " with a trailing separator. The list reaches
        /// the callback only when the walk finishes normally.
        /// </summary>
        public static bool Has_Invalid_Attachments(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem, Action<string> out_attachmentFileNames)
        {
            bool isInvalid = false;
            StringBuilder fileNames = new StringBuilder();
            Microsoft.Office.Interop.Outlook.Attachments olAttachments = null;

            try
            {
                olAttachments = a_olMailItem.Attachments;
                // An item with no attachments counts as invalid, and in that case the callback is
                // not invoked.
                if (olAttachments.Count == 0)
                {
                    isInvalid = true;
                    return isInvalid;
                }

                // Iterate_Attachments opens its own Attachments collection; the one held here
                // serves only for the count.
                a_olMailItem.Iterate_Attachments((olAttachment, index) =>
                {
                    if (!olAttachment.Is_PDF() && !olAttachment.Is_Tiff())
                        isInvalid = true;

                    fileNames.AppendFormat("'{0}', ", olAttachment.FileName);
                    // Always continues, so every file name is collected even after an invalid
                    // attachment is found.
                    return true;
                });
                out_attachmentFileNames(fileNames.ToString());
                return isInvalid;
            }
            catch (Exception) { return isInvalid; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olAttachments });
            }

        }

        /// <summary>
        /// Deletes the attachment at a 1-based index. An index out of range or any other failure is
        /// swallowed and leaves the attachments as they were.
        /// </summary>
        public static void Remove_Attachment(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem, int a_attachment_index)
        {
            Microsoft.Office.Interop.Outlook.Attachment olAttachment = null;
            try
            {
                a_olMailItem.Get_Attachments((olAttachments) =>
                {
                    olAttachment = olAttachments[a_attachment_index];
                    olAttachment.Delete();
                });
                return;
            }
            catch (Exception) { return; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olAttachment });
            }
        }

        /// <summary>
        /// Adds the file with no display name by delegating to the overload below.
        /// </summary>
        public static void Add_Attachment(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem, string a_file)
        {
            a_olMailItem.Add_Attachment(a_file, null);
        }

        /// <summary>
        /// Adds the file with default type and position under the given display name. The new
        /// attachment is released at once, and failures are ignored.
        /// </summary>
        public static void Add_Attachment(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem, string a_file, string a_attachmentDisplayName)
        {
            Microsoft.Office.Interop.Outlook.Attachments attachments = null;
            Microsoft.Office.Interop.Outlook.Attachment attachment = null;
            try
            {
                attachments = a_olMailItem.Attachments;
                attachment = attachments.Add(a_file,
                    Type.Missing,
                    Type.Missing,
                    a_attachmentDisplayName);
                return;
            }
            catch (Exception) { return; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { attachments, attachment });
            }
        }

        /// <summary>
        /// True when the item has at least one recipient of any type; false when the collection
        /// cannot be read.
        /// </summary>
        public static bool Has_Recipients(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            bool retVal = false;
            Microsoft.Office.Interop.Outlook.Recipients olRecipients = null;
            try
            {
                olRecipients = a_olMailItem.Recipients;
                retVal = olRecipients.Count > 0;
                return retVal;
            }
            catch (Exception) { return retVal; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olRecipients });
            }
        }

        /// <summary>
        /// Uses Get_Recipients and reports whether it returned any recipient of the requested type.
        /// </summary>
        public static bool Has_Recipients(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            OlMailRecipientType a_recipientType)
        {
            bool retVal = false;
            IEnumerable<Recipient> recipients = null;
            try
            {
                recipients = a_olMailItem.Get_Recipients(a_recipientType);
                retVal = recipients.Any();
                return retVal;
            }
            catch (Exception) { return retVal; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { recipients });
            }
        }

        public static List<string> Get_CCs(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            if (string.IsNullOrEmpty(a_olMailItem.CC))
                return new List<string>();

            var ccs = a_olMailItem.CC.Split(new char[] { ';' }).ToList();
            List<string> ccClean = new List<string>();
            ccs.ForEach(cc =>
           {
               ccClean.Add(cc.Replace(" ", ""));
           });
            return ccClean;
        }

        /// <summary>
        /// Collects the recipients whose Type equals the requested type, for example only CC
        /// recipients. Matching recipients are returned unreleased and become the caller's to
        /// release, while non-matching ones are released. On failure the list built so far is
        /// returned.
        /// </summary>
        public static IEnumerable<Microsoft.Office.Interop.Outlook.Recipient> Get_Recipients(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            OlMailRecipientType a_recipientType)
        {
            Microsoft.Office.Interop.Outlook.Recipients olRecipients = null;
            Microsoft.Office.Interop.Outlook.Recipient olRecipient = null;
            var outRecipients = new List<Recipient>();
            bool removeObject = false;

            try
            {
                olRecipients = a_olMailItem.Recipients;

                for (int i = 1; i <= olRecipients.Count; i++)
                {
                    // removeObject marks that the previously fetched recipient was not kept, so
                    // only non-matching recipients are released here.
                    if (removeObject)
                        ReleaseComObjectSafe.Execute(new object[] { olRecipient });

                    removeObject = false;

                    olRecipient = olRecipients[i];
                    if ((OlMailRecipientType)olRecipient.Type == a_recipientType)
                        outRecipients.Add(olRecipient);
                    else
                        removeObject = true;
                }
                return outRecipients;
            }
            catch (Exception) { return outRecipients; }
            finally
            {
                // The last recipient fetched is released only if it did not match.
                if (removeObject)
                    ReleaseComObjectSafe.Execute(new object[] { olRecipient });

                ReleaseComObjectSafe.Execute(new object[] { olRecipients });
            }
        }

        /// <summary>
        /// Finds the cover page chosen in the fax form's cover-page combo box and reports it
        /// through the callback. The combo text is matched by exact name against the user's
        /// configured fax cover pages, and the first match wins. If the combo box is not found, the
        /// callback is never called. No match, an error, or a match carrying the all-zero GUID
        /// gives (false, EmptyGuid).
        /// </summary>
        public static void Get_Selected_CoverPage(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            Action<bool, ATGuid> out_isSelected_2_CvrPgGuid)
        {
            Microsoft.Office.Interop.Outlook.Inspector olInspector = null;
            object olControls = null;
            object cmbFaxCoverPages = null;
            try
            {
                // Uses the item's own inspector, whereas Assign_Message_2_MailItems_Body uses the
                // active one.
                olInspector = a_olMailItem.GetInspector;
                olInspector.GetFormControls((x) =>
                {
                    olControls = x;
                    olControls.GetControlItem(Consts.OLForm_FAXIn_ControlNames.Cmb_Deckblatt, (y) =>
                    {
                        cmbFaxCoverPages = y;
                    });
                });

                if (cmbFaxCoverPages == null)
                    return;

                object olSelectedPgName = cmbFaxCoverPages.GetType().InvokeMember("Text",
                       System.Reflection.BindingFlags.GetProperty, null, cmbFaxCoverPages, new object[] { });

                var selectedPage = AddinModule.CurrentInstance.UserUMSettings.FaxCoverPages.ToList().Where(pg => pg.Name == olSelectedPgName.ToString());
                if (selectedPage.Count() == 0)
                {
                    out_isSelected_2_CvrPgGuid(false, ATGuid.EmptyGuid());
                    return;
                }
                if (selectedPage.First().Guid == ATGuid.Parse("00000000-0000-0000-0000-000000000000"))
                {
                    out_isSelected_2_CvrPgGuid(false, ATGuid.EmptyGuid());
                    return;
                }

                out_isSelected_2_CvrPgGuid(true, selectedPage.First().Guid);
                return;
            }
            catch (Exception)
            {
                out_isSelected_2_CvrPgGuid(false, ATGuid.EmptyGuid());
                return;
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olInspector, olControls, cmbFaxCoverPages });
            }

        }

        /// <summary>
        /// Writes a string to the custom named property built by Get_Schema_Name. There is no
        /// catch, so errors from the accessor reach the caller, though the accessor is still
        /// released.
        /// </summary>
        public static void Set_Property(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            string a_namedProperty, string a_value)
        {
            PropertyAccessor olPropertyAccessor = null;
            try
            {
                olPropertyAccessor = a_olMailItem.PropertyAccessor;
                olPropertyAccessor.SetProperty(Get_Schema_Name(a_namedProperty), a_value);
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olPropertyAccessor });
            }

        }

        /// <summary>
        /// Builds the string named-property path; the name is appended directly after "X-CALBEREL"
        /// with no separator.
        /// </summary>
        static string Get_Schema_Name(string a_namedProperty)
        {
            return "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-CALBEREL" + a_namedProperty;
        }

        /// <summary>
        /// Reads the custom named property and passes its string form to the callback. It returns
        /// false without calling back when the value is null or the read throws.
        /// </summary>
        public static bool Try_Get_Property(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            string a_namedProperty, Action<string> out_val)
        {
            PropertyAccessor olPropertyAccessor = null;
            bool retVal = false;
            try
            {
                olPropertyAccessor = a_olMailItem.PropertyAccessor;
                var value = olPropertyAccessor.GetProperty(Get_Schema_Name(a_namedProperty));
                if (value != null)
                {
                    out_val(value.ToString());
                    retVal = true;
                }
                return retVal;
            }
            catch { return retVal; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olPropertyAccessor });
            }

        }

        /// <summary>
        /// Parses the transport message header.
        /// </summary>
        /// <param name="a_olMailItem">A ol mail item.</param>
        /// <param name="out_values">The out values.</param>
        public static bool Try_Parse_SMTP_Header(this Microsoft.Office.Interop.Outlook.MailItem a_olMailItem,
            List<ConditionType> a_headers, Action<Dictionary<ConditionType, string>> out_values)
        {
            PropertyAccessor olPropertyAccessor = null;
            bool retVal = false;
            try
            {
                olPropertyAccessor = a_olMailItem.PropertyAccessor;
                // The whole header text is read as one string and handed to
                // ParseTransportMessageHeaders together with the requested header list.
                var _headers = olPropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001F");
                // A null value leaves nothing to parse, so the callback is skipped and false is
                // returned.
                if (_headers == null)
                    return retVal;

                out_values(new ParseTransportMessageHeaders().In_Execute(_headers.ToString(), a_headers));
                retVal = true;
                return retVal;
            }
            catch (Exception) { return retVal; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olPropertyAccessor });
            }

        }

        /// <summary>
        /// Reports whether any open inspector shows this item by comparing EntryIDs. An item with
        /// an empty EntryID always gives false.
        /// </summary>
        public static bool HasInspector(this _MailItem a_olMailItem)
        {
            Inspector olInspector = null;
            Inspectors olInspectors = null;
            Microsoft.Office.Interop.Outlook.MailItem mailItem = null;
            try
            {
                if (string.IsNullOrEmpty(a_olMailItem.EntryID))
                    return false;

                olInspectors = AddinModule.CurrentInstance.OutlookApp.Inspectors;
                for (int i = 1; i <= olInspectors.Count; i++)
                {
                    // Releases the previous pass's inspector and item before fetching new ones;
                    // the finally block releases those from the last pass, including after an
                    // early return of true.
                    ReleaseComObjectSafe.Execute(new object[] { olInspector });
                    olInspector = null;
                    olInspector = olInspectors[i];

                    ReleaseComObjectSafe.Execute(new object[] { mailItem });
                    mailItem = null;
                    // Inspectors whose current item is not a mail item, or has no EntryID, are
                    // skipped.
                    mailItem = olInspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;

                    if (mailItem == null || string.IsNullOrEmpty(mailItem.EntryID))
                        continue;

                    if (mailItem.EntryID == a_olMailItem.EntryID)
                        return true;
                }
                return false;
            }
            catch (Exception) { return false; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olInspectors, olInspector, mailItem });
            }
        }
    }
}
