/*
 * Sets up a window that positions itself near the right edge of the screen's work area and builds
 * a LayoutManager over its canvas container. It then passes that manager to a VideoPanelViewModel,
 * if one is already the DataContext.
 */
using System.Windows;
using VALMEBEX.IceLink.Wpf;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    public partial class VideoPanel : XWindow
    {
        #region VARIABLES

        private readonly LayoutManager m_layoutManager;

        #endregion //VARIABLES

        #region CONSTRUCTOR

        public VideoPanel()
        {
            this.InitializeComponent();

            // Places the window 20 pixels from the work area's right edge, e.g. 1920 - 400 - 20 =
            // 1500.
            this.Left = SystemParameters.WorkArea.Width - this.Width - 20;

            // Must follow InitializeComponent, which creates canvasContainer.
            m_layoutManager = new LayoutManager(this.canvasContainer);

            // Only a view model present at construction gets the manager; otherwise none is
            // assigned.
            var viewModel = this.DataContext as VideoPanelViewModel;
            if (viewModel != null)
                viewModel.LayoutManager = this.LayoutManager;

        }
        #endregion //CONSTRUCTOR

        #region PROPERTIES

        public LayoutManager LayoutManager
        {
            get { return m_layoutManager; }
        }

        #endregion //PROPERTIES
    }
}
