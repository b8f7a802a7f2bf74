#region Using Directives

using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using CALBEREL.XPhone.ViewModel.ViewModels;

#endregion

namespace CALBEREL.XPhone.View.Views;

/// <summary>
///     Interaction logic for CtrlCallCenterExclusionsOverview.xaml
/// </summary>
public partial class CtrlCallCenterExclusionsOverview : UserControl
{
    public CtrlCallCenterExclusionsOverview()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// Subscribed on load and removed on unload, so repeated loads do not stack handlers.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Register keyboard handler for tile navigation
        PreviewKeyDown += OnPreviewKeyDown;

        // Listen for DataContext changes
        DataContextChanged += OnDataContextChanged;

        // Initial visibility check and focus
        UpdateTileVisibility();

        // Set initial focus
        if (BusinessHoursGrid.Visibility == Visibility.Visible && BusinessHoursTile != null)
        {
            BusinessHoursTile.Focus();
        }
        else if (ExclusionsGrid.Visibility == Visibility.Visible && ExclusionsTile != null)
        {
            ExclusionsTile.Focus();
        }
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        PreviewKeyDown -= OnPreviewKeyDown;
        DataContextChanged -= OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateTileVisibility();
    }

    /// <summary>
    /// Updates the visibility of both tiles based on whether they have content to display
    /// </summary>
    private void UpdateTileVisibility()
    {
        // Get queue from ViewModel
        CallCenterQueueDetailsViewModel viewModel = DataContext as CallCenterQueueDetailsViewModel;
        var queue = viewModel?.Queue;

        // A null anywhere along the queue chain, including a missing DataContext, hides both
        // tiles.
        if (queue?.CallCenterInfo?.Queue?.ScheduledWeek == null)
        {
            // No queue data - hide both tiles
            SetTileVisibility(BusinessHoursGrid, BusinessHoursTile, false);
            SetTileVisibility(ExclusionsGrid, ExclusionsTile, false);
            return;
        }

        // Check Business Hours - must have at least one entry to display
        var scheduledWeek = queue.CallCenterInfo.Queue.ScheduledWeek;
        // Hours are converted to the local time zone before formatting. A null or empty list
        // counts as no content.
        var businessHoursStrings = scheduledWeek.ConvertToTimeZoneInfo(System.TimeZoneInfo.Local).GetRegularBusinessHoursString();
        bool hasBusinessHours = businessHoursStrings != null && businessHoursStrings.Count > 0;
        SetTileVisibility(BusinessHoursGrid, BusinessHoursTile, hasBusinessHours);

        // Check Exclusions - must have at least one entry to display
        var exclusionsStrings = scheduledWeek.ConvertToTimeZoneInfo(System.TimeZoneInfo.Local).GetExclusionsString();
        bool hasExclusions = exclusionsStrings != null && exclusionsStrings.Count > 0;
        SetTileVisibility(ExclusionsGrid, ExclusionsTile, hasExclusions);
    }

    /// <summary>
    /// Sets visibility and focusability of a tile grid and its associated tile
    /// </summary>
    private void SetTileVisibility(Grid grid, UIElement tile, bool isVisible)
    {
        // Hide/show the grid
        if (grid != null)
        {
            grid.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        // Disable focus for hidden tiles to prevent keyboard navigation
        if (tile != null)
        {
            // Hidden tiles are made unfocusable and disabled so Tab and the arrow keys cannot land
            // on a collapsed element.
            tile.Focusable = isVisible;
            tile.IsEnabled = isVisible;
        }
    }

    /// <summary>
    /// Handle keyboard navigation for tiles with fixed focus order
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Handle Up/Down arrow keys - control rotation between tiles
        switch (e.Key)
        {
            case Key.Up:
                // Up moves only from exclusions to business hours. Focus on business hours is left
                // as is, and the key falls through.
                if (ExclusionsTile != null && ExclusionsTile.IsFocused && BusinessHoursTile != null)
                {
                    BusinessHoursTile.Focus();
                    e.Handled = true;
                }
                break;

            case Key.Down:
                // Down moves only from business hours to exclusions, and only when the exclusions
                // tile is visible.
                if (BusinessHoursTile != null && BusinessHoursTile.IsFocused && 
                    ExclusionsTile != null && ExclusionsTile.Visibility == Visibility.Visible)
                {
                    ExclusionsTile.Focus();
                    e.Handled = true;
                }
                break;
        }
    }

    #region Accessibility

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CtrlCallCenterExclusionsOverviewAutomationPeer(this);
    }

    #endregion
}

/// <summary>
///     Automation Peer for CtrlCallCenterExclusionsOverview
/// </summary>
public class CtrlCallCenterExclusionsOverviewAutomationPeer : UserControlAutomationPeer
{
    public CtrlCallCenterExclusionsOverviewAutomationPeer(CtrlCallCenterExclusionsOverview owner)
        : base(owner)
    {
    }

    protected override string GetClassNameCore()
    {
        return "CtrlCallCenterExclusionsOverview";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Group;
    }

    /// <summary>
    /// Uses an explicitly set AutomationProperties.Name when there is one, and otherwise the
    /// default localized overview name.
    /// </summary>
    protected override string GetNameCore()
    {
        var control = Owner as CtrlCallCenterExclusionsOverview;
        if (control == null)
        {
            return CALBEREL.XPhone.Properties.Resource.ScreenReader_CallCenterExclusionsOverview;
        }

        String name = System.Windows.Automation.AutomationProperties.GetName(control);
        if (String.IsNullOrEmpty(name))
        {
            return CALBEREL.XPhone.Properties.Resource.ScreenReader_CallCenterExclusionsOverview;
        }
        return name;
    }
}
