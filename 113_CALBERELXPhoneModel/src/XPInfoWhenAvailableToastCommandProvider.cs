/*
 * Provides the commands shown on an info-when-available toast: dial, chat, email, a drop-down and
 * a placeholder entry. Dial, chat and email are forwarded to the toolbar together with the toast's
 * contact. The drop-down and the placeholder are fixed commands, built once for each provider
 * instance and added with the toast as context.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model {

    internal class XPInfoWhenAvailableToastCommandProvider : IXPCommandProvider<XPInfoWhenAvailableToast> {
        /// <summary>
        /// Only the toast type has an entry, so GetSupportedCommands returns null for every other
        /// context type.
        /// </summary>
        private static readonly Dictionary<Type, List<ATCommandId>> ProviderCommands = new Dictionary<Type, List<ATCommandId>> {
            { typeof(XPInfoWhenAvailableToast), new List<ATCommandId>{ 
                ATCommandId.DialPhoneNumber, 
                ATCommandId.ChatOpen, 
                ATCommandId.Email, 
                ATCommandId.DropDownInfoWhenAvailableToast,
                ATCommandId.DummyInfoWhenAvailableToast } }
        };

        private readonly ATCommand<XPInfoWhenAvailableToast> m_cmdDropDownInfoWhenAvailableToast;
        private readonly ATCommand<XPInfoWhenAvailableToast> m_cmdDummyInfoWhenAvailableToast;

        private XPComponentContacts Parent { get; set; }

        public XPInfoWhenAvailableToastCommandProvider(XPComponentContacts a_parent) {
            if(a_parent == null) {
                throw new ArgumentNullException(nameof(a_parent));
            }

            Parent = a_parent;

            // Both commands are built with constant delegates, so their state and text never
            // depend on the toast passed in; the drop-down shows the info-when-available resource
            // text and the placeholder shows empty text.
            m_cmdDropDownInfoWhenAvailableToast = new ATCommand<XPInfoWhenAvailableToast>(
                    ATCommandId.DropDownInfoWhenAvailableToast,
                    null,
                    (a_group, a_data) => true,
                    (a_group, a_data) => true,
                    null,
                    (a_group, a_data) => ResX.Ids_ContactList_InfoWhenAvailable,
                    (a_group, a_data) => ResX.Ids_ContactList_InfoWhenAvailable
                );

            m_cmdDummyInfoWhenAvailableToast = new ATCommand<XPInfoWhenAvailableToast>(
                    ATCommandId.DummyInfoWhenAvailableToast,
                    null,
                    (a_group, a_data) => false,
                    (a_group, a_data) => true,
                    null,
                    (a_group, a_data) => string.Empty,
                    (a_group, a_data) => string.Empty
                );
        }

        public IReadOnlyList<ATCommandId> GetSupportedCommands(Type contextType) {
            List<ATCommandId> list;
            if(!ProviderCommands.TryGetValue(contextType, out list)) {
                return null;
            }
            return list;
        }

        public void AddCommand(ATCommandId commandId, XPInfoWhenAvailableToast context, IXPCommandToolbar toolbar) {
            // Command ids outside the five handled cases are ignored without logging.
            switch(commandId) {
                case ATCommandId.DialPhoneNumber:
                    // A null contact is only logged as a warning; the command is still forwarded
                    // with null.
                    if(context.Contact == null) {
                        XPLog.Contacts.WARNING(() => $"Cannot add command {commandId}. Contact is null.");
                    }
                    var cmdListDial = toolbar.ForwardAddCommand(commandId, context.Contact);
                    // Each forwarded dial command is relabelled with the generic dial text and the
                    // Dial icon, so however many dial commands the toolbar returns for the
                    // contact, they all look the same on the toast.
                    if(cmdListDial != null) {
                        foreach(var dialCommand in cmdListDial) {
                            dialCommand.ChangeCommandText(ResX.Ids_Dial);
                            dialCommand.ChangeIconId(ATCommandId.Dial);
                        }
                    }
                    break;
                case ATCommandId.ChatOpen:
                case ATCommandId.Email:
                    if(context.Contact == null) {
                        XPLog.Contacts.WARNING(() => $"Cannot add command {commandId}. Contact is null.");
                    }
                    toolbar.ForwardAddCommand(commandId, context.Contact);
                    break;
                case ATCommandId.DropDownInfoWhenAvailableToast:
                    toolbar.AddDropDownCommand(m_cmdDropDownInfoWhenAvailableToast, XPCommandToolbarId.DropDownInfoWhenAvailableToast, context);
                    break;
                case ATCommandId.DummyInfoWhenAvailableToast:
                    toolbar.AddCommand(m_cmdDummyInfoWhenAvailableToast, context);
                    break;
            }
        }
    }
}
