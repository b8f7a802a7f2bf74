/*
 * Shows a call center queue overview whose key-figure tiles can be moved between with the arrow
 * keys, and supplies screen reader text for it. On load, a 2 by 4 array maps each tile to grid
 * cells, with the strategy and reachability tiles each filling two cells of the top row. The
 * preview key handler finds the focused tile's cell in that array and moves focus to a
 * neighbouring cell. Until the first load the array is null, and navigation does nothing.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.View.Views;

/// <summary>
/// Interaction logic for CtrlCallCenterQueueOverview.xaml
/// </summary>
public partial class CtrlCallCenterQueueOverview
{
    #region ---- Variables and Properties ------------------------------------------------------------------------
    
    /// <summary>
    /// Rows and columns of tiles. A tile spanning two cells appears twice, and lookups report its
    /// left cell.
    /// </summary>
    private MccKpiTile[,] _tileGrid;
    
    #endregion
    #region ---- Construction ------------------------------------------------------------------------------------

    public CtrlCallCenterQueueOverview()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    #endregion
    #region ---- Event Handlers ----------------------------------------------------------------------------------

    private void OnLoaded( object a_sender, RoutedEventArgs a_e )
    {
        AccessibilityHelper.ApplyEnhancedFocusVisualStyle(this);
        
        PreviewKeyDown += OnPreviewKeyDown;
        
        _tileGrid = new MccKpiTile[,]
                    {
                        { StrategyTile, StrategyTile, ReachabilityTodayTile, ReachabilityTodayTile },
                        { AvailableAgentsTile, AgentsInCallTile, LongestWaitingCallTile, WaitingCallsTile }
                    };
    }
    
    private void OnUnloaded( object a_sender, RoutedEventArgs a_e )
    {
        Loaded    -= OnLoaded;
        Unloaded  -= OnUnloaded;
        PreviewKeyDown -= OnPreviewKeyDown;
    }
    
    private void OnPreviewKeyDown( object a_sender, KeyEventArgs a_e )
    {
        // Keys are handled only while a tile has keyboard focus; otherwise the key passes on
        // unhandled.
        if( Keyboard.FocusedElement is not MccKpiTile focusedTile )
        {
            return;
        }
        
        if( !TryGetTilePosition(focusedTile, out int currentRow, out int currentCol) )
        {
            return;
        }

        MccKpiTile? nextTile = null;

        switch( a_e.Key )
        {
            // A spanning tile is met again one step over, so a second step is taken. Example:
            // Right from the strategy tile at (0,0) finds it again at (0,1) and moves on to the
            // reachability tile at (0,2).
            case Key.Left:
                nextTile = GetTileAtPosition(currentRow, currentCol - 1);
                if( nextTile == focusedTile )
                {
                    nextTile = GetTileAtPosition(currentRow, currentCol - 2);
                }

                break;
            case Key.Right:
                nextTile = GetTileAtPosition(currentRow, currentCol + 1);
                if( nextTile == focusedTile )
                {
                    nextTile = GetTileAtPosition(currentRow, currentCol + 2);
                }

                break;
            // Up and Down keep the column, so Down from the strategy tile at (0,0) lands on the
            // available-agents tile at (1,0).
            case Key.Up:
                nextTile = GetTileAtPosition(currentRow - 1, currentCol);
                break;
            case Key.Down:
                nextTile = GetTileAtPosition(currentRow + 1, currentCol);
                break;
        }
        
        // At an edge no tile is found and the key stays unhandled. Example: Right from the
        // reachability tile at (0,2) finds itself at (0,3), and (0,4) is out of range.
        if( nextTile != null && nextTile != focusedTile )
        {
            nextTile.Focus();
            a_e.Handled = true;
        }
    }

    /// <summary>
    /// Scans row by row and returns the first match, so spanning tiles report their left cell.
    /// Returns false if the array is not built or does not hold the tile.
    /// </summary>
    private bool TryGetTilePosition( MccKpiTile a_tile, out int a_row, out int a_col )
    {
        a_row = -1;
        a_col = -1;

        if( _tileGrid == null )
        {
            return false;
        }
        
        for( int row = 0; row < _tileGrid.GetLength(0); row++ )
        {
            for( int col = 0; col < _tileGrid.GetLength(1); col++ )
            {
                if( _tileGrid[row, col] == a_tile )
                {
                    a_row = row;
                    a_col = col;
                    return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Null for any cell outside the array is how the key handler detects the grid's edges.
    /// </summary>
    private MccKpiTile? GetTileAtPosition( int a_row, int a_col )
    {
        if( _tileGrid == null )
        {
            return null;
        }
        
        if( a_row < 0 || a_row >= _tileGrid.GetLength(0) )
        {
            return null;
        }
        
        if( a_col < 0 || a_col >= _tileGrid.GetLength(1) )
        {
            return null;
        }

        return _tileGrid[a_row, a_col];
    }

    /// <summary>
    /// Reads the control's Visibility rather than the event value, and checks the caller list
    /// toggle whenever the control is visible.
    /// </summary>
    private void CtrlCallCenterQueueOverview_OnIsVisibleChanged( object a_sender, DependencyPropertyChangedEventArgs a_e )
    {
        // Eventually initialize hidden state
        if( Visibility == Visibility.Visible )
        {
            ShowCallerListToggleButton.IsChecked = true;
        }
    }
    
    private void QueueCallsListBox_GotFocus( object a_sender, RoutedEventArgs a_e )
    {
        // Focus events bubble up from list items, so only focus on the list box itself updates its
        // name.
        if( a_e.OriginalSource != QueueCallsListBox )
        {
            return;
        }

        int callCount = QueueCallsListBox?.Items.Count ?? 0;
        string announcement;
        
        if( callCount == 0 )
        {
            announcement = Resource.TeamDeskNoCallerInQueue;
        }
        else
        {
            // Example: three waiting calls give the caller-count text formatted with 3. The name
            // is set at focus time, so it carries the current count.
            announcement = string.Format(Resource.ScreenReader_CallCenterCallerCount, callCount);
        }
        
        AutomationProperties.SetName(QueueCallsListBox, announcement);
    }
    
    #endregion
    #region ---- Methods -----------------------------------------------------------------------------------------

    /// <summary>
    /// Sets focus to the first strategy tile (used after heartbeat to avoid focus being lost when screen reader is active)
    /// </summary>
    public void FocusStrategyTile()
    {
        StrategyTile?.Focus();
    }

    #endregion
    #region ---- Main Events and Overrides --------------------------------------------------------------------------

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CtrlCallCenterQueueOverviewAutomationPeer( this );
    }

    #endregion

}

/// <summary>
/// Reports the overview as a Group, with a fixed class name and with name and help text taken from
/// the resources.
/// </summary>
public class CtrlCallCenterQueueOverviewAutomationPeer( CtrlCallCenterQueueOverview a_owner ) :
    UserControlAutomationPeer( a_owner )
{
    protected override string GetClassNameCore()
    {
        return "CtrlCallCenterQueueOverview";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Group;
    }

    protected override string GetNameCore()
    {
        return Resource.ScreenReader_CallCenterQueueOverview;
    }

    protected override string GetHelpTextCore()
    {
        return Resource.ScreenReader_CallCenterQueueOverviewHelpText;
    }
}
