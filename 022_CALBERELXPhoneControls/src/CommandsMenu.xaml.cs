/*
 * Shows a list of XPCommand objects as a WPF menu and keeps its root items in step with each
 * command's state. Assigning ItemsSource fills the private m_commands list and registers several
 * things with a property observer: the first command's root toolbar, each non-separator command,
 * and any drop-down toolbar. Observer callbacks rebuild a filtered, sorted list that is handed to
 * the base Menu.ItemsSource. Hiding the control can clear that tracking, and showing it after
 * Unloaded registers the remaining root commands again. In horizontal layout, GetLayoutClip sizes
 * the grid columns or margins, while the key and mouse overrides open drop-downs, run commands and
 * hold neighbouring items still. SmartDispose detaches the handlers and drops the observer and the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;

// ReSharper disable ConditionIsAlwaysTrueOrFalse

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Keeps two lists. m_commands holds every tracked command, including non-root and hidden ones.
    /// The base Menu.ItemsSource gets only a filtered copy built by UpdateBaseItemsSource. The
    /// public ItemsSource property below hides Menu.ItemsSource, so the code writes
    /// base.ItemsSource explicitly when it means the displayed items.
    /// </summary>
    [Description("XPhone commands (XPCommand collection) menu.")]
    [Category("CALBEREL Additional")]
    public sealed class CommandsMenu : Menu, IATSmartDisposable
    {
        /// <summary>
        /// Event data for CommandsAvailableEvent, carrying whether any qualifying root command is
        /// visible.
        /// </summary>
        public sealed class CommandsMenuEventArgs : EventArgs
        {
            public CommandsMenuEventArgs(bool a_isAvailable)
            {
                IsAvailable = a_isAvailable;
            }

            public bool IsAvailable { get; }
        }

        /// <summary>
        /// Signature of CommandsAvailableEvent handlers. The sender is always the raising
        /// CommandsMenu.
        /// </summary>
        public delegate void CommandsAvailableEventHandle(object a_sender, CommandsMenuEventArgs a_args);

        public const string DummyTextBlock = "Dummy";
        /// <summary>
        /// Template part name that GetMenuPanel looks up first as a StackPanel and then as a Grid.
        /// </summary>
        private const string MenuPanelName = "MenuPanel";
        /// <summary>
        /// Minimum width, in device-independent units, that AdjustDropDown gives the last item when
        /// its drop-down arrow is visible.
        /// </summary>
        private const int LastDropDownItemWidth = 60;

        /// <summary>
        /// Passes the SynchronizationContext current at construction. The handlers are registered
        /// in the constructor, and the field is set to null by SmartDispose.
        /// </summary>
        private ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current, true, true);
        /// <summary>
        /// Neighbour that HandleMouseMove disabled while a drop-down was open. OnToggleUnchecked
        /// restores it and resets this field to null.
        /// </summary>
        private UIElement m_disabledPrevMenuItem;
        private UIElement m_disabledNextMenuItem;
        /// <summary>
        /// Set only by TriggerVisibility and never reset. Once it is set, IsVisible changes of
        /// commands and non-empty rebuilds raise CommandsAvailableEvent again.
        /// </summary>
        private bool m_triggerVisibility;
        /// <summary>
        /// Panel cache filled lazily by GetMenuPanel. Once found, it is not looked up again until
        /// SmartDispose clears it.
        /// </summary>
        private Panel m_menuPanel;
        /// <summary>
        /// Master list of tracked commands. It is the source that UpdateBaseItemsSource filters,
        /// and it can be handed back as the public ItemsSource by UpdateMenuItems.
        /// </summary>
        private ATObservableCollection<XPCommand> m_commands = new ATObservableCollection<XPCommand>(true);

        /// <summary>
        /// True from Unloaded until the next show. OnIsVisibleChanged uses it to decide whether the
        /// observer registrations must be rebuilt.
        /// </summary>
        public bool IsUnloaded { get; private set; }
        /// <summary>
        /// Name plus a type-wide counter, assigned on Initialized. For example, two menus both
        /// named Toolbar get Toolbar0 and Toolbar1 in initialization order.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// When true, Command_IsVisibleChanged ignores IsVisible changes on root commands.
        /// UpdateMenuItems also passes the flag to UpdateBaseItemsSource, so hidden root commands
        /// are still listed.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Specifies whether root commands visibility is suppressed. " +
                     "If true then commands with IsVisible set to false will be displayed.")]
        public bool IsCommandVisibilitySuppressed { get; set; }

        private readonly IATLog m_logger = ATLogFactory.GetOrCreateClientLog("CALBEREL.XPhone.Commander");

        /// <summary>
        /// Shared by all instances. It only ever grows, giving each initialized menu a distinct
        /// DisplayName suffix.
        /// </summary>
        private static int s_count;

        /// <summary>
        /// Read by OnCommandsAvailable. When false, commands whose drop-down is visible do not
        /// count as available. A menu holding only such commands then raises CommandsAvailableEvent
        /// with false.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Specifies whether to consider drop down commands when visibility event will be triggered when no visible commands are available.")]
        public bool ConsiderDropDownCommands { get; set; } = true;

        /// <summary>
        /// Order, IsEnabled and IsChecked changes rebuild the displayed items. IsVisible changes
        /// first re-raise the availability event when it is armed. A change to the toolbar
        /// Collection pulls newly added commands into m_commands.
        /// </summary>
        public CommandsMenu()
        {
            m_observer.RegisterHandler<XPCommand>(XPCommand.OrderProperty, Command_PropertyChanged);
            m_observer.RegisterHandler<XPCommand>(XPCommand.IsVisibleProperty, Command_IsVisibleChanged);
            m_observer.RegisterHandler<XPCommand>(XPCommand.IsEnabledProperty, Command_PropertyChanged);
            m_observer.RegisterHandler<XPCommand>(XPCommand.IsCheckedProperty, Command_PropertyChanged);
            m_observer.RegisterHandler<XPCommandToolbar>(XPCommandToolbar.CollectionProperty, OnToolbarCollectionChanged);
            // Called after every RegisterHandler call, closing the registration before any source
            // is added in InitializeCommands.
            m_observer.CompleteRegistration();

            IsVisibleChanged += OnIsVisibleChanged;
            Initialized += OnInitialized;
            Unloaded += OnUnloaded;

            // Read once here and not followed afterwards. Callers may still override it through
            // the dependency property.
            IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
        }

        private void OnInitialized(object a_sender, EventArgs a_args)
        {
            // Post-increment: the first menu initialized gets suffix 0 and the counter moves on to
            // 1.
            DisplayName = Name + s_count++;
        }

        private void OnUnloaded(object a_sender, RoutedEventArgs a_args)
        {
            // Tracking is not released here. The flag only tells the next show to drop non-root
            // commands and register the rest with the observer again.
            IsUnloaded = true;
            m_logger.TRACE("CommandsMenu~{0}.Unloaded", Name);
        }

        #region happy users properties

        [Category("CALBEREL Additional")]
        [Description("Gets/Sets the highlight brush for highlighted items.")]
        public Brush HighlightBrush
        {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }

        public static readonly DependencyProperty HighlightBrushProperty =
            DependencyProperty.Register(nameof(HighlightBrush), typeof(Brush), typeof(CommandsMenu), new PropertyMetadata(null));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's items texts are visible.")]
        public bool IsItemTextVisible
        {
            get { return (bool)GetValue(IsItemTextVisibleProperty); }
            set { SetValue(IsItemTextVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsItemTextVisibleProperty =
          DependencyProperty.Register(nameof(IsItemTextVisible), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(true));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control allows unmonitoring when it gets hidden.")]
        public bool IsUnmonitoringEnabled
        {
            get { return (bool)GetValue(IsUnmonitoringEnabledProperty); }
            set { SetValue(IsUnmonitoringEnabledProperty, value); }
        }

        /// <summary>
        /// Defaults to true. In that state, hiding the control clears the observer and m_commands,
        /// and the shown items stay until the next rebuild.
        /// </summary>
        public static readonly DependencyProperty IsUnmonitoringEnabledProperty =
            DependencyProperty.Register(nameof(IsUnmonitoringEnabled), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(true));
        
        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's drop-down indicator background color is inverted. It applies to a CommandsMenu which is placed on a dark surface.")]
        public bool IsDropDownIndicatorColorInverted
        {
            get { return (bool)GetValue(IsDropDownIndicatorColorInvertedProperty); }
            set { SetValue(IsDropDownIndicatorColorInvertedProperty, value); }
        }

        public static readonly DependencyProperty IsDropDownIndicatorColorInvertedProperty =
          DependencyProperty.Register(nameof(IsDropDownIndicatorColorInverted), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(false));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's items texts are visible.")]
        public bool IgnoreHighlightBrushOnRootLevel
        {
            get { return (bool)GetValue(IgnoreHighlightBrushOnRootLevelProperty); }
            set { SetValue(IgnoreHighlightBrushOnRootLevelProperty, value); }
        }

        /// <summary>
        /// PropertyMetadata without a default value makes the default the type's default, false.
        /// </summary>
        public static readonly DependencyProperty IgnoreHighlightBrushOnRootLevelProperty =
        DependencyProperty.Register(nameof(IgnoreHighlightBrushOnRootLevel), typeof(bool), typeof(CommandsMenu), new PropertyMetadata());

        //++

        [Category("CALBEREL Additional")]
        [Description("Defines the orientation that the control layout can have (items display orientation: horizontal or vertical aligned).")]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Defaults to Horizontal. AdjustToolbar, HandleMouseMove, HandleBoundaryNavigation and
        /// IsRootDropDownCommand all do nothing in Vertical orientation.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
          DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(CommandsMenu), new PropertyMetadata(Orientation.Horizontal));

        //++

        [Category("CALBEREL Additional")]
        [Description("Gets/Sets the items margin.")]
        public Thickness ItemsMargin
        {
            get { return (Thickness)GetValue(ItemsMarginProperty); }
            set { SetValue(ItemsMarginProperty, value); }
        }

        /// <summary>
        /// Defaults to 2,0,2,0. AdjustMargins derives the tightened margins of adjacent item pairs
        /// from these values.
        /// </summary>
        public static readonly DependencyProperty ItemsMarginProperty =
            DependencyProperty.Register(nameof(ItemsMargin), typeof(Thickness), typeof(CommandsMenu), new PropertyMetadata(new Thickness(2, 0, 2, 0)));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's items are framed.")]
        public bool HasItemFrame
        {
            get { return (bool)GetValue(HasItemFrameProperty); }
            set { SetValue(HasItemFrameProperty, value); }
        }

        /// <summary>
        /// When true, AdjustMargins never takes the branch that stretches the last item's
        /// rectangle, and falls back to widening that item instead.
        /// </summary>
        public static readonly DependencyProperty HasItemFrameProperty =
           DependencyProperty.Register(nameof(HasItemFrame), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(false));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's additional item has a small picture.")]
        public bool HasSmallAdditionalItem
        {
            get { return (bool)GetValue(HasSmallAdditionalItemProperty); }
            set { SetValue(HasSmallAdditionalItemProperty, value); }
        }

        public static readonly DependencyProperty HasSmallAdditionalItemProperty =
            DependencyProperty.Register(nameof(HasSmallAdditionalItem), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(false));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether submenu item icons are suppressed.")]
        public bool SuppressSubMenuIcons
        {
            get { return (bool)GetValue(SuppressSubMenuIconsProperty); }
            set { SetValue(SuppressSubMenuIconsProperty, value); }
        }

        public static readonly DependencyProperty SuppressSubMenuIconsProperty =
           DependencyProperty.Register(nameof(SuppressSubMenuIcons), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(false));

        //++

        [Category("CALBEREL Additional")]
        [Description("Prevents opening ROOT submenues while hovering the ROOT drop-down items when the CommandsMenu is VERTICALLY oriented.")]
        public bool IgnoreRootDropDownOpenOnMouseHover
        {
            get { return (bool)GetValue(IgnoreRootDropDownOpenOnMouseHoverProperty); }
            set { SetValue(IgnoreRootDropDownOpenOnMouseHoverProperty, value); }
        }

        public static readonly DependencyProperty IgnoreRootDropDownOpenOnMouseHoverProperty =
            DependencyProperty.Register(nameof(IgnoreRootDropDownOpenOnMouseHover), typeof(bool), typeof(CommandsMenu), new PropertyMetadata());

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's last item fills the container's boundary.")]
        public bool LastItemFillsContainer
        {
            get { return (bool)GetValue(LastItemFillsContainerProperty); }
            set { SetValue(LastItemFillsContainerProperty, value); }
        }

        /// <summary>
        /// Only takes effect in a non-grid panel, when HasItemFrame is false and the last item
        /// contains a Rectangle in its visual tree.
        /// </summary>
        public static readonly DependencyProperty LastItemFillsContainerProperty =
            DependencyProperty.Register(nameof(LastItemFillsContainer), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(false));

        //++

        [Category("CALBEREL Additional")]
        [Description("Gets/Sets the command items collection used to generate the content of the CommandsMenu.")]
        public IReadOnlyList<XPCommand> ItemsSource
        {
            get { return (IReadOnlyList<XPCommand>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The change callback runs only when the effective value changes. Assigning the list that
        /// is already set does not call InitializeCommands again.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
           DependencyProperty.Register(nameof(ItemsSource), typeof(IReadOnlyList<XPCommand>), typeof(CommandsMenu),
               new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Runs InitializeCommands first and then rebuilds the displayed items. When m_commands
        /// already holds commands, InitializeCommands keeps them and only the rebuild takes effect.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_e)
        {
            // Guards against the callback being invoked on another DependencyObject type.
            if (a_sender as CommandsMenu is not { } commandsMenu)
            {
                return;
            }

            commandsMenu.InitializeCommands(a_e.NewValue as IReadOnlyList<XPCommand>);
            commandsMenu.UpdateBaseItemsSource();
        }

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's size is frozen.")]
        public bool FreezeSize
        {
            get { return (bool)GetValue(FreezeSizeProperty); }
            set { SetValue(FreezeSizeProperty, value); }
        }

        /// <summary>
        /// When true, AdjustLastMenuItem never widens the last item to use leftover width.
        /// </summary>
        public static readonly DependencyProperty FreezeSizeProperty =
          DependencyProperty.Register(nameof(FreezeSize), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(false));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control's items icons are visible.")]
        public bool IsItemIconVisible
        {
            get { return (bool)GetValue(IsItemIconVisibleProperty); }
            set { SetValue(IsItemIconVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsItemIconVisibleProperty =
            DependencyProperty.Register(nameof(IsItemIconVisible), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(true));

        //++

        [Category("CALBEREL Additional")]
        [Description("")]
        public int IconSize
        {
            get { return (int)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register(nameof(IconSize), typeof(int), typeof(CommandsMenu),
                new PropertyMetadata(19));

        //++

        [Category("CALBEREL Additional")]
        [Description("Specifies whether enhanced accessibility mode is enabled (shows enhanced focus visuals).")]
        public bool IsEnhancedAccessibility
        {
            get { return (bool)GetValue(IsEnhancedAccessibilityProperty); }
            set { SetValue(IsEnhancedAccessibilityProperty, value); }
        }

        public static readonly DependencyProperty IsEnhancedAccessibilityProperty =
            DependencyProperty.Register(nameof(IsEnhancedAccessibility), typeof(bool), typeof(CommandsMenu), new PropertyMetadata(false));

        //--

        public bool IgnoreToolbarCollectionChangedEvent
        {
            get => (bool)GetValue(IgnoreToolbarCollectionChangedEventProperty);
            set => SetValue(IgnoreToolbarCollectionChangedEventProperty, value);
        }
        /// <summary>
        /// When true, OnToolbarCollectionChanged returns at once. Commands added later to an
        /// observed toolbar are then not picked up.
        /// </summary>
        public static readonly DependencyProperty IgnoreToolbarCollectionChangedEventProperty =
            DependencyProperty.Register(nameof(IgnoreToolbarCollectionChangedEvent), typeof(bool), typeof(CommandsMenu), 
                new PropertyMetadata(false));

        // routed events ++++++++++++++++++++++++++++++++++++++++++++++++++++++
        public static readonly RoutedEvent ShowingEvent =
            EventManager.RegisterRoutedEvent("Showing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommandsMenu));

        /// <summary>
        /// Raised at the end of every OnIsVisibleChanged where the new value is true, and it
        /// bubbles up the element tree.
        /// </summary>
        public event RoutedEventHandler Showing
        {
            add { AddHandler(ShowingEvent, value); }
            remove { RemoveHandler(ShowingEvent, value); }
        }

        public static readonly RoutedEvent HidingEvent =
            EventManager.RegisterRoutedEvent("Hiding", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommandsMenu));

        /// <summary>
        /// Raised at the end of every OnIsVisibleChanged where the new value is false, including
        /// when the tracking was just cleared.
        /// </summary>
        public event RoutedEventHandler Hiding
        {
            add { AddHandler(HidingEvent, value); }
            remove { RemoveHandler(HidingEvent, value); }
        }

        /// <summary>
        /// TriggerVisibility raises this with true or false. OnCommandsAvailable raises it only
        /// with false, when no qualifying root command remains.
        /// </summary>
        public event CommandsAvailableEventHandle CommandsAvailableEvent;
        // ++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++

        #endregion happy users properties

        #region standard behavior ++

        public void Initialize()
        {
            // Clears the tracking without touching base.ItemsSource, so the shown items remain.
            // Because m_commands is now empty, the next ItemsSource assignment is initialized
            // again.
            m_observer.ClearSource();
            m_commands.Clear();
        }

        public void TriggerVisibility()
        {
            // Arms all later availability reports. The check below scans m_commands and ignores
            // IsCommandVisibilitySuppressed and ConsiderDropDownCommands.
            m_triggerVisibility = true;
            if (CommandsAvailableEvent is { } handler)
            {
                // Separators have CommandId None and never count. For example, a list holding only
                // a visible root separator reports false.
                bool isVisible = m_commands.Any(a_c => a_c.IsVisible && a_c.IsRoot && a_c.CommandId != ATCommandId.None);
                handler(this, new CommandsMenuEventArgs(isVisible));
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated container is an AccessibleMenuItem. ExecuteFocusedMenuItemCommand
            // later reads its DataContext as the XPCommand item.
            return new AccessibleMenuItem();
        }

        public override void OnApplyTemplate()
        {
            // Design-time placeholder only. The real layout code runs only once items have been
            // generated.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                Background = Brushes.Gainsboro;
                BorderBrush = Brushes.LightGray;
                BorderThickness = new Thickness(1);
                Width = 40;
                // Replaces the child of the MenuContainerBorder template part, if present, with a
                // small label for the designer surface.
                if (GetTemplateChild("MenuContainerBorder") is Border border)
                {
                    border.Child = new TextBlock
                    {
                        Text = "Toolbar",
                        FontSize = 9,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                }
            }

            base.OnApplyTemplate();
        }

        protected override void OnKeyDown(KeyEventArgs a_args)
        {
            if (a_args.Key == Key.Down)
            {
                // Down opens drop-downs whose command is an XPCommandDropDown of XPContact. If the
                // event source is not a MenuItem, the null makes OpenDropDownMenu return at once.
                // The key is not marked handled, so boundary navigation and base handling still
                // run.
                OpenDropDownMenu<XPContact>(a_args.OriginalSource as MenuItem);
            }
            else if (a_args.Key == Key.Right)
            {
                // Right targets the appointment-pattern drop-down type. Boundary navigation below
                // may still move focus out when the item is the last one.
                OpenDropDownMenu<IAUPAppointmentPattern>(a_args.OriginalSource as MenuItem);
            }
            else if (a_args.Key == Key.F4 || a_args.Key == Key.Space || a_args.Key == Key.Return)
            {
                // Ensure commands are executed on keyboard activation for both old and new menu behavior
                if (ExecuteFocusedMenuItemCommand(a_args.OriginalSource))
                {
                    // Marking the key handled stops base Menu handling. When nothing could be
                    // opened or run, the key falls through to the checks below.
                    a_args.Handled = true;
                    return;
                }
            }

            // When the focus left the menu at an edge, the key must not also reach base Menu
            // navigation.
            if (HandleBoundaryNavigation(a_args))
            {
                return;
            }

            base.OnKeyDown(a_args);
        }

        /// <summary>
        /// Only horizontal Left and Right keys are considered. With three enabled visible items and
        /// focus on the first, Left moves focus to the previous element outside the menu. On the
        /// middle item it returns false and the base Menu moves within the items. Disabled or
        /// hidden items are left out, so the edge is the first or last usable item.
        /// </summary>
        private bool HandleBoundaryNavigation(KeyEventArgs a_args)
        {
            try
            {
                if (Orientation != Orientation.Horizontal) return false;
                if (a_args.Key != Key.Left && a_args.Key != Key.Right) return false;

                Panel panel = GetMenuPanel();
                if (panel == null) return false;

                // Keyboard.FocusedElement can be a non-visual content element, and the as-cast
                // then yields null and ends the check.
                DependencyObject focusedObj = Keyboard.FocusedElement as DependencyObject;
                if (focusedObj == null) return false;

                List<MenuItem> menuItems = panel.Children.OfType<MenuItem>()
                    .Where(m => m.IsVisible && m.IsEnabled)
                    .ToList();
                if (menuItems.Count == 0) return false;

                // Identify the menu item container we are currently on (prefer IsKeyboardFocusWithin)
                MenuItem currentItem = null;
                foreach (MenuItem mi in menuItems)
                {
                    // IsKeyboardFocusWithin also matches when focus sits on an element inside the
                    // item, such as its toggle button.
                    if (mi.IsKeyboardFocusWithin || ReferenceEquals(mi, focusedObj))
                    {
                        currentItem = mi;
                        break;
                    }
                }
                if (currentItem == null) return false;

                int index = menuItems.IndexOf(currentItem);
                bool isFirst = index == 0;
                bool isLast = index == menuItems.Count - 1;

                // At boundaries, explicitly request traversal so menu keyboard navigation continues to sibling UI
                if (a_args.Key == Key.Left && isFirst)
                {
                    // Traversal is requested from the CommandsMenu itself, so focus goes to the
                    // element before the whole menu in tab order.
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    a_args.Handled = true;
                    return true;
                }

                if (a_args.Key == Key.Right && isLast)
                {
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    a_args.Handled = true;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and false is returned, so OnKeyDown goes on to the base
                // handling.
                Log.Control.ERROR(e, null);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when a submenu open was queued or the command was executed. With
        /// false, OnKeyDown continues with boundary navigation and base handling.
        /// </summary>
        private bool ExecuteFocusedMenuItemCommand(object a_originalSource)
        {
            try
            {
                // Resolve MenuItem either from OriginalSource (often the host menu) or from keyboard focus ancestry
                MenuItem menuItem = a_originalSource as MenuItem;
                if (menuItem == null)
                {
                    // Walks up the visual parents from the focused element until it reaches the
                    // first MenuItem. When it reaches the root without finding one, the loop ends
                    // with null.
                    DependencyObject focused = Keyboard.FocusedElement as DependencyObject;
                    while (focused != null && !(focused is MenuItem))
                    {
                        focused = VisualTreeHelper.GetParent(focused);
                    }
                    menuItem = focused as MenuItem;
                }
                if (menuItem == null) return false;

                XPCommand command = menuItem.DataContext as XPCommand;
                if (command == null) return false;

                // Open submenu for drop-down or header-role items; else execute
                if (menuItem.HasItems || command.IsDropDownVisible || menuItem.Role == MenuItemRole.TopLevelHeader || menuItem.Role == MenuItemRole.SubmenuHeader)
                {
                    // Header-like items are checked before execution, so a drop-down command is
                    // only executed here through the preload in OpenDropDownMenuDirect.
                    OpenDropDownMenuDirect(menuItem, command);
                    return true;
                }
                // When CanExecute is false, false is returned and the key passes on unhandled.
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Control.ERROR(e, null);
            }
            return false;
        }

        /// <summary>
        /// Opening is always queued on the dispatcher, so the current key event finishes before the
        /// submenu state changes.
        /// </summary>
        private void OpenDropDownMenuDirect(MenuItem a_menuItem, XPCommand a_command)
        {
            if (a_menuItem == null) return;
            // An already open submenu is left alone, so pressing Space again does not re-trigger
            // the preload.
            if (a_menuItem.IsSubmenuOpen) return;

            // May be null when the item template has no ToggleButton. OpenSubmenu then falls back
            // to IsSubmenuOpen.
            ToggleButton toggleButton = a_menuItem.FindVisualChild<ToggleButton>();

            // Optionally preload drop-down toolbar like the mouse path does
            if (a_command != null && a_command.GetDropDownToolbar() is { } toolbar)
            {
                // A missing or empty drop-down toolbar gets the command executed first. The open
                // is then queued at Background priority, which runs after the Input priority used
                // on the normal path below.
                if (toolbar.Collection == null || toolbar.Collection.Count == 0)
                {
                    a_command.Execute(null);
                    Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        new Action(() => OpenSubmenu(a_menuItem, toggleButton)));
                    return;
                }
            }

            Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                new Action(() => OpenSubmenu(a_menuItem, toggleButton)));
        }

        /// <summary>
        /// Re-checks the state because it can change between queueing and running. If the toggle
        /// exists and is unchecked, checking it is the open action and IsSubmenuOpen is not set.
        /// Otherwise IsSubmenuOpen is set only when the item has child items.
        /// </summary>
        private void OpenSubmenu(MenuItem a_menuItem, ToggleButton a_toggleButton)
        {
            if (a_menuItem == null) return;
            if (a_menuItem.IsSubmenuOpen) return;

            if (a_toggleButton != null)
            {
                if (!a_toggleButton.IsChecked.GetValueOrDefault())
                {
                    a_toggleButton.IsChecked = true;
                    return;
                }
            }

            if (a_menuItem.HasItems)
            {
                a_menuItem.IsSubmenuOpen = true;
            }
        }

        /// <summary>
        /// WPF asks for the layout clip during arrange, so AdjustToolbar runs again whenever the
        /// menu is arranged, for example after a size change.
        /// </summary>
        protected override Geometry GetLayoutClip(Size a_layoutSlotSize)
        {
            Log.Control.TRACE($"Menu {Name} GetLayoutClip() layoutSlotSize = {a_layoutSlotSize}");
            AdjustToolbar();
            return base.GetLayoutClip(a_layoutSlotSize);
        }

        protected override void OnMouseMove(MouseEventArgs a_args)
        {
            // Runs before the base handler, so the neighbours are already disabled when the base
            // Menu processes the move.
            HandleMouseMove(a_args);
            base.OnMouseMove(a_args);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs a_e)
        {
            // Assigning base.ItemsSource in UpdateBaseItemsSource raises this, so every rebuild
            // re-checks whether anything is left to show.
            OnCommandsAvailable();
            base.OnItemsChanged(a_e);
        }

        private void OnCommandsAvailable()
        {
            if (CommandsAvailableEvent is { } handler
                && ItemsSource is { } itemsSource)
            {
                // For example, if the items are a separator and a visible root command with a
                // visible drop-down, and ConsiderDropDownCommands is false, isVisible is false and
                // false is raised.
                bool isVisible = itemsSource.Any(a_c =>
                    a_c.IsVisible
                    && a_c.IsRoot
                    && a_c.CommandId != ATCommandId.None
                    && (ConsiderDropDownCommands || !a_c.IsDropDownVisible));

                m_logger.TRACE("CommandsMenu~{0}.OnItemsChanged: {1}", Name, isVisible);

                // Only the empty case is reported here. Positive reports come from
                // TriggerVisibility.
                if (!isVisible)
                {
                    handler(this, new CommandsMenuEventArgs(false));
                }
            }
        }

        /// <summary>
        /// Works only on top-level items whose toggle is not checked, and whose toggle DataContext
        /// is an XPCommandDropDown of the given type. An empty toolbar is executed and the toggle
        /// is checked later. A toolbar that already has items does not open here, and the key goes
        /// on to base handling.
        /// </summary>
        private void OpenDropDownMenu<T>(MenuItem a_menuItem) where T : class
        {
            if (a_menuItem == null)
            {
                return;
            }

            if (a_menuItem.IsSubmenuOpen)
            {
                return;
            }

            if (a_menuItem.Role == MenuItemRole.TopLevelItem || a_menuItem.Role == MenuItemRole.TopLevelHeader)
            {
                ToggleButton toggleButton = a_menuItem.FindVisualChild<ToggleButton>();

                if (toggleButton != null && toggleButton.IsChecked == false)
                {
                    bool commandEnqueued = false;
                    if (toggleButton.DataContext is XPCommandDropDown<T> commandDropDown)
                    {
                        if (commandDropDown.CommandToolbar is { } toolbar)
                        {
                            if (toolbar.Collection == null
                                || toolbar.Collection.Count == 0)
                            {
                                commandDropDown.Execute(null);
                                commandEnqueued = true;
                            }
                        }

                        // When the command has no data-provider collection yet and Tag is set, Tag
                        // is wrapped as an IXPContactDataProvider in a new WeakCollection and
                        // stored as the command context. This happens whether or not the command
                        // was just executed.
                        WeakCollection<IXPContactDataProvider> dataProviders =
                            commandDropDown.CommandContext as WeakCollection<IXPContactDataProvider>;
                        if (dataProviders == null
                            && this.Tag != null)
                        {
                            dataProviders = new WeakCollection<IXPContactDataProvider>();
                            dataProviders.AddObjectReference(this.Tag as IXPContactDataProvider);
                            commandDropDown.CommandContext = dataProviders;
                        }
                    }

                    if (commandEnqueued)
                    {
                        // ContextIdle runs after Background work, so the toggle is checked only
                        // once the dispatcher has finished the other pending work.
                        Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => { toggleButton.IsChecked = true; }));
                    }
                }
            }
        }

        #endregion standard behavior --

        #region horizontal specific ++

        /// <summary>
        /// Horizontal only. A Grid panel gets column definitions, and any other panel gets margin
        /// and width adjustments. Errors are logged so layout is never broken by an exception.
        /// </summary>
        private void AdjustToolbar()
        {
            try
            {
                if (Orientation != Orientation.Horizontal)
                {
                    return;
                }

                Panel panel = GetMenuPanel();
                if (panel == null)
                {
                    return;
                }

                List<MenuItem> menuItems = panel.Children.OfType<MenuItem>().ToList();
                if (panel is Grid grid)
                {
                    AdjustGrid(grid, menuItems);
                }
                else
                {
                    AdjustMargins();
                }
            }
            catch (Exception e)
            {
                Log.Control.ERROR(e, null);
            }
        }

        /// <summary>
        /// Rebuilds the columns on every call. If any command is DialInfoWhenAvailableToast, that
        /// column stretches and the others fit their content. Otherwise, if any command is a
        /// drop-down, drop-downs and separators fit their content and the rest share the width.
        /// With neither, every column takes an equal share. The last command is then passed to
        /// AdjustDropDown.
        /// </summary>
        private void AdjustGrid(Grid a_grid, List<MenuItem> a_menuItems)
        {
            a_grid.ColumnDefinitions.Clear();

            List<(MenuItem MenuItem, XPCommand Command)> commands = GetCommands(a_menuItems);

            if (commands.Any(a_c => a_c.Command.CommandId == ATCommandId.DialInfoWhenAvailableToast))
            {
                AdjustInfoWhenAvailableGrid(a_grid, commands);
            }
            else if (commands.LastOrDefault(a_c => a_c.Command.IsDropDown).Command != null)
            {
                // LastOrDefault on the tuple list returns a default tuple with a null Command when
                // nothing matches, hence the null test.
                AdjustDropDownGrid(a_grid, commands);
            }

            else
            {
                // Columns are numbered in panel order, matching the column definitions added one
                // per item by SetGridColumn.
                int column = 0;
                foreach ((MenuItem menuItem, _) in commands)
                {
                    SetGridColumn(a_grid, GridUnitType.Star, menuItem, column);
                    column++;
                }
            }

            (MenuItem lastMenuItem, XPCommand lastCommand) = commands.LastOrDefault();
            // For an empty list this is (null, null), and AdjustDropDown returns on the null
            // command.
            AdjustDropDown(lastCommand, lastMenuItem);
        }

        /// <summary>
        /// Keeps only children whose DataContext is an XPCommand. Other children get no column
        /// here, so column indices count command items only.
        /// </summary>
        private List<(MenuItem MenuItem, XPCommand Command)> GetCommands(IEnumerable<MenuItem> a_menuItems)
        {
            List<(MenuItem MenuItem, XPCommand Command)> commands = new List<(MenuItem MenuItem, XPCommand Command)>();
            foreach (MenuItem menuItem in a_menuItems)
            {
                if (menuItem.DataContext is XPCommand command)
                {
                    commands.Add((menuItem, command));
                }
            }

            return commands;
        }

        /// <summary>
        /// For example, Toast followed by Cancel gives a stretching column then a content-sized
        /// one, so the toast item takes the remaining width.
        /// </summary>
        private void AdjustInfoWhenAvailableGrid(Grid a_grid, IEnumerable<(MenuItem MenuItem, XPCommand Command)> a_commands)
        {
            int column = 0;
            foreach ((MenuItem menuItem, XPCommand command) in a_commands)
            {
                GridUnitType gridUnitType = GridUnitType.Auto;
                if (command.CommandId == ATCommandId.DialInfoWhenAvailableToast)
                {
                    gridUnitType = GridUnitType.Star;
                }

                SetGridColumn(a_grid, gridUnitType, menuItem, column);
                column++;
            }
        }

        /// <summary>
        /// For example, Call, a separator and a More drop-down give stretch, content-sized and
        /// content-sized columns, and each item's content is centred.
        /// </summary>
        private void AdjustDropDownGrid(Grid a_grid, IEnumerable<(MenuItem MenuItem, XPCommand Command)> a_commands)
        {
            int column = 0;
            foreach ((MenuItem menuItem, XPCommand command) in a_commands)
            {
                GridUnitType gridUnitType = GridUnitType.Star;
                if (command.IsDropDown || command.CommandId == ATCommandId.None)
                {
                    gridUnitType = GridUnitType.Auto;
                }

                menuItem.HorizontalContentAlignment = HorizontalAlignment.Center;
                SetGridColumn(a_grid, gridUnitType, menuItem, column);
                column++;
            }
        }

        /// <summary>
        /// Appends one column of weight 1 and places the item in it. The caller's counter must
        /// equal the number of columns added since AdjustGrid cleared them.
        /// </summary>
        private void SetGridColumn(Grid a_grid, GridUnitType a_unitType, MenuItem a_menuItem, int a_gridColumn)
        {
            ColumnDefinition columnDefinition = new ColumnDefinition();
            columnDefinition.Width = new GridLength(1, a_unitType);
            a_grid.ColumnDefinitions.Add(columnDefinition);
            a_menuItem.SetValue(Grid.ColumnProperty, a_gridColumn);
        }

        /// <summary>
        /// Used for non-grid panels. It sums the actual widths of the command items and gives each
        /// item a Uid built from its CommandId. It then pulls a root drop-down arrow flush against
        /// the item before it. Finally it either stretches the last item's rectangle or widens the
        /// last item.
        /// </summary>
        private void AdjustMargins()
        {
            try
            {
                Panel panel = GetMenuPanel();
                if (panel == null)
                {
                    return;
                }

                double tempWidth = 0;
                MenuItem lastMenuItem = null;
                XPCommand lastCommand = null;

                foreach (MenuItem menuItem in panel.Children.OfType<MenuItem>())
                {
                    if (menuItem.DataContext is XPCommand command)
                    {
                        Log.Control.TRACE($"MenuItem CommandId = {command.CommandId}, ActualWidth = {menuItem.ActualWidth}");
                        // Uses the widths from the previous arrange, so the sum lags one pass
                        // behind any width change made below.
                        tempWidth += menuItem.ActualWidth;

                        menuItem.Uid = $@"Command{command.CommandId}";

                        // Non-null lastMenuItem is guaranteed here, since IsRootDropDownCommand
                        // requires a previous command and both locals are set together.
                        if (IsRootDropDownCommand(command, lastCommand))
                        {
                            ButtonBase _this = menuItem.FindVisualChild<ButtonBase>();

                            if (_this != null)
                            {
                                ButtonBase that = lastMenuItem.FindVisualChild<ButtonBase>();
                                if (that != null)
                                {
                                    // The previous button's right margin becomes -2 so it overlaps
                                    // the arrow. With ItemsMargin 2,0,2,0 the previous button gets
                                    // 2,0,-2,0.
                                    that.Margin = new Thickness(
                                        ItemsMargin.Left,
                                        ItemsMargin.Top,
                                        -2,
                                        ItemsMargin.Bottom);
                                }

                                // Makes up for the -2 left margin of the arrow. A right margin of
                                // 4 becomes 2, while 2 or less is kept, so with the defaults the
                                // arrow gets -2,0,2,0.
                                double right = ItemsMargin.Right > 2
                                    ? ItemsMargin.Right - 2
                                    : ItemsMargin.Right;

                                _this.Margin = new Thickness(
                                    -2,
                                    ItemsMargin.Top,
                                    right,
                                    ItemsMargin.Bottom);
                            }
                        }

                        lastCommand = command;
                        lastMenuItem = menuItem;
                    }
                }

                // The last item's rectangle is shown stretched, and the command is flagged with
                // the CommandIsLast data entry. Without a frame or rectangle, the last item is
                // widened instead.
                if (LastItemFillsContainer && lastMenuItem != null && !HasItemFrame
                    && lastMenuItem.FindVisualChild<Rectangle>() is { } rectangle)
                {
                    rectangle.Visibility = Visibility.Visible;
                    rectangle.Width = 1;
                    rectangle.HorizontalAlignment = HorizontalAlignment.Stretch;
                    lastCommand.SetCommandData(@"CommandIsLast", true);
                }
                else
                {
                    AdjustLastMenuItem(tempWidth, lastCommand, lastMenuItem);
                }
            }
            catch (Exception e)
            {
                Log.Control.ERROR(e, null);
            }
        }

        /// <summary>
        /// Widens the last item when the menu is more than 5 units wider than its items. Separators
        /// are skipped, as is FreezeSize. For example, with ActualWidth 300, items summing to 240
        /// and a last item 80 wide, the new width is 80+300-240-1 = 139. On the next pass the sum
        /// is 299, and 300 &gt; 304 fails, so the width settles.
        /// </summary>
        private void AdjustLastMenuItem(double a_tempWidth, XPCommand a_lastCommand, MenuItem a_lastMenuItem)
        {
            if (ActualWidth > a_tempWidth + 5
                && a_lastCommand != null
                && a_lastCommand.CommandId != ATCommandId.None
                && !FreezeSize)
            {
                a_lastMenuItem.Width = a_lastMenuItem.ActualWidth + ActualWidth - a_tempWidth - 1;
                if (IsItemTextVisible)
                {
                    // Only when texts are visible does the widened item also get the drop-down
                    // column layout.
                    AdjustDropDown(a_lastCommand, a_lastMenuItem);
                }
            }
        }

        /// <summary>
        /// Applies only when the command shows its drop-down arrow. It sets a minimum width of 60
        /// and, inside the item, makes the second column content-sized and the third stretch.
        /// </summary>
        private void AdjustDropDown(XPCommand a_lastCommand, MenuItem a_lastMenuItem)
        {
            if (a_lastCommand == null)
            {
                return;
            }

            if (!a_lastCommand.IsDropDownVisible)
            {
                return;
            }

            a_lastMenuItem.MinWidth = LastDropDownItemWidth;

            // Takes the first Grid in the item, then the first Grid inside that. The column change
            // happens only when that inner grid has at least three columns.
            Grid grid = a_lastMenuItem.FindVisualChild<Grid>();
            grid = grid?.FindVisualChild<Grid>();

            if (grid != null && grid.ColumnDefinitions.Count > 2)
            {
                grid.ColumnDefinitions[1].Width = GridLength.Auto;
                grid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Tries the template part as a StackPanel, then as a Grid, then any WrapPanel in the
        /// visual tree. Before the template is applied all three fail and null is returned. Every
        /// caller returns early on null.
        /// </summary>
        private Panel GetMenuPanel()
        {
            if (m_menuPanel == null)
            {
                m_menuPanel = GetTemplateChild(MenuPanelName) as StackPanel;
            }

            if (m_menuPanel == null)
            {
                m_menuPanel = GetTemplateChild(MenuPanelName) as Grid;
            }

            if (m_menuPanel == null)
            {
                m_menuPanel = this.FindVisualChild<WrapPanel>();
            }

            return m_menuPanel;
        }

        /// <summary>
        /// Finds the top-level item whose toggle is checked and disables its direct neighbours
        /// until the toggle unchecks. Only moves inside the menu's bounds in horizontal layout
        /// count. For children A, separator, B open, C, with i=2, the separator is skipped so A and
        /// C are disabled.
        /// </summary>
        private void HandleMouseMove(MouseEventArgs a_args)
        {
            Point mousePosition = a_args.GetPosition(this);
            if (Orientation != Orientation.Horizontal
                || mousePosition.X < 0 || mousePosition.Y < 0
                || mousePosition.X > ActualWidth
                || mousePosition.Y > ActualHeight)
            {
                return;
            }

            Panel panel = GetMenuPanel();
            if (panel == null)
            {
                return;
            }

            int count = panel.Children.Count;

            for (int i = 0; i < count; i++)
            {
                if (panel.Children[i] is MenuItem menu
                    && menu.FindVisualChild<ToggleButton>() is { } toggle
                    && toggle.IsChecked == true)
                {
                    bool shouldHandle = false;

                    if (i > 0)
                    {
                        UIElement item = panel.Children[i - 1];
                        // Skips one separator only, and only on the previous side. The next
                        // neighbour is taken as it is, even if it is a separator.
                        if (IsSeparator(item as MenuItem) && i > 1)
                        {
                            item = panel.Children[i - 2];
                        }

                        // Only enabled neighbours are disabled and remembered, so a neighbour
                        // already disabled stays disabled afterwards. On later moves while the
                        // same drop-down stays open, both are already disabled, so Unchecked is
                        // not subscribed twice.
                        if (item.IsEnabled)
                        {
                            m_disabledPrevMenuItem = item;
                            item.IsEnabled = false;
                            shouldHandle = true;
                        }
                    }

                    if (i < count - 1)
                    {
                        UIElement item = panel.Children[i + 1];
                        if (item.IsEnabled)
                        {
                            m_disabledNextMenuItem = item;
                            item.IsEnabled = false;
                            shouldHandle = true;
                        }
                    }

                    if (shouldHandle)
                    {
                        toggle.Unchecked += OnToggleUnchecked;
                    }

                    // Stops at the first open toggle. Only one drop-down's neighbours are tracked
                    // at a time, because the two fields hold a single pair.
                    a_args.Handled = true;
                    break;
                }
            }
        }

        #endregion horizontal specific --

        /// <summary>
        /// Filters to root commands that are visible, or all root commands when the flag is set. It
        /// orders them by Group and then Order, and hands the result to the base Menu as a new
        /// list. For example, Call (1,2), a separator (0,5) and Mute (1,1) sort to separator, Mute,
        /// Call, and the separator is then dropped.
        /// </summary>
        private void UpdateBaseItemsSource(bool a_considerSuppressVisibility = false)
        {
            List<XPCommand> itemsSource = m_commands
                .Where(a_c => (a_c.IsVisible || a_considerSuppressVisibility) && a_c.IsRoot)
                .OrderBy(a_c => a_c.Group)
                .ThenBy(a_c => a_c.Order)
                .ToList();

            // A separator (ATCommandId.None) is never shown as the first item, so a leading
            // separator left after sorting is dropped.
            XPCommand firstItem = itemsSource.FirstOrDefault();
            if (firstItem != null && firstItem.CommandId == ATCommandId.None)
            {
                // Only the first element is checked, so one leading separator is removed.
                // Separators further down stay in the list.
                itemsSource.Remove(firstItem);
            }

            // A fresh list instance replaces the items and raises OnItemsChanged, which can report
            // that no command is available.
            base.ItemsSource = itemsSource;

            // An empty result does not re-raise the event here. OnItemsChanged covers the empty
            // case with a false report.
            if (m_triggerVisibility && itemsSource.Count > 0)
            {
                TriggerVisibility();
            }
        }

        /// <summary>
        /// On hide with unmonitoring enabled, all tracking is dropped. On show after Unloaded,
        /// non-root commands are removed, the rest are registered again, availability is reported,
        /// and the items are rebuilt. Showing or Hiding is raised in every case.
        /// </summary>
        private void OnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            m_logger.TRACE("CommandsMenu~{0}.OnIsVisibleChanged to {1}", Name, a_args.NewValue);
            bool isVisible = (bool)a_args.NewValue;
            if (!isVisible && IsUnmonitoringEnabled)
            {
                m_observer.ClearSource();
                m_commands.Clear();
                m_logger.TRACE($"CommandsMenu~{Name}.OnIsVisibleChanged: _observer.ClearSource(), _commands.Clear()");
            }
            else if (isVisible && IsUnloaded)
            {
                m_logger.TRACE($"CommandsMenu~{Name}.WAS UNLOADED");
                if (m_commands.Count > 0)
                {
                    m_observer.ClearSource();
                    m_logger.TRACE($"CommandsMenu~{Name}.OnIsVisibleChanged: _observer.ClearSource()");

                    // Iterates backwards so that removals do not shift entries that have not been
                    // visited yet.
                    for (int i = m_commands.Count - 1; i >= 0; i--)
                    {
                        XPCommand command = m_commands[i];
                        if (command != null && !command.IsRoot)
                        {
                            m_commands.Remove(command);
                        }
                    }

                    // The root toolbar comes from the first command only. If that command has
                    // none, no toolbar is observed, even if a later command has one.
                    bool isRootToolbarAdded = false;

                    foreach (XPCommand command in m_commands)
                    {
                        if (!isRootToolbarAdded)
                        {
                            XPCommandToolbar collection = command.RootToolbar;
                            if (collection != null)
                            {
                                m_observer.AddSource(collection);
                                m_logger.TRACE($"CommandsMenu~{Name}.OnIsVisibleChanged: _observer.AddSource(toolbar)");
                            }

                            isRootToolbarAdded = true;
                        }

                        if (command.CommandId != ATCommandId.None)
                        {
                            m_observer.AddSource(command);
                            m_logger.TRACE($"CommandsMenu~{Name}.OnIsVisibleChanged: _observer.AddSource({command.CommandId}: IsVisible {command.IsVisible}, IsEnabled {command.IsEnabled})");
                        }

                        if (command.IsDropDownVisible)
                        {
                            m_observer.AddSource(command.GetDropDownToolbar());
                            m_logger.TRACE($"CommandsMenu~{Name}.OnIsVisibleChanged: _observer.AddSource(drop-down toolbar)");
                        }
                    }

                    // TriggerVisibility also arms m_triggerVisibility, so after a re-show every
                    // later visibility change raises the event again.
                    TriggerVisibility();
                }

                // Runs even when m_commands is empty, in which case the base Menu gets an empty
                // list.
                UpdateBaseItemsSource();
                IsUnloaded = false;
            }

            RaiseEvent(new RoutedEventArgs(isVisible ? ShowingEvent : HidingEvent, this));
        }

        private void Command_IsVisibleChanged(XPCommand a_command, PropertyChangedEventArgs a_args)
        {
            // With suppression on, root visibility changes are ignored entirely. Visibility
            // changes on non-root commands still rebuild the items.
            if (a_command.IsRoot && IsCommandVisibilitySuppressed)
            {
                return;
            }

            if (m_triggerVisibility)
            {
                TriggerVisibility();
            }

            UpdateMenuItems();
        }

        private void Command_PropertyChanged(XPCommand a_command, PropertyChangedEventArgs a_args)
        {
            m_logger.TRACE("CommandsMenu~{0}.OnCommandPropertyChanged: {1} => {2} (IsVisible={3}, IsEnabled={4})",
                Name, a_command.CommandId, a_args.PropertyName, a_command.IsVisible, a_command.IsEnabled);
            // Any of Order, IsEnabled or IsChecked can change what is listed, so the items are
            // rebuilt in full.
            UpdateMenuItems();
        }

        private void UpdateMenuItems()
        {
            // When the public ItemsSource already is m_commands, the items are rebuilt directly
            // with the suppression flag. Otherwise m_commands is assigned to it, which raises
            // OnItemsSourceChanged and rebuilds without the flag that first time.
            if (Equals(ItemsSource, m_commands))
            {
                UpdateBaseItemsSource(IsCommandVisibilitySuppressed);
            }
            else
            {
                ItemsSource = m_commands;
            }
        }

        /// <summary>
        /// Adds commands from the toolbar that are not yet tracked. A command enters m_commands
        /// only if it is visible or root, but non-separators are observed either way. A trailing
        /// separator in the list is then removed and flagged as CommandIsLast. The displayed items
        /// are not rebuilt here, so new commands show on the next rebuild.
        /// </summary>
        private void OnToolbarCollectionChanged(XPCommandToolbar a_toolbar, PropertyChangedEventArgs a_args)
        {
            if (IgnoreToolbarCollectionChangedEvent)
            {
                return;
            }

            m_logger.TRACE("CommandsMenu~{0}.OnToolbarCollectionChanged", Name);
            // Matching is by reference or by CommandId. All separators share CommandId None, so
            // once one separator is tracked, further separators from the toolbar are skipped.
            foreach (XPCommand command in a_toolbar.Collection.Where(a_command => !CommandContains(a_command)))
            {
                if (command.IsVisible || command.IsRoot)
                {
                    m_commands.Add(command);
                }

                if (command.CommandId != ATCommandId.None)
                {
                    m_observer.TryAddSource(command);
                }

                m_logger.TRACE(
                    "CommandsMenu~{0}.OnToolbarCollectionChanged: _observer.TryAddSource({1}, Visible:{2}, Enabled:{3})",
                    Name, command.CommandId, command.IsVisible, command.IsEnabled);

                if (command.IsDropDownVisible)
                {
                    m_observer.TryAddSource(command.GetDropDownToolbar());
                    m_logger.TRACE($"CommandsMenu~{Name}.OnToolbarCollectionChanged: _observer.TryAddSource(drop-down toolbar)");
                }
            }

            // For example, after Call and a separator are added, the separator is last. It is
            // removed, it stops being observed, and it is marked with the CommandIsLast data
            // entry.
            XPCommand lastCommand = m_commands.LastOrDefault();
            if (lastCommand == null || lastCommand.CommandId != ATCommandId.None)
            {
                return;
            }

            m_commands.Remove(lastCommand);
            m_observer.RemoveSource(lastCommand);
            lastCommand.SetCommandData(@"CommandIsLast", true);
        }

        /// <summary>
        /// Two different command objects with the same CommandId count as the same command, so only
        /// the first one tracked is kept.
        /// </summary>
        private bool CommandContains(XPCommand a_command)
        {
            return m_commands.Contains(a_command) || m_commands.Any(a_c => a_c.CommandId == a_command.CommandId);
        }

        /// <summary>
        /// Returns true for a text-less or text-hidden root drop-down that follows another command
        /// in horizontal layout, unless its id is one of the four excluded ones. AdjustMargins then
        /// draws that arrow flush against the item before it.
        /// </summary>
        private bool IsRootDropDownCommand(XPCommand a_command, XPCommand a_prevCommand)
        {
            // ignore when commands do NOT have a drop down, NO root, are NOT horizontally orientated or no previous command is available
            if (a_command.IsDropDownVisible && a_command.IsRoot && Orientation == Orientation.Horizontal && a_prevCommand != null)
            {
                // there is no command text or the text shouldn't be visible
                if (string.IsNullOrWhiteSpace(a_command.CommandText.ToString()) || !IsItemTextVisible)
                {
                    // these should always have application defined orientation
                    if (a_command.CommandId != ATCommandId.CallCenterQueueDetailsOpen
                        && a_command.CommandId != ATCommandId.DropDownPresence
                        && a_command.CommandId != ATCommandId.ConversationChatRecentToggle)
                    {
                        // Returns false for ContactMoreDropDown, so that id is excluded just like
                        // the three ids checked above.
                        return !a_command.CommandId.Equals(ATCommandId.ContactMoreDropDown);
                    }
                }
            }

            return false;
        }

        private void OnToggleUnchecked(object a_sender, RoutedEventArgs a_args)
        {
            if (a_sender is ToggleButton toggle)
            {
                // Unsubscribes itself, so one uncheck restores the neighbours exactly once.
                toggle.Unchecked -= OnToggleUnchecked;
            }

            if (m_disabledPrevMenuItem != null)
            {
                // ClearValue removes the local false set by HandleMouseMove. IsEnabled then falls
                // back to its style, inherited or default value instead of being forced to true.
                m_disabledPrevMenuItem.ClearValue(IsEnabledProperty);
                m_disabledPrevMenuItem = null;
            }

            if (m_disabledNextMenuItem != null)
            {
                m_disabledNextMenuItem.ClearValue(IsEnabledProperty);
                m_disabledNextMenuItem = null;
            }
        }

        private static bool IsSeparator(FrameworkElement a_target)
        {
            // Null-safe: a null element, or one whose DataContext is not an XPCommand, is not a
            // separator.
            return a_target is { DataContext: XPCommand command } && command.CommandId == ATCommandId.None;
        }

        /// <summary>
        /// Tracks the given commands only when none are tracked yet. A different list assigned
        /// later is ignored until Initialize or a hide with unmonitoring empties m_commands. When
        /// Tag is set, it is stored in each command under the selected_contact_tuple data entry.
        /// </summary>
        private void InitializeCommands(IReadOnlyList<XPCommand> a_newValues)
        {
            // After this early return, OnItemsSourceChanged still rebuilds from the commands
            // already tracked.
            if (m_commands.Count > 0) //++ avoid multiple init over UC250
                return;

            m_commands.Clear();
            m_observer.ClearSource();

            // A null list leaves the tracking empty, and the following rebuild gives the base Menu
            // an empty list.
            if (a_newValues == null)
            {
                return;
            }

            bool isRootToolbarAdded = false;
            foreach (XPCommand command in a_newValues)
            {
                if (!isRootToolbarAdded)
                {
                    XPCommandToolbar collection = command.RootToolbar;
                    if (collection != null)
                    {
                        m_observer.AddSource(collection);
                    }

                    isRootToolbarAdded = true;
                }

                if (this.Tag != null)
                {
                    command.SetCommandData("selected_contact_tuple",this.Tag);
                }
                // Every command is kept, including separators and hidden or non-root ones.
                // UpdateBaseItemsSource does the filtering later.
                m_commands.Add(command);

                // Separators (ATCommandId.None) are held in the list but not observed, since they
                // have no state to follow.
                if (command.CommandId != ATCommandId.None)
                {
                    m_observer.AddSource(command);
                }

                // Drop-down toolbars are observed so that changes to their Collection reach
                // OnToolbarCollectionChanged.
                if (command.IsDropDownVisible)
                {
                    m_observer.AddSource(command.GetDropDownToolbar());
                }
                
            }
        }

        /// <summary>
        /// Tears the control down for good. After this, m_observer and m_commands are null, so the
        /// control must not be used again. Exceptions during teardown are discarded.
        /// </summary>
        public void SmartDispose()
        {
            try
            {
                IsVisibleChanged -= OnIsVisibleChanged;
                Initialized -= OnInitialized;
                Unloaded -= OnUnloaded;
                // Drops every subscriber at once, so no availability report can reach an outside
                // handler after disposal.
                CommandsAvailableEvent = null;

                // The observer is disposed before the list is cleared, so clearing triggers no
                // observer callback.
                m_observer?.SafeDispose();
                m_observer = null;

                m_commands?.Clear();
                m_commands = null;

                m_disabledPrevMenuItem = null;
                m_disabledNextMenuItem = null;

                m_menuPanel = null;

                this.ClearAllBindings();
            }
            catch { }
        }
    }
}
