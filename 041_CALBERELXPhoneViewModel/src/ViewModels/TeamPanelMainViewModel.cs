using System;
using System.Threading;
using System.Windows.Controls;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Data context of the team panel window: its docking edge and app-bar state, as
    /// TeamPanelHelper keeps them for the one team panel window, and the model parts its team panel reads.
    /// </summary>
    public class TeamPanelMainViewModel : ViewModelBase
    {
        private ATReadOnlyObservableCollectionVM<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> m_teams;

        public Dock DockingPosition
        {
            get { return TeamPanelHelper.DockingPosition; }
            set
            {
                TeamPanelHelper.DockingPosition = value;
                RaisePropertyChanged(nameof(DockingPosition));
            }
        }

        public bool IsAppBarModeActive => TeamPanelHelper.IsAppBarModeActive;

        /// <summary>
        /// Mirrors the window's AllowsTransparency; such a window keeps its style when docked.
        /// </summary>
        public bool AllowsTransparency { get; set; }

        public XPComponentContacts ComponentContacts => MasterViewModel.Instance.Contacts;

        public XPComponentPresence ComponentPresence => MasterViewModel.Instance.Presence;

        public XPComponentTelephony ComponentTelephony => MasterViewModel.Instance.Telephony;

        public XPCommandManager CommandManager => MasterViewModel.Instance.Model.Main.CommandManager;

        /// <summary>
        /// The teams of the model's team list, each with its members.
        /// </summary>
        public ATReadOnlyObservableCollectionVM<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> Teams
            => m_teams ?? (m_teams = new ATReadOnlyObservableCollectionVM<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>>(ComponentContacts.TeamList.Teams, SynchronizationContext.Current));
    }
}
