/*
 * Builds every command object the team panel of the contact list uses and stores each in a field
 * of this class. These include placeholder drop-downs, disabled headers, sort options, view and
 * info-text settings, register and display options, group add, call notification and hang-up. Each
 * command gets an id and delegates in a fixed order: execute, can-execute, is-visible, checked,
 * text, tooltip. A group-bound command receives the CLSGroup with the command data, while a plain
 * ATCommand receives only the data. The connection-dependent array is built after all of these,
 * and InitObserver runs last.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

using Microsoft.Win32;

using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// All XPhone commands that are used in the contact list.
    /// </summary>
    public partial class XPContactListCommandProvider : 
        IXPCommandProvider<CLSGroup>,
        IXPCommandProvider<XPContact>,
        IXPCommandProvider<List<Tuple<CLSGroup, XPContact>>>,
        IXPCommandProvider<XPEmptyContext>,
        IXPCommandProvider<XPJournalEntry>,
        IXPCommandProvider<XPConversation>,
        IXPCommandProvider<XPReminderEntry>,
        IXPCommandProvider<XPReminderGroup>,
        IXPCommandProvider<XPAppointmentGroup>,
        IXPCommandProvider<List<XPReminderEntry>>,
        IATSmartDisposable
    {
        #region Private Members

        /// <summary>
        /// Fills the contact list commands.
        /// </summary>
        private void InitTeamCommands()
        {
            // The drop-down commands all follow one pattern: no execute action, a can-execute
            // delegate that always returns true, null visibility and checked delegates, and only a
            // text delegate. This one returns an empty text, so the drop-down carries no label of
            // its own.
            m_cmdTeamViewGroupDropDown = new ATCommand<CLSGroup>(
                ATCommandId.TeamPanelViewDropDown,
                null,
                (a_c, a_cd) => { return true; },
                null,
                null,
                (a_c, a_cd) => { return String.Empty; });

            // Same drop-down pattern, but labelled with the sort header resource. The display
            // drop-down below uses the view header resource instead.
            m_cmdTeamSortGroupDropDown = new ATCommand<CLSGroup>(
                ATCommandId.TeamPanelSortDropDown,
                null,
                (a_c, a_cd) => { return true; },
                null,
                null,
                (a_c, a_cd) => { return ResX.Ids_TeamList_SortHeader; });

            // Both the display drop-down and the search-results sort drop-down further down use
            // the view header string as their text.
            m_cmdTeamDisplayGroupDropDown = new ATCommand<CLSGroup>(
                ATCommandId.TeamPanelDisplayDropDown,
                null,
                (a_c, a_cd) => { return true; },
                null,
                null,
                (a_c, a_cd) => { return ResX.Ids_TeamList_ViewHeader; });

            // Drop-down for the panel tab's context menu; its text is empty, like the view and
            // group-plus drop-downs.
            m_cmdTeamTabContextMenuDropDown = new ATCommand<CLSGroup>(
                ATCommandId.ContactTeamPanelTabContextMenuDropDown,
                null,
                (a_c, a_cd) => { return true; },
                null,
                null,
                (a_c, a_cd) => { return String.Empty; });

            // Group-plus drop-down: the same shape as the other drop-downs, with no action and an
            // empty text.
            m_cmdTeamGroupPlusDropDown = new ATCommand<CLSGroup>(
                ATCommandId.TeamPanelGroupPlusDropDown,
                null,
                (a_c, a_cd) => { return true; },
                null,
                null,
                (a_c, a_cd) => { return String.Empty; });

            // Search-results counterpart of the group view drop-down, with the same
            // TeamPanelViewDropDown id. It is a plain ATCommand, so its delegates take only the
            // command data and no CLSGroup.
            m_cmdTeamViewSearchResultsDropDown = new ATCommand(
                ATCommandId.TeamPanelViewDropDown,
                null,
                (a_cd) => { return true; },
                null,
                null,
                (a_cd) => { return String.Empty; });

            // Plain ATCommand for the search-results display drop-down. It has no group context
            // and is labelled with the view header.
            m_cmdTeamSortSearchResultsDropDown = new ATCommand(
                ATCommandId.TeamPanelSearchResultsDisplayDropDown,
                null,
                (a_cd) => { return true; },
                null,
                null,
                (a_cd) => { return ResX.Ids_TeamList_ViewHeader; });

            // Executing runs CallNotificationAsync for the contact and ignores the command data.
            // Visibility comes from IsVisibleCallNotification and can-execute is null. The
            // Telephony and Presence flags are combined as the command's static features.
            m_cmdConversationCallNotification = new ATCommand<XPContact>(
                ATCommandId.ConversationCallNotification,
                (a_c, a_cd) => { return CallNotificationAsync(a_c); },
                null,
                IsVisibleCallNotification,
                null,
                (a_c, a_cd) => { return ResX.Ids_Journal_CallNotificationObj; },
                (a_c, a_cd) => { return ResX.Ids_Journal_CallNotificationTTObj; },
                a_staticFeatures: ATCommand.Feature.Telephony | ATCommand.Feature.Presence);

            // A header is a label-only entry: it cannot execute, is always visible and never
            // checked. Text and tooltip use the same resource.
            m_cmdTeamSortHeader = new ATCommand<CLSGroup>(
                ATCommandId.ContactTeamSortHeader,
                null, // Sorting header does not have a command action.
                a_canExecute: (a_group, a_data) => { return false; }, // Sorting header is never enabled.
                a_isVisible: (a_group, a_data) => { return true; },
                (a_group, a_data) => { return false; },
                (a_group, a_data) => { return ResX.Ids_TeamList_SortHeader; },
                (a_group, a_data) => { return ResX.Ids_TeamList_SortHeader; });

            // Checked only when the group is not customized-positioned and sorts ByName. For
            // example, a ByName group with customized positioning shows no check here. Enablement
            // is shared through CanExecuteDependsOnConnectionState.
            m_cmdTeamSortByName = new ATCommand<CLSGroup>(
                 ATCommandId.ContactTeamSortByName,
                 ExecuteSortByName,
                 CanExecuteDependsOnConnectionState,
                 (a_group, a_data) => { return true; },
                 (a_group, a_data)
                    => { return !Parent.TeamList.GetIsCustomizedTeamPositioning(a_group) && 
                                a_group.TeamContactSortOrder == CLSContactSortOrder.ByName; },
                 (a_group, a_data) => { return ResX.Ids_TeamList_SortByName; },
                 (a_group, a_data) => { return ResX.Ids_TeamList_SortByNameToolTip; });

            // The number option stays checked for the presence order as well (number and
            // directory-number orders are both ByNumber), unless customized positioning is active.
            m_cmdTeamSortByNumber = new ATCommand<CLSGroup>(
                 ATCommandId.ContactTeamSortByNumber,
                 ExecuteSortByNumber,
                 CanExecuteDependsOnConnectionState,
                 (a_group, a_data) => { return true; },
                 (a_group, a_data)
                    => { return !Parent.TeamList.GetIsCustomizedTeamPositioning(a_group) && 
                                (a_group.TeamContactSortOrder == CLSContactSortOrder.ByNumber ||
                                a_group.TeamContactSortOrder == CLSContactSortOrder.ByPresence); },
                 (a_group, a_data) 
                    => { return ResX.Ids_TeamList_SortByCallnumber(ResX.Ids_TeamList_ContactInfoTextDisplayNumber); },
                 (a_group, a_data) 
                    => { return ResX.Ids_TeamList_SortByCallnumberToolTip(ResX.Ids_TeamList_ContactInfoTextDisplayNumber); });

            // Every delegate except visibility is a dedicated method for the customized-position
            // option, so its enablement, check state and texts are decided there rather than
            // inline.
            m_cmdTeamDisplayPositionIsCustomizedDropDown = new ATCommand<CLSGroup>(
                ATCommandId.ContactTeamDisplayPositionIsCustomized,
                ContactTeamDisplayPositionIsCustomized_Execute,
                ContactTeamDisplayPositionIsCustomized_CanExecute,
                (a_group, a_data) => { return true; },
                ContactTeamDisplayPositionIsCustomized_Checked,
                ContactTeamDisplayPositionIsCustomized_CommandText,
                ContactTeamDisplayPositionIsCustomized_ToolTipText);

            // Group-bound view header; the same disabled, never-checked, always-visible label
            // pattern as the sort header.
            m_cmdTeamViewHeader = new ATCommand<CLSGroup>(
                ATCommandId.ContactTeamViewHeader,
                null, // Viewing header does not have a command action.
                a_canExecute: (a_group, a_data) => { return false; }, // Viewing header is never enabled.
                a_isVisible: (a_group, a_data) => { return true; },
                (a_group, a_data) => { return false; },
                (a_group, a_data) => { return ResX.Ids_TeamList_ViewHeader; },
                (a_group, a_data) => { return ResX.Ids_TeamList_ViewHeader; });

            // Plain search-results version of the view header. It reuses the ContactTeamViewHeader
            // id and its delegates take only the command data.
            m_cmdTeamViewSearchResultsHeader = new ATCommand(
                ATCommandId.ContactTeamViewHeader,
                null, // Viewing header does not have a command action.
                a_canExecute: (a_data) => { return false; }, // Viewing header is never enabled.
                a_isVisible: (a_data) => { return true; },
                (a_data) => { return false; },
                (a_data) => { return ResX.Ids_TeamList_ViewHeader; },
                (a_data) => { return ResX.Ids_TeamList_ViewHeader; });

            // Sets the group's view; check state and text come from the TeamViewSet methods. The
            // same text method serves as both label and tooltip.
            m_cmdTeamSetView = new ATCommand<CLSGroup>(
                ATCommandId.XPTeamListViewSetGroup,
                TeamViewSet_Execute,
                CanExecuteDependsOnConnectionState,
                (a_group, a_data) => { return true; },
                TeamViewSet_Checked,
                TeamViewSet_CommandText,
                TeamViewSet_CommandText);

            // Group-bound command for the info-text type. Execute and checked come from the
            // TeamSetInfoTextType methods, and enablement follows the connection state.
            m_cmdTeamSetInfoTextType = new ATCommand<CLSGroup>(
                ATCommandId.ContactTeamViewInfoText,
                TeamSetInfoTextType_Execute,
                CanExecuteDependsOnConnectionState,
                (a_group, a_data) => { return true; },
                TeamSetInfoTextType_Checked,
                TeamSetInfoTextType_CommandText,
                TeamSetInfoTextType_CommandText);

            // Bound to XPEmptyContext rather than a group, the search-results view setting reuses
            // the XPTeamListViewSetGroup id. It has its own execute, checked and text methods.
            m_cmdTeamSetSearchResultsView = new ATCommand<XPEmptyContext>(
                ATCommandId.XPTeamListViewSetGroup,
                TeamSearchResultsViewSet_Execute,
                CanExecuteDependsOnConnectionState,
                (a_c, a_data) => { return true; },
                TeamSearchResultsViewSet_Checked,
                TeamSearchResultsViewSet_CommandText,
                TeamSearchResultsViewSet_CommandText);

            // Search-results info-text command; it reuses the ContactTeamViewInfoText id from the
            // group variant and has its own execute and checked methods.
            m_cmdTeamSetSearchResultsInfoTextType = new ATCommand<XPEmptyContext>(
                ATCommandId.ContactTeamViewInfoText,
                TeamSearchResultsInfoTextType_Execute,
                CanExecuteDependsOnConnectionState,
                (a_c, a_data) => { return true; },
                TeamSearchResultsInfoTextType_Checked,
                TeamSetInfoTextType_CommandText,
                TeamSetInfoTextType_CommandText);

            // The register command's checked delegate always returns false, so it never shows a
            // check. Enablement and texts come from the TeamRegisterSet methods.
            m_cmdTeamSetRegister = new ATCommand<CLSGroup>(
                ATCommandId.ContactTeamRegisterSet,
                TeamRegisterSet_Execute,
                TeamRegisterSet_CanExecute,
                (a_group, a_data) => { return true; },
                (a_group, a_data) => { return false; },
                TeamRegisterSet_CommandText,
                TeamRegisterSet_ToolTipText);

            // Every delegate except visibility is a ContactTeamDisplayOption method. Its
            // can-execute is its own method rather than the shared connection-state check.
            m_cmdTeamSetDisplayOptions = new ATCommand<CLSGroup>(
                ATCommandId.ContactTeamDisplayOptionSet,
                ContactTeamDisplayOptions_Execute,
                ContactTeamDisplayOption_CanExecute,
                (a_group, a_data) => { return true; },
                ContactTeamDisplayOption_Checked,
                ContactTeamDisplayOption_CommandText,
                ContactTeamDisplayOption_ToolTipText);

            // Adding a contact group has no checked delegate. Text and tooltip are the same
            // resource string, and enablement follows the connection state.
            m_cmdContactGroupAdd = new ATCommand<CLSGroup>(
                ATCommandId.ContactGroupAdd,
                ContactGroupAdd_Execute,
                CanExecuteDependsOnConnectionState,
                (a_group, a_data) => { return true; },
                null,
                (a_group, a_data) => { return ResX.Ids_TeamList_ContactGroupAdd; },
                (a_group, a_data) => { return ResX.Ids_TeamList_ContactGroupAdd; });

            // Hang-up is a plain ATCommand with no group. CanExecutePhoneHangUp decides
            // enablement, and it is not part of the connection-dependent array below.
            m_cmdTeamPhoneHangUp = new ATCommand(
                ATCommandId.ContactTeamPhoneHangUp,
                ExecutePhoneHangUp,
                CanExecutePhoneHangUp,
                (a_data) => { return true; },
                null,
                (a_data) => { return ResX.Ids_TeamList_HangUp; },
                (a_data) => { return ResX.Ids_TeamList_HangUpToolTip; });

            // Six commands are grouped here. Because the array is typed ATCommand, each
            // group-bound ATCommand<CLSGroup> must convert to ATCommand. Membership is fixed by
            // this list, not by the can-execute delegate: the display-options command is included
            // although it uses its own can-execute method.
            m_allConnectionDependetendCommands = new ATCommand[]
            {
                m_cmdTeamSortByName,
                m_cmdTeamSortByNumber,
                m_cmdTeamSetView,
                m_cmdTeamSetInfoTextType,
                m_cmdTeamSetDisplayOptions,
                m_cmdContactGroupAdd
            };

            // Called only after every command field and the connection-dependent array are
            // assigned, so anything it reads from them is already set.
            InitObserver();
        }
        #endregion Private Members
    }
}
