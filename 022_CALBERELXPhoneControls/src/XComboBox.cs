using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using CALBEREL.XPhone.Controls.ElementPositioner;
using System.Collections;
using System;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// An XComboBox is extended with a CornerRadius for the content.
    /// </summary>
    [Description("The class XComboBox represents an extended ComboBox with additional properties like CornerRadius and SelectedItemTemplate.")]
    [Category("CALBEREL Additional")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(XComboBoxItem))]
    [StyleTypedProperty(Property = "ScrollViewerStyle", StyleTargetType = typeof(ScrollViewer))]
    [StyleTypedProperty(Property = "ComboBoxToggleButtonStyle", StyleTargetType = typeof(System.Windows.Controls.Primitives.ToggleButton))]
    public sealed class XComboBox : ComboBox
    {
        #region Properties

        #region CornerRadius

        /// <summary>
        /// Identifies the CornerRadiusProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(XComboBox), new PropertyMetadata(new CornerRadius(0)));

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

        #endregion

        #region HightligtCornerRadius

        /// <summary>
        /// Identifies the HighlightCornerRadiusProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightCornerRadiusProperty =
            DependencyProperty.Register("HighlightCornerRadius", typeof(CornerRadius), typeof(XComboBox), new PropertyMetadata(new CornerRadius(0)));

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

        #endregion

        #region HighlightBorderThickness

        /// <summary>
        /// Identifies the HighlightBorderThicknessProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderThicknessProperty =
            DependencyProperty.Register("HighlightBorderThickness", typeof(Thickness), typeof(XComboBox), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Gets or sets the HighlightBorderThickness.
        /// </summary>
        [Description(" Gets or sets the HighlightBorderThickness.")]
        [Category("CALBEREL Additional")]
        public Thickness HighlightBorderThickness
        {
            get { return (Thickness)GetValue(HighlightBorderThicknessProperty); }
            set { SetValue(HighlightBorderThicknessProperty, value); }
        }

        #endregion

        #region HightlightBorderBrush

        /// <summary>
        /// Identifies the HighlightBorderBrushProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty =
            DependencyProperty.Register("HighlightBorderBrush", typeof(Brush), typeof(XComboBox), new PropertyMetadata(null));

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

        #endregion

        #region FocusColorProperty

        /// <summary>
        /// Identifies the FocusColorProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusColorProperty =
            DependencyProperty.Register("FocusColor", typeof(Brush), typeof(XComboBox), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the color of the focus border.
        /// </summary>
        [Description("Gets or sets the color of the focus border.")]
        [Category("CALBEREL Additional")]
        [SuppressMessage("Microsoft.Naming", "CA1721")]
        public Brush FocusColor
        {
            get { return (Brush)GetValue(FocusColorProperty); }
            set { SetValue(FocusColorProperty, value); }
        }

        #endregion FocusColorProperty

        #region SubContent

        /// <summary>
        /// Identifies the SubContentProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty SubContentProperty =
            DependencyProperty.Register("SubContent", typeof(Object), typeof(XComboBox), new FrameworkPropertyMetadata());

        /// <summary>
        /// Gets or sets a sub content.
        /// </summary>
        [Description("Gets or sets a sub content.")]
        [Category("CALBEREL Additional")]
        public Object SubContent
        {
            get { return GetValue(SubContentProperty); }
            set { SetValue(SubContentProperty, value); }
        }

        #endregion SubContent

        #region ScrollViewerStyle

        /// <summary>
        /// Identifies the ScrollViewerStyleProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(XComboBox), new PropertyMetadata(null));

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

        #endregion

        #region ComboBoxToggleButtonStyle

        /// <summary>
        /// Identifies the ComboBoxToggleButtonStyleProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ComboBoxToggleButtonStyleProperty =
            DependencyProperty.Register("ComboBoxToggleButtonStyle", typeof(Style), typeof(XComboBox), new FrameworkPropertyMetadata());

        /// <summary>
        /// Gets or sets a style for the toggle button.
        /// </summary>
        [Description("Gets or sets a style for the toggle button.")]
        [Category("CALBEREL Additional")]
        public Style ComboBoxToggleButtonStyle
        {
            get { return (Style)GetValue(ComboBoxToggleButtonStyleProperty); }
            set { SetValue(ComboBoxToggleButtonStyleProperty, value); }
        }

        #endregion

        #region SelectedItemTemplate

        /// <summary>
        /// Identifies the SelectedItemTemplateProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemTemplateProperty =
            DependencyProperty.Register("SelectedItemTemplate", typeof(DataTemplate), typeof(XComboBox), new PropertyMetadata(null, OnSelectedItemTemplateChanged));

        /// <summary>
        /// Gets or sets the a different data template for a selected item.
        /// </summary>
        [Description("Gets or sets the a different data template for a selected item.")]
        [Category("CALBEREL Additional")]
        public DataTemplate SelectedItemTemplate
        {
            get { return (DataTemplate)GetValue(SelectedItemTemplateProperty); }
            set { SetValue(SelectedItemTemplateProperty, value); }
        }

        #endregion

        #region TextMaxLength

        /// <summary>
        /// Identifies the TextMaxLengthProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty TextMaxLengthProperty =
            DependencyProperty.Register("TextMaxLength", typeof(int), typeof(XComboBox), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the MaxLength property for the nested Textbox.
        /// </summary>
        [Description("Gets or sets the MaxLength property for the nested Textbox.")]
        [Category("CALBEREL Additional")]
        public int TextMaxLength
        {
            get { return (int)GetValue(TextMaxLengthProperty); }
            set { SetValue(TextMaxLengthProperty, value); }
        }

        #endregion

        #region ComputedSelectedItemTemplate  

        /// <summary>
        /// Identifies the ComputedSelectedItemTemplaate read-only dependency property.
        /// </summary>
        public static DependencyPropertyKey ComputedSelectedItemTemplatePropertyKey =
            DependencyProperty.RegisterReadOnly("ComputedSelectedItemTemplate", typeof(DataTemplate), typeof(XComboBox), new PropertyMetadata());

        /// <summary>
        /// Identifies the ComputedSelectedItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedSelectedItemTemplateProperty =
            ComputedSelectedItemTemplatePropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the computed data template.
        /// </summary>
        [Description("Gets the computed data template.")]
        [Category("CALBEREL Additional")]
        public DataTemplate ComputedSelectedItemTemplate
        {
            get { return (DataTemplate)GetValue(ComputedSelectedItemTemplateProperty); }
            private set { SetValue(ComputedSelectedItemTemplatePropertyKey, value); }
        }

        #endregion

        #region ItemId

        /// <summary>
        /// Identifies the ItemId dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemIdProperty =
            DependencyProperty.Register("ItemId", typeof(string), typeof(XComboBox), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the Id property Name of Items.
        /// </summary>
        [Description("Gets or sets the Id property Name of Items.")]
        [Category("CALBEREL Additional")]
        public string ItemId
        {
            get { return (string)GetValue(ItemIdProperty); }
            set { SetValue(ItemIdProperty, value); }
        }

        #endregion

        #region CheckedItems

        /// <summary>
        /// Identifies the CheckedItems dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedItemsProperty =
            DependencyProperty.Register("CheckedItems", typeof(IList), typeof(XComboBox), new PropertyMetadata());

        /// <summary>
        /// Gets or sets Items that should be checked.
        /// </summary>
        [Description("Gets or sets Items that should be checked.")]
        [Category("CALBEREL Additional")]
        public IList CheckedItems
        {
            get { return (IList)GetValue(CheckedItemsProperty); }
            set { SetValue(CheckedItemsProperty, value); }
        }

        #endregion CheckedItems

        #region DisableContextMenu

        /// <summary>
        /// Identifies the DisableContextMenu dependency property.
        /// </summary>
        public static readonly DependencyProperty DisableContextMenuProperty =
            DependencyProperty.Register("DisableContextMenu", typeof(bool), typeof(XComboBox), new PropertyMetadata());

        /// <summary>
        /// Contextmenu enabled or disabled.
        /// </summary>
        [Description("Contextmenu enabled or disabled.")]
        [Category("CALBEREL Additional")]
        public bool DisableContextMenu
        {
            get { return (bool)GetValue(DisableContextMenuProperty); }
            set { SetValue(DisableContextMenuProperty, value); }
        }

        #endregion DisableContextMenu

        #region EditableTextBox

        public TextBox EditableTextBox { get; set; }

        #endregion EditableTextBox

        #endregion Properties

        #region Events

        /// <summary>
        /// Lays out parts of this control after it loads and after item containers are created; its
        /// resources are released on unload.
        /// </summary>
        private readonly ElementPositioner.ElementPositioner _elementPositioner;

        #region Constructor

        /// <summary>
        /// The constructor subscribes to Loaded, Unloaded and generator status changes; the last two
        /// are removed in XComboBoxUnloaded and added again in XComboBoxLoaded.
        /// </summary>
        public XComboBox()
        {
            _elementPositioner = new ElementPositioner.ElementPositioner();

            Loaded += XComboBoxLoaded;
            Unloaded += XComboBoxUnloaded;

            // Fires each time item containers are created or recreated, so positions are adjusted
            // again when the item list changes.
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }

        static XComboBox()
        {
            // This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XComboBox), new FrameworkPropertyMetadata(typeof(XComboBox)));
        }

        #endregion

        private void XComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Runs the first position adjustment once the visual tree exists; before Loaded the
            // template parts cannot be measured.
            _elementPositioner.AdjustElementPositions(this);
            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
            Unloaded -= XComboBoxUnloaded;
            Unloaded += XComboBoxUnloaded;
            // With no dedicated template for the chosen entry, the normal item template is used.
            // This is set again on load because ItemTemplate may have been set before any change
            // callback ran.
            if (SelectedItemTemplate == null)
                ComputedSelectedItemTemplate = ItemTemplate;
        }

        private void XComboBoxUnloaded(object sender, RoutedEventArgs e)
        {
            // Looks up the same template part as OnApplyTemplate, so the context-menu handler
            // added there is removed here.
            var textBox = GetTemplateChild("XTextBox") as XTextBox;
            if (textBox != null && DisableContextMenu)
            {
                textBox.ContextMenuOpening -= TextBoxOnContextMenuOpening;
            }
            _elementPositioner.CleanResources();

            // After unload, the control no longer reacts to generator events until it is loaded
            // again; XComboBoxLoaded stays subscribed and restores these handlers.
            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
            Unloaded -= XComboBoxUnloaded;
            EditableTextBox = null;
        }

        private void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // Adjusts positions only after containers are fully created; other generator states
            // have no containers that can be measured yet.
            if (ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                _elementPositioner.AdjustElementPositions(this);
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Changes the template for the selected item.
        /// </summary>
        /// <param name="source">The parent object.</param>
        /// <param name="e">Event args with the new and old template value.</param>
        private static void OnSelectedItemTemplateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = source as XComboBox;
            if (control != null)
                control.OnSelectedItemTemplateChangedAction(e);
        }

        /// <summary>
        /// Returns a value that indicates whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">Item to check.</param>
        /// <returns>True if the item is (or is eligible to be) its own container; otherwise false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already XComboBoxItem instances are shown as they are; any other item
            // gets a wrapper from GetContainerForItemOverride.
            return item is XComboBoxItem;
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>The element that is used to display the given item.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new XComboBoxItem();
        }

        private void OnSelectedItemTemplateChangedAction(DependencyPropertyChangedEventArgs e)
        {
            // Skips the update when the value has not changed, so ComputedSelectedItemTemplate
            // keeps its current value.
            if (e.NewValue == e.OldValue)
                return;

            // Clearing SelectedItemTemplate makes the chosen entry fall back to the normal item
            // template, so ComputedSelectedItemTemplate stays non-null whenever ItemTemplate is
            // set.
            if (e.NewValue == null)
                ComputedSelectedItemTemplate = ItemTemplate;
            else
                ComputedSelectedItemTemplate = e.NewValue as DataTemplate;
        }

        /// <summary>
        /// Called when the <see cref="P:System.Windows.Controls.ComboBox.ItemTemplate" /> property changes.
        /// </summary>
        /// <param name="oldItemTemplate">Old value of the data template.</param>
        /// <param name="newItemTemplate">New value of the data template.</param>
        protected override void OnItemTemplateChanged(DataTemplate oldItemTemplate, DataTemplate newItemTemplate)
        {
            base.OnItemTemplateChanged(oldItemTemplate, newItemTemplate);

            // The item template is copied only while no dedicated template is set; once
            // SelectedItemTemplate is set, it takes priority over ItemTemplate.
            if (SelectedItemTemplate == null)
            {
                ComputedSelectedItemTemplate = ItemTemplate;
            }
        }

        /// <summary>
        /// Called when the <see cref="E:System.Windows.Controls.ComboBox.DropDownOpened" /> routed event occurs.
        /// </summary>
        /// <param name="e">The event data for the <see cref="E:System.Windows.Controls.ComboBox.DropDownOpened" /> event.</param>
        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            // The command runs after the base handling, so the list is already open when the
            // command executes.
            ExecuteCommand(DropDownOpenCommand, DropDownOpenCommandParameter, DropDownOpenCommandTarget);
        }

        /// <summary>
        /// Occurs before <see cref="E:KeyDown" />, when a key is pressed while focus is on this control.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // A closed, non-editable box opens on Return, Space or F4. The key is marked handled,
            // so the base class and the parents never see it.
            if (!IsDropDownOpen && !IsEditable)
            {
                // Editable boxes are left out here, so Return and Space still reach their text
                // box.
                if (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.F4)
                {
                    IsDropDownOpen = true;
                    e.Handled = true;
                    return;
                }
            }
            else if (IsDropDownOpen && e.Key == Key.Escape)
            {
                // Escape closes an open list and is consumed here, so a parent such as a dialog
                // does not also act on it.
                IsDropDownOpen = false;
                e.Handled = true;
                return;
            }

            // and delegate to the base...
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Called when the <see cref="E:System.Windows.Controls.Primitives.Selector.SelectionChanged" /> event is raised.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // The command runs on every selection change, including changes made in code, and its
            // parameter is the bound value rather than the newly chosen item.
            ExecuteCommand(SelectionChangedCommand, SelectionChangedCommandParameter, SelectionChangedCommandTarget);
        }

        #region Commands

        public static readonly DependencyProperty DropDownOpenCommandProperty =
            DependencyProperty.Register("DropDownOpenCommand",
                                        typeof(ICommand),
                                        typeof(XComboBox),
                                        new PropertyMetadata((ICommand)null));

        public ICommand DropDownOpenCommand
        {
            get { return (ICommand)GetValue(DropDownOpenCommandProperty); }
            set { SetValue(DropDownOpenCommandProperty, value); }
        }

        public static readonly DependencyProperty DropDownOpenCommandParameterProperty =
            DependencyProperty.Register("DropDownOpenCommandParameter",
                                        typeof(object),
                                        typeof(XComboBox),
                                        new PropertyMetadata((object)null));

        public object DropDownOpenCommandParameter
        {
            get { return GetValue(DropDownOpenCommandParameterProperty); }
            set { SetValue(DropDownOpenCommandParameterProperty, value); }
        }

        public static readonly DependencyProperty DropDownOpenCommandTargetProperty =
            DependencyProperty.Register("DropDownOpenCommandTarget",
                                        typeof(IInputElement),
                                        typeof(XComboBox),
                                        new PropertyMetadata((IInputElement)null));

        public IInputElement DropDownOpenCommandTarget
        {
            get { return (IInputElement)GetValue(DropDownOpenCommandTargetProperty); }
            set { SetValue(DropDownOpenCommandTargetProperty, value); }
        }

        public static readonly DependencyProperty SelectionChangedCommandProperty =
            DependencyProperty.Register("SelectionChangedCommand",
                                        typeof(ICommand),
                                        typeof(XComboBox),
                                        new PropertyMetadata((ICommand)null));

        public ICommand SelectionChangedCommand
        {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }

        public static readonly DependencyProperty SelectionChangedCommandParameterProperty =
            DependencyProperty.Register("SelectionChangedCommandParameter",
                                        typeof(object),
                                        typeof(XComboBox),
                                        new PropertyMetadata((object)null));

        public object SelectionChangedCommandParameter
        {
            get { return GetValue(SelectionChangedCommandParameterProperty); }
            set { SetValue(SelectionChangedCommandParameterProperty, value); }
        }

        public static readonly DependencyProperty SelectionChangedCommandTargetProperty =
            DependencyProperty.Register("SelectionChangedCommandTarget",
                                        typeof(IInputElement),
                                        typeof(XComboBox),
                                        new PropertyMetadata((IInputElement)null));

        public IInputElement SelectionChangedCommandTarget
        {
            get { return (IInputElement)GetValue(SelectionChangedCommandTargetProperty); }
            set { SetValue(SelectionChangedCommandTargetProperty, value); }
        }

        #endregion Commands

        #region OverrideMethods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Stays null when the template has no editable text box part.
            EditableTextBox = GetTemplateChild("PART_EditableTextBox") as TextBox;

            var textBox = GetTemplateChild("XTextBox") as XTextBox;
            if (textBox != null && DisableContextMenu)
            {
                // ContextMenu is used directly here, so the XTextBox template must give it a
                // context menu whenever DisableContextMenu is true.
                textBox.ContextMenu.IsEnabled = false;
                textBox.ContextMenu.Visibility = Visibility.Collapsed;
                // Hiding the menu alone does not stop it from opening, so the opening event is
                // also cancelled. DisableContextMenu is only checked when the template is applied;
                // setting it to true later does not add the handler.
                textBox.ContextMenuOpening += TextBoxOnContextMenuOpening;
            }
        }

        private void TextBoxOnContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            // The flag is checked again when the menu opens, so clearing DisableContextMenu after
            // the template is applied lets the menu open again.
            if (DisableContextMenu)
                a_e.Handled = true;
        }

        #endregion OverrideMethods

        /// <summary>
        /// Shared runner for the open and selection commands. A null command does nothing, and a
        /// command is only run when CanExecute returns true.
        /// </summary>
        private static void ExecuteCommand(ICommand command, object parameter, IInputElement target)
        {
            if (command == null)
                return;

            var routedCommand = command as RoutedCommand;
            // A routed command with a target is sent to that target. With no target it goes
            // through plain ICommand, which routes it from the element that has keyboard focus.
            if (routedCommand != null && target != null)
            {
                if (routedCommand.CanExecute(parameter, target))
                    routedCommand.Execute(parameter, target);
            }
            else if (command.CanExecute(parameter))
                command.Execute(parameter);
        }

        #endregion Methods
    }
}
