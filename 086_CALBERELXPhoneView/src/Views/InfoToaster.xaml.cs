/*
 * Code-behind for an informational toast window that serves toast handling through IToastView. It
 * exposes the window itself, MainBorder as the element to animate, a settable left-position
 * animation flag and the time it was constructed.
 */
using System;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for InfoToaster.xaml
    /// </summary>
    public partial class InfoToaster : XWindow, IToastView
    {
        #region Constructors

        public InfoToaster()
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            CreationTimeStamp = DateTime.Now;
        }
        #endregion

        public System.Windows.Window Window => this;
        public bool AnimateLeftPosition { get; set; }

        public DateTime CreationTimeStamp { get; }

        public System.Windows.Controls.Border AnimationBorder => MainBorder;
    }
}
