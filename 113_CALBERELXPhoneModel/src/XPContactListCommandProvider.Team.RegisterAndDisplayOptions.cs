/*
 * Implements the team-panel commands of the contact list command provider: the label and tooltip
 * for a register selection, two display-layout entries (default and one-line), and a
 * customized-position toggle. Each entry's settings are read from its IATCommandData under string
 * keys such as "teampanel_register" and "teampanel_displayoptions", so one set of handlers can
 * serve several toolbar entries. Whether the connection-dependent commands are available depends
 * on a single flag, m_connectionForCommandsAvailable. SetConnectionEnabledState changes that flag
 * and tells every command in m_allConnectionDependetendCommands to refresh its features.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.Model;
using System;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider
    {
        #region // Registration Selection

        /// <summary>
        /// Always returns true, so the register selection stays available whatever the connection
        /// state is.
        /// </summary>
        private bool TeamRegisterSet_CanExecute(CLSGroup a_group, IATCommandData a_data)
        {
            return true;
        }
     
        /// <summary>
        /// The text depends on the register stored for the entry. "%" gives
        /// RegisterNumbersInNameDisplay, null or empty gives the "all" label, and any other value
        /// is shown as it is. For example, register "B" shows the text "B".
        /// </summary>
        private object TeamRegisterSet_CommandText(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            string register;
            a_data.GetCommandData("teampanel_register", out register);

            if (register == "%")
                return RegisterNumbersInNameDisplay;

            if (string.IsNullOrEmpty(register))
                return ResX.Ids_TeamList_RegisterAll;
            else
                return register;
        }

        /// <summary>
        /// Uses the same three-way split as the command text, but the non-special case wraps the
        /// register in a resource-formatted tooltip. For example, "B" passes through
        /// Ids_TeamList_RegisterToolTip("B").
        /// </summary>
        private object TeamRegisterSet_ToolTipText(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            string register;
            a_data.GetCommandData("teampanel_register", out register);

            if (register == "%")
                return RegisterNumbersInNameDisplay;

            if (string.IsNullOrEmpty(register))
                return ResX.Ids_TeamList_RegisterAllToolTip;
            else
                return ResX.Ids_TeamList_RegisterToolTip(register);
        }

        #endregion

        #region // CustomizedTeampanelDropDown

        /// <summary>
        /// Adds the same command twice for the same group, and each setup lambda writes a different
        /// value into its entry's container. The first entry carries Default and the second carries
        /// OneLine, so the shared handlers below tell the two entries apart only by that stored
        /// value.
        /// </summary>
        private void ContactTeamDisplayOptions_AddCommand(CLSGroup a_context, IXPCommandToolbar a_toolbar)
        {
            a_toolbar.AddCommand<CLSGroup>(m_cmdTeamSetDisplayOptions, a_context, null, (a_contact, a_container) =>
            {
                a_container.SetValue("teampanel_displayoptions", CLSDisplayOptions.Default);
            });

            a_toolbar.AddCommand<CLSGroup>(m_cmdTeamSetDisplayOptions, a_context, null, (a_contact, a_container) =>
            {
                a_container.SetValue("teampanel_displayoptions", CLSDisplayOptions.OneLine);
            });
        }

        /// <summary>
        /// When the ignore flag is set, it is cleared and a completed task is returned without
        /// touching the group. A single set therefore suppresses exactly one execution.
        /// </summary>
        private Task ContactTeamDisplayOptions_Execute(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            bool ignore;
            a_data.GetCommandData("teampanel_ignoredisplayoptionset", out ignore);

            if (ignore)
            {
                a_data.SetCommandData("teampanel_ignoredisplayoptionset", false);
                return Task.FromResult(false);
            }

            // Passes the entry's stored layout to the team list, and the task that call returns
            // becomes this command's result.
            CLSDisplayOptions displayOptions;
            a_data.GetCommandData("teampanel_displayoptions", out displayOptions);
            return Parent.TeamList.SetDisplayOptions(a_group, displayOptions);
        }

        /// <summary>
        /// Both layout entries are enabled only while the connection flag is set.
        /// </summary>
        private bool ContactTeamDisplayOption_CanExecute(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            return CanExecuteDependsOnConnectionState();
        }

        private object ContactTeamDisplayOption_CommandText(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            CLSDisplayOptions displayOptions;
            a_data.GetCommandData("teampanel_displayoptions", out displayOptions);

            // The text names the layout being switched to: the entry carrying OneLine shows the
            // one-line label, and every other value, including Default, shows the two-line label.
            if (displayOptions == CLSDisplayOptions.OneLine)
            {
                return ResX.Ids_TeamList_ContactOption_OneLine;
            }
            else
            {
                return ResX.Ids_TeamList_ContactOption_TwoLines;
            }
        }

        /// <summary>
        /// Mirrors the command-text split, so OneLine gets the one-line tooltip and every other
        /// value gets the two-line tooltip.
        /// </summary>
        private object ContactTeamDisplayOption_ToolTipText(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            CLSDisplayOptions displayOptions;
            a_data.GetCommandData("teampanel_displayoptions", out displayOptions);

            if (displayOptions == CLSDisplayOptions.OneLine)
            {
                return ResX.Ids_TeamList_ContactOption_OneLine_ToolTip;
            }
            else
            {
                return ResX.Ids_TeamList_ContactOption_TwoLines_ToolTip;
            }
        }

        private bool ContactTeamDisplayOption_Checked(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            CLSDisplayOptions displayOptions;
            a_data.GetCommandData("teampanel_displayoptions", out displayOptions);

            // Checked reflects the group's current flags: the one-line entry is checked only while
            // TeamDisplayOptions holds OneLine, and every other entry is checked only while it does
            // not.
            if (displayOptions == CLSDisplayOptions.OneLine)
            {
                return a_group.TeamDisplayOptions.HasFlag(CLSDisplayOptions.OneLine);
            }
            else
            {
                return !a_group.TeamDisplayOptions.HasFlag(CLSDisplayOptions.OneLine);
            }
        }

        /// <summary>
        /// A single entry is added with no setup lambda, so no command data is stored for it.
        /// </summary>
        private void ContactTeamDisplayPositionIsCustomized_AddCommand(CLSGroup a_context, IXPCommandToolbar a_toolbar)
        {
            a_toolbar.AddCommand<CLSGroup>(m_cmdTeamDisplayPositionIsCustomizedDropDown, a_context);
        }

        /// <summary>
        /// Positioning is awaited first, and then the team list refresh is started without being
        /// awaited. Execute can therefore finish before the refresh does.
        /// SetTeamItemsCustomizedPosition logs its own exceptions, so the refresh still starts when
        /// positioning fails.
        /// </summary>
        private async Task ContactTeamDisplayPositionIsCustomized_Execute(CLSGroup a_group, IATCommandData a_data)
        {
            await SetTeamItemsCustomizedPosition(a_group); 
            Parent.ContactList.RefreshTeamList().Forget();
        }

        private async Task SetTeamItemsCustomizedPosition(CLSGroup a_group)
        {
            try
            {
                await Parent.TeamList.SetCustomizedTeamPositioning(a_group).ContinueWithThreadPool(false);
            }
            catch(Exception lException)
            {
                // The exception is logged and not rethrown, so callers of this method see it
                // complete normally.
                XPLog.ContactList.ERROR(lException);
            }
        }

        private bool ContactTeamDisplayPositionIsCustomized_CanExecute(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
                throw new ArgumentNullException("a_data");

            return CanExecuteDependsOnConnectionState();
        }

        /// <summary>
        /// The text and the tooltip both use the same resource.
        /// </summary>
        private object ContactTeamDisplayPositionIsCustomized_CommandText(CLSGroup a_group, IATCommandData a_data)
        {
            return ResX.Ids_TeamList_ContactOption_CustomizedPosition;
        }

        private object ContactTeamDisplayPositionIsCustomized_ToolTipText(CLSGroup a_group, IATCommandData a_data)
        {
            return ResX.Ids_TeamList_ContactOption_CustomizedPosition;
        }

        /// <summary>
        /// The checked state is read from the team list for the group, not from the command data.
        /// </summary>
        private bool ContactTeamDisplayPositionIsCustomized_Checked(CLSGroup a_group, IATCommandData a_data)
        {
            return Parent.TeamList.GetIsCustomizedTeamPositioning(a_group);
        }

        #endregion

        #region CanExecuteDependsOnConnectionState

        /// <summary>
        /// These overloads match the handler signatures for a group context and an empty context,
        /// and both hand the decision to the flag.
        /// </summary>
        private bool CanExecuteDependsOnConnectionState(CLSGroup a_group, IATCommandData a_data)
        {
            return CanExecuteDependsOnConnectionState();
        }
        
        private bool CanExecuteDependsOnConnectionState(XPEmptyContext a_group, IATCommandData a_data)
        {
            return CanExecuteDependsOnConnectionState();
        }

        internal bool CanExecuteDependsOnConnectionState()
        {
            return m_connectionForCommandsAvailable;
        }

        /// <summary>
        /// Returns early when the value is unchanged, so features are raised only on a real change.
        /// After an update, each command listed in m_allConnectionDependetendCommands is told to
        /// re-query its features, including its CanExecute.
        /// </summary>
        public void SetConnectionEnabledState(bool a_isEnabled)
        {
            if (m_connectionForCommandsAvailable == a_isEnabled)
                return;

            m_connectionForCommandsAvailable = a_isEnabled;

            foreach (var lCommand in m_allConnectionDependetendCommands)
                lCommand.RaiseFeaturesChanged();
        }

        #endregion

        /// <summary>
        /// Supplies the TeamList and ContactList that the execute and checked handlers above rely
        /// on.
        /// </summary>
        private XPComponentContacts Parent { get; set; }

        private bool RelationshipMultiselectCommandRunning { get; set; }

        private bool ContactListMultiselectCommandRunning { get; set; }
    }
}
