using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.ViewModel.Classes;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Window of the team panel; AnimateLeft/AnimateTop move it while it slides in or out.
    /// </summary>
    public partial class TeamPanelMain : ITeamPanelMain
    {
        public TeamPanelMain()
        {
            InitializeComponent();
            TeamPanelHelper.Initialize(this);
        }

        public bool TeamPanelIsStarted { get; set; }

        public double AnimateLeft
        {
            get => Left;
            set => Left = value;
        }

        public double AnimateTop
        {
            get => Top;
            set => Top = value;
        }
    }
}
