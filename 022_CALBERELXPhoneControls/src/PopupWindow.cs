using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;

namespace CALBEREL.XPhone.Controls
{
  #region Class

  /// <summary>
  /// The class PopupWindow represents a popup window which displays an arrow indicator which points to the window's placement target control.
  /// </summary>
  [Category("CALBEREL Additional")]
  [Description("The class PopupWindow represents a popup window which displays an arrow indicator which points to the window's placement target control.")]
  public class PopupWindow : Window
  {
    #region Fields

    public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register("PlacementTarget", typeof(FrameworkElement), typeof(PopupWindow), new PropertyMetadata(null));
    public static readonly DependencyPropertyKey TopIndicatorVisibilityPropertyKey = DependencyProperty.RegisterReadOnly("TopIndicatorVisibility", typeof(Visibility), typeof(PopupWindow), new PropertyMetadata(Visibility.Visible));
    public static readonly DependencyProperty TopIndicatorVisibilityProperty = TopIndicatorVisibilityPropertyKey.DependencyProperty;
    public static readonly DependencyPropertyKey BottomIndicatorVisibilityPropertyKey = DependencyProperty.RegisterReadOnly("BottomIndicatorVisibility", typeof(Visibility), typeof(PopupWindow), new PropertyMetadata(Visibility.Collapsed));
    public static readonly DependencyProperty BottomIndicatorVisibilityProperty = BottomIndicatorVisibilityPropertyKey.DependencyProperty;

    private Point? m_placementPoint;
    private double? m_placementWidth;
    private double? m_placementHeight;

    #endregion // Fields

    #region Constructors

    public PopupWindow()
    {
      WindowStartupLocation = WindowStartupLocation.Manual;
    }
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the windows's placement target.
    /// </summary>
    [Category("CALBEREL Additional")]
    [Description("Gets or sets the windows's placement target.")]
    public FrameworkElement PlacementTarget
    {
      get => (FrameworkElement)GetValue(PlacementTargetProperty);
      set => SetValue(PlacementTargetProperty, value);
    }
    
    /// <summary>
    /// Gets or sets the windows's top indicator visibility.
    /// </summary>
    [Category("CALBEREL Additional")]
    [Description("Gets or sets the windows's top indicator visibility.")]
    public Visibility TopIndicatorVisibility
    {
      get => (Visibility)GetValue(TopIndicatorVisibilityProperty);
      private set => SetValue(TopIndicatorVisibilityPropertyKey, value);
    }

    /// <summary>
    /// Gets or sets the windows's bottom indicator visibility.
    /// </summary>
    [Category("CALBEREL Additional")]
    [Description("Gets or sets the windows's bottom indicator visibility.")]
    public Visibility BottomIndicatorVisibility
    {
      get => (Visibility)GetValue(BottomIndicatorVisibilityProperty);
      private set => SetValue(BottomIndicatorVisibilityPropertyKey, value);
    }

    #endregion // Properties

    #region Methods

    /// <summary>
    /// The window handle exists only from here on, and MoveWindow needs it.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs a_e)
    {
      base.OnSourceInitialized(a_e);
      SetPosition();
    }


    /// <summary>
    /// Closing is deferred to ContextIdle so the deactivation that is in progress finishes before
    /// the window goes away.
    /// </summary>
    protected override void OnDeactivated(EventArgs a_args)
    {
      // This is meant to be a popup; if the window is deactivated, close it.
      // Defer closing the window until the dispatcher is idle.
      Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, (ThreadStart)Close);
      base.OnDeactivated(a_args);
    }

