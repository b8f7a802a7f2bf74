/*
 * Commands for the team panel, where each factory chooses the message state that names the action.
 * Only SaveTeamPanelSettings carries the app-bar flag and start mode to save, and only
 * ExitTeamPanel sets DisableAppBarMode. Every other factory sends just the state, leaving those
 * values at false and the enum's default. No reply is expected, so there is no callback.
 */
using CALBEREL.Atlas.User;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class TeamPanelMessage : ViewControllerMessage
    {
        public bool AppBarActive { get; }

        public ATUserTeamPanelStartMode TeamPanelStartMode { get; }

        /// <summary>
        /// The private setter lets ExitTeamPanel fill this value through an object initializer
        /// after the state-only constructor runs, while keeping it read-only outside the class.
        /// </summary>
        public bool DisableAppBarMode { get; private set; }

        /// <summary>
        /// Used by every factory that sends only a state, including ExitTeamPanel.
        /// </summary>
        private TeamPanelMessage(ViewControllerMessageState a_state) : base(a_state)
        {
        }

        /// <summary>
        /// Used only by SaveTeamPanelSettings.
        /// </summary>
        private TeamPanelMessage(ViewControllerMessageState a_state, bool a_appBarActive, ATUserTeamPanelStartMode a_teamPanelStartMode) : base(a_state)
        {
            AppBarActive = a_appBarActive;
            TeamPanelStartMode = a_teamPanelStartMode;
        }

        public static TeamPanelMessage SaveTeamPanelSettings(bool a_appBarActive, ATUserTeamPanelStartMode a_teamPanelStartMode)
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelSaveSettingsOnExit, a_appBarActive, a_teamPanelStartMode);
        }

        public static TeamPanelMessage ExitTeamPanel(bool a_disableAppbarMode)
        {
            return new TeamPanelMessage(ViewControllerMessageState.ExitTeamPanel){DisableAppBarMode = a_disableAppbarMode};
        }

        public static TeamPanelMessage TeamPanelReCalculatePanelSizeAfterTeamItemChanged()
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelReCalculatePanelSizeAfterTeamItemChanged);
        }

        public static TeamPanelMessage TeamPanelOnTeamSelectionChangedEvent()
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelOnTeamSelectionChangedEvent);
        }

        public static TeamPanelMessage TeamPanelShowPanel()
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelShowPanel);
        }

        public static TeamPanelMessage TeamPanelHidePanel()
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelHidePanel);
        }

        public static TeamPanelMessage TeamPanelBringSelectedGroupIntoView()
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelBringSelectedGroupIntoView);
        }

        public static TeamPanelMessage TeamPanelShowFirstStartMessageOnExit()
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelShowFirstStartMessageOnExit);
        }

        public static TeamPanelMessage TeamPanelCloseWindow()
        {
            return new TeamPanelMessage(ViewControllerMessageState.TeamPanelCloseWindow);
        }
    }
}
