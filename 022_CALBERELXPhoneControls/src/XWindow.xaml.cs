/*
 * XWindow is a borderless WPF window base that replaces the system maximize with its own. On
 * maximize, it pins the window's size limits to the monitor's working area and stores the old
 * bounds in a WindowRestorationInfo snapshot, which a later restore takes back and clears. A Win32
 * message hook feeds the DPI-scaled minimum size into WM_GETMINMAXINFO. Class-wide routed commands
 * drive close, minimize and maximize for every instance. Static state covers a global
 * accessibility flag with change notification and a process-wide reset of the menu drop alignment.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using Application = System.Windows.Application;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The class <c>XWindow</c> represents an extended window. 
    /// </summary>
    [Category( "CALBEREL Additional" )]
    [Description( "The class XWindow represents an extended window." )]
    public class XWindow : Window
    {
        #region private fields

        /// <summary>
        /// Set once the native window exists, and cleared on close after the WindowProc hook is
        /// removed; stays null if the window has no HwndSource.
        /// </summary>
        private HwndSource m_hwndSource;
        /// <summary>
        /// Counts nested Close calls; only the outermost call (value 1) reaches base.Close, and it
        /// is reset to 0 afterwards.
        /// </summary>
        private int m_closeCallCounter;
        /// <summary>
        /// Private static field of SystemParameters found by reflection; null if the field does not
        /// exist, in which case the alignment is never reset.
        /// </summary>
        private static readonly FieldInfo s_menuDropAlignmentField;
        /// <summary>
        /// Own maximized flag, independent of WindowState, which stays Normal while the window
        /// fills the working area.
        /// </summary>
        private bool m_isMaximized;
        /// <summary>
        /// Non-null only between a maximize (or SaveRestoreBounds) and the next
        /// SetNormalWindowState, which consumes it.
        /// </summary>
        private WindowRestorationInfo m_windowRestorationInfo;

        /// <summary>
        /// CaptionHeight 0 gives no system drag area, so moving is done in OnMouseDown; the resize
        /// border exists only on the right and bottom edges, 5 units wide.
        /// </summary>
        private readonly WindowChrome m_windowChrome = new WindowChrome()
        {
            CaptionHeight = 0,
            ResizeBorderThickness = new Thickness( 0, 0, 5, 5 ),
            GlassFrameThickness = new Thickness( 2 ),
            UseAeroCaptionButtons = false
        };

        #endregion

        #region event StaticPropertyChanged

        /// <summary>
        /// WPF data binding listens for a static event named StaticPropertyChanged to refresh
        /// bindings to static properties such as IsEnhancedAccessibilityGlobal.
        /// </summary>
        public static event System.EventHandler<System.ComponentModel.PropertyChangedEventArgs>
            StaticPropertyChanged;

        private static void RaiseStaticPropertyChanged(string propertyName)
        {
            // The sender is null because the change belongs to the class, not to an instance.
            StaticPropertyChanged?.Invoke( null, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
        }

        #endregion

        #region public nonstatic properties

        public static readonly DependencyProperty FocusColorProperty;
        public static readonly DependencyProperty IsToastAnimationRunningProperty;
        public static readonly DependencyProperty IsEnhancedAccessibilityProperty;

        [Description( "Gets or sets the color of the focus border" )]
        [Category( "CALBEREL Additional" )]
        public Brush FocusColor
        {
            get => (Brush)GetValue( FocusColorProperty );
            set => SetValue( FocusColorProperty, value );
        }

        [Category( "CALBEREL Additional" )]
        [Description( "Specifies whether the window can be moved" )]
        public bool CanMove { get; set; }

        /// <summary>
        /// Specifies whether toast animation is currently running.
        /// </summary>
        [Description("Specifies whether toast animation is currently running.")]
        public bool IsToastAnimationRunning
        {
            get => (bool)GetValue( IsToastAnimationRunningProperty );
            set => SetValue( IsToastAnimationRunningProperty, value );
        }

        /// <summary>
        /// Specifies whether enhanced accessibility mode is active.
        /// </summary>
        [Description("Specifies whether enhanced accessibility mode is active.")]
        public bool IsEnhancedAccessibility
        {
            get => (bool)GetValue( IsEnhancedAccessibilityProperty );
            set => SetValue( IsEnhancedAccessibilityProperty, value );
        }

        #endregion

        #region public static properties

        private static bool s_isEnhancedAccessibilityGlobal;

        /// <summary>
        /// Specifies whether enhanced accessibility mode is active.
        /// </summary>
        public static bool IsEnhancedAccessibilityGlobal
        {
            get => s_isEnhancedAccessibilityGlobal;
            set
            {
                // The event is raised only on a real change, so setting the same value twice
                // notifies once.
                if( s_isEnhancedAccessibilityGlobal != value )
                {
                    s_isEnhancedAccessibilityGlobal = value;
                    RaiseStaticPropertyChanged( "IsEnhancedAccessibilityGlobal" );
                }
            }
        }
        #endregion

        #region public commands

        /// <summary>
        /// Registered once in the static constructor and bound per class, so any XWindow handles
        /// them without its own CommandBinding.
        /// </summary>
        public static readonly RoutedCommand CloseCommand;
        public static readonly RoutedCommand MinimizeCommand;
        public static readonly RoutedCommand MaximizeCommand;

        #endregion


        #region static constructor

        static XWindow()
        {
            FocusColorProperty = DependencyProperty.Register( "FocusColor", typeof( Brush ), typeof( XWindow ), new PropertyMetadata() );
            IsToastAnimationRunningProperty = DependencyProperty.Register( "IsToastAnimationRunning", typeof( bool ), typeof( XWindow ), new PropertyMetadata( false ) );
            IsEnhancedAccessibilityProperty = DependencyProperty.Register( "IsEnhancedAccessibility", typeof( bool ), typeof( XWindow ), new PropertyMetadata( false ) );

            CloseCommand = new RoutedCommand( "CloseCommand", typeof( XWindow ) );
            MinimizeCommand = new RoutedCommand( "MinimizeCommand", typeof( XWindow ) );
            MaximizeCommand = new RoutedCommand( "MaximizeCommand", typeof( XWindow ) );

            // Makes XWindow use its own default style instead of the one for Window.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( XWindow ), new FrameworkPropertyMetadata( typeof( XWindow ) ) );

            // Class bindings pass the XWindow as sender, which is why the handlers cast a_sender.
            CommandManager.RegisterClassCommandBinding( typeof( XWindow ), new CommandBinding( CloseCommand, OnCloseCommand ) );
            CommandManager.RegisterClassCommandBinding( typeof( XWindow ), new CommandBinding( MinimizeCommand, OnMinimizeCommand ) );
            CommandManager.RegisterClassCommandBinding( typeof( XWindow ), new CommandBinding( MaximizeCommand, OnMaximizeCommand ) );

            // PARKED SYSPARAMS: MenuDropAlignment 'true' causes the drop down docking of the phone-button popups to be
            // changed and we will not be able to see the frame behind the popup when its lightweightstylemode is aktiv.
            s_menuDropAlignmentField = typeof(SystemParameters).GetField( "_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static );
            // Applied once when the type loads and again on every SystemParameters change, because
            // the system can restore the value.
            EnsureStandardPopupAlignment();
            SystemParameters.StaticPropertyChanged += OnSystemParametersStaticPropertyChanged;
        }

        #endregion

        #region constructor

        public XWindow()
        {
            Loaded += XWindow_Loaded;
            StateChanged += XWindow_StateChanged;
        }

        #endregion

        #region initializer

        /// <summary>
        /// Runs before the native window exists, so AllowsTransparency may still be changed here.
        /// </summary>
        protected override void OnInitialized( EventArgs a_e )
        {
            // is toast?
            if( this is Interfaces.IToastView )
            {
                // Toast windows start with the animation flag set; other code is expected to clear
                // it.
                IsToastAnimationRunning = true;
            }

            // Subscribed here rather than in the constructor; XWindow_Closed removes these and the
            // constructor's handlers.
            SourceInitialized += HandleSourceInitialized;
            Closed += XWindow_Closed;

            if( RenderEnvironment.IsReducedRendering && AllowsTransparency )
            {
                // Keep WPF's normal caption/chrome layout in reduced rendering and only
                // drop the transparency-backed visual pipeline that makes redraw expensive.
                AllowsTransparency = false;
                // Visual stripping waits for Loaded because the templated visual tree does not
                // exist yet.
                Loaded += OnLoadedStripTransparencyVisuals;
            }

            // Also true after the reduced-rendering branch above, so those windows get the chrome
            // too.
            if( !AllowsTransparency )
            {
                // Glass is turned off for opaque windows; the shared m_windowChrome instance is
                // changed before it is attached.
                m_windowChrome.GlassFrameThickness = new Thickness( 0 );
                WindowChrome.SetWindowChrome( this, m_windowChrome );
            }

            base.OnInitialized( a_e );
        }

        /// <summary>
        /// Undoes every subscription and the message hook, so a closed window holds no native
        /// callback into this instance.
        /// </summary>
        private void XWindow_Closed( object sender, EventArgs e )
        {
            Loaded -= XWindow_Loaded;
            StateChanged -= XWindow_StateChanged;

            SourceInitialized -= HandleSourceInitialized;
            Closed -= XWindow_Closed;
            
            if( m_hwndSource != null )
            {
                m_hwndSource.RemoveHook( WindowProc );
                m_hwndSource = null;
            }

            m_windowRestorationInfo = null;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// base.OnMouseDown is not called. Dragging uses the own m_isMaximized flag, so a window
        /// filling the working area cannot be dragged out of place.
        /// </summary>
        protected override void OnMouseDown( MouseButtonEventArgs a_args )
        {
            // only if can move
            if( CanMove && 
                // only left mouse button
                a_args.LeftButton == MouseButtonState.Pressed &&
                // only if not maximized
                !m_isMaximized )
            {
                DragMove();
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Closes this window.
        /// </summary>
        public new void Close()
        {
            // Re-entrant calls made while base.Close runs, including those from close handlers,
            // return early. Because the method is declared new, a call made
            // through a Window reference goes straight to Window.Close.
            m_closeCallCounter++;

            // A nested call, for example from a Closing handler calling Close again, sees 2 and
            // returns without closing twice.
            if( m_closeCallCounter > 1 )
            {
                return;
            }

            base.Close();

            m_closeCallCounter = 0;
        }

        /// <summary>
        /// Restores the previous pos/targer size of this window.
        /// </summary>
        public void RestoreWindowSizeAndLocation()
        {
            // Unlike RestoreWindowState, this checks the flag first, so a snapshot taken by
            // SaveRestoreBounds alone is not applied here.
            if( m_isMaximized )
            {
                SetNormalWindowState();
            }
        }

        // Used around full screen (meeting window): leave and re-enter the own maximized state,
        // keep the normal bounds while the system maximizes the window.
        public bool Maximized => m_isMaximized;

        public void SetMaximized() => SetMaximizeWindowState();

        public void RestoreWindowState() => SetNormalWindowState();

        /// <summary>
        /// Takes a snapshot without setting m_isMaximized; the next RestoreWindowState or
        /// RestoreWindowBounds applies it, because SetNormalWindowState checks only for a snapshot.
        /// </summary>
        public void SaveRestoreBounds() => m_windowRestorationInfo = new WindowRestorationInfo( Left, Top, MinWidth, MinHeight, ActualWidth, ActualHeight );

        public void RestoreWindowBounds() => SetNormalWindowState();

        public void CenterOwner( Window a_owner )
        {
            // An owner that is already set is kept; a_owner is used only when Owner is null.
            Owner ??= a_owner;
            CenterToOwner();
        }
        #endregion

        /// <summary>
        /// Every message, handled or not, is finally passed to NativeMethods.WindowProc, and its
        /// result is returned.
        /// </summary>
        protected virtual IntPtr WindowProc( IntPtr a_hwnd, int a_msg, IntPtr a_wParam, IntPtr a_lParam, ref bool a_handled )
        {
            // Check for the WM_GETMINMAXINFO message
            if( !a_handled && a_msg == (int)UIFWindowMsgCodes.WM_GETMINMAXINFO )
            {
                // a_handled is set only after writing the minimum size, so a message already
                // handled by an earlier hook is left alone.
                SetMinMaxInfo( a_lParam );
                a_handled = true;
            }

            return NativeMethods.WindowProc( a_hwnd, a_msg, a_wParam, a_lParam, ref a_handled );
        }

        private void SetMinMaxInfo( IntPtr a_lParam )
        {
            // MinWidth and MinHeight are device-independent, but the native structure needs device
            // pixels: MinWidth 400 at DpiScaleX 1.5 becomes 600, and the cast truncates fractions.
            var dpi = VisualTreeHelper.GetDpi( this );
            var mmi = (NativeMethods.MinMaxInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(
                                                a_lParam, typeof( NativeMethods.MinMaxInfo ) );

            mmi.MinTrackSize.X = (int)( MinWidth * dpi.DpiScaleX );
            mmi.MinTrackSize.Y = (int)( MinHeight * dpi.DpiScaleY );

            // The changed structure is written back into the caller's memory, which is how Windows
            // reads the new minimum track size.
            System.Runtime.InteropServices.Marshal.StructureToPtr( mmi, a_lParam, true );
        }

        void HandleSourceInitialized( object a_sender, EventArgs a_args )
        {
            m_hwndSource = PresentationSource.FromVisual( this ) as HwndSource;
            if (m_hwndSource == null)
            {
                return;
            }

            // Don't resize or move the window when double-clicked
            int style = NativeMethods.GetWindowLong( m_hwndSource.Handle, (int) UIFGetWindowConstants.GWL_STYLE );
            // The existing style bits are read first and only one bit is cleared, so all other
            // style flags survive.
            NativeMethods.SetWindowLong( m_hwndSource.Handle, (int)UIFGetWindowConstants.GWL_STYLE, style & ~0x00010000);

            HwndSource src = HwndSource.FromHwnd( m_hwndSource.Handle );
            // Adding the hook here, before the window is shown, lets WindowProc see the first
            // WM_GETMINMAXINFO messages.
            src?.AddHook( WindowProc );
        }

        private void XWindow_Loaded( object a_sender, RoutedEventArgs a_e )
        {
            // WPF's own owner centering is supplemented with CenterToOwner, which clamps the
            // result to the visible area.
            if( WindowStartupLocation == WindowStartupLocation.CenterOwner )
            {
                CenterToOwner();
            }
        }

        /// <summary>
        /// Clear Keyboard focus when window is minimized, so that other windows get focus. 
        /// Otherwise dragging a call to another buddy will not work.
        /// </summary>
        private void XWindow_StateChanged( object a_sender, EventArgs a_e )
        {
            if( WindowState == WindowState.Minimized )
            {
                Keyboard.ClearFocus();
            }
        }

        private void CenterToOwner()
        {
            if( Owner == null )
            {
                return;
            }

            // Example: owner Left 100, Width 800, window Width 400 gives 100 + (800 - 400) / 2 =
            // 300. Width and Height, not their Actual values, are used.
            var l_ownerLeft = Owner.Left + ( Owner.Width - Width ) / 2;
            var l_ownerTop = Owner.Top + ( Owner.Height - Height ) / 2;

            if( l_ownerLeft < 0 )
            {
                l_ownerLeft = 0;
            }

            if( l_ownerTop < 0 )
            {
                l_ownerTop = 0;
            }

            // change window position in visible position
            if( l_ownerTop < Owner.Top )
            {
                l_ownerTop = Owner.Top + 50;
            }

            Left = l_ownerLeft;
            Top = l_ownerTop;
        }

        private static void OnCloseCommand( object a_sender, ExecutedRoutedEventArgs a_e )
        {
            if( !( a_sender is XWindow l_window ) )
            {
                return;
            }

            l_window.Close();
        }

        private static void OnMinimizeCommand( object a_sender, ExecutedRoutedEventArgs a_args )
        {
            if( a_sender is XWindow l_window )
            {
                l_window.WindowState = WindowState.Minimized;
            }
        }

        private static void OnMaximizeCommand( object a_sender, ExecutedRoutedEventArgs a_args )
        {
            if( !( a_sender is XWindow l_window ) )
            {
                return;
            }

            // Only an explicit false parameter can block the toggle; true, null or a non-bool
            // parameter always switches.
            if( a_args.Parameter is bool l_isMaximizeOverrideAllowed && l_isMaximizeOverrideAllowed == false )
            {
                // we apply the setting for the found parent caption
                var l_xwindowCaption = l_window.FindVisualChild<WindowCaption>();

                if( l_xwindowCaption != null )
                {
                    // With a caption found, a null or false Tag blocks the toggle; a Tag of true
                    // or a non-bool value lets it through. With no caption, it always toggles.
                    if( l_xwindowCaption.Tag == null || ( l_xwindowCaption.Tag is bool l_isMaximizeOverrideAllowed2 && !l_isMaximizeOverrideAllowed2 ) )
                    {
                        return;
                    }
                }

            }

            l_window.SwitchWindowState();
        }

        private void SwitchWindowState()
        {
            try
            {
                // BeginInit/EndInit group the many size and position assignments below. An
                // exception from either branch is caught and ignored, so the command handler does
                // not throw.
                BeginInit();

                if( m_isMaximized )
                {
                    SetNormalWindowState();
                }
                else
                {
                    SetMaximizeWindowState();
                }

                EndInit();
            }
            catch( Exception )
            {
            }
        }

        private void SetMaximizeWindowState()
        {
            if( m_isMaximized )
            {
                return;
            }

            m_isMaximized = true;

            // The snapshot is taken before any bounds change. ActualWidth and ActualHeight are
            // stored as Width and Height, so a restore gives fixed sizes even if the window was
            // sized automatically.
            var l_newInfo = new WindowRestorationInfo(
                Left,
                Top,
                MinWidth,
                MinHeight,
                ActualWidth,
                ActualHeight
            );

            var l_monitor = Monitor.GetMonitorFromWindow( this );

            Left = l_monitor.WorkingAreaScaled.X;
            Top = l_monitor.WorkingAreaScaled.Y;
            // Setting Min and Max to the same working-area size forces the window to exactly that
            // size and blocks resizing while maximized.
            MinWidth = l_monitor.WorkingAreaScaled.Width;
            MinHeight = l_monitor.WorkingAreaScaled.Height;
            MaxWidth = l_monitor.WorkingAreaScaled.Width;
            MaxHeight = l_monitor.WorkingAreaScaled.Height;
            m_windowRestorationInfo = l_newInfo;
        }

        private void SetNormalWindowState()
        {
            // Without a snapshot, nothing changes, and m_isMaximized keeps its value.
            if( m_windowRestorationInfo == null )
            {
                return;
            }

            WindowRestorationInfo l_oldInfo = m_windowRestorationInfo;
            // The snapshot is cleared before it is applied, so each snapshot is used at most once.
            m_windowRestorationInfo = null;

            // The minimums are lowered before Width and Height are set; otherwise the working-area
            // minimum from maximizing would clamp the smaller restored size.
            MinWidth = l_oldInfo.MinWidth;
            MinHeight = l_oldInfo.MinHeight;

            Width = l_oldInfo.Width;
            Height = l_oldInfo.Height;

            // Maximums are removed completely rather than restored, because maximizing overwrote
            // them without saving them.
            MaxWidth = Double.PositiveInfinity;
            MaxHeight = Double.PositiveInfinity;

            Left = l_oldInfo.Left;
            Top = l_oldInfo.Top;

            m_isMaximized = false;
        }

        private void OnLoadedStripTransparencyVisuals(object a_sender, RoutedEventArgs a_e)
        {
            // Unsubscribes itself so the stripping runs only on the first Loaded.
            Loaded -= OnLoadedStripTransparencyVisuals;

            // Nothing happens unless the template's single root visual is a Grid.
            if (VisualTreeHelper.GetChild(this, 0) is Grid l_rootGrid)
            {
                // Remove extra margin so layout remains unchanged
                l_rootGrid.Margin = new Thickness(0);

                // Simplify corners (square borders)
                foreach (var l_child in LogicalTreeHelper.GetChildren(l_rootGrid))
                {
                    // Only direct logical children of the root grid get square corners; deeper
                    // borders keep their radius.
                    if (l_child is System.Windows.Controls.Border l_border)
                    {
                        l_border.CornerRadius = new CornerRadius(0);
                    }
                }

                StripExpensiveEffects(l_rootGrid);
            }
        }

        /// <summary>
        /// Walks the whole visual tree depth-first. It removes drop-shadow and blur effects and
        /// every opacity mask, and leaves other effect types in place.
        /// </summary>
        private static void StripExpensiveEffects(DependencyObject a_parent)
        {
            if (a_parent is UIElement l_element)
            {
                if (l_element.Effect is DropShadowEffect || l_element.Effect is BlurEffect)
                {
                    l_element.Effect = null;
                }

                l_element.OpacityMask = null;
            }

            int l_childrenCount = VisualTreeHelper.GetChildrenCount(a_parent);

            for (int l_i = 0; l_i < l_childrenCount; l_i++)
            {
                StripExpensiveEffects(VisualTreeHelper.GetChild(a_parent, l_i));
            }
        }

        private static void OnSystemParametersStaticPropertyChanged( object a_sender, System.ComponentModel.PropertyChangedEventArgs a_args )
        {
            EnsureStandardPopupAlignment();
        }

        private static void EnsureStandardPopupAlignment()
        {
            // PARKED SYSPARAMS: MenuDropAlignment 'true' causes the drop down docking of the phone-button popups to be
            //       changed and we will not be able to see the frame behind the popup when its lightweightstylemode is
            //       aktiv. we reset it to False.
            if( SystemParameters.MenuDropAlignment && s_menuDropAlignmentField != null )
            {
                // Writes the private backing field, because the public MenuDropAlignment property
                // has no setter; the check above avoids the write when the value is already false.
                s_menuDropAlignmentField.SetValue( null, false );
            }
        }

        #region nonpublic classes

        /// <summary>
        /// Immutable snapshot of the normal bounds and minimum sizes, used to undo
        /// SetMaximizeWindowState.
        /// </summary>
        private class WindowRestorationInfo
        {
            public double Left { get; }
            public double Top { get; }
            public double MinWidth { get; }
            public double MinHeight { get; }
            public double Width { get; }
            public double Height { get; }

            public WindowRestorationInfo( double a_left, double a_top, double a_minWidth, double a_minHeight, double a_width, double a_height )
            {
                Left = a_left;
                Top = a_top;
                MinWidth = a_minWidth;
                MinHeight = a_minHeight;
                Width = a_width;
                Height = a_height;
            }
        }

        #endregion
    }
}
