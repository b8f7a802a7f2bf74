/*
 * Extends ListBox with styling dependency properties, a header and an IsScrolling flag, wraps
 * items in XListBoxItem containers, and supplies a custom automation peer. An ElementPositioner
 * instance recomputes item positions when the list loads and whenever the item container generator
 * finishes generating containers; it releases its resources on unload. The StatusChanged
 * subscription follows the loaded lifetime: attached in the constructor, removed on unload and
 * attached again on load. XListBoxAutomationPeer builds the automation children itself. With
 * grouping it reports one peer per group, preferring an XExpander inside the group; without
 * grouping it reports one peer per item whose container exists.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using CALBEREL.XPhone.Controls.ElementPositioner;




namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The class XListBox represents an extended ListBox with additional properties like ScrollViewerStyle.
    /// </summary>
    [Description("The class XListBox represents an extended ListBox with additional properties like ScrollViewerStyle.")]
    [Category("CALBEREL Additional")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(XListBoxItem))]
    [StyleTypedProperty(Property = "ScrollViewerStyle", StyleTargetType = typeof(ScrollViewer))]
    public sealed class XListBox : ListBox
    {
        /// <summary>
        /// One positioner per list, created in the constructor and used from Loaded, Unloaded and
        /// the generator's StatusChanged handler.
        /// </summary>
        readonly ElementPositioner.ElementPositioner m_elementPositioner;



        /// <summary>
        /// The CornerRadius property defines the corner radius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), typeof(XListBox), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// The HighlightCornerRadius defines a highlighted corner radius. 
        /// </summary>
        public static readonly DependencyProperty HighlightCornerRadiusProperty = DependencyProperty.Register("HighlightCornerRadius",
          typeof(CornerRadius), typeof(XListBox), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// The HighlightBorderThickness defines a highlighted border thickness.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderThicknessProperty = DependencyProperty.Register("HighlightBorderThickness",
          typeof(Thickness), typeof(XListBox), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The HighlightBorderBrush defines a border brush for a highligted border.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty = DependencyProperty.Register("HighlightBorderBrush",
          typeof(Brush), typeof(XListBox), new PropertyMetadata(null));

        /// <summary>
        /// The FocusColor defines the color for the focus border.
        /// </summary>
        public static readonly DependencyProperty FocusColorProperty = DependencyProperty.Register("FocusColor",
          typeof(Brush), typeof(XListBox), new PropertyMetadata(null));

        /// <summary>
        /// The Header property defines the header.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header",
        typeof(object), typeof(XListBox), new PropertyMetadata(null));

        /// <summary>
        /// The ScrollViewerStyle property defines a scroll viewer style.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle",
          typeof(Style), typeof(XListBox), new PropertyMetadata(null));

        /// <summary>
        /// The IsScrolling property defines whether listbox is currently scrolling.
        /// </summary>
        public static readonly DependencyProperty IsScrollingProperty =
            DependencyProperty.Register("IsScrolling",
          typeof(bool), typeof(XListBox), new PropertyMetadata(false));

        static XListBox()
        {
            // Points the default style key at this type so the theme style defined for XListBox is
            // applied instead of the plain ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XListBox), new FrameworkPropertyMetadata(typeof(XListBox)));
        }


        /// <summary>
        /// Handlers are attached per instance here. StatusChanged is detached in XListBoxUnloaded and reattached in XListBoxLoaded.
        /// </summary>
        public XListBox()
        {
            m_elementPositioner = new ElementPositioner.ElementPositioner();

            Loaded += XListBoxLoaded;
            Unloaded += XListBoxUnloaded;

            // Attached here so containers generated before the first Loaded are already handled.
            // XListBoxLoaded removes the handler and adds it again, so after the first load there
            // is still exactly one subscription.
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }



        /// <summary>
        /// Gets or sets the CornerRadius.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HightligtCornerRadius.
        /// </summary>
        [Description("Gets or sets the HightligtCornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius HighlightCornerRadius
        {
            get { return (CornerRadius)GetValue(HighlightCornerRadiusProperty); }
            set { SetValue(HighlightCornerRadiusProperty, value); }
        }

        /// <summary>
        ///  Gets or sets the HighlightBorderThickness.
        /// </summary>
        [Description(" Gets or sets the HighlightBorderThickness.")]
        [Category("CALBEREL Additional")]
        public Thickness HighlightBorderThickness
        {
            get { return (Thickness)GetValue(HighlightBorderThicknessProperty); }
            set { SetValue(HighlightBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HighlightBorderBrushProperty.
        /// </summary>
        [Description("Gets or sets the HighlightBorderBrushProperty.")]
        [Category("CALBEREL Additional")]
        public Brush HighlightBorderBrush
        {
            get { return (Brush)GetValue(HighlightBorderBrushProperty); }
            set { SetValue(HighlightBorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the focus border.
        /// </summary>
        [Description("Gets or sets the color of the focus border.")]
        [Category("CALBEREL Additional")]
        public Brush FocusColor
        {
            get { return (Brush)GetValue(FocusColorProperty); }
            set { SetValue(FocusColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        [Description("Gets or sets the header.")]
        [Category("CALBEREL Additional")]
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a scroll viewer style.
        /// </summary>
        [Description("Gets or sets a scroll viewer style.")]
        [Category("CALBEREL Additional")]
        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets IsScrolling dependency property.
        /// </summary>
        [Description("Gets or sets IsScrolling dependency property.")]
        [Category("CALBEREL Additional")]
        public bool IsScrolling
        {
            get { return (bool)GetValue(IsScrollingProperty); }
            set { SetValue(IsScrollingProperty, value); }
        }

        /// <summary>
        /// Removing before adding keeps a single subscription, whether the handler was attached by
        /// the constructor or dropped by an earlier unload.
        /// </summary>
        void XListBoxLoaded(object sender, RoutedEventArgs e)
        {
            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
            // While unloaded the handler was detached, so containers generated in that time raised
            // no recalculation; positions are refreshed here to cover them.
            m_elementPositioner.AdjustElementPositions(this);
        }

        /// <summary>
        /// An unload detaches the StatusChanged handler. A later load attaches it again and
        /// adjusts item positions.
        /// </summary>
        void XListBoxUnloaded(object sender, RoutedEventArgs e)
        {
            // Resources are released before the handler is detached. The positioner itself stays
            // the same instance and is used again on the next load.
            m_elementPositioner.CleanResources();

            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
        }

        void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // Only the ContainersGenerated status triggers a recalculation; GeneratingContainers
            // and Error are ignored, so positions are computed once per completed generation pass.
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                m_elementPositioner.AdjustElementPositions(this);
            }
        }

        /// <summary>
        /// Items that already are XListBoxItem serve as their own containers. Anything else,
        /// including a data object or a plain ListBoxItem, is wrapped in a new XListBoxItem by
        /// GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is XListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new XListBoxItem();
        }

        /// <summary>
        /// Supplies XListBoxAutomationPeer, so automation clients see the grouping-aware children
        /// built below.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new XListBoxAutomationPeer(this);
        }
    }

    /// <summary>
    /// Replaces the base ListBox children with a list built from the visual tree or from the
    /// generated containers.
    /// </summary>
    public class XListBoxAutomationPeer : ListBoxAutomationPeer
    {
        public XListBoxAutomationPeer(XListBox owner) : base(owner)
        {
        }

        /// <summary>
        /// There are two paths: grouped lists are read from the visual tree, ungrouped ones from
        /// the container generator. Each group or item is wrapped in its own try, so one failure
        /// skips only that entry. The outer catch returns whatever had been added before the
        /// failure, and a non-ListBox owner gives an empty list.
        /// </summary>
        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            var children = new System.Collections.Generic.List<AutomationPeer>();
            try
            {
                var listBox = Owner as System.Windows.Controls.ListBox;
                if (listBox == null)
                {
                    return children;
                }

                if (listBox.IsGrouping)
                {
                    var itemsPresenter = FindVisualChild<ItemsPresenter>(listBox);
                    if (itemsPresenter != null)
                    {
                        // The items panel is taken as the ItemsPresenter's first visual child, and
                        // its direct children are scanned for GroupItem containers; children of
                        // any other type are skipped.
                        var panel = System.Windows.Media.VisualTreeHelper.GetChild(itemsPresenter, 0) as Panel;
                        if (panel != null)
                        {
                            var panelChildCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(panel);
                            for (var i = 0; i < panelChildCount; i++)
                            {
                                var groupItem = System.Windows.Media.VisualTreeHelper.GetChild(panel, i) as GroupItem;
                                if (groupItem != null)
                                {
                                    try
                                    {
                                        // An XExpander anywhere below the group item stands in for
                                        // the group, so clients get the expander peer with its
                                        // header name and ExpandCollapse pattern instead of the
                                        // bare GroupItem. Without an expander, the GroupItem's own
                                        // peer is reported.
                                        var expander = FindVisualChild<XExpander>(groupItem);
                                        if (expander != null)
                                        {
                                            var expanderPeer = CreatePeerForElement(expander);
                                            if (expanderPeer != null)
                                            {
                                                children.Add(expanderPeer);
                                            }
                                        }
                                        else
                                        {
                                            var groupItemPeer = CreatePeerForElement(groupItem);
                                            if (groupItemPeer != null)
                                            {
                                                children.Add(groupItemPeer);
                                            }
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in listBox.Items)
                    {
                        try
                        {
                            // ContainerFromItem gives null for items whose container has not been
                            // generated, such as items virtualized away, so those items are left
                            // out of the children.
                            var container = listBox.ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                            if (container != null)
                            {
                                var itemPeer = CreatePeerForElement(container);
                                if (itemPeer != null)
                                {
                                    children.Add(itemPeer);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch
            {
            }
            return children;
        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            try
            {
                // Any exception from the base peer creation becomes null instead of reaching the
                // automation client.
                return base.CreateItemAutomationPeer(item);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first T found. Each child is tested
        /// before its descendants, and a whole subtree is searched before the next sibling. If a
        /// group item's first child holds an XExpander two levels down and its second child is
        /// itself an XExpander, the nested one under the first child is returned.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                var typed = child as T;
                if (typed != null)
                {
                    return typed;
                }

                var result = FindVisualChild<T>(child);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
