/*
 * Adds SMS and fax commands for contacts and runs them through UmExternalTool dialogs. Each Add
 * method reads a number from a contact field, or takes it from a tuple. It then adds the command
 * with a callback that stores that number under "UmSendNumber" in the command's data. The
 * CanExecute and Execute methods read that same key back. For fax, a contact with both fax fields
 * filled gets a drop-down holding one entry per number, and otherwise a single entry for the first
 * field that has a number.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using System;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    public partial class CommandProvider
    {
        #region SmsCommand

        /// <summary>
        /// A null contact or a contact without a mobile number gets no SMS entry.
        /// </summary>
        private void AddUmSendSmsCommand(XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_context == null ||
                !UmExternalTool.HasNumber(a_context.BaseContact.CnoMobile))
            {
                return;
            }

            string number = UmExternalTool.GetNumber(a_context.BaseContact.CnoMobile);
            // The number is captured at add time. The callback writes it under "UmSendNumber", the
            // key that CanExecuteSendSms and ExecuteSendSmsAsync read.
            a_toolbar.AddCommand(UmSendSmsCommand, a_context, null, (contact, container) => container.SetValue("UmSendNumber", number), ATCommandId.UmSendSms);
        }

        #endregion

        #region FaxCommand

        /// <summary>
        /// CnoFax is tried first, and CnoFax2 only when CnoFax has no number, so at most one fax
        /// entry results. If both fields are filled, only the CnoFax entry is added.
        /// </summary>
        private void AddUmSendFaxCommand(XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            if (!AddFaxCommandIfPossible(a_context, a_context.BaseContact.CnoFax, a_toolbar))
            {
                AddFaxCommandIfPossible(a_context, a_context.BaseContact.CnoFax2, a_toolbar);
            }
        }

        /// <summary>
        /// Item1 is the contact and Item2 the number, stored as given without a HasNumber check. A
        /// blank number is still caught later by CanExecuteSendFax.
        /// </summary>
        private void AddUmSendFaxCommand(Tuple<XPContact, string> a_context, IXPCommandToolbar a_toolbar)
        {
            string number = a_context.Item2;
            a_toolbar.AddCommand(UmSendFaxCommand, a_context.Item1, null, (contact, container) => container.SetValue("UmSendNumber", number), ATCommandId.UmSendFax);
        }

        /// <summary>
        /// With both fax fields filled, a drop-down is added; otherwise the single-entry path above
        /// is used.
        /// </summary>
        private void AddUmSendFaxDropDownCommand(XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            if (UmExternalTool.HasNumber(a_context.BaseContact.CnoFax) &&
                UmExternalTool.HasNumber(a_context.BaseContact.CnoFax2))
            {
                a_toolbar.AddDropDownCommand(UmSendFaxDropDown, XPCommandToolbarId.UmSendFaxDropDown, a_context);
            }
            else
            {
                AddUmSendFaxCommand(a_context, a_toolbar);
            }
        }

        /// <summary>
        /// Populates the fax drop-down with one entry per fax field that holds a number, so at most
        /// two entries.
        /// </summary>
        private void AddUmSendFaxDropDownCommandSet(XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            AddFaxCommandIfPossible(a_context, a_context.BaseContact.CnoFax, a_toolbar);
            AddFaxCommandIfPossible(a_context, a_context.BaseContact.CnoFax2, a_toolbar);
        }

        /// <summary>
        /// Returns whether an entry was added, which AddUmSendFaxCommand uses to decide on the
        /// CnoFax2 fallback.
        /// </summary>
        private bool AddFaxCommandIfPossible(XPContact a_context, VDCFieldCallNumber a_callNumber, IXPCommandToolbar a_toolbar)
        {
            if (UmExternalTool.HasNumber(a_callNumber))
            {
                var number = UmExternalTool.GetNumber(a_callNumber);
                a_toolbar.AddCommand(UmSendFaxCommand, a_context, null, (contact, container) => container.SetValue("UmSendNumber", number), ATCommandId.UmSendFax);
                return true;
            }

            return false;
        }

        #endregion

        #region Common

        private void AddUmNewFaxCommand(IXPCommandToolbar a_toolbar)
        {
        }

        private void AddUmNewSmsCommand(IXPCommandToolbar a_toolbar)
        {
        }

        /// <summary>
        /// Returns null when the command data has no "UmSendNumber" value.
        /// </summary>
        private static string GetNumber(IATCommandData a_atCommandData)
        {
            return a_atCommandData.GetCommandData<string>("UmSendNumber", (string)null);
        }

        #endregion

        #region Common

        /// <summary>
        /// Enabled only when a non-blank number was stored; the contact argument is not consulted.
        /// </summary>
        private static bool CanExecuteSendSms(XPContact a_contact, IATCommandData a_atCommandData)
        {
            return !String.IsNullOrWhiteSpace(a_atCommandData.GetCommandData<string>("UmSendNumber", (string)null));
        }

        /// <summary>
        /// A non-blank stored number is required first. IsVisibleUmSendFax then has the final say.
        /// </summary>
        private static bool CanExecuteSendFax(XPContact a_contact, IATCommandData a_atCommandData)
        {
            if (String.IsNullOrWhiteSpace(a_atCommandData.GetCommandData<string>("UmSendNumber", (string)null)))
            {
                return false;
            }

            return IsVisibleUmSendFax(a_contact, a_atCommandData);
        }

        /// <summary>
        /// Any exception from the SMS dialog is traced through the MasterViewModel logger and
        /// swallowed, and the task completes with true. ExecuteSendFaxAsync follows the same
        /// pattern.
        /// </summary>
        private static System.Threading.Tasks.Task ExecuteSendSmsAsync(XPContact a_contact, IATCommandData a_atCommandData)
        {
            try
            {
                string number = a_atCommandData.GetCommandData<string>("UmSendNumber", (string)null);
                UmExternalTool.OpenSendSmsDialog(a_contact, number);
            }
            catch (Exception exception)
            {
                MasterViewModel.Instance.Logger.TRACE(exception);
            }

            return System.Threading.Tasks.Task.FromResult(true);
        }

        private static System.Threading.Tasks.Task ExecuteSendFaxAsync(XPContact a_contact, IATCommandData a_atCommandData)
        {
            try
            {
                string number = a_atCommandData.GetCommandData<string>("UmSendNumber", (string)null);
                UmExternalTool.OpenSendFaxDialog(a_contact, number);
            }
            catch (Exception exception)
            {
                MasterViewModel.Instance.Logger.TRACE(exception);
            }

            return System.Threading.Tasks.Task.FromResult(true);
        }

        #endregion
    }
}
