using System.Windows.Controls;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Data context of the team panel window: its docking edge and app-bar state, as
    /// TeamPanelHelper keeps them for the one team panel window.
    /// </summary>
    public class TeamPanelMainViewModel : ViewModelBase
    {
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
    }
}
