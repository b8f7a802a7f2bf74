/*
 * Builds a tab control whose template supplies a Selector named PART_Header as the header strip, a
 * marker element PART_FocusControl that slides under the selected header, and a PART_ContentBorder
 * around the content. On Loaded the header is filled with the visible items only, and each item's
 * Visibility is watched so the header can be refilled. A later ContextIdle pass pins header
 * widths, hooks mouse and key handlers, places the marker and applies focus styles. Selection
 * changes reaching the tab control, including ones that bubble up from the header, are mirrored
 * into the header by SetFocusControl, which moves the marker with a Margin storyboard and raises
 * UI Automation announcements. Clicks and navigation keys go through
 * ExecuteUserHasChangedSelectionCommand, which runs a bound command or else sets the selection
 * itself; m_initLoaded and m_loaded gate the marker and height logic until loading has finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Sealed TabControl subclass; its default style key is overridden in the static constructor,
    /// so both its look and its named template parts come from a style keyed to this type.
    /// </summary>
    [CategoryAttribute("CALBEREL Additional")]
    [DescriptionAttribute("XPhone extended tab header control. It can be used as a regular WPF tab control or as a ButtonBase list tab header control.")]
    public sealed class ExtendedTabControl : TabControl
    {
        #region Private fields

        /// <summary>
        /// Margin handed to the last storyboard started by AnimateMargin; comparing its Top with
        /// the new Top decides the order of the two-step slide. It starts at zero on all sides and
        /// is not updated when AnimateMargin returns early.
        /// </summary>
        private Thickness m_prevMargin;
        /// <summary>
        /// Header selector found in the template; HeaderSelector fills it on the first successful
        /// lookup and keeps it from then on.
        /// </summary>
        private Selector m_headerSelector;
        /// <summary>
        /// Selection marker from the template. RetrieveFocusControlMargin sets its Width and
        /// storyboards set its Margin. Without this part SetFocusControl does nothing, but the
        /// ContextIdle pass in Loaded still uses it whenever a header item is selected.
        /// </summary>
        private FrameworkElement m_focusControl;
        /// <summary>
        /// Border around the selected content; its ContentPresenter child feeds the height in
        /// ArrangeOverride and the focus and naming work of the accessibility helpers. It is null
        /// when the template lacks the part, and every use checks for that.
        /// </summary>
        public Border m_contentBorder;
        /// <summary>
        /// Set once the header has been filled in Loaded; until then SelectionChanged leaves the
        /// marker alone. Unloaded does not clear it.
        /// </summary>
        private bool m_initLoaded;
        /// <summary>
        /// True from the end of the ContextIdle pass until Unloaded, and ArrangeOverride changes
        /// the height only while it is set. It can only become true after a header selector was
        /// found, so HeaderSelector is non-null whenever this is true.
        /// </summary>
        private bool m_loaded;
        /// <summary>
        /// Read once in the constructor; it stays false in design mode because the constructor
        /// returns before reading it.
        /// </summary>
        private readonly bool m_enhancedAccessibility;
        /// <summary>
        /// Items that received a Visibility listener in Loaded, kept so that Unloaded removes
        /// exactly those listeners; the stack order has no effect.
        /// </summary>
        private readonly Stack<FrameworkElement> m_items = new Stack<FrameworkElement>();

        #endregion

        /// <summary>
        /// Gets whether enhanced accessibility mode is activated
        /// </summary>
        public bool IsEnhancedAccessibility => m_enhancedAccessibility;

        #region Public fields for Dependecy

        /// <summary>
        /// Identifier for "HighlightColor" dependecy property
        /// </summary>
        public static readonly DependencyProperty HighlightColorProperty;

        /// <summary>
        /// Holds the control's color brush to omit the "DynamicResource" key-word in styles.
        /// </summary>
        public static Color HighlightBrushColor = Colors.Transparent;

        /// <summary>
        /// Identifier for "ItemsMargin" dependecy property
        /// </summary>
        public static readonly DependencyProperty ItemsMarginProperty;

        /// <summary>
        /// Identifier for "ItemsDistance" dependecy property
        /// </summary>
        public static readonly DependencyProperty ItemsDistanceProperty;

        /// <summary>
        /// Identifier for "SelectionBrush" dependecy property
        /// </summary>
        public static readonly DependencyProperty SelectionBrushProperty;

        /// <summary>
        /// Identifier for "SelectionThickness" dependecy property
        /// </summary>
        public static readonly DependencyProperty SelectionThicknessProperty;

        /// <summary>
        /// Identifier for "ContentBorderBrush" dependecy property
        /// </summary>
        public static readonly DependencyProperty ContentBorderBrushProperty;

        /// <summary>
        /// Identifier for "ContentBorderThickness" dependecy property
        /// </summary>
        public static readonly DependencyProperty ContentBorderThicknessProperty;

        /// <summary>
        /// Identifier for "UserHasChangedSelectionCommand" dependecy property
        /// </summary>        
        public static readonly DependencyProperty UserHasChangedSelectionCommandProperty;

        #endregion

        #region Static constructor

        /// <summary>
        /// Registers the dependency properties. Defaults: ItemsMargin is 5 on every side,
        /// ItemsDistance is 10 left and right, and SelectionThickness is 1. SelectionBrush and
        /// ContentBorderBrush default to null and ContentBorderThickness to zero.
        /// UserHasChangedSelectionCommand defaults to null, which makes
        /// ExecuteUserHasChangedSelectionCommand set the selection itself. Only HighlightColor has
        /// a change callback.
        /// </summary>
        static ExtendedTabControl()
        {
            // Each change copies the new color into the static HighlightBrushColor through
            // PropertyChangedCallback. Because that field is static, all instances see the value
            // from whichever instance changed last.
            HighlightColorProperty = DependencyProperty.Register(
                "HighlightColor",
                typeof(Color),
                typeof(ExtendedTabControl),
                new PropertyMetadata(PropertyChangedCallback));

            ItemsMarginProperty = DependencyProperty.Register(
                "ItemsMargin",
                typeof(Thickness),
                typeof(ExtendedTabControl),
                new PropertyMetadata(new Thickness(5, 5, 5, 5)));

            ItemsDistanceProperty = DependencyProperty.Register(
                "ItemsDistance",
                typeof(Thickness),
                typeof(ExtendedTabControl),
                new PropertyMetadata(new Thickness(10, 0, 10, 0)));

            SelectionBrushProperty = DependencyProperty.Register(
                "SelectionBrush",
                typeof(Brush),
                typeof(ExtendedTabControl));

            SelectionThicknessProperty = DependencyProperty.Register(
                "SelectionThickness",
                typeof(Thickness),
                typeof(ExtendedTabControl),
                new PropertyMetadata(new Thickness(1)));

            ContentBorderBrushProperty = DependencyProperty.Register(
                "ContentBorderBrush",
                typeof(Brush),
                typeof(ExtendedTabControl));

            ContentBorderThicknessProperty = DependencyProperty.Register(
                "ContentBorderThickness",
                typeof(Thickness),
                typeof(ExtendedTabControl));

            UserHasChangedSelectionCommandProperty = DependencyProperty.Register(
                nameof(UserHasChangedSelectionCommand),
                typeof(ICommand),
                typeof(ExtendedTabControl),
                new PropertyMetadata(null));

            // Makes WPF look up the style keyed to this type. Without it the TabControl template
            // applies, PART_Header is missing, HeaderSelector returns null and none of the header
            // logic runs.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtendedTabControl),
                new FrameworkPropertyMetadata(typeof(ExtendedTabControl)));
        }

        #endregion

        #region Public constructor

        /// <summary>
        /// Wires all behaviour through event handlers. In design mode it returns before any wiring.
        /// An exception during wiring is swallowed, which can leave later handlers unattached.
        /// </summary>
        public ExtendedTabControl()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            try
            {
                // Check if enhanced accessibility mode is activated
                m_enhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();

                // Make the control focusable
                Focusable = true;
                // Lets the control itself be a tab stop; when it receives focus, the GotFocus
                // handler can pass focus on to the header selector.
                IsTabStop = true;

                // Add KeyDown event handler for keyboard navigation
                PreviewKeyDown += ExtendedTabControl_PreviewKeyDown;
                GotFocus += ExtendedTabControl_GotFocus;

                // Runs on every Loaded, after the template has been applied. It records and
                // watches the items, fills the header with the visible ones and syncs the header's
                // selection, then schedules the layout-dependent setup for ContextIdle.
                Loaded += (sender, args) =>
                {
                    // Every item must be a FrameworkElement: Cast throws otherwise. This lambda
                    // has no catch of its own, because the constructor's try only covers
                    // subscribing, not the later call.
                    foreach (var item in Items.Cast<FrameworkElement>())
                    {
                        m_items.Push(item);
                        // AddValueChanged keeps the handler attached to the item until
                        // RemoveValueChanged runs in Unloaded, which is why each item is also
                        // pushed onto m_items.
                        DependencyPropertyDescriptor
                            .FromProperty(VisibilityProperty, typeof(FrameworkElement))
                            .AddValueChanged(item, OnItemVisibilityChanged);
                    }

                    // Without a PART_Header selector the rest is skipped, so m_initLoaded and
                    // m_loaded stay false and neither the marker nor the height logic ever runs.
                    var headerSelector = HeaderSelector;
                    if (headerSelector == null)
                    {
                        return;
                    }

                    // The tab control's selection is read before the header is refilled, so the
                    // header can be pointed back at the same item afterwards.
                    var selectedItem = SelectedItem;

                    // The header's items are the tab items themselves, filtered to the visible
                    // ones, so header indexes can differ from Items indexes. Example: with items
                    // A, B and C and B collapsed, the header holds A and C, and C is header index
                    // 1 but Items index 2. A later Visibility change does not refresh the header
                    // by itself; OnItemVisibilityChanged assigns the query again.
                    headerSelector.ItemsSource = Items.Cast<FrameworkElement>()
                        .Where(c => c.Visibility == Visibility.Visible);

                    if (selectedItem != null)
                    {
                        headerSelector.SelectedItem = selectedItem;
                    }
                    else if (headerSelector.Items.Count > 0)
                    {
                        // On the first load m_initLoaded is still false at this point, so the
                        // SelectionChanged this raises does not yet move the marker.
                        headerSelector.SelectedIndex = 0;
                    }

                    // From here on SelectionChanged calls SetFocusControl with its event args.
                    m_initLoaded = true;

                    // Use ContextIdle priority to ensure all XAML bindings are resolved
                    // Other priorities were failing due to asynchronous binding updates
                    Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
                   {
                       // With no visible item, the click hooks, key handler, tab-stop settings and
                       // marker placement below are all skipped, but m_loaded is still set.
                       if (headerSelector.Items.Count > 0)
                       {
                           var isFirstValidItem = true;
                           // Walks Items in tab order and maps each item to its header container.
                           // Hidden items have no container, and containers that are not
                           // ListBoxItems are dropped by OfType, so only ListBoxItem headers are
                           // pinned and hooked.
                           foreach (var item in Items.Cast<FrameworkElement>()
                               .Select(item => headerSelector.ItemContainerGenerator.ContainerFromItem(item))
                               .OfType<ListBoxItem>())
                           {
                               // Pins each header's width to its current measured width, so later
                               // changes to its content or style cannot resize it under the
                               // marker.
                               item.MinWidth = item.ActualWidth;
                               item.MaxWidth = item.ActualWidth;

                               // Only containers that exist at this moment are hooked. A container
                               // generated later, for example after OnItemVisibilityChanged
                               // refills the header, does not get this click handler.
                               item.PreviewMouseLeftButtonDown += ListBoxItemPreviewMouseLeftButtonDown;

                               // Only the first selected, loaded header gets this initial
                               // placement. From and To are equal and the duration is 10 ms at
                               // SpeedRatio 3, so the marker jumps into place.
                               // RetrieveFocusControlMargin also sets the marker's Width as a side
                               // effect.
                               if (isFirstValidItem && item.IsSelected && item.IsLoaded)
                               {
                                   isFirstValidItem = false;

                                   var margin = RetrieveFocusControlMargin(item);

                                   var animation = new ThicknessAnimation
                                   {
                                       From = margin,
                                       To = margin,
                                       Duration = new Duration(TimeSpan.FromMilliseconds(10)),
                                       SpeedRatio = 3
                                   };

                                   // With the default HoldEnd fill behaviour the animated Margin
                                   // stays in effect after the clock ends, so later moves must
                                   // also use storyboards to override it; AnimateMargin does this.
                                   Storyboard.SetTargetProperty(animation, new PropertyPath(MarginProperty));
                                   animation.TryFreeze();

                                   var storyboard = new Storyboard();

                                   Timeline.SetDesiredFrameRate(storyboard, AnimationHelper.DesiredFrameRate);
                                   storyboard.Children.Add(animation);
                                   storyboard.TryFreeze();
                                   storyboard.Begin(m_focusControl);
                               }
                           }

                           // Add keyboard event handlers to the header selector
                           headerSelector.PreviewKeyDown += HeaderSelectorPreviewKeyDown;

                           // Make the header selector focusable to enable keyboard events
                           headerSelector.Focusable = true;
                           // Together with the PreviewKeyDown hook above, this makes the header
                           // the keyboard target. That hook is added without handledEventsToo, so
                           // it does not run again for keys that the control's own PreviewKeyDown
                           // already handled on the way down.
                           headerSelector.IsTabStop = true;

                           // For a ListBox header, turning off the built-in arrow navigation stops
                           // the list from moving its selection on its own. Each arrow press
                           // therefore changes the selection once, through
                           // HeaderSelectorPreviewKeyDown, and TabNavigation Once makes the whole
                           // strip a single tab stop.
                           if (headerSelector is ListBox listBox)
                           {
                               // Arrow keys are handled by the key handlers of this control
                               KeyboardNavigation.SetDirectionalNavigation(listBox, KeyboardNavigationMode.None);
                               KeyboardNavigation.SetTabNavigation(listBox, KeyboardNavigationMode.Once);
                               // Ctrl+Tab does not cycle through the header items.
                               KeyboardNavigation.SetControlTabNavigation(listBox, KeyboardNavigationMode.None);

                               // Enable selection changed events
                               listBox.SelectionMode = SelectionMode.Single;
                           }

                           // Ensure the selected item is properly aligned and focusable
                           SetFocusControl();

                           // Ensure focus control is visible
                           if (m_focusControl != null)
                           {
                               m_focusControl.Visibility = Visibility.Visible;
                           }
                       }

                       // Apply enhanced accessibility focus visuals if enabled
                       if (m_enhancedAccessibility)
                       {
                           // TryFindResource returns null instead of throwing when the key is
                           // missing, leaving the default focus visual.
                           // ApplyAccessibilityFocusBorders uses FindResource, which throws, and
                           // relies on its own catch.
                           var focusVisualStyle = TryFindResource("EnhancedAccessibilityFocusVisual") as Style;
                           if (focusVisualStyle != null)
                           {
                               FocusVisualStyle = focusVisualStyle;
                           }
                       }

                       // Apply global focus visual to ensure all focusable elements have accessibility borders
                       ApplyAccessibilityFocusBorders(this);

                       // From now on ArrangeOverride sizes the control to the header plus the
                       // content.
                       m_loaded = true;
                   }));
                };

                // Detaches the Visibility listeners and stops the height override. m_initLoaded
                // stays true, so a later Loaded re-adds the listeners and SelectionChanged keeps
                // moving the marker.
                Unloaded += (sender, args) =>
                {
                    foreach (var item in m_items)
                    {
                        DependencyPropertyDescriptor
                            .FromProperty(VisibilityProperty, typeof(FrameworkElement))
                            .RemoveValueChanged(item, OnItemVisibilityChanged);
                    }

                    // A later Loaded starts from an empty list and pushes each item again.
                    m_items.Clear();

                    m_loaded = false;
                };

                // SelectionChanged is a bubbling routed event, so this handler also runs for
                // changes raised by the header selector and by selectors inside the tab content.
                // SetFocusControl returns when the added item is not one of the header's items.
                SelectionChanged += (sender, args) =>
                {
                    if (m_initLoaded)
                    {
                        SetFocusControl(args);
                    }
                };
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Change callback for HighlightColor; reads the current value from the instance that
        /// changed into the static field.
        /// </summary>
        private static void PropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is ExtendedTabControl control)
            {
                HighlightBrushColor = control.HighlightColor;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets/Sets the highlight color of an control's item.
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the highlight color of an control's item.")]
        public Color HighlightColor
        {
            get => (Color)GetValue(HighlightColorProperty);
            set => SetValue(HighlightColorProperty, value);
        }

        /// <summary>
        /// Gets/Sets the control's items margin.
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the control's items margin.")]
        public Thickness ItemsMargin
        {
            get => (Thickness)GetValue(ItemsMarginProperty);
            set => SetValue(ItemsMarginProperty, value);
        }

        /// <summary>
        /// Gets/Sets the distance between control's items.
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the distance between control's items.")]
        public Thickness ItemsDistance
        {
            get => (Thickness)GetValue(ItemsDistanceProperty);
            set => SetValue(ItemsDistanceProperty, value);
        }

        /// <summary>
        /// Gets/Sets the selection bar brush.
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the selection bar brush.")]
        public Brush SelectionBrush
        {
            get => (Brush)GetValue(SelectionBrushProperty);
            set => SetValue(SelectionBrushProperty, value);
        }

        /// <summary>
        /// Gets/Sets the selection bar thickness.
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the selection bar thickness.")]
        public Thickness SelectionThickness
        {
            get => (Thickness)GetValue(SelectionThicknessProperty);
            set => SetValue(SelectionThicknessProperty, value);
        }

        /// <summary>
        /// Gets/Sets the selection content border brush.
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the selection content border brush.")]
        public Brush ContentBorderBrush
        {
            get => (Brush)GetValue(ContentBorderBrushProperty);
            set => SetValue(ContentBorderBrushProperty, value);
        }

        /// <summary>
        /// Gets/Sets the selection content border thickness.
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the selection content border thickness.")]
        public Thickness ContentBorderThickness
        {
            get => (Thickness)GetValue(ContentBorderThicknessProperty);
            set => SetValue(ContentBorderThicknessProperty, value);
        }

        /// <summary>
        /// Gets/Sets the command to be called when the selection changes by user action (mouse or keyboard).
        /// </summary>
        [CategoryAttribute("CALBEREL Additional")]
        [DescriptionAttribute("Gets/Sets the command to be called when the selection changes by user action (mouse or keyboard).")]
        public ICommand UserHasChangedSelectionCommand
        {
            get => (ICommand)GetValue(UserHasChangedSelectionCommandProperty);
            set => SetValue(UserHasChangedSelectionCommandProperty, value);
        }

        /// <summary>
        /// Gets the header selector.
        /// </summary>
        public Selector HeaderSelector
        {
            // Resolved lazily because callers can run before the template has been applied;
            // ApplyTemplate forces the template when GetTemplateChild finds nothing. It returns
            // null when the template has no Selector named PART_Header, and then tries again on
            // the next access.
            get
            {
                if (m_headerSelector == null)
                {
                    m_headerSelector = GetTemplateChild("PART_Header") as Selector;

                    if (m_headerSelector == null)
                    {
                        ApplyTemplate();

                        m_headerSelector = GetTemplateChild("PART_Header") as Selector;
                    }
                }

                return m_headerSelector;
            }
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Reads the marker and the content border again each time a template is applied; either
        /// can be null. The header selector is looked up separately by HeaderSelector.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_focusControl = GetTemplateChild("PART_FocusControl") as FrameworkElement;
            m_contentBorder = GetTemplateChild("PART_ContentBorder") as Border;
        }

        /// <summary>
        /// Gives UI Automation an ExtendedTabControlAutomationPeer instead of the TabControl peer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ExtendedTabControlAutomationPeer(this);
        }

        /// <summary>
        /// After loading, the arrange height becomes the header's desired height. The content
        /// border's desired height is added only when that border already has a rendered height and
        /// its presenter holds content. Example: a header of 40 and a content border of 200 give
        /// 240; with an empty presenter the height is 40. Before loading, the given size passes
        /// through unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (m_loaded)
            {
                var height = HeaderSelector.DesiredSize.Height;

                // ContentBorder is Border with Child being ContentPresenter
                if (m_contentBorder != null && m_contentBorder.ActualHeight > 0 &&
                    m_contentBorder.Child is ContentPresenter childPresenter &&
                    childPresenter.Content != null)
                {
                    height += m_contentBorder.DesiredSize.Height;
                }

                arrangeBounds.Height = height;
            }

            return base.ArrangeOverride(arrangeBounds);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Handles PreviewKeyDown event to provide better keyboard navigation and accessibility.
        /// </summary>
        private void ExtendedTabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Sees key events as they tunnel down, before the header does. Tab is left alone so
            // focus can leave the control. Navigation keys go to HeaderSelectorPreviewKeyDown only
            // when they come from this control or from inside the header, so arrow keys typed into
            // the tab content keep their usual meaning. Enter and Space are not forwarded here;
            // they reach the header's own handler.
            try
            {
                // Let Tab key pass through to handle focus movement out of this control
                if (e.Key == Key.Tab)
                {
                    return;
                }

                // Handle arrow key navigation when this control has focus
                if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End ||
                    e.Key == Key.PageUp || e.Key == Key.PageDown)
                {
                    var headerSelector = HeaderSelector;
                    if (headerSelector != null && (ReferenceEquals(e.OriginalSource, this) ||
                        (e.OriginalSource is Visual source && headerSelector.IsAncestorOf(source))))
                    {
                        HeaderSelectorPreviewKeyDown(headerSelector, e);
                        if (e.Handled)
                        {
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles GotFocus event to ensure proper focus handover to the selector.
        /// </summary>
        private void ExtendedTabControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus is redirected only when keyboard focus is neither on this control nor inside
            // it. A GotFocus that bubbles up from a child that now holds keyboard focus changes
            // nothing.
            try
            {
                // When we receive focus, redirect it to the header selector to ensure
                // proper keyboard navigation and focus indication
                var headerSelector = HeaderSelector;
                if (headerSelector != null && !IsKeyboardFocusWithin)
                {
                    headerSelector.Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Finds the first focusable child element within a parent.
        /// </summary>
        private FrameworkElement FindFirstFocusableChild(DependencyObject parent)
        {
            // Depth-first search of the visual tree in child order. A visible, enabled, focusable
            // element is returned at once, unless it is a Control that is not a tab stop; in that
            // case its children are searched instead. Returns null for a null parent, when nothing
            // qualifies, or on any exception.
            try
            {
                if (parent == null)
                {
                    return null;
                }

                var childCount = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < childCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child is FrameworkElement element && element.Focusable && element.IsEnabled &&
                        element.Visibility == Visibility.Visible)
                    {
                        // Check if it's a control (not just any focusable element)
                        if (element is Control control)
                        {
                            if (control.IsTabStop)
                            {
                                return control;
                            }
                        }
                        else
                        {
                            return element;
                        }
                    }

                    // Recursively search in child elements
                    var focusableChild = FindFirstFocusableChild(child);
                    if (focusableChild != null)
                    {
                        return focusableChild;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps the header in step with a selection and moves the marker. Called with args from
        /// SelectionChanged, it follows the first added item. Called without args from Loaded and
        /// OnItemVisibilityChanged, it takes the header's SelectedIndex and writes that item back
        /// to both selectors. It does nothing without a header selector or a marker.
        /// </summary>
        private void SetFocusControl(SelectionChangedEventArgs args = null)
        {
            var headerSelector = HeaderSelector;
            if (headerSelector != null && m_focusControl != null)
            {
                // When the added item differs from the header's selection, it is copied into the
                // header. If the header does not list it, as for a hidden tab or an item from a
                // selector inside the content, the method returns without moving the marker.
                if (args != null && args.AddedItems is { Count: > 0 } &&
                    headerSelector.SelectedItem != args.AddedItems[0])
                {
                    if (headerSelector.Items.Contains(args.AddedItems[0]))
                    {
                        headerSelector.SelectedItem = args.AddedItems[0];
                    }
                    else
                    {
                        return;
                    }
                }

                // The else branch handles a header with no selection.
                if (headerSelector.SelectedIndex > -1)
                {
                    ListBoxItem item;
                    if (args != null)
                    {
                        item = headerSelector.ItemContainerGenerator.ContainerFromItem(headerSelector.SelectedItem) as ListBoxItem;
                    }
                    else
                    {
                        // Keeps the index lookups below within the header's item count.
                        var selectedIndex = headerSelector.SelectedIndex;
                        if (selectedIndex >= headerSelector.Items.Count)
                        {
                            return;
                        }

                        item = headerSelector.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem;
                        headerSelector.SelectedItem = headerSelector.Items[selectedIndex];
                        // When this changes the tab control's selection, SelectionChanged fires
                        // and re-enters this method with args before this call continues.
                        SelectedItem = headerSelector.Items[selectedIndex];
                    }

                    // A container with no height has not been laid out, so its position cannot be
                    // used; in that case, or while the header is hidden, the marker stays where it
                    // is.
                    if (item != null && item.ActualHeight > 0 && headerSelector.IsVisible)
                    {
                        // The slide is animated only on the SelectionChanged path and when
                        // AnimationHelper.FrameRateCategory is not Default; otherwise
                        // AnimateMargin jumps straight to the new margin.
                        AnimateMargin(m_focusControl, RetrieveFocusControlMargin(item), args != null && AnimationHelper.FrameRateCategory != FrameRateCategory.Default);
                        // This also tries to move keyboard focus to the header item, for
                        // selections made in code as well as by the user.
                        AnnounceSelectionChange(item, headerSelector.SelectedIndex, headerSelector.Items.Count);
                        
                        // CRITICAL: Ensure content presenter is focusable and has proper accessibility
                        EnsureContentAccessibility();
                        
                        // Execute the command of a newly selected ButtonBase item
                        if (args != null && args.AddedItems is { Count: > 0 } && 
                            args.AddedItems[0] is ButtonBase buttonBase)
                        {
                            // This is a ButtonBase list tab header - execute its command
                            if (buttonBase.Command != null && buttonBase.Command.CanExecute(buttonBase.CommandParameter))
                            {
                                // Runs for every selection that gets this far, whether it came
                                // from a click, a key or code, and only when the command reports
                                // that it can execute.
                                buttonBase.Command.Execute(buttonBase.CommandParameter);
                            }
                        }
                    }
                }
                else
                {
                    // With nothing selected the marker is collapsed, and its margin is written
                    // back to zero only when some side is positive.
                    if (m_focusControl.Visibility != Visibility.Collapsed)
                    {
                        m_focusControl.Visibility = Visibility.Collapsed;
                    }

                    if (m_focusControl.Margin.Left > 0 || m_focusControl.Margin.Top > 0 || m_focusControl.Margin.Right > 0 || m_focusControl.Margin.Bottom > 0)
                    {
                        m_focusControl.Margin = new Thickness();
                    }
                }
            }
        }

        /// <summary>
        /// Computes the marker margin relative to the header from two GetAbsolutePlacement
        /// rectangles. Left is the item's X minus the header's X plus 1. Top is the item's top
        /// minus the header's top plus the item's height minus 2, which puts the marker near the
        /// item's bottom edge. Example: a header at (100, 50) and an item at (180, 52) sized 60 by
        /// 30 give a width of 58 and a margin of (81, 30, 0, 0). The Width is not set when the item
        /// is 2 pixels wide or less.
        /// </summary>
        private Thickness RetrieveFocusControlMargin(FrameworkElement item)
        {
            var placement1 = HeaderSelector.GetAbsolutePlacement();
            var placement2 = item.GetAbsolutePlacement();
            var width = placement2.Width - 2;
            if (width > 0)
            {
                m_focusControl.Width = width;
            }
            return new Thickness(placement2.X - placement1.X + 1, placement2.TopLeft.Y - placement1.TopLeft.Y + placement2.Height - 2, 0, 0);
        }

        /// <summary>
        /// Runs when a watched item's Visibility changes. It refills the header with the items now
        /// visible and points the header back at the tab control's selection. At ContextIdle it
        /// then places the marker again, or collapses the marker when no item is visible.
        /// </summary>
        private async void OnItemVisibilityChanged(object sender, EventArgs args)
        {
            var headerSelector = HeaderSelector;
            if (headerSelector != null)
            {
                var selectedItem = SelectedItem;

                // Assigning the query again makes the header enumerate it anew, which is how a tab
                // that was just hidden or shown leaves or joins the header.
                headerSelector.ItemsSource = Items.Cast<FrameworkElement>()
                    .Where(c => c.Visibility == Visibility.Visible);

                if (selectedItem != null)
                {
                    headerSelector.SelectedItem = selectedItem;
                }
            }

            // The placement waits until pending higher-priority dispatcher work such as layout has
            // run. HeaderSelector and the marker are checked again because the template may lack
            // either part.
            await Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
            {
                if (HeaderSelector == null || m_focusControl == null)
                {
                    return;
                }

                if (HeaderSelector.Items.Count > 0)
                {
                    SetFocusControl();
                    m_focusControl.Visibility = Visibility.Visible;
                }
                else
                {
                    m_focusControl.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Starts a storyboard that moves the target's Margin to margin. It returns early when the
        /// new Top is negative, or when both Left and Top are within 0.75 pixels of the current
        /// margin. A visible target with canAnimate set slides over 300 ms; otherwise a 10 ms
        /// animation from margin to margin at SpeedRatio 3 sets it almost at once.
        /// </summary>
        private void AnimateMargin(FrameworkElement target, Thickness margin, bool canAnimate)
        {
            if (margin.Top < 0 || (Math.Abs(target.Margin.Left - margin.Left) < 0.75 && Math.Abs(target.Margin.Top - margin.Top) < 0.75))
            {
                return;
            }

            ThicknessAnimationBase animation;

            if (target.Visibility == Visibility.Visible && canAnimate)
            {
                animation = new ThicknessAnimationUsingKeyFrames
                {
                    BeginTime = new TimeSpan(0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(300))
                };

                var frame = new SplineThicknessKeyFrame(margin);
                frame.TryFreeze();

                var parentAnimation = (ThicknessAnimationUsingKeyFrames)animation;

                // Moving down, the marker first drops at the old Left and then slides sideways;
                // moving up, it first slides at the old Top and then rises. Example: from (20, 30)
                // to (120, 70) it passes (20, 70), and from (120, 70) to (20, 30) it also passes
                // (20, 70). With equal Tops only the final frame exists. No frame sets a KeyTime,
                // so the default uniform timing shares the 300 ms evenly between them.
                if (margin.Top > m_prevMargin.Top)
                {
                    // Down
                    var subFrame = new SplineThicknessKeyFrame(
                        new Thickness(m_prevMargin.Left, margin.Top, m_prevMargin.Right, m_prevMargin.Bottom));

                    subFrame.TryFreeze();
                    parentAnimation.KeyFrames.Add(subFrame);
                }
                else if (margin.Top < m_prevMargin.Top)
                {
                    // Up
                    var subFrame = new SplineThicknessKeyFrame(
                        new Thickness(margin.Left, m_prevMargin.Top, m_prevMargin.Right, m_prevMargin.Bottom));

                    subFrame.TryFreeze();
                    parentAnimation.KeyFrames.Add(subFrame);
                }

                parentAnimation.KeyFrames.Add(frame);
            }
            else
            {
                animation = new ThicknessAnimation
                {
                    From = margin,
                    To = margin,
                    Duration = new Duration(TimeSpan.FromMilliseconds(10)),
                    SpeedRatio = 3
                };
            }

            // The target property is Margin on whichever element Begin receives.
            Storyboard.SetTargetProperty(animation, new PropertyPath(MarginProperty));
            animation.TryFreeze();

            var storyboard = new Storyboard();

            Timeline.SetDesiredFrameRate(storyboard, AnimationHelper.DesiredFrameRate);
            storyboard.Children.Add(animation);
            storyboard.TryFreeze();
            storyboard.Begin(target);

            // Recorded only after a storyboard has started, so an early return keeps the older
            // value for the next direction check.
            m_prevMargin = margin;
        }

        /// <summary>
        /// Handles keyboard events for the header selector to enable keyboard navigation.
        /// </summary>
        private void HeaderSelectorPreviewKeyDown(object sender, KeyEventArgs args)
        {
            // Moves the header selection for navigation keys and sends focus into the content for
            // Enter or Space. All indexes are header indexes, so only visible tabs count. With
            // nothing selected the current index is -1: Right then selects the first header, Left
            // does nothing, and Home and PageUp go to 0. Any exception is swallowed.
            try
            {
                var headerSelector = HeaderSelector;
                if (headerSelector == null)
                {
                    return;
                }

                var selectedItem = headerSelector.SelectedItem;
                var currentIndex = headerSelector.Items.IndexOf(selectedItem);
                
                // Handle navigation keys
                var newIndex = currentIndex;
                var totalItems = headerSelector.Items.Count;

                switch (args.Key)
                {
                    case Key.Left:
                        if (currentIndex > 0)
                            newIndex = currentIndex - 1;
                        break;
                        
                    case Key.Right:
                        if (currentIndex < totalItems - 1)
                            newIndex = currentIndex + 1;
                        break;
                        
                    case Key.Home:
                        newIndex = 0;
                        break;
                        
                    case Key.End:
                        // With no header items this gives -1, which the range check below rejects.
                        newIndex = totalItems - 1;
                        break;
                        
                    case Key.PageUp:
                        // Example: with 8 headers at index 3, PageUp goes to max(0, -2) = 0 and
                        // PageDown to min(7, 8) = 7.
                        newIndex = Math.Max(0, currentIndex - 5); // Skip 5 items
                        break;
                        
                    case Key.PageDown:
                        newIndex = Math.Min(totalItems - 1, currentIndex + 5); // Skip 5 items
                        break;

                    case Key.Enter:
                    case Key.Space:
                        // CRITICAL: Move focus to the tab content when Enter/Space is pressed
                        // This ensures screen readers announce the content of the selected tab
                        
                        var contentPresenter = (m_contentBorder?.Child as ContentPresenter);
                        // After a selection has been placed, EnsureContentAccessibility has made
                        // the presenter focusable, so its own Focus is tried first. Next comes the
                        // first suitable element inside it, and failing both, focus moves to the
                        // element after the header. The key is marked handled only when a focus
                        // move succeeds.
                        if (contentPresenter != null)
                        {
                            // Try to focus the content presenter itself first
                            if (contentPresenter.Focusable)
                            {
                                if (contentPresenter.Focus())
                                {
                                    args.Handled = true;
                                    return;
                                }
                            }
                            
                            // If content presenter is not focusable, try to find the first focusable child
                            var firstFocusable = FindFirstFocusableChild(contentPresenter);
                            if (firstFocusable != null && firstFocusable.Focus())
                            {
                                args.Handled = true;
                                return;
                            }
                        }
                        
                        // If no content presenter or focusable child found, move to next control
                        var traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
                        if (headerSelector.MoveFocus(traversalRequest))
                        {
                            args.Handled = true;
                        }
                        return;
                }

                // If index changed, update selection
                if (newIndex != currentIndex && newIndex >= 0 && newIndex < totalItems)
                {
                    // Use ExecuteUserHasChangedSelectionCommand to update all related components
                    var itemToSelect = headerSelector.Items[newIndex];
                    // The selection is not changed here. The bound command or the fallback in
                    // ExecuteUserHasChangedSelectionCommand changes it, and the marker then
                    // follows through SelectionChanged.
                    ExecuteUserHasChangedSelectionCommand(itemToSelect);
                    args.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles mouse clicks on header items for tab selection.
        /// </summary>
        private void ListBoxItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // Runs on the tunnelling mouse-down, before the ListBoxItem selects itself. It passes
            // the clicked header's item to ExecuteUserHasChangedSelectionCommand and leaves the
            // event unhandled, so the list's normal click selection still follows.
            try
            {
                if (sender is DependencyObject container)
                {
                    var item = HeaderSelector.ItemContainerGenerator.ItemFromContainer(container);
                    ExecuteUserHasChangedSelectionCommand(item);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Announces selection changes to screen readers
        /// </summary>
        private void AnnounceSelectionChange(ListBoxItem selectedItem, int selectedIndex, int totalCount)
        {
            // Tells assistive technology about a new selection. It focuses the header item and
            // takes a tab name from the container's DataContext, preferring a ButtonBase's Content
            // and falling back to "Tab". Each automation event is raised only when UI Automation
            // reports a listener for it. The content presenter's automation name becomes the tab
            // name followed by " content".
            try
            {
                if (selectedItem == null) return;

                // CRITICAL: Focus the selected tab item to ensure screen reader announces it
                try
                {
                    // Only NullReferenceException is caught here; any other exception from Focus
                    // falls to the outer catch and skips every announcement below.
                    selectedItem.Focus();
                }
                catch (NullReferenceException)
                {
                    // Ignore if focus transfer fails
                }

                // Get tab name using consistent approach
                string tabName = (selectedItem.DataContext?.ToString()) ?? "Tab";
                
                // Check if this is a ButtonBase tab (like AgentsButtonTabItem)
                if (selectedItem.DataContext is ButtonBase buttonBase && buttonBase.Content != null)
                {
                    tabName = buttonBase.Content.ToString();
                }
                
                // Raise element selected event on the selected tab item
                if (AutomationPeer.ListenerExists(AutomationEvents.SelectionItemPatternOnElementSelected))
                {
                    var itemPeer = UIElementAutomationPeer.CreatePeerForElement(selectedItem);
                    itemPeer?.RaiseAutomationEvent(AutomationEvents.SelectionItemPatternOnElementSelected);
                }

                // Raise focus changed event on the header selector
                if (AutomationPeer.ListenerExists(AutomationEvents.AutomationFocusChanged))
                {
                    var headerSelector = HeaderSelector;
                    if (headerSelector != null)
                    {
                        var headerPeer = UIElementAutomationPeer.CreatePeerForElement(headerSelector);
                        headerPeer?.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
                    }
                }

                // CRITICAL: Enhance the content presenter's automation properties
                var contentPresenter = (m_contentBorder?.Child as ContentPresenter);
                if (contentPresenter != null)
                {
                    // Ensure content can be announced
                    AutomationProperties.SetName(contentPresenter, $"{tabName} content");
                    
                    // Raise content change events
                    if (AutomationPeer.ListenerExists(AutomationEvents.LiveRegionChanged))
                    {
                        var contentPeer = UIElementAutomationPeer.CreatePeerForElement(contentPresenter);
                        contentPeer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                    }
                    
                    // Raise property change events to trigger fresh announcements
                    if (AutomationPeer.ListenerExists(AutomationEvents.PropertyChanged))
                    {
                        var contentPeer = UIElementAutomationPeer.CreatePeerForElement(contentPresenter);
                        // The old value passed is always the fixed text "Tab content", whatever
                        // the previous name was.
                        contentPeer?.RaisePropertyChangedEvent(AutomationElementIdentifiers.NameProperty, 
                            "Tab content", $"{tabName} content");
                    }
                }

                // Additional event to force screen reader to re-read the control
                if (AutomationPeer.ListenerExists(AutomationEvents.MenuOpened))
                {
                    var selfPeer = UIElementAutomationPeer.CreatePeerForElement(this);
                    selfPeer?.RaiseAutomationEvent(AutomationEvents.MenuOpened);
                }
            }
            catch (Exception)
            {
                // Silently handle announcement errors to avoid breaking core functionality
            }
        }

        /// <summary>
        /// Ensures the content presenter is properly configured for accessibility
        /// </summary>
        private void EnsureContentAccessibility()
        {
            // Prepares the content presenter after each marker placement. It becomes focusable,
            // Tab keeps focus inside it, and Ctrl+Tab treats it as a single stop. Its name and
            // help text come from GetSelectedTabName. Because this runs after
            // AnnounceSelectionChange, its name replaces the one set there whenever
            // GetSelectedTabName returns text.
            try
            {
                var contentPresenter = (m_contentBorder?.Child as ContentPresenter);
                if (contentPresenter != null)
                {
                    // Make sure content presenter is focusable for screen reader announcements
                    contentPresenter.Focusable = true;
                    
                    // Set proper tab navigation
                    KeyboardNavigation.SetTabNavigation(contentPresenter, KeyboardNavigationMode.Contained);
                    KeyboardNavigation.SetControlTabNavigation(contentPresenter, KeyboardNavigationMode.Once);
                    
                    // Ensure automation properties are set
                    var tabName = GetSelectedTabName();
                    if (!string.IsNullOrEmpty(tabName))
                    {
                        AutomationProperties.SetName(contentPresenter, $"{tabName} content");
                        AutomationProperties.SetHelpText(contentPresenter, $"Content for {tabName} tab");
                    }
                }
            }
            catch (Exception)
            {
                // Ignore errors in accessibility enhancements
            }
        }

        /// <summary>
        /// Gets the name of the currently selected tab for accessibility purposes
        /// </summary>
        internal string GetSelectedTabName()
        {
            // Takes the name from, in order, a ButtonBase item's Content, an XTabItem's Header, or
            // the item's ToString. It returns "Selected Tab" when nothing is selected or an
            // exception occurs. An XTabItem without a header yields null, and
            // EnsureContentAccessibility skips that.
            try
            {
                var selectedItem = SelectedItem;
                
                // Check if this is a ButtonBase tab (like AgentsButtonTabItem)
                if (selectedItem is ButtonBase buttonBase && buttonBase.Content != null)
                {
                    // Use the ButtonBase Content property
                    return buttonBase.Content.ToString();
                }
                else if (selectedItem is XTabItem xTabItem)
                {
                    var header = xTabItem.Header;
                    return header?.ToString();
                }
                else
                {
                    return selectedItem?.ToString() ?? "Selected Tab";
                }
            }
            catch (Exception)
            {
                return "Selected Tab";
            }
        }

        /// <summary>
        /// Executes the UserHasChangedSelectionCommand when selection changes by user action
        /// </summary>
        private void ExecuteUserHasChangedSelectionCommand(object nextSelectedItem)
        {
            // Routes a selection made by the user. A bound UserHasChangedSelectionCommand receives
            // the item and must select it itself. When no command is bound, or CanExecute returns
            // false, the header and the tab control are selected directly, and a null item then
            // does nothing.
            try
            {
                var command = UserHasChangedSelectionCommand;
                bool commandExecuted = false;
                
                if (command != null && command.CanExecute(nextSelectedItem))
                {
                    command.Execute(nextSelectedItem);
                    commandExecuted = true;
                }
                
                // Handle selection directly if no command handler is present (for backward compatibility)
                if (!commandExecuted)
                {
                    var headerSelector = HeaderSelector;
                    if (headerSelector != null && nextSelectedItem != null)
                    {
                        // The header is set first, and the resulting selection change moves the
                        // marker. The index is looked up in Items and range-checked against
                        // Items.
                        headerSelector.SelectedItem = nextSelectedItem;
                        
                        // Items also holds hidden tabs, so this index can exceed the header index.
                        // Example: with A, a collapsed B and C, picking C at header index 1 sets
                        // SelectedIndex to 2, and the SelectionChanged that follows moves the
                        // marker.
                        var itemIndex = Items.IndexOf(nextSelectedItem);
                        if (itemIndex >= 0 && itemIndex < Items.Count)
                        {
                            SelectedIndex = itemIndex;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recursively applies focus visual style to all focusable elements within the parent when enhanced accessibility is enabled.
        /// </summary>
        private void ApplyAccessibilityFocusBorders(DependencyObject parent)
        {
            // Walks the whole visual tree below parent and gives every element that is focusable
            // at that moment the EnhancedAccessibilityFocusVisual style; elements that enter the
            // tree later are not visited. The style is looked up again in every recursive call. A
            // missing key makes FindResource throw, and the empty catch turns that into a silent
            // stop.
            try
            {
                if (!m_enhancedAccessibility)
                {
                    return;
                }

                var focusVisualStyle = FindResource("EnhancedAccessibilityFocusVisual") as Style;
                if (focusVisualStyle == null)
                {
                    return;
                }

                var childCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < childCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child is FrameworkElement element)
                    {
                        // Apply only to focusable elements
                        if (element.Focusable)
                        {
                            // Apply accessibility focus visual style
                            if (m_enhancedAccessibility)
                            {
                                element.FocusVisualStyle = focusVisualStyle;
                            }
                        }
                    }
                    // Recursive call for nested parents
                    ApplyAccessibilityFocusBorders(child);
                }
            }
            catch {}
        }

        #endregion
    }
}
