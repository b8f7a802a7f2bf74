using System;
using System.Collections.Generic;
using System.Security.Principal;

using Microsoft.Win32;

using CALBEREL.Atlas;
using CALBEREL.Atlas.ATViewService;
using CALBEREL.Atlas.Common;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.AtlasClient;
using CALBEREL.Atlas.SimpleTypes;
using CALBEREL.Atlas.Service;
using CALBEREL.XPhone.XPService;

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
            // The drop-down containers have no execute action and are always enabled; the actual
            // behaviour sits in the item commands they host.
            m_cmdTeamViewGroupDropDown = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListViewGroupDropDown,
                executeTaskFunc: null,
                canExecuteFunc: (a_c, a_cd) => { return true; },
                isVisibleFunc: null,
                isCheckedFunc: null,
                commandTextFunc: (a_c, a_cd) => { return String.Empty; });

            m_cmdTeamSortGroupDropDown = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListSortGroupDropDown,
                executeTaskFunc: null,
                canExecuteFunc: (a_c, a_cd) => { return true; },
                isVisibleFunc: null,
                isCheckedFunc: null,
                commandTextFunc: (a_c, a_cd) => { return ResX.Ids_TeamList_SortHeader; });

            m_cmdTeamDisplayGroupDropDown = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListDisplayGroupDropDown,
                executeTaskFunc: null,
                canExecuteFunc: (a_c, a_cd) => { return true; },
                isVisibleFunc: null,
                isCheckedFunc: null,
                commandTextFunc: (a_c, a_cd) => { return ResX.Ids_TeamList_ViewHeader; });

            m_cmdTeamTabContextMenuDropDown = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamTabListDropDown,
                executeTaskFunc: null,
                canExecuteFunc: (a_c, a_cd) => { return true; },
                isVisibleFunc: null,
                isCheckedFunc: null,
                commandTextFunc: (a_c, a_cd) => { return String.Empty; });

            m_cmdTeamGroupPlusDropDown = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamGroupPlusDropDown,
                executeTaskFunc: null,
                canExecuteFunc: (a_c, a_cd) => { return true; },
                isVisibleFunc: null,
                isCheckedFunc: null,
                commandTextFunc: (a_c, a_cd) => { return String.Empty; });

            // Reuses the command id XPTeamListViewGroupDropDown from the group drop-down above, so
            // both share one id while this variant takes no CLSGroup context and serves search
            // results.
            m_cmdTeamViewSearchResultsDropDown = new ATCommand(
                commandId: ATCommandId.XPTeamListViewGroupDropDown,
                executeTaskFunc: null,
                canExecuteFunc: (a_cd) => { return true; },
                isVisibleFunc: null,
                isCheckedFunc: null,
                commandTextFunc: (a_cd) => { return String.Empty; });

            // Its text uses the view header resource, not the sort header, even though the id is a
            // sort drop-down.
            m_cmdTeamSortSearchResultsDropDown = new ATCommand(
                commandId: ATCommandId.XPTeamListSortSearchResultsDropDown,
                executeTaskFunc: null,
                canExecuteFunc: (a_cd) => { return true; },
                isVisibleFunc: null,
                isCheckedFunc: null,
                commandTextFunc: (a_cd) => { return ResX.Ids_TeamList_ViewHeader; });

            // Needs both telephony and presence features; without either one, the command is not
            // offered. Visibility comes from IsVisibleCallNotification, while canExecute is left
            // null.
            m_cmdConversationCallNotification = new ATCommand<XPContact>(
                commandId: ATCommandId.XPConversationCallNotification,
                executeTaskFunc: (a_c, a_cd) => { return CallNotificationAsync(a_c); },
                canExecuteFunc: null,
                isVisibleFunc: IsVisibleCallNotification,
                isCheckedFunc: null,
                commandTextFunc: (a_c, a_cd) => { return ResX.Ids_Journal_CallNotificationObj; },
                commandToolTip: (a_c, a_cd) => { return ResX.Ids_Journal_CallNotificationTTObj; },
                requiredFeatures: ATCommand.Feature.Telephony | ATCommand.Feature.Presence);

            // Acts as a disabled label inside the sort menu; it is always visible and never
            // checked.
            m_cmdTeamSortHeader = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListSortHeader,
                executeTaskFunc: null, // Sorting header does not have a command action.
                canExecuteFunc: (a_group, a_data) => { return false; }, // Sorting header is never enabled.
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: (a_group, a_data) => { return false; },
                commandTextFunc: (a_group, a_data) => { return ResX.Ids_TeamList_SortHeader; },
                commandToolTip: (a_group, a_data) => { return ResX.Ids_TeamList_SortHeader; });

            // Checked only when the group has no customized team positioning; once positioning is
            // customized, neither sort option shows as checked, whatever the stored sort order.
            m_cmdTeamSortByName = new ATCommand<CLSGroup>(
                 commandId: ATCommandId.XPTeamListSortByName,
                 executeTaskFunc: ExecuteSortByName,
                 canExecuteFunc: CanExecuteDependsOnConnectionState,
                 isVisibleFunc: (a_group, a_data) => { return true; },
                 isCheckedFunc: (a_group, a_data)
                    => { return !Parent.TeamList.GetIsCustomizedTeamPositioning(a_group) && 
                                (a_group.TeamContactSortOrder == CLSContactSortOrder.sort_by_name_alphabetically_ascending ||
                                a_group.TeamContactSortOrder == CLSContactSortOrder.sort_by_name_alphabetically_descending); },
                 commandTextFunc: (a_group, a_data) => { return ResX.Ids_TeamList_SortByName; },
                 commandToolTip: (a_group, a_data) => { return ResX.Ids_TeamList_SortByNameToolTip; });

            // The number option stays checked for presence-based and directory-number orders as
            // well, so every sort order other than the two name orders shows as "by number" unless
            // customized positioning is active.
            m_cmdTeamSortByNumber = new ATCommand<CLSGroup>(
                 commandId: ATCommandId.XPTeamListSortByNumber,
                 executeTaskFunc: ExecuteSortByNumber,
                 canExecuteFunc: CanExecuteDependsOnConnectionState,
                 isVisibleFunc: (a_group, a_data) => { return true; },
                 isCheckedFunc: (a_group, a_data)
                    => { return !Parent.TeamList.GetIsCustomizedTeamPositioning(a_group) && 
                                (a_group.TeamContactSortOrder == CLSContactSortOrder.sort_by_number_or_name_ascending || 
                                a_group.TeamContactSortOrder == CLSContactSortOrder.sort_by_number_or_name_descending || 
                                a_group.TeamContactSortOrder == CLSContactSortOrder.sort_by_presence_or_name_ascending || 
                                a_group.TeamContactSortOrder == CLSContactSortOrder.sort_by_presence_or_name_descending ||
                                a_group.TeamContactSortOrder == CLSContactSortOrder.sort_by_directory_number_alphanumerically); },
                 commandTextFunc: (a_group, a_data) 
                    => { return ResX.Ids_TeamList_SortByCallnumber(ResX.Ids_TeamList_ContactInfoTextDisplayNumber); },
                 commandToolTip: (a_group, a_data) 
                    => { return ResX.Ids_TeamList_SortByCallnumberToolTip(ResX.Ids_TeamList_ContactInfoTextDisplayNumber); });

            // When customized positioning is on, it overrides the sort checks of the name and
            // number commands above.
            m_cmdTeamDisplayPositionIsCustomizedDropDown = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListCustomizedTeamPosition,
                executeTaskFunc: ContactTeamDisplayPositionIsCustomized_Execute,
                canExecuteFunc: ContactTeamDisplayPositionIsCustomized_CanExecute,
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: ContactTeamDisplayPositionIsCustomized_Checked,
                commandTextFunc: ContactTeamDisplayPositionIsCustomized_CommandText,
                commandToolTip: ContactTeamDisplayPositionIsCustomized_ToolTipText);

            // Acts as a disabled label inside the view menu, in the same way as the sort header.
            m_cmdTeamViewHeader = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListViewHeader,
                executeTaskFunc: null, // Viewing header does not have a command action.
                canExecuteFunc: (a_group, a_data) => { return false; }, // Viewing header is never enabled.
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: (a_group, a_data) => { return false; },
                commandTextFunc: (a_group, a_data) => { return ResX.Ids_TeamList_ViewHeader; },
                commandToolTip: (a_group, a_data) => { return ResX.Ids_TeamList_ViewHeader; });

            // Shares XPTeamListViewHeader with m_cmdTeamViewHeader; this variant has no group
            // context and is used for search results.
            m_cmdTeamViewSearchResultsHeader = new ATCommand(
                commandId: ATCommandId.XPTeamListViewHeader,
                executeTaskFunc: null, // Viewing header does not have a command action.
                canExecuteFunc: (a_data) => { return false; }, // Viewing header is never enabled.
                isVisibleFunc: (a_data) => { return true; },
                isCheckedFunc: (a_data) => { return false; },
                commandTextFunc: (a_data) => { return ResX.Ids_TeamList_ViewHeader; },
                commandToolTip: (a_data) => { return ResX.Ids_TeamList_ViewHeader; });

            m_cmdTeamSetView = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListViewSetGroup,
                executeTaskFunc: TeamViewSet_Execute,
                canExecuteFunc: CanExecuteDependsOnConnectionState,
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: TeamViewSet_Checked,
                commandTextFunc: TeamViewSet_CommandText,
                commandToolTip: TeamViewSet_CommandText);

            m_cmdTeamSetInfoTextType = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListViewSetInfoTextType,
                executeTaskFunc: TeamSetInfoTextType_Execute,
                canExecuteFunc: CanExecuteDependsOnConnectionState,
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: TeamSetInfoTextType_Checked,
                commandTextFunc: TeamSetInfoTextType_CommandText,
                commandToolTip: TeamSetInfoTextType_CommandText);

            // Shares XPTeamListViewSetGroup with m_cmdTeamSetView but works on XPEmptyContext,
            // because search results have no CLSGroup to read the view from.
            m_cmdTeamSetSearchResultsView = new ATCommand<XPEmptyContext>(
                commandId: ATCommandId.XPTeamListViewSetGroup,
                executeTaskFunc: TeamSearchResultsViewSet_Execute,
                canExecuteFunc: CanExecuteDependsOnConnectionState,
                isVisibleFunc: (a_c, a_data) => { return true; },
                isCheckedFunc: TeamSearchResultsViewSet_Checked,
                commandTextFunc: TeamSearchResultsViewSet_CommandText,
                commandToolTip: TeamSearchResultsViewSet_CommandText);

            // Shares XPTeamListViewSetInfoTextType with m_cmdTeamSetInfoTextType and reuses its
            // text functions, so the labels stay identical to the group variant while execute and
            // checked state come from the search-results handlers.
            m_cmdTeamSetSearchResultsInfoTextType = new ATCommand<XPEmptyContext>(
                commandId: ATCommandId.XPTeamListViewSetInfoTextType,
                executeTaskFunc: TeamSearchResultsInfoTextType_Execute,
                canExecuteFunc: CanExecuteDependsOnConnectionState,
                isVisibleFunc: (a_c, a_data) => { return true; },
                isCheckedFunc: TeamSearchResultsInfoTextType_Checked,
                commandTextFunc: TeamSetInfoTextType_CommandText,
                commandToolTip: TeamSetInfoTextType_CommandText);

            // Never shows as checked; enabling uses its own TeamRegisterSet_CanExecute instead of
            // the shared connection-state check.
            m_cmdTeamSetRegister = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListRegister,
                executeTaskFunc: TeamRegisterSet_Execute,
                canExecuteFunc: TeamRegisterSet_CanExecute,
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: (a_group, a_data) => { return false; },
                commandTextFunc: TeamRegisterSet_CommandText,
                commandToolTip: TeamRegisterSet_ToolTipText);

            m_cmdTeamSetDisplayOptions = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPTeamListDisplayOptions,
                executeTaskFunc: ContactTeamDisplayOptions_Execute,
                canExecuteFunc: ContactTeamDisplayOption_CanExecute,
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: ContactTeamDisplayOption_Checked,
                commandTextFunc: ContactTeamDisplayOption_CommandText,
                commandToolTip: ContactTeamDisplayOption_ToolTipText);

            m_cmdContactGroupAdd = new ATCommand<CLSGroup>(
                commandId: ATCommandId.XPContactGroupAdd,
                executeTaskFunc: ContactGroupAdd_Execute,
                canExecuteFunc: CanExecuteDependsOnConnectionState,
                isVisibleFunc: (a_group, a_data) => { return true; },
                isCheckedFunc: null,
                commandTextFunc: (a_group, a_data) => { return ResX.Ids_TeamList_ContactGroupAdd; },
                commandToolTip: (a_group, a_data) => { return ResX.Ids_TeamList_ContactGroupAdd; });

            // Has no group context; whether it can run is decided only by CanExecutePhoneHangUp.
            m_cmdTeamPhoneHangUp = new ATCommand(
                commandId: ATCommandId.XPTeamListPhoneHangup,
                executeTaskFunc: ExecutePhoneHangUp,
                canExecuteFunc: CanExecutePhoneHangUp,
                isVisibleFunc: (a_data) => { return true; },
                isCheckedFunc: null,
                commandTextFunc: (a_data) => { return ResX.Ids_TeamList_HangUp; },
                commandToolTip: (a_data) => { return ResX.Ids_TeamList_HangUpToolTip; });

            // Only the commands listed here are treated as connection-dependent;
            // m_cmdTeamSetRegister, m_cmdTeamSetSearchResultsView and
            // m_cmdTeamSetSearchResultsInfoTextType also use or could use connection-based checks
            // but are not in this array, so adding a connection-gated command requires adding it
            // here too.
            m_allConnectionDependetendCommands = new ATCommand[]
            {
                m_cmdTeamSortByName,
                m_cmdTeamSortByNumber,
                m_cmdTeamSetView,
                m_cmdTeamSetInfoTextType,
                m_cmdTeamSetDisplayOptions,
                m_cmdContactGroupAdd
            };

            // Must run after every command field above is assigned, since the observer setup that
            // follows may refer to these commands; moving this call earlier would leave them null.
            InitObserver();
        }
        #endregion Private Members
    }
}
