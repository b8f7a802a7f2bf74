/*
 * A value converter plus WPF automation peers that decide how a tab-style control and its list-box
 * headers are described to UI Automation clients. The converter pulls the displayable object from
 * a button or tab item. TabListBoxAutomationPeer reports a list box as a tab list and wraps each
 * of its items in a TabItemAutomationPeer. ExtendedTabControlAutomationPeer builds its name and
 * status from the HeaderSelector item count and SelectedIndex, and exposes the header selector and
 * the content presenter as its children. TabItemListBoxAutomationPeer wraps a ListBoxItem
 * container and reads or sets its IsSelected to serve the selection item pattern.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Automation.Peers;
using System.Collections.Generic;

namespace CALBEREL.XPhone.Controls;

/// <summary>
/// Converter to get the header name ot the content of a button as string
/// </summary>
internal sealed class ItemControlToStringConverter : IValueConverter
{
    #region IValueConverter Members

    /// <summary>
    /// Returns Content for any ButtonBase and Header for a TabItem; any other value, including
    /// null, is passed through unchanged, and the object is returned as is rather than as its
    /// string form.
    /// </summary>
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        var button = value as ButtonBase;
        if (button != null)
        {
            return button.Content;
        }


        var tabItem = value as TabItem;
        return tabItem != null ? tabItem.Header : value;
    }

    /// <summary>
    /// One-way only: returning UnsetValue tells the binding engine no value was produced, so the
    /// source is never written.
    /// </summary>
    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }

    #endregion IValueConverter Members
}

/// <summary>
/// Custom list box automation peer which handles tab items properly for accessibility
/// </summary>
public class TabListBoxAutomationPeer : ListBoxAutomationPeer
{
    public TabListBoxAutomationPeer(ListBox owner) : base(owner)
    {
    }

    protected override string GetClassNameCore()
    {
        return "TabList";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Tab;
    }

    protected override string GetLocalizedControlTypeCore()
    {
        return "Tab list";
    }

    /// <summary>
    /// Each item gets a TabItemAutomationPeer, so children of the tab list report themselves as
    /// tabs rather than list items.
    /// </summary>
    protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
    {
        return new TabItemAutomationPeer(item, this);
    }
}

public class TabItemAutomationPeer : ListBoxItemAutomationPeer
{
    public TabItemAutomationPeer(object item, SelectorAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
    {
    }

    protected override string GetClassNameCore()
    {
        return "TabItem";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.TabItem;
    }

    protected override string GetLocalizedControlTypeCore()
    {
        return "Tab";
    }
}

/// <summary>
/// Custom ExtendedTabControl automation peer which provides proper accessibility information when a tab is selected
/// </summary>
public class ExtendedTabControlAutomationPeer : TabControlAutomationPeer
{
    /// <summary>
    /// Held as the concrete ExtendedTabControl type so HeaderSelector, SelectedIndex and
    /// m_contentBorder can be read.
    /// </summary>
    private readonly ExtendedTabControl _owner;

    public ExtendedTabControlAutomationPeer(ExtendedTabControl owner) : base(owner)
    {
        _owner = owner;
    }

    protected override string GetClassNameCore()
    {
        return "ExtendedTabControl";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Tab;
    }

    /// <summary>
    /// Example: base name "Settings", 3 header items, SelectedIndex 1 whose item's ToString is
    /// "Audio" gives "Settings, 3 tabs, Audio selected"; with an empty base name it gives "Tab
    /// control with 3 tabs, Audio selected". Any exception yields "Tab Control".
    /// </summary>
    protected override string GetNameCore()
    {
        try
        {
            // Include the name of the selected tab in the control's name
            var selectedTabName = "";
            var tabCount = 0;

            if (_owner.HeaderSelector?.Items != null)
            {
                tabCount = _owner.HeaderSelector.Items.Count;
                var selectedIndex = _owner.SelectedIndex;
                // The range check keeps an index of -1 (nothing selected) or one beyond the header
                // items from indexing Items; in that case only the count is reported.
                if (selectedIndex >= 0 && selectedIndex < tabCount)
                {
                    var selectedTab = _owner.HeaderSelector.Items[selectedIndex];
                    // A null item leaves the selected name empty, which drops the "selected" part
                    // of the text.
                    selectedTabName = selectedTab?.ToString() ?? "";
                }
            }

            // Get the base name and append tab information
            var basePeerName = base.GetNameCore();
            if (string.IsNullOrEmpty(basePeerName))
            {
                return !string.IsNullOrEmpty(selectedTabName) && tabCount > 0 
                    ? string.Format("Tab control with {0} tabs, {1} selected", tabCount, selectedTabName)
                    : string.Format("Tab control with {0} tabs", tabCount);
            }

            return !string.IsNullOrEmpty(selectedTabName) && tabCount > 0
                ? string.Format("{0}, {1} tabs, {2} selected", basePeerName, tabCount, selectedTabName)
                : string.Format("{0}, {1} tabs", basePeerName, tabCount);
        }
        catch
        {
            return "Tab Control";
        }
    }

    protected override string GetHelpTextCore()
    {
        return CALBEREL.XPhone.Properties.Resource.ScreenReader_ExtendedTabControlHelp;
    }

    /// <summary>
    /// Null checks use SelectedItem, but the position comes from SelectedIndex; for example, index
    /// 0 with 4 header items gives "Tab 1 of 4 selected".
    /// </summary>
    protected override string GetItemStatusCore()
    {
        // Provide status information about the selected tab
        if (_owner.SelectedItem != null && _owner.HeaderSelector != null)
        {
            var selectedIndex = _owner.SelectedIndex;
            var tabCount = _owner.HeaderSelector.Items.Count;
            return string.Format("Tab {0} of {1} selected", selectedIndex + 1, tabCount);
        }
        return base.GetItemStatusCore();
    }

    /// <summary>
    /// Children are ordered header peer first, then content peer; the base children are used only
    /// when neither could be created.
    /// </summary>
    protected override List<AutomationPeer> GetChildrenCore()
    {
        // Return both the header selector and content presenter as children
        var children = new List<AutomationPeer>();

        try
        {
            // Add header selector (tab headers)
            if (_owner.HeaderSelector != null)
            {
                var headerPeer = UIElementAutomationPeer.CreatePeerForElement(_owner.HeaderSelector);
                if (headerPeer != null)
                {
                    children.Add(headerPeer);
                }
            }

            // Add content presenter (selected tab content)
            var contentPresenter = _owner.m_contentBorder?.Child as ContentPresenter;
            // Only a ContentPresenter placed directly inside the content border counts; any other
            // child, or a null border, skips the content peer.
            if (contentPresenter != null)
            {
                var contentPeer = UIElementAutomationPeer.CreatePeerForElement(contentPresenter);
                if (contentPeer != null)
                {
                    children.Add(contentPeer);
                }
            }

            // If no children found, fall back to base implementation
            return children.Count > 0 ? children : base.GetChildrenCore() ?? new List<AutomationPeer>();
        }
        catch
        {
            // On any error, fall back to base implementation
            return base.GetChildrenCore() ?? new List<AutomationPeer>();
        }
    }

    /// <summary>
    /// SelectorAutomationPeer, the base of TabControlAutomationPeer, implements ISelectionProvider,
    /// so this peer can answer the Selection pattern itself.
    /// </summary>
    public override object GetPattern(PatternInterface patternInterface)
    {
        // Ensure we support the selection pattern for tab control
        if (patternInterface == PatternInterface.Selection)
        {
            return this;
        }
        return base.GetPattern(patternInterface);
    }
}

/// <summary>
/// Custom automation peer for ListBoxItem (tab items) that properly implements ISelectionItemProvider
/// </summary>
public class TabItemListBoxAutomationPeer : ListBoxItemAutomationPeer, System.Windows.Automation.Provider.ISelectionItemProvider
{
    private readonly ListBoxItem _owner;

    /// <summary>
    /// The base receives the container's DataContext as the item and the parent list box's peer,
    /// which may be null when the container is not inside a ListBox.
    /// </summary>
    public TabItemListBoxAutomationPeer(ListBoxItem owner) 
        : base(owner.DataContext, GetSelectorAutomationPeer(owner))
    {
        _owner = owner;
    }

    /// <summary>
    /// Static because it must run before the constructor body; it yields null when the container
    /// has no ListBox parent or that parent's peer is not a SelectorAutomationPeer.
    /// </summary>
    private static SelectorAutomationPeer GetSelectorAutomationPeer(ListBoxItem owner)
    {
        var parentListBox = ItemsControl.ItemsControlFromItemContainer(owner) as ListBox;
        return parentListBox != null ? UIElementAutomationPeer.CreatePeerForElement(parentListBox) as SelectorAutomationPeer : null;
    }

    protected override string GetClassNameCore()
    {
        return "TabItem";
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.TabItem;
    }

    protected override string GetLocalizedControlTypeCore()
    {
        return "Tab";
    }

    /// <summary>
    /// An explicit AutomationProperties.Name on the container takes precedence; otherwise the base
    /// name is used.
    /// </summary>
    protected override string GetNameCore()
    {
        var name = System.Windows.Automation.AutomationProperties.GetName(_owner);
        if (!string.IsNullOrEmpty(name))
        {
            return name;
        }
        return base.GetNameCore();
    }

    public override object GetPattern(PatternInterface patternInterface)
    {
        if (patternInterface == PatternInterface.SelectionItem)
        {
            // Returning this makes the ISelectionItemProvider members of this class handle
            // selection requests.
            return this;
        }
        return base.GetPattern(patternInterface);
    }

    #region ISelectionItemProvider Implementation

    public bool IsSelected => _owner.IsSelected;

    public System.Windows.Automation.Provider.IRawElementProviderSimple SelectionContainer
    {
        get
        {
            // The parent list box is looked up on every call instead of being cached, so it
            // follows the container if it is re-hosted.
            var parentListBox = ItemsControl.ItemsControlFromItemContainer(_owner) as ListBox;
            return ProviderFromPeer(UIElementAutomationPeer.CreatePeerForElement(parentListBox));
        }
    }

    public void AddToSelection()
    {
        // Already selected items are left alone, so repeated calls make no further change.
        if (!IsSelected)
        {
            Select();
        }
    }

    /// <summary>
    /// Intentionally empty: a selected tab stays selected when a client asks to remove it.
    /// </summary>
    public void RemoveFromSelection()
    {
        // For tab items, we don't typically allow removing from selection
        // as that would deselect the item entirely. This is a no-op for single selection.
    }

    public void Select()
    {
        // Setting IsSelected on the container lets the owning ListBox update its own selection
        // state.
        _owner.IsSelected = true;
    }

    #endregion
}
