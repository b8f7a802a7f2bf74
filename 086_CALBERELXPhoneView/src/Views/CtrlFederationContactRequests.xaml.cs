/*
 * Shows unprocessed federation contact requests and keeps screen readers told about them. Handlers
 * wired in the constructor are removed on unload; on load each is detached and then attached
 * again, so each ends up attached once. Data, visibility and selection changes all lead to
 * AnnounceToScreenReader. It puts the message into the control's accessible name, raises a
 * live-region event, and then, at background dispatcher priority, restores the count-based name
 * from UpdateAccessibilityProperties. The custom automation peer returns whatever name is set, so
 * it exposes both the announcement and the resting name.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Views;

public partial class CtrlFederationContactRequests
{
    public CtrlFederationContactRequests()
    {
        InitializeComponent();
        // Read once at construction; the property has no setter, so later changes to the setting
        // do not reach this control.
        IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        Loaded += CtrlFederationContactRequests_Loaded;
        Unloaded += CtrlFederationContactRequests_Unloaded;
        IsVisibleChanged += CtrlFederationContactRequests_IsVisibleChanged;
        DataContextChanged += CtrlFederationContactRequests_DataContextChanged;
            
        // Add screen reader support for listbox selections
        if( UnProccessedListbox != null )
        {
            UnProccessedListbox.SelectionChanged += ListBox_SelectionChanged;
        }
    }
    
    private void CtrlFederationContactRequests_Unloaded( object sender, RoutedEventArgs e )
    {
        // Unloaded removes every handler except Loaded, which attaches them again if the control
        // is reattached later.
        Unloaded -= CtrlFederationContactRequests_Unloaded;
        IsVisibleChanged -= CtrlFederationContactRequests_IsVisibleChanged;
        DataContextChanged -= CtrlFederationContactRequests_DataContextChanged;
			
        // Remove screen reader event subscriptions
        if( UnProccessedListbox != null )
        {
            UnProccessedListbox.SelectionChanged -= ListBox_SelectionChanged;
        }

        // The view model subscription is dropped here, and Loaded adds it back when the control
        // loads again.
        if( DataContext is INotifyPropertyChanged viewModel )
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }
    }

    public bool IsEnhancedAccessibility { get; }
    
    private void CtrlFederationContactRequests_Loaded( object sender, RoutedEventArgs e )
    {
        try
        {
            // Removing before adding keeps each handler attached exactly once, whether the
            // constructor attached it or an earlier Unloaded removed it.
            Unloaded -= CtrlFederationContactRequests_Unloaded;
            Unloaded += CtrlFederationContactRequests_Unloaded;
            IsVisibleChanged -= CtrlFederationContactRequests_IsVisibleChanged;
            IsVisibleChanged += CtrlFederationContactRequests_IsVisibleChanged;
            DataContextChanged -= CtrlFederationContactRequests_DataContextChanged;
            DataContextChanged += CtrlFederationContactRequests_DataContextChanged;
            if( UnProccessedListbox != null )
            {
                UnProccessedListbox.SelectionChanged -= ListBox_SelectionChanged;
                UnProccessedListbox.SelectionChanged += ListBox_SelectionChanged;
            }
            if( DataContext is INotifyPropertyChanged viewModel )
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            // Announce to screen reader that the Federation Requests view is active
            AnnounceToScreenReader(Resource.ScreenReader_FederationRequestsViewLoaded);
            
            // Set focus to the listbox if there are items
            if( UnProccessedListbox?.Items.Count > 0 )
            {
                // Focus moves to the list only when it has items. Selecting the first item below
                // raises SelectionChanged, which announces that request.
                UnProccessedListbox.Focus();
                
                // Ensure first item is selected
                if( UnProccessedListbox.SelectedIndex < 0 )
                {
                    UnProccessedListbox.SelectedIndex = 0;
                }
            }
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void CtrlFederationContactRequests_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
        try
        {
            // NewValue holds the new IsVisible value, so only becoming visible is announced.
            if( (bool)e.NewValue )
            {
                // Announce when the control becomes visible
                AnnounceToScreenReader(Resource.ScreenReader_FederationRequestsViewActive);
            }
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Handles changes to the DataContext to subscribe to ViewModel property changes
    /// </summary>
    private void CtrlFederationContactRequests_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
        try
        {
            // Unsubscribe from old DataContext
            if( e.OldValue is INotifyPropertyChanged oldViewModel )
            {
                oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            // Subscribe to new DataContext
            if( e.NewValue is INotifyPropertyChanged newViewModel )
            {
                newViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            // Update accessibility properties
            UpdateAccessibilityProperties();
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Handles ViewModel property changes to announce to screen reader
    /// </summary>
    private void ViewModel_PropertyChanged( object? sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
        try
        {
            switch( e.PropertyName )
            {
                // The cases use nameof on the view model type, so the compared names follow
                // renames of those properties.
                case nameof(ViewModel.ViewModels.CtrlFederationContactRequestsViewModel.Data):
                    // Data changed - announce count
                    AnnounceDataChange();
                    UpdateAccessibilityProperties();
                    break;

                case nameof(ViewModel.ViewModels.CtrlFederationContactRequestsViewModel.IsControlVisible):
                    // Control visibility changed - announce when visible
                    if( DataContext is INotifyPropertyChanged viewModel )
                    {
                        // The value is read by reflection from the runtime type. The 'is true'
                        // test also covers a missing property or a null or non-bool value; in
                        // those cases nothing is announced.
                        var isVisibleProperty = viewModel.GetType().GetProperty(nameof(ViewModel.ViewModels.CtrlFederationContactRequestsViewModel.IsControlVisible));
                        if( isVisibleProperty?.GetValue(viewModel) is true )
                        {
                            AnnounceToScreenReader(Resource.ScreenReader_FederationRequestsViewActive);
                        }
                    }

                    break;

                case nameof(ViewModel.ViewModels.CtrlFederationContactRequestsViewModel.FederationInfoVisible):
                    // Federation info visibility changed
                    if( DataContext is INotifyPropertyChanged viewModel2 )
                    {
                        var infoVisibleProperty = viewModel2.GetType().GetProperty(nameof(ViewModel.ViewModels.CtrlFederationContactRequestsViewModel.FederationInfoVisible));
                        if( infoVisibleProperty != null && infoVisibleProperty.GetValue(viewModel2) is true )
                        {
                            AnnounceToScreenReader(Resource.ScreenReader_FederationInfoShown);
                        }
                    }

                    break;
            }
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Announces data changes with count information
    /// </summary>
    private void AnnounceDataChange()
    {
        try
        {
            if( UnProccessedListbox?.Items != null )
            {
                // The count is taken now, when the Data change is reported; only the announcement
                // waits for the dispatcher.
                int count = UnProccessedListbox.Items.Count;
                string message;

                if( count == 0 )
                {
                    message = Resource.ScreenReader_FederationNoRequests;
                }
                else
                {
                    // Example: five requests give the count text formatted with 5.
                    message = string.Format(Resource.ScreenReader_FederationRequestsCount, count);
                }

                // Use Dispatcher to announce changes asynchronously to ensure announcement happens
                Dispatcher.BeginInvoke(
                    new Action(() =>
                               {
                                   AnnounceToScreenReader(message);
                               }),
                    System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Announces a message to the screen reader using UI Automation
    /// </summary>
    private void AnnounceToScreenReader( string message )
    {
        try
        {
            // Without a listener for live-region events, nothing changes: the name is left as it
            // is and no event is raised.
            if( AutomationPeer.ListenerExists(AutomationEvents.LiveRegionChanged) )
            {
                var peer = UIElementAutomationPeer.FromElement(this);
                if( peer != null )
                {
                    // Update the control's accessible name to include the announcement
                    AutomationProperties.SetName(this, message);
                    
                    // Raise the automation event
                    peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                    
                    // The restore is queued at Background priority, below input, render and data
                    // binding work. The message stays as the accessible name until the dispatcher
                    // reaches this item.
                    Dispatcher.BeginInvoke(
                        new Action(() =>
                                   {
                                       // After announcement, revert to normal name for context
                                       UpdateAccessibilityProperties();
                                   }),
                        System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Updates accessibility properties based on current state
    /// </summary>
    private void UpdateAccessibilityProperties()
    {
        try
        {
            // A missing list box or item collection counts as zero and gives the empty text.
            int count = UnProccessedListbox?.Items?.Count ?? 0;
            string accessibleName;

            if( count == 0 )
            {
                accessibleName = Resource.ScreenReader_FederationContactRequestsControlEmpty;
            }
            else
            {
                accessibleName = string.Format(Resource.ScreenReader_FederationContactRequestsControlWithCount, count);
            }

            AutomationProperties.SetName(this, accessibleName);
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CtrlFederationContactRequestsAutomationPeer(this);
    }
    
    private void ListBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
        try
        {
            if( sender is ListBox listBox && listBox.SelectedItem != null )
            {
                // The spoken text is the focused-request resource, a colon and the selected item's
                // ToString result.
                string? contactInfo = listBox.SelectedItem.ToString();
                AnnounceToScreenReader(Resource.ScreenReader_FederationRequestFocused + ": " + contactInfo);
            }
        }
        catch( Exception ex )
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }
}

/// <summary>
/// Automation peer for CtrlFederationContactRequests UserControl
/// Provides proper accessibility information for screen readers
/// </summary>
public class CtrlFederationContactRequestsAutomationPeer : UserControlAutomationPeer
{
    /// <summary>
    /// Held so the peer can read the owner's accessible name and the request count.
    /// </summary>
    private readonly CtrlFederationContactRequests _owner;

    public CtrlFederationContactRequestsAutomationPeer( CtrlFederationContactRequests owner ) 
        : base(owner)
    {
        _owner = owner;
    }

    protected override string GetClassNameCore()
    {
        return "FederationContactRequestsControl";
    }

    /// <summary>
    /// The name set on the control comes first, so an announcement is read. Without one this
    /// mirrors UpdateAccessibilityProperties, so the default name and the name restored after
    /// an announcement use the same text.
    /// </summary>
    protected override string GetNameCore()
    {
        string name = AutomationProperties.GetName(_owner);
        if( !string.IsNullOrEmpty(name) )
        {
            return name;
        }

        int count = _owner.UnProccessedListbox?.Items?.Count ?? 0;
        
        if( count == 0 )
        {
            return Resource.ScreenReader_FederationContactRequestsControlEmpty;
        }
        else
        {
            return string.Format(Resource.ScreenReader_FederationContactRequestsControlWithCount, count);
        }
    }

    protected override string GetHelpTextCore()
    {
        return Resource.ScreenReader_FederationContactRequestsControlHelp;
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        // Overrides the base user control type so the control is reported to automation clients as
        // a list.
        return AutomationControlType.List;
    }
    
    public override object? GetPattern( PatternInterface patternInterface )
    {
        // This peer implements neither Selection nor ItemContainer itself, so every pattern
        // comes from the base peer.
        return base.GetPattern(patternInterface);
    }
}