    /// <summary>
    /// Releases the target and owner references and drops any placement override.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      PlacementTarget = null;
      Owner = null;
      m_placementPoint = null;
      m_placementWidth = null;
      m_placementHeight = null;
      base.OnClosed(e);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs a_args)
    {
      if (a_args.Key is Key.Escape)
      {
        Close();
      }

      base.OnPreviewKeyDown(a_args);
    }

    /// <summary>
    /// Repositions whenever the size changes, because the left edge and the above-placement are
    /// computed from ActualWidth and ActualHeight.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo a_sizeInfo)
    {
      //update size and position
      base.OnRenderSizeChanged(a_sizeInfo);
      SetPosition();
    }


    /// <summary>
    /// Overrides the PopupWindow placement target position
    /// </summary>
    /// <param name="a_point">a point which overrides the top and left coordinates of the PopupWindow placement target</param>
    /// <param name="a_width">the width of the placement target which is used as base for calculating the horizontal position</param>
    /// <param name="a_height">the height of the placement target which is used as base for calculating the vertical position</param>
    protected void SetPlacementPoint(Point a_point, double a_width, double a_height)
    {
      m_placementPoint = a_point;
      m_placementWidth = a_width;
      m_placementHeight = a_height;
    }
    #endregion // Methods

    #region Actions

    private void SetPosition()
    {
      try
      {
        if (PlacementTarget is null)
        {
          return;
        }

        // A null presentation source means the target is not in a shown visual tree, so its screen
        // point cannot be computed.
        var windowParent = PresentationSource.FromVisual(PlacementTarget);

        if (windowParent is null)
        {
          //button not on visual tree.
          MoveWindowToOwner();
        }
        else
        {
          MoveWindowToButtonPosition();
        }

        AdjustPositionAndIndicator();
      }
      catch (Exception e)
      {
        Log.Control.ERROR(e);
      }
    }
    private void MoveWindowToButtonPosition()
    {
      var parentWindow = PlacementTarget.FindVisualAncestor<Window>();

      if (parentWindow is null)
      {
        return;
      }

      var data = VisualTreeHelper.GetDpi(parentWindow);

      var parentPoint = m_placementPoint ?? PlacementTarget.PointToScreen(new Point());

      var paddingMargin = this.FindVisualChild<Grid>()?.Margin ?? new Thickness();

      // Right-aligns the popup with the target in device pixels. Example at scale 1.5: target at X
      // 1000 and 100 wide, popup 200 wide, no margin gives 1000 - 300 + 150 = 850.
      var left = (parentPoint.X - (ActualWidth * data.DpiScaleX))
          + (m_placementWidth ?? (PlacementTarget.ActualWidth * data.DpiScaleX))
          + (paddingMargin.Left * data.DpiScaleX)
          + (paddingMargin.Right * data.DpiScaleX);
      // Places the popup below the target, raised by the top margin so the arrow meets the target
      // edge.
      var top = parentPoint.Y
          + (m_placementHeight ?? (PlacementTarget.ActualHeight * data.DpiScaleY))
          - (paddingMargin.Top * data.DpiScaleY);

      var width = (int)(DesiredSize.Width * data.DpiScaleX);
      var height = (int)(DesiredSize.Height * data.DpiScaleY);

      NativeMethods.MoveWindow(new WindowInteropHelper(this).Handle, (int)left, (int)top, width,
          height, false);
    }

    /// <summary>
    /// Falls back to centring over the target's window; this takes effect only if the window has
    /// not been shown yet.
    /// </summary>
    private void MoveWindowToOwner()
    {
      var parentWindow = PlacementTarget.FindVisualAncestor<Window>();
      if (parentWindow is not null)
      {
        Owner = parentWindow;
      }
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    private void AdjustPositionAndIndicator()
    {
      var parentWindow = PlacementTarget.FindVisualAncestor<Window>() ?? Owner;

      //dpi information to transform the point values (in device independent pixels) to
      //device pixel values to match the screen coordinates
      var ptDpi = VisualTreeHelper.GetDpi(parentWindow);

      // The position before fitting to the screen is kept to detect whether the fit moved the
      // window.
      var startTop = Top;
      var startLeft = Left;

      WindowExtensions.RepositionToFitInScreen(this);

      var parentPoint = m_placementPoint ?? PlacementTarget.PointToScreen(new Point());

      //
      //test for new window top value because of placement problems to the top should be
      //added a check for left value because testing for a change of this value in rtl scenarios
      //is always true.
      //
      if (Math.Abs(Top - startTop) > 5)
      {
        var left = Left * ptDpi.DpiScaleX;
        var top = (parentPoint.Y - (ActualHeight * ptDpi.DpiScaleY));
        int width = (int)(DesiredSize.Width * ptDpi.DpiScaleX);
        int height = (int)(DesiredSize.Height * ptDpi.DpiScaleY);

        NativeMethods.MoveWindow(new WindowInteropHelper(this).Handle, (int)left, (int)top, width, height, false);
      }

      // A horizontal shift means the arrow would no longer point at the target, so both arrows are
      // hidden.
      if (Math.Abs(Left - startLeft) > 5)
      {
        TopIndicatorVisibility = Visibility.Collapsed;
        BottomIndicatorVisibility = Visibility.Collapsed;
      }
      else
      {
        // A popup above the target shows the bottom arrow, one below it shows the top arrow.
        if (Top * ptDpi.DpiScaleY <= parentPoint.Y)
        {
          TopIndicatorVisibility = Visibility.Collapsed;
          BottomIndicatorVisibility = Visibility.Visible;
        }
        else
        {
          TopIndicatorVisibility = Visibility.Visible;
          BottomIndicatorVisibility = Visibility.Collapsed;
        }
      }
    }
    #endregion // Actions
  }
  #endregion // Class
}
