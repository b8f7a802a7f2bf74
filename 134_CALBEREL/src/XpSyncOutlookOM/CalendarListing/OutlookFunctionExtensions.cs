/*
 * Extension helpers for Outlook COM interop: late-bound property get and set, release of COM
 * references that skips null and non-COM values, lookup of the current user's e-mail address, and
 * null-tolerant comparisons and counts over calendar sync data. GetEmailSafe walks from
 * Application to Session to CurrentUser and then calls GetSmtpAddressSafe. Each object it obtained
 * is released in a finally block through ReleaseSafe, which ignores nulls, so cleanup still works
 * whichever step returned early. Exceptions in the address lookups are logged as warnings and
 * turned into null.
 */
using System; 
using System.Runtime.InteropServices; 
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook; 

using App = Microsoft.Office.Interop.Outlook.Application;
using S = CALBEREL.Atlas.UserPresence.CalendarSync;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace CALBEREL.XpSyncOutlookOM.CalendarListing
{
    public static class OutlookFunctionExtensions
    {
        public const string TagRecipientFlags = "http://schemas.microsoft.com/mapi/proptag/0x5FFD0003";

        /// <summary>
        /// Reads a property by name through reflection. A null object, an empty name or any
        /// exception gives null, so a null result does not tell a null property apart from a failed
        /// call.
        /// </summary>
        public static object InvokePropertyGet(this object olObject, string memberName)
        {
            if (null == olObject)
                return null; 

            if (string.IsNullOrEmpty(memberName))
                return null;

            try
            {
                return olObject.GetType().InvokeMember(memberName, System.Reflection.BindingFlags.GetProperty, null, olObject, null);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Passes objArgs as the invoke arguments. Every failure returns silently, so callers get
        /// no signal that the set did not happen.
        /// </summary>
        public static void InvokePropertySet(this object olObject, string memberName, object[] objArgs)
        {
            if (null == olObject)
                return; 

            if (string.IsNullOrEmpty(memberName))
                return;

            try
            {
                olObject.GetType().InvokeMember(memberName, System.Reflection.BindingFlags.SetProperty, null, olObject, objArgs);
            }
            catch { return; }
        }

        /// <summary>
        /// Drops one reference on the COM wrapper. Once its count reaches zero, any other variable
        /// holding the same wrapper can no longer use it.
        /// </summary>
        public static void ReleaseComObjectSafe(this object a_comObj)
        {
            if (a_comObj == null)
                return;
            try
            {
                if (!Marshal.IsComObject(a_comObj))
                    return;
                Marshal.ReleaseComObject(a_comObj);
            }
            catch (System.Exception exc)
            {
                Logger.WARNING(exc);
            }
        }

        /// <summary>
        /// When the argument is typed as object, overload resolution picks this method over the
        /// generic one.
        /// </summary>
        public static void ReleaseSafe(this object a_comObj)
        {
            ReleaseComObjectSafe(a_comObj);
        }

        public static void ReleaseSafe<T>(this T a_comObj)
        {
            if (null == a_comObj)
                return;
            try
            {
                if (!Marshal.IsComObject(a_comObj))
                    return;
                Marshal.ReleaseComObject(a_comObj);
            }
            catch (System.Exception exc)
            {
                Logger.WARNING(exc);
            }
        }

        /// <summary>
        /// Any argument that is not an Outlook Application returns null. The Exchange primary SMTP
        /// address is preferred, and Recipient.Address is the fallback when that is null or empty.
        /// The Application itself is not released here.
        /// </summary>
        public static string GetEmailSafe(this object olApp)
        {
            if (null == olApp)
                return null;

            Recipient olCurrentUserRecipient = null;
            NameSpace olNamespace = null;

            App olApplication = olApp as App;
            if (olApplication == null)
                return null;

            try
            {
                olNamespace = olApplication.Session;
                if (null == olNamespace)
                    return null;

                olCurrentUserRecipient = olNamespace.CurrentUser;
                if (null == olCurrentUserRecipient)
                    return null;

                var adSmtp = olCurrentUserRecipient.GetSmtpAddressSafe();

                if (String.IsNullOrEmpty(adSmtp))
                    return olCurrentUserRecipient.Address;
                else
                    return adSmtp;
            }
            catch (System.Exception exc)
            {
                Logger.WARNING(exc);
            }
            finally
            {
                olCurrentUserRecipient.ReleaseSafe();
                olNamespace.ReleaseSafe();
            }

            return null;
        }

        /// <summary>
        /// A null AddressEntry or ExchangeUser, or any exception, yields null. Both objects are
        /// released in the finally block after the return value has been read.
        /// </summary>
        public static string GetSmtpAddressSafe(this Microsoft.Office.Interop.Outlook.Recipient olRecipient)
        {
            if (null == olRecipient) return null;

            AddressEntry addressEntry = null;
            ExchangeUser exchangeUser = null;

            try
            {
                addressEntry = olRecipient.AddressEntry;
                if (null == addressEntry) return null;

                exchangeUser = addressEntry.GetExchangeUser();
                if (null == exchangeUser) return null;

                return exchangeUser.PrimarySmtpAddress; 
            }
            catch (System.Exception exc)
            {
                Logger.WARNING(exc);
            }
            finally
            {
                exchangeUser.ReleaseSafe();
                addressEntry.ReleaseSafe();
            }
            
            return null; 
        }

        /// <summary>
        /// The match is order-sensitive and uses ordinal, case-sensitive comparison of DisplayName,
        /// EmailAddress and SmtpAddress, so [A, B] against [B, A] is false. Two null lists count as
        /// equal.
        /// </summary>
        public static bool CompareMembers(this IList<S.CalendarMessageRecipient> a_list1, IList<S.CalendarMessageRecipient> a_list2)
        {
            if (a_list1 == null && a_list2 == null)
                return true; 

            if (a_list1 == null || a_list2 == null)
                return false; 

            if (a_list1.Count != a_list2.Count)
                return false; 

            for (int idx = 0; idx < a_list1.Count; idx++)
            {
                var item1 = a_list1[idx];
                var item2 = a_list2[idx];

                if (!String.Equals(item1.DisplayName, item2.DisplayName))
                    return false;
                if (!String.Equals(item1.EmailAddress, item2.EmailAddress))
                    return false; 
                if (!String.Equals(item1.SmtpAddress, item2.SmtpAddress))
                    return false;
            }

            return true; 
        }

        /// <summary>
        /// A null list counts as zero: 3 complex appointments and a null Appointments list give 3.
        /// </summary>
        public static int GetCountSafe(this S.CalendarAppointmentListData appointmentListData)
        {
            if (null == appointmentListData)
                return 0; 

            int cnt1 = 0;

            if (appointmentListData.ComplexAppointments != null)
                cnt1 = appointmentListData.ComplexAppointments.Count;

            int cnt2 = 0;

            if (appointmentListData.Appointments != null)
                cnt2 = appointmentListData.Appointments.Count;

            return cnt1 + cnt2; 
        }

        public static int GetExceptionCountSafe(this S.CalendarSourceAppointment appointment)
        {
            if (null == appointment)
                return 0; 

            if (appointment.RecurrenceExceptions == null)
                return 0; 

            return appointment.RecurrenceExceptions.Count;
        }

        #region Logger

        /// <summary>
        /// Reads Log.Write on every access instead of keeping a copy.
        /// </summary>
        private static CALBEREL.Atlas.Log.IATLog Logger
        {
            get { return Log.Write; }
        }

        #endregion
    }
}
