/*
 * Builds the messages that ask the view side for a window, with one static factory per
 * ViewControllerMessageState value. Every factory goes through the private Create, which hands the
 * state and callback to the MessengerViewControllerCallbackArgs<Window> base and sets Owner and
 * DataContext. Factories that need more then set extra properties on the returned message before
 * passing it on. The constructor and all setters are private, so from outside the class a message
 * can only come from these factories and its values stay fixed. Properties a factory does not set
 * keep their defaults: null for references, false for the bools.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    /// <summary>
    /// Asks the view side to create a window (or hand out an existing one); the window comes back
    /// through the callback. Each factory fills only the values its view needs.
    /// </summary>
    public class ViewFactoryCallbackMessage : MessengerViewControllerCallbackArgs<Window>
    {
        /// <summary>
        /// Left null by the factories that take no owner: the four toasters, CreateAcdLoginDialog,
        /// CreateForwardingConfiguration, CreateGroupsManager, CreatePopOutDialPad,
        /// CreateTeamPanelMain, CreateWaitingInfo and GetEndCallControlWindow. Code that reads the
        /// message has to allow for a null owner.
        /// </summary>
        public Window Owner { get; private set; }
        /// <summary>
        /// Set only by the factories with an a_dataContext parameter:
        /// CreateCallCenterAssigningOptions, CreateContactCard, CreateContactDetails,
        /// CreateEndCallControl, CreateFederationContactRequestDialog and the four toasters.
        /// </summary>
        public object DataContext { get; private set; }
        public UIElement PlacementTarget { get; private set; }
        /// <summary>
        /// Only CreateAddContactToGroup and CreateContactFinder set this, and they set
        /// PlacementTarget and Command with it. A message carrying one of the three from those
        /// factories therefore carries all three.
        /// </summary>
        public TaskCompletionSource<bool> Tcs { get; private set; }
        /// <summary>
        /// Set by CreateAddContactToGroup, CreateContactFinder and CreateGroupsManager.
        /// CreateGroupsManager sets no Owner along with it.
        /// </summary>
        public XPCommand Command { get; private set; }
        public CLSGroup Group { get; private set; }
        public Window Host { get; private set; }
        public object Tag { get; private set; }
        /// <summary>
        /// Set only by CreateCallCenterQueueDetails; null on every other message.
        /// </summary>
        public Tuple<CLSGroup, XPContact> ContactTuple { get; private set; }
        /// <summary>
        /// True only when the caller of CreateContactCard or CreateFederationContactRequestDialog
        /// passes true. Every other factory leaves it false.
        /// </summary>
        public bool IsExecutedFromTeamPanel { get; private set; }
        public bool ArrangeWindow { get; private set; }
        /// <summary>
        /// Set through CreateRenamer, by CreateGroupRenamer and also by CreateLabelCreator. Title
        /// is set by CreateRenamer, CreateEditAdapterSelector and CreateVideoPanel.
        /// </summary>
        public string OldGroupName { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// Set by CreateCloudPbxPasswordManagementDialog and CreateConfigurationDialog only.
        /// DeviceAuthentication below comes only from the first of these.
        /// </summary>
        public IATLog Logger { get; private set; }
        public XPDeviceAuthentication DeviceAuthentication { get; private set; }
        public IList<IVDCAdapter> Adapters { get; private set; }

        /// <summary>
        /// Private, so each message starts in Create and the state always matches the factory that
        /// built it.
        /// </summary>
        private ViewFactoryCallbackMessage(ViewControllerMessageState a_state, Action<Window> a_callback) : base(a_state, a_callback)
        {
        }

        /// <summary>
        /// Owner and data context default to null. CreateAcdLoginDialog(cb) therefore yields a
        /// message with only its state and callback set.
        /// </summary>
        private static ViewFactoryCallbackMessage Create(ViewControllerMessageState a_state, Action<Window> a_callback, Window a_owner = null, object a_dataContext = null) =>
            new ViewFactoryCallbackMessage(a_state, a_callback) { Owner = a_owner, DataContext = a_dataContext };

        public static ViewFactoryCallbackMessage CreateAcdLoginDialog(Action<Window> a_callback) => Create(ViewControllerMessageState.CreateAcdLoginDialog, a_callback);

        /// <summary>
        /// The owner goes through Create, and the other six values are set on the result. Argument
        /// order differs from the order of the assignments, so callers match parameters by
        /// position, not by property order.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateAddContactToGroup(Action<Window> a_callback, TaskCompletionSource<bool> a_tcs, UIElement a_placementTarget, XPCommand a_command,
            Window a_owner, CLSGroup a_group, Window a_host, object a_tag)
        {
            var message = Create(ViewControllerMessageState.CreateAddContactToGroup, a_callback, a_owner);
            message.Tcs = a_tcs;
            message.PlacementTarget = a_placementTarget;
            message.Command = a_command;
            message.Group = a_group;
            message.Host = a_host;
            message.Tag = a_tag;
            return message;
        }

        /// <summary>
        /// Here the owner comes before the data context. CreateContactCard, CreateContactDetails
        /// and CreateEndCallControl take them the other way round.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateCallCenterAssigningOptions(Action<Window> a_callback, Window a_owner, object a_dataContext) =>
            Create(ViewControllerMessageState.CreateCallCenterAssigningOptions, a_callback, a_owner, a_dataContext);

        public static ViewFactoryCallbackMessage CreateCallCenterMaintainMembersWindow(Action<Window> a_callback, Window a_owner) =>
            Create(ViewControllerMessageState.CreateCallCenterMaintainMembersWindow, a_callback, a_owner);

        /// <summary>
        /// The group and contact travel together as one tuple, not in the separate Group property.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateCallCenterQueueDetails(Action<Window> a_callback, Window a_owner, Tuple<CLSGroup, XPContact> a_contactTuple)
        {
            var message = Create(ViewControllerMessageState.CreateCallCenterQueueDetails, a_callback, a_owner);
            message.ContactTuple = a_contactTuple;
            return message;
        }

        public static ViewFactoryCallbackMessage CreateCloudPbxPasswordManagementDialog(Action<Window> a_callback, Window a_owner, IATLog a_logger,
            XPDeviceAuthentication a_deviceAuthentication)
        {
            var message = Create(ViewControllerMessageState.CreateCloudPbxPasswordManagementDialog, a_callback, a_owner);
            message.Logger = a_logger;
            message.DeviceAuthentication = a_deviceAuthentication;
            return message;
        }

        public static ViewFactoryCallbackMessage CreateConfigurationDialog(Action<Window> a_callback, Window a_owner, IATLog a_logger)
        {
            var message = Create(ViewControllerMessageState.CreateConfigurationDialog, a_callback, a_owner);
            message.Logger = a_logger;
            return message;
        }

        /// <summary>
        /// a_dataContext precedes a_owner, and a_isExecutedFromTeamPanel is optional, defaulting to
        /// false. A call with two objects in the wrong order still compiles when both are typed as
        /// object-compatible values, so positional callers must keep this order.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateContactCard(Action<Window> a_callback, object a_dataContext, Window a_owner, bool a_isExecutedFromTeamPanel = false)
        {
            var message = Create(ViewControllerMessageState.CreateContactCard, a_callback, a_owner, a_dataContext);
            message.IsExecutedFromTeamPanel = a_isExecutedFromTeamPanel;
            return message;
        }

        public static ViewFactoryCallbackMessage CreateContactDetails(Action<Window> a_callback, object a_dataContext, Window a_owner) =>
            Create(ViewControllerMessageState.CreateContactDetails, a_callback, a_owner, a_dataContext);

        /// <summary>
        /// Same Tcs, PlacementTarget and Command triple as CreateAddContactToGroup, but without
        /// Group, Host or Tag.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateContactFinder(Action<Window> a_callback, TaskCompletionSource<bool> a_tcs, UIElement a_placementTarget, XPCommand a_command,
            Window a_owner)
        {
            var message = Create(ViewControllerMessageState.CreateContactFinder, a_callback, a_owner);
            message.Tcs = a_tcs;
            message.PlacementTarget = a_placementTarget;
            message.Command = a_command;
            return message;
        }

        /// <summary>
        /// The adapter list is stored as passed; the message keeps the caller's IList.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateEditAdapterSelector(Action<Window> a_callback, Window a_owner, string a_title, IList<IVDCAdapter> a_adapters)
        {
            var message = Create(ViewControllerMessageState.CreateEditAdapterSelector, a_callback, a_owner);
            message.Title = a_title;
            message.Adapters = a_adapters;
            return message;
        }

        public static ViewFactoryCallbackMessage CreateEndCallControl(Action<Window> a_callback, object a_dataContext, Window a_owner) =>
            Create(ViewControllerMessageState.CreateEndCallControl, a_callback, a_owner, a_dataContext);

        /// <summary>
        /// Same shape as CreateContactCard, including the optional team panel flag defaulting to
        /// false.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateFederationContactRequestDialog(Action<Window> a_callback, object a_dataContext, Window a_owner,
            bool a_isExecutedFromTeamPanel = false)
        {
            var message = Create(ViewControllerMessageState.CreateFederationContactRequestDialog, a_callback, a_owner, a_dataContext);
            message.IsExecutedFromTeamPanel = a_isExecutedFromTeamPanel;
            return message;
        }

        public static ViewFactoryCallbackMessage CreateForwardingConfiguration(Action<Window> a_callback) => Create(ViewControllerMessageState.CreateForwardingConfiguration, a_callback);

        public static ViewFactoryCallbackMessage CreateGroupCreator(Action<Window> a_callback, Window a_owner) => Create(ViewControllerMessageState.CreateGroupCreator, a_callback, a_owner);

        /// <summary>
        /// Group renamer and label creator differ only in the state passed to CreateRenamer. Both
        /// fill OldGroupName and Title from the same parameters.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateGroupRenamer(Action<Window> a_callback, Window a_owner, string a_oldGroupName, string a_title) =>
            CreateRenamer(ViewControllerMessageState.CreateGroupRenamer, a_callback, a_owner, a_oldGroupName, a_title);

        public static ViewFactoryCallbackMessage CreateLabelCreator(Action<Window> a_callback, Window a_owner, string a_oldGroupName, string a_title) =>
            CreateRenamer(ViewControllerMessageState.CreateLabelCreator, a_callback, a_owner, a_oldGroupName, a_title);

        /// <summary>
        /// Shared body of the two renamer factories; the state decides which window the view side
        /// builds.
        /// </summary>
        private static ViewFactoryCallbackMessage CreateRenamer(ViewControllerMessageState a_state, Action<Window> a_callback, Window a_owner, string a_oldGroupName, string a_title)
        {
            var message = Create(a_state, a_callback, a_owner);
            message.OldGroupName = a_oldGroupName;
            message.Title = a_title;
            return message;
        }

        /// <summary>
        /// No owner is passed, so Owner stays null while Command is set.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateGroupsManager(Action<Window> a_callback, XPCommand a_command)
        {
            var message = Create(ViewControllerMessageState.CreateGroupsManager, a_callback);
            message.Command = a_command;
            return message;
        }

        /// <summary>
        /// Null is passed for the owner only to reach the a_dataContext slot of Create; toasters
        /// never get an Owner.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateInfoToaster(Action<Window> a_callback, object a_dataContext) => Create(ViewControllerMessageState.CreateInfoToaster, a_callback, null, a_dataContext);

        public static ViewFactoryCallbackMessage CreateInfoWhenAvailableToaster(Action<Window> a_callback, object a_dataContext) =>
            Create(ViewControllerMessageState.CreateInfoWhenAvailableToaster, a_callback, null, a_dataContext);

        public static ViewFactoryCallbackMessage CreateJournalToaster(Action<Window> a_callback, object a_dataContext) => Create(ViewControllerMessageState.CreateJournalToaster, a_callback, null, a_dataContext);

        public static ViewFactoryCallbackMessage CreateReminderToast(Action<Window> a_callback, object a_dataContext) => Create(ViewControllerMessageState.CreateReminderToast, a_callback, null, a_dataContext);

        /// <summary>
        /// ArrangeWindow is set from the caller's flag; false unless the caller passes true.
        /// </summary>
        public static ViewFactoryCallbackMessage CreatePictureSnapshotter(Action<Window> a_callback, Window a_owner, bool a_arrangeWindow)
        {
            var message = Create(ViewControllerMessageState.CreatePictureSnapshotter, a_callback, a_owner);
            message.ArrangeWindow = a_arrangeWindow;
            return message;
        }

        public static ViewFactoryCallbackMessage CreatePopOutDialPad(Action<Window> a_callback) => Create(ViewControllerMessageState.CreatePopOutDialPad, a_callback);

        public static ViewFactoryCallbackMessage CreateTeamPanelMain(Action<Window> a_callback) => Create(ViewControllerMessageState.CreateTeamPanelMain, a_callback);

        public static ViewFactoryCallbackMessage CreateValidationPeriodDialog(Action<Window> a_callback, Window a_owner) =>
            Create(ViewControllerMessageState.CreateValidationPeriodDialog, a_callback, a_owner);

        /// <summary>
        /// Title is the only value set besides owner and callback.
        /// </summary>
        public static ViewFactoryCallbackMessage CreateVideoPanel(Action<Window> a_callback, Window a_owner, string a_title)
        {
            var message = Create(ViewControllerMessageState.CreateVideoPanel, a_callback, a_owner);
            message.Title = a_title;
            return message;
        }

        public static ViewFactoryCallbackMessage CreateWaitingInfo(Action<Window> a_callback) => Create(ViewControllerMessageState.CreateWaitingInfo, a_callback);

        /// <summary>
        /// Carries only its state and callback, with no owner or data context. CreateEndCallControl
        /// carries both.
        /// </summary>
        public static ViewFactoryCallbackMessage GetEndCallControlWindow(Action<Window> a_callback) => Create(ViewControllerMessageState.GetEndCallControlWindow, a_callback);
    }
}
