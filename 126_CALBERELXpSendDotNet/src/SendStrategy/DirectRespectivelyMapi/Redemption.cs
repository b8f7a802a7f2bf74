/*
 * Wraps late-bound COM calls on Redemption objects so that each step of building and sending a
 * message is a Try_ method that returns true or false instead of throwing. The objects covered are
 * SafeMailItem, RDOSession, MAPIUtils and the folders, items, recipients and attachments they
 * return. Each object is created from a ProgID that RedemptionProgIDs resolves, and every member
 * is reached through Type.InvokeMember, so member names and argument counts are checked only when
 * the call runs. The SafeMailItem helpers pass the caught Exception to a callback, while the RDO
 * helpers pass a message string that starts with the method name. The RDO helpers chain: the
 * session from Try_RDO_CreateRdoSession is passed to Try_RDO_Logon with the name from
 * Try_RDO_GetCurrentOutlookProfile, and then to Try_RDO_CreateMailItem, whose item the remaining
 * setters work on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    internal static class Redemption
    {
        /// <summary>
        /// If the ProgID is not registered, GetTypeFromProgID yields null and
        /// Activator.CreateInstance throws. That exception lands in the catch, goes to
        /// out_Exception, and the method returns false without calling out_safeMailItem.
        /// </summary>
        public static bool Try_Create_SafeMailItem(Action<object> out_safeMailItem, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                var safeMailItem = Activator.CreateInstance(type: Type.GetTypeFromProgID(progID: RedemptionProgIDs.SafeMailItem));
                succeeded = true;

                out_safeMailItem(safeMailItem);
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Assigns a_item as the item the SafeMailItem wraps, through its Item property. A null
        /// a_safeMailItem fails at GetType, and that failure is reported like any COM error.
        /// </summary>
        public static bool Try_SafeMailItem_SetItem(object a_safeMailItem, object a_item, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "Item",
                    invokeAttr: System.Reflection.BindingFlags.SetProperty,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { a_item });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Sets the Fields entry keyed by the fixed tag 0x10800003 to null. For an indexed
        /// property, InvokeMember with SetProperty takes the index arguments first and the new
        /// value last, so args is { tag, value }.
        /// </summary>
        public static bool Try_SafeMailItem_SetField_PR_ICON_INDEX(object a_safeMailItem, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "Fields",
                    invokeAttr: System.Reflection.BindingFlags.SetProperty,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { 0x10800003, null });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// General form of the call above: it writes a_val into Fields[a_mapiProp], with the tag as
        /// the index and the value as the last argument.
        /// </summary>
        public static bool Try_SafeMailItem_SetFields(object a_safeMailItem, int a_mapiProp, object a_val, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "Fields",
                    invokeAttr: System.Reflection.BindingFlags.SetProperty,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { a_mapiProp, a_val });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Calls the parameterless Save method. Any failure from the COM side is caught and passed
        /// to out_Exception.
        /// </summary>
        public static bool Try_SafeMailItem_Save(object a_safeMailItem, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "Save",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Passes a_path and a_type to SaveAs unchanged. Because a_type is typed object, the caller
        /// supplies whatever format value the COM method expects.
        /// </summary>
        public static bool Try_SafeMailItem_SaveAs(object a_safeMailItem, string a_path, object a_type, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "SaveAs",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { a_path, a_type });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Calls Import with a_path as its only argument.
        /// </summary>
        public static bool Try_SafeMailItem_Import(object a_safeMailItem, string a_path, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "Import",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { a_path });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Assigns a_body to the Body property through SetProperty.
        /// </summary>
        public static bool Try_SafeMailItem_SetBody(object a_safeMailItem, string a_body, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "Body",
                    invokeAttr: System.Reflection.BindingFlags.SetProperty,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { a_body });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Calls the parameterless Send method. The result only tells whether the call threw.
        /// </summary>
        public static bool Try_SafeMailItem_Send(object a_safeMailItem, Action<Exception> out_Exception)
        {
            var succeeded = false;
            try
            {
                a_safeMailItem.GetType().InvokeMember(
                    name: "Send",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_safeMailItem,
                    args: new object[] { });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_Exception(obj: e);
            }

            return succeeded;
        }

        /// <summary>
        /// Unlike Try_Create_SafeMailItem, the callback runs before succeeded is set. An exception
        /// thrown by out_RdoSession itself therefore also returns false. The error text holds the
        /// whole exception, including its stack trace.
        /// </summary>
        public static bool Try_RDO_CreateRdoSession(Action<object> out_RdoSession, Action<string> out_errMsg)
        {
            var succeeded = false;
            try
            {
                var rdoSession = Activator.CreateInstance(type: Type.GetTypeFromProgID(RedemptionProgIDs.RdoSession));
                out_RdoSession(obj: rdoSession);
                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_CreateRdoSession)} Exception: {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// Reads CurrentProfileName from a new MAPIUtils object. A null name counts as a failure:
        /// it gets its own message and returns early, and the finally still runs. Otherwise the
        /// name is logged and handed out through ToString.
        /// </summary>
        public static bool Try_RDO_GetCurrentOutlookProfile(Action<string> out_profile, Action<string> out_logMsg, Action<string> out_errMsg)
        {
            var succeeded = false;
            object profile = null;
            try
            {
                var mapiUtil = Activator.CreateInstance(type: Type.GetTypeFromProgID(progID: RedemptionProgIDs.MAPIUtils));
                profile = mapiUtil.GetType().InvokeMember(
                    name: "CurrentProfileName",
                    invokeAttr: System.Reflection.BindingFlags.GetProperty,
                    binder: null,
                    target: mapiUtil,
                    args: new object[] { });
                
                if (profile == null)
                {
                    out_errMsg(obj: $"{nameof(Try_RDO_GetCurrentOutlookProfile)} MapiUtils.CurrentProfileName returned 'null'");
                    return false;
                }
                out_logMsg(obj: $@"{nameof(Try_RDO_GetCurrentOutlookProfile)} returns '{profile}'");
                out_profile(obj: profile.ToString());
                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_GetCurrentOutlookProfile)} Exception: {e}");
            }
            finally
            {
                // profile is normally a string, not a COM object. ReleaseComObjectSafe enumerates
                // its characters, finds none that is a COM object, and releases nothing.
                ReleaseComObjectSafe.Execute(a_comObject: profile);
            }

            return succeeded;
        }

        /// <summary>
        /// Calls Logon with the profile name as its only argument. a_rdoSession must come from
        /// Try_RDO_CreateRdoSession, and the message on failure names the profile that was tried.
        /// </summary>
        public static bool Try_RDO_Logon(object a_rdoSession, string a_currentOlProfile, Action<string> out_errMsg)
        {
            var succeeded = false;

            try
            {
                a_rdoSession.GetType().InvokeMember(
                    name: "Logon",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_rdoSession,
                    args: new object[] { a_currentOlProfile });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_Logon)} with profile '{a_currentOlProfile}' Exception {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// Walks session, then GetDefaultFolder(16), then Items, then Add(a_msgClass), and passes
        /// the new item out. The folder and the Items collection are released in the finally, but
        /// the new item is not, so the caller owns it and must release it. If any step returns
        /// null, the next GetType call throws and the error is reported through out_errMsg.
        /// </summary>
        public static bool Try_RDO_CreateMailItem(object a_rdoSession, string a_msgClass, Action<object> out_mailItem, Action<string> out_errMsg)
        {
            var succeeded = false;

            object l_defFolder = null;
            object l_rdoItems = null;
            object rdoMailItem = null;

            try
            {
                l_defFolder = a_rdoSession.GetType().InvokeMember(
                    name: "GetDefaultFolder",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_rdoSession,
                    args: new object[] { 16 });
                l_rdoItems = l_defFolder.GetType().InvokeMember(
                    name: "Items",
                    invokeAttr: System.Reflection.BindingFlags.GetProperty,
                    binder: null,
                    target: l_defFolder,
                    args: new object[] { });
                rdoMailItem = l_rdoItems.GetType().InvokeMember(
                    name: "Add",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: l_rdoItems,
                    args: new object[] { a_msgClass });
                out_mailItem(obj: rdoMailItem);

                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_CreateMailItem)} Exception: {e}");
            }
            finally
            {
                // An array passed to the params parameter becomes the argument array itself, so
                // both objects are released separately. Entries still null after an early failure
                // are skipped.
                ReleaseComObjectSafe.Execute(a_comObject: new[] { l_defFolder, l_rdoItems });
            }

            return succeeded;
        }

        /// <summary>
        /// Sets any named property through SetProperty. T only fixes the compile-time type; the
        /// value is boxed into the argument array, so the COM side sees its runtime value. On
        /// failure the value appears in the message through its ToString.
        /// </summary>
        public static bool Try_RDO_SetProperty<T>(object a_anyRdoItem, 
            string a_propName,
            T a_propVal,
            Action<string> out_errMsg)
        {
            var succeeded = false;

            try
            {
                a_anyRdoItem.GetType().InvokeMember(
                    name: $"{a_propName}",
                    invokeAttr: System.Reflection.BindingFlags.SetProperty,
                    binder: null,
                    target: a_anyRdoItem,
                    args: new object[] { a_propVal });
                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_SetProperty)} PropName: '{a_propName}' PropValue: '{a_propVal}' Exception: {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// Hands the property value straight to out_retVal, even when it is null. The callback is
        /// skipped only when the call throws.
        /// </summary>
        public static bool Try_RDO_GetProperty(object a_anyRdoItem, string a_propName, Action<object> out_retVal, Action<string> out_errMsg)
        {
            var succeeded = false;

            try
            {
                out_retVal(obj: a_anyRdoItem.GetType().InvokeMember(
                    name: $"{a_propName}",
                    invokeAttr: System.Reflection.BindingFlags.GetProperty,
                    binder: null,
                    target: a_anyRdoItem,
                    args: new object[] { }));
                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_GetProperty)} propName: '{a_propName}' Exception: {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// a_param is used as the argument array as it is. A non-null result goes to out_retVal,
        /// but a null result skips the callback while still returning true. A variable captured by
        /// the caller then keeps its earlier value.
        /// </summary>
        public static bool Try_RDO_InvokeMethod(object a_anyRdoItem, string a_methodName, object[] a_param, Action<object> out_retVal, Action<string> out_errMsg)
        {
            var succeeded = false;

            try
            {
                var returnValue = a_anyRdoItem.GetType().InvokeMember(
                    name: $"{a_methodName}",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_anyRdoItem,
                    args: a_param);

                if (returnValue != null)
                {
                    out_retVal(obj: returnValue);
                }

                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_InvokeMethod)} MethodName: '{a_methodName}' Exception: {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// Builds a named-property tag and writes to it. GetIDsFromNames maps the fixed GUID and
        /// a_propName to an ID, the result is turned into an int through its string form, and it is
        /// ORed with a_tagDataType before Fields[tag] is set. For example, an ID of 0x12340000 with
        /// a_tagDataType 0x1E gives the tag 0x1234001E. A result that int.Parse cannot read throws
        /// FormatException, which is reported.
        /// </summary>
        public static bool Try_RDO_SetPublicString<T>(object a_rdoMailItem,
            string a_propName,
            T a_propValue,
            int a_tagDataType,
            Action<string> out_errMsg)
        {
            var succeeded = false;

            try
            {
                const string PROPTAG1lidCallIdCALBEREL = "{00020329-0000-0000-C000-000000000046}";

                var lidCallId = int.Parse(s: a_rdoMailItem.GetType().InvokeMember(
                    name: "GetIDsFromNames",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_rdoMailItem,
                    args: new object[]
                    {
                        PROPTAG1lidCallIdCALBEREL,
                        a_propName
                    }).ToString());
                // OR rather than addition: type bits already set in the ID combine with
                // a_tagDataType instead of being replaced by it.
                lidCallId = lidCallId | a_tagDataType;

                a_rdoMailItem.GetType().InvokeMember(
                    name: "Fields",
                    invokeAttr: System.Reflection.BindingFlags.SetProperty,
                    binder: null,
                    target: a_rdoMailItem,
                    args: new object[] { lidCallId, a_propValue });

                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_SetPublicString)} PropName: '{a_propName}' PropValue: '{a_propValue}' TagDataType: '{a_tagDataType}' Exception: {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// Writes a custom internet header named "X-CALBEREL" plus a_propName in the transport
        /// header property set, typed as a string (0x1E). For example, "Recipient-1" becomes header
        /// "X-CALBERELRecipient-1".
        /// </summary>
        public static bool Try_RDO_SetSmtpHeader(object a_rdoMailItem, string a_propName, string a_propValue, Action<string> out_errMsg)
        {
            var succeeded = false;

            try
            {
                const string PROPTAG1PR_TRANSPORT_MESSAGE_HEADERS = "{00020386-0000-0000-C000-000000000046}";
                const int PROPTAG2PR_TRANSPORT_MESSAGE_HEADERS = 0x1E;

                // Same lookup-and-OR as Try_RDO_SetPublicString, but the name carries the prefix
                // and the type part is fixed by the constant. Callers therefore choose only the
                // name suffix and the value.
                var lidConnId = int.Parse(s: a_rdoMailItem.GetType().InvokeMember(
                    name: "GetIDsFromNames",
                    invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                    binder: null,
                    target: a_rdoMailItem,
                    args: new object[]
                    {
                        PROPTAG1PR_TRANSPORT_MESSAGE_HEADERS, 
                        $"X-CALBEREL{a_propName}"
                    }).ToString());
                lidConnId = lidConnId | PROPTAG2PR_TRANSPORT_MESSAGE_HEADERS;

                a_rdoMailItem.GetType().InvokeMember(
                    name: "Fields",
                    invokeAttr: System.Reflection.BindingFlags.SetProperty,
                    binder: null,
                    target: a_rdoMailItem,
                    args: new object[] { lidConnId, a_propValue });

                succeeded = true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_SetSmtpHeader)} PropName: '{a_propName}' PropValue: '{a_propValue}' Exception: {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// Reads the Recipients collection and returns false at once if that fails. For each
        /// XsDnRecipient it calls Add with rec.Number and sets Type on the new recipient to
        /// rec.RecipientType. A failed Add makes the result false and skips that recipient's Type,
        /// but the loop goes on; a failed Type set is only reported. An empty a_recipients returns
        /// true with nothing added.
        /// </summary>
        public static bool RDO_Try_AddRecipients(object a_rdoMailItem, IEnumerable<XsDnRecipient> a_recipients, Action<string> out_errMsg)
        {
            object rdoRecipients = null;
            object rdoRecipient = null;

            bool retVal = true;

            try
            {
                // 'Recipients' ist Pflicht. Es muss einen Empfänger geben!
                if (!Try_RDO_GetProperty(
                    a_anyRdoItem: a_rdoMailItem,
                    a_propName: "Recipients",
                    out_retVal: x => { rdoRecipients = x; },
                    out_errMsg: errMsg => { out_errMsg(obj: errMsg); }))
                {
                    return false;
                }

                // The return inside this lambda leaves only the current iteration, so the
                // remaining recipients are still processed.
                a_recipients.ToList().ForEach(rec =>
                {
                    if (!Try_RDO_InvokeMethod(
                        a_anyRdoItem: rdoRecipients, 
                        a_methodName: "Add",
                        a_param: new object[] { rec.Number },
                        out_retVal: x => { rdoRecipient = x; },
                        out_errMsg: errMsg => { out_errMsg(obj: errMsg); }))
                    {
                        retVal = false;
                        return;
                    }

                    Try_RDO_SetProperty(
                        a_anyRdoItem: rdoRecipient,
                        a_propName: "Type",
                        a_propVal: rec.RecipientType,
                        out_errMsg: errMsg => { out_errMsg(obj: errMsg); });

                    // Each recipient is released as soon as its Type is set, so only one recipient
                    // reference is held at a time. The finally handles the collection and the last
                    // recipient value.
                    ReleaseComObjectSafe.Execute(rdoRecipient);
                });
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(RDO_Try_AddRecipients)} Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(rdoRecipients, rdoRecipient);
            }
            
            return retVal;
        }

        /// <summary>
        /// Writes one header per recipient, in list order, and collects an address list. Example:
        /// recipients with numbers A and B and domain d give headers Recipient-1 and Recipient-2.
        /// out_to then receives "a@d;b@d;", where a and b are the results of
        /// GetNumberWithoutDomain.Execute. Header failures are reported but never stop the loop or
        /// change anything returned.
        /// </summary>
        public static void RDO_SetSmtpHeaderRecipients(object a_rdoMailItem, IEnumerable<XsDnRecipient> a_recipients, string a_domain, Action<string> out_to, Action<string> out_errMsg)
        {
            var to = new System.Text.StringBuilder();
            var recCounter = 1;
            a_recipients.ToList().ForEach(rec =>
            {
                // The header value is Number;FirstName LastName;Company; Department, with a space
                // after the third semicolon. Empty name parts leave their separators in place.
                var recipientDetails = $"{rec.Number};{rec.FirstName} {rec.LastName};{rec.Company}; {rec.Department}";
                Try_RDO_SetSmtpHeader(
                    a_rdoMailItem: a_rdoMailItem,
                    a_propName: $"Recipient-{recCounter}",
                    a_propValue: recipientDetails,
                    out_errMsg: errMsg => { out_errMsg(obj: errMsg); });
                recCounter++;
                to.Append($"{GetNumberWithoutDomain.Execute(rec.Number)}@{a_domain};");
            });

            // With no recipients the builder stays empty, so out_to is never called.
            if (to.Length > 0)
            {
                out_to(obj: to.ToString());
            }
        }

        /// <summary>
        /// Adds the normal attachments. When the item has neither an attachment file nor an
        /// attachment stream, it returns true without touching the mail item.
        /// </summary>
        public static bool Try_RDO_AddAttachment(object a_rdoMailItem, FaxItem a_faxItem, Action<string> out_errMsg)
        {
            return Try_RDO_AddAttachment_Generic(a_rdoMailItem: a_rdoMailItem, a_faxItem: a_faxItem,
                a_attachment_missing: faxItem => { return !faxItem.Has_Attachment_File() && !faxItem.Has_Attachment_Stream(); },
                a_getPath2AttachmentFile: faxItem => { return faxItem.Get_Path_2_AttachmentFile(); },
                out_errMsg: out_errMsg);
        }

        /// <summary>
        /// Prefers the sent-item attachments when either a sent-item file or stream exists. The
        /// missing check is then always false, so an empty path list just adds nothing. Otherwise
        /// it falls back to Try_RDO_AddAttachment.
        /// </summary>
        public static bool Try_RDO_AddAttachment_SentItem(object a_rdoMailItem, FaxItem a_faxItem, Action<string> out_errMsg)
        {
            if (a_faxItem.Has_Attachment_File_SentItem() || a_faxItem.Has_Attachment_Stream_SentItem())
            {
                return Try_RDO_AddAttachment_Generic(a_rdoMailItem: a_rdoMailItem, a_faxItem: a_faxItem,
                    a_attachment_missing: faxItem => { return false; },
                    a_getPath2AttachmentFile: faxItem => { return faxItem.Get_Path_2_AttachmentFile_SentItem(); },
                    out_errMsg: out_errMsg);
            }

            return Try_RDO_AddAttachment(a_rdoMailItem: a_rdoMailItem, a_faxItem: a_faxItem, out_errMsg: out_errMsg);
        }

        /// <summary>
        /// Returns true when nothing is to be attached, when the Attachments property is null, or
        /// after every path has been added with Attachments.Add(path). An exception on any path
        /// stops the remaining ones and returns false. The message names Try_RDO_AddAttachment even
        /// on the sent-item route. The collection is released in the finally on every exit,
        /// including the early true.
        /// </summary>
        private static bool Try_RDO_AddAttachment_Generic(object a_rdoMailItem, FaxItem a_faxItem, Func<FaxItem, bool> a_attachment_missing, Func<FaxItem, List<string>> a_getPath2AttachmentFile, Action<string> out_errMsg)
        {
            if (a_attachment_missing(arg: a_faxItem))
            {
                return true;
            }

            object attachments = null;

            try
            {
                attachments = a_rdoMailItem.GetType().InvokeMember(
                    name: "Attachments",
                    invokeAttr: System.Reflection.BindingFlags.GetProperty,
                    binder: null,
                    target: a_rdoMailItem,
                    args: new object[] { });
                if (attachments == null)
                {
                    return true;
                }

                var paths = a_getPath2AttachmentFile(arg: a_faxItem);
                if (paths.Count > 0)
                {
                    paths.ForEach(path =>
                    {
                        attachments.GetType().InvokeMember(
                            name: "Add",
                            invokeAttr: System.Reflection.BindingFlags.InvokeMethod,
                            binder: null,
                            target: attachments,
                            args: new object[] { path });
                    });
                }

                return true;
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{nameof(Try_RDO_AddAttachment)} Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(a_comObject: attachments);
            }

            return false;
        }
    }
}
