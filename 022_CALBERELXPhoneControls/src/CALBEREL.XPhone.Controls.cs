/*
 * Defines three WPF controls: ShadowText, a templated control that only stores text, shadow brush,
 * offset and corner settings for its style to bind to; SignalingIndicator, a ProgressBar that only
 * changes its default style key; and ButtonTextBox, a read-only TextBox that acts as a clickable
 * link. ButtonTextBox does its setup in its Loaded handler. There it records the font weight,
 * subscribes to the command's CanExecuteChanged so IsEnabled follows the command, and builds a
 * copy context menu. Its mouse and key overrides decide whether a press and release between the
 * left and right padding counts as a click, and then run Command with CommandParameter through
 * ExecuteCommand. The private fields at the end of the class carry state from the press handler to
 * the release handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight.Command;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    ///     A TextBlock with shadow options.
    /// </summary>
    /// <example>
    ///     <code>
    ///     &lt;Window x:Class="ShadowTextSample.MainWindow"
    ///         xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
    ///         xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
    ///         xmlns:d="http://schemas.microsoft.com/expression/blend/2008"
    ///         xmlns:mc="http://schemas.openxmlformats.org/markup-compatibility/2006"
    ///         xmlns:controls="clr-namespace:CALBEREL.XPhone.Controls;assembly=CALBEREL.XPhone.Controls"
    ///         Title="MainWindow" Height="350" Width="525">
    ///         &lt;Grid Background="White">
    ///             &lt;StackPanel>
    ///                 &lt;controls:ShadowText HorizontalAlignment="Left" VerticalAlignment="Top" XOffset="1" YOffset="1" ShadowBrush="Blue" Text="ShadowText" FontSize="36" Foreground="White" Padding="15">
    ///                     &lt;controls:ShadowText.Background>
    ///                         &lt;LinearGradientBrush EndPoint="0.5,1" StartPoint="0.5,0">
    ///                             &lt;GradientStop Color="#FFB24D4D" Offset="0"/>
    ///                             &lt;GradientStop Color="Red" Offset="1"/>
    ///                         &lt;/LinearGradientBrush>
    ///                     &lt;/controls:ShadowText.Background>
    ///                 &lt;/controls:ShadowText>
    ///             &lt;/StackPanel>
    ///         &lt;/Grid>
    ///     &lt;/Window>
    /// </code>
    /// </example>
    [Description("A TextBlock with shadow options.")]
    [Category("CALBEREL Additional")]
    [ContentProperty("Text")]
    [TemplatePart(Name = "PART_Translate", Type = typeof(TranslateTransform))]
    public sealed class ShadowText : Control
    {
        /// <summary>
        /// Identifies the <see cref="XOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XOffsetProperty =
            DependencyProperty.Register("XOffset", typeof (double), typeof (ShadowText),
                                        new FrameworkPropertyMetadata(1.00));

        /// <summary>
        /// Identifies the <see cref="YOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YOffsetProperty =
            DependencyProperty.Register("YOffset", typeof (double), typeof (ShadowText),
                                        new FrameworkPropertyMetadata(1.00));

        /// <summary>
        /// Identifies the <see cref="ShadowBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShadowBrushProperty =
            DependencyProperty.Register("ShadowBrush", typeof (Brush), typeof (ShadowText),
                                        new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (String), typeof (ShadowText), new FrameworkPropertyMetadata("ShadowText"));

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof (CornerRadius), typeof (ShadowText), new FrameworkPropertyMetadata(new CornerRadius(0.0)));

        /// <summary>
        /// Identifies the <see cref="TextWrapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof (TextWrapping), typeof (ShadowText), new FrameworkPropertyMetadata(TextWrapping.Wrap));

        /// <summary>
        /// Identifies the <see cref="TextTrimming"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register("TextTrimming", typeof (TextTrimming), typeof (ShadowText), new FrameworkPropertyMetadata(TextTrimming.CharacterEllipsis));


        /// <summary>
        /// The default is null, so no decorations apply unless a value is set.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register("TextDecorations", typeof (TextDecorationCollection), typeof (ShadowText), (new FrameworkPropertyMetadata(null)));

        /// <summary>
        /// Points DefaultStyleKey at ShadowText so WPF looks for an implicit style keyed by this
        /// type. A Control without a template has no visual tree, so without such a style nothing
        /// is rendered.
        /// </summary>
        static ShadowText()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ShadowText), new FrameworkPropertyMetadata(typeof(ShadowText)));
        }
        
        /// <summary>
        /// Horizontal shadow offset, which defaults to 1.0 through the metadata above. The class
        /// itself never reads the value; it is only exposed for bindings in the control's style.
        /// </summary>
        [Description("Gets or sets the XOffset.")]
        [Category("CALBEREL Additional")]
        public double XOffset
        {
            get
            {
                return (double)GetValue(XOffsetProperty);
            }
            set
            {
                SetValue(XOffsetProperty, value);
            }
        }

        /// <summary>
        /// Vertical counterpart of XOffset, also 1.0 by default and also only stored here.
        /// </summary>
        [Description("Gets or sets the YOffset.")]
        [Category("CALBEREL Additional")]
        public double YOffset
        {
            get
            {
                return (double)GetValue(YOffsetProperty);
            }
            set
            {
                SetValue(YOffsetProperty, value);
            }
        }

        /// <summary>
        /// The default is a single gray SolidColorBrush created in the static field initializer.
        /// Every ShadowText that keeps the default shares that one instance.
        /// </summary>
        [Description("Gets or sets the brush of the shadow.")]
        [Category("CALBEREL Additional")]
        public Brush ShadowBrush
        {
            get { return (Brush)GetValue(ShadowBrushProperty); }
            set { SetValue(ShadowBrushProperty, value); }
        }

        /// <summary>
        /// ContentProperty("Text") on the class means plain content written inside the XAML element
        /// sets this property. Until it is set, it returns the literal default "ShadowText" from
        /// the registration.
        /// </summary>
        [Description("Gets or sets the text.")]
        [Category("CALBEREL Additional")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defaults to a CornerRadius of 0 on all four corners.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Defaults to TextWrapping.Wrap. TextTrimming below defaults to CharacterEllipsis.
        /// </summary>
        [Description("Gets or sets the TextWrapping.")]
        [Category("CALBEREL Additional")]
        public TextWrapping TextWrapping
        {
            get
            {
                return (TextWrapping)GetValue(TextWrappingProperty);
            }
            set
            {
                SetValue(TextWrappingProperty, value);
            }
        }

        [Description("Gets or sets the TextTrimming.")]
        [Category("CALBEREL Additional")]
        public TextTrimming TextTrimming
        {
            get
            {
                return (TextTrimming)GetValue(TextTrimmingProperty);
            }
            set
            {
                SetValue(TextTrimmingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text decorations to apply to the text.
        /// </summary>
        [Description("Gets or sets the TextDecorations.")]
        [Category("CALBEREL Additional")]
        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }
    }

    /// <summary>
    /// XPhone call signaling indicator control.
    /// </summary>
    [Description("XPhone call signaling indicator control.")]
    [Category(CategoryName)]
    public sealed class SignalingIndicator : ProgressBar
    {
        #region defines

        /// <summary>
        /// Shared by the Category attribute on the class so the designer category name is written
        /// once.
        /// </summary>
        private const string CategoryName = "CALBEREL Additional";

        #endregion

        #region construction & destruction


        /// <summary>
        /// Tries to find some XPhone style resources.
        /// </summary>
        static SignalingIndicator()
        {
            // Like ShadowText, this control has no logic of its own. Its appearance depends
            // entirely on the style found under this type key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SignalingIndicator), new FrameworkPropertyMetadata(typeof(SignalingIndicator)));
        }

        #endregion
    }
    /// <summary>
    /// A textbox used for clickable text.
    /// </summary>
    public sealed class ButtonTextBox : TextBox
    {
        #region Command property

        /// <summary>
        /// Identifies the <see cref="Command"/> dependency property.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof (ICommand),
            typeof (ButtonTextBox),
            new PropertyMetadata(PropertyChangedCallback));


        /// <summary>
        /// Gets or sets a particular "click" command, to be triggered 
        /// when the user clicks on this element.
        /// </summary>
        public ICommand Command
        {
            // Setting this goes through PropertyChangedCallback, which moves the CanExecuteChanged
            // subscription to the new command and re-evaluates IsEnabled.
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Runs for every change of Command on any ButtonTextBox. Any exception is caught and
        /// dropped, so a failing CanExecute never escapes the property setter.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_args)
        {
            try
            {
                {
                    var buttonTextBox = a_dependencyObject as ButtonTextBox;
                    if (buttonTextBox == null)
                    {
                        return;
                    }

                    var oldCommand = a_args.OldValue as ICommand;
                    var newCommand = a_args.NewValue as ICommand;

                    // Unsubscribes from the old command and subscribes to the new one, so only the
                    // current command can toggle IsEnabled.
                    buttonTextBox.RegisterOnExecuteChangedEvent(oldCommand, newCommand);
                    // The new value is passed explicitly. If it is null, CheckCanExecute falls
                    // back to Command, which is then also null, so canExecute stays true.
                    buttonTextBox.CheckCanExecute(newCommand);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region CommandParameter dependency property

        /// <summary>
        /// Identifies the <see cref="CommandParameter"/> dependency property.
        /// </summary>
        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter",
            typeof (object),
            typeof (ButtonTextBox));

        /// <summary>
        /// Gets or sets the parameter used for executing a "ClickCommand".
        /// </summary>
        public object CommandParameter
        {
            // Read only at the moment ExecuteCommand or CheckCanExecute calls CanExecute or
            // Execute. Setting it does not itself trigger a CanExecute check.
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        #endregion

        #region IsSelectionAllowed Property

        /// <summary>
        /// Identifies the <see cref="IsSelectionAllowed"/> dependency property.
        /// </summary>
        public static DependencyProperty IsSelectionAllowedProperty = DependencyProperty.Register(
            "IsSelectionAllowed",
            typeof(bool),
            typeof(ButtonTextBox),
            new PropertyMetadata(false));

        /// <summary>
        /// Determines whether the Selection is allowed.
        /// </summary>
        public bool IsSelectionAllowed
        {
            // Default false. When true, OnLoaded enforces a minimum padding of 9 on both sides,
            // and a mouse release with a non-empty selection is not treated as a click.
            get { return (bool)GetValue(IsSelectionAllowedProperty); }
            set { SetValue(IsSelectionAllowedProperty, value); }
        }

        #endregion

        #region IsHyperlinkEnabled Property

        /// <summary>
        /// Identifies the <see cref="IsHyperlinkEnabled"/> dependency property.
        /// </summary>
        public static DependencyProperty IsHyperlinkEnabledProperty = DependencyProperty.Register(
            "IsHyperlinkEnabled",
            typeof(bool),
            typeof(ButtonTextBox),
            new PropertyMetadata(true));

        /// <summary>
        /// Determines whether the text can be used as hyperlink.
        /// </summary>
        public bool IsHyperlinkEnabled
        {
            // Default true. It controls whether Enter executes the command, whether a press turns
            // the text semibold, whether the hand cursor appears, and how IsEnabled is derived in
            // CheckCanExecute.
            get { return (bool)GetValue(IsHyperlinkEnabledProperty); }
            set { SetValue(IsHyperlinkEnabledProperty, value); }
        }

        #endregion

        #region Target property
        /// <summary>
        /// Identifies the <see cref="Target"/> dependency property.
        /// </summary>
        public static DependencyProperty TargetProperty = DependencyProperty.Register(
            "Target",
            typeof(TextBlock),
            typeof(ButtonTextBox),
            new PropertyMetadata());

        /// <summary>
        /// Gets or sets the UI element to display
        /// </summary>
        public TextBlock Target
        {
            // Read only in OnContextMenuOpening, where its Text is appended to the copy menu
            // label.
            get { return (TextBlock)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        #endregion


        #region property

        /// <summary>
        /// If true the original cursor will be set whenever the cursor is over a sensitive area.
        /// </summary>
        public bool IgnoreMouseCapturForCursor { get; set; }

        /// <summary>
        /// The copy command.
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                // Creates the RelayCommand on first access and caches it in m_copyCommand, so
                // every menu built by OnLoaded shares one command instance.
                return m_copyCommand ?? (m_copyCommand = new RelayCommand(CopyText));
            }
        }
        
        #endregion

        #region methods

        /// <summary>
        /// The constructor of the <see cref="ButtonTextBox"/>.
        /// </summary>
        public ButtonTextBox()
        {
            // In the designer no Loaded or Unloaded handlers are attached. The control therefore
            // stays editable there and has no context menu or command wiring.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Does all runtime setup. Loaded can fire more than once, for example after the control is
        /// removed and re-added, so every step here is written to tolerate repetition. Any
        /// exception aborts the rest of the setup silently.
        /// </summary>
        private void OnLoaded(object a_sender, RoutedEventArgs a_args)
        {
            try
            {
                if (IsSelectionAllowed)
                {
                    // Example: with Padding.Left 4 and Padding.Right 12, the result is 9 and 12.
                    // The padding also bounds the clickable band in IsSensitiveArea, so this keeps
                    // a margin on each side where a press starts a selection instead of a click.
                    var padLeft = Padding.Left < 9 ? 9 : Padding.Left;
                    var padRight = Padding.Right < 9 ? 9 : Padding.Right;

                    Padding = new Thickness(padLeft, Padding.Top, padRight, Padding.Bottom);
                }
                // The font weight is recorded on every load, and the mouse-up and mouse-leave
                // handlers restore that value.
                m_originalFontWeight = FontWeight;
                // Forced on every load, overriding any XAML value: text can be selected and copied
                // but not edited.
                IsReadOnly = true;

                // Passing null as the old value skips unsubscribing. RegisterOnExecuteChangedEvent
                // removes before it adds, so a repeated load does not double the handler.
                RegisterOnExecuteChangedEvent(null, Command);
                CheckCanExecute();

                {
                    // Whenever the text box's selection-active state changes, for example when
                    // focus moves elsewhere, OnIsSelectionActiveChanged clears the selection.
                    // OnUnloaded removes this handler, which keeps it from being added twice
                    // across repeated loads.
                    var dpd = DependencyPropertyDescriptor.FromProperty(IsSelectionActiveProperty, typeof(ButtonTextBox));
                    dpd.AddValueChanged(this, OnIsSelectionActiveChanged);
                }

                // A new menu is built on each load and replaces the previous one. TryFindResource
                // returns null for a missing key, so the item style and the brushes simply stay
                // unset when the resources are absent.
                var contextMenu = new CommandsContextMenu();
                var copyMenuItem = new MenuItem { Command = CopyCommand };
                copyMenuItem.Header = Resource.TextBoxContextMenu_Copy;
                copyMenuItem.Style = TryFindResource("ContextMenuItemStyle") as Style;
                contextMenu.Items.Add(copyMenuItem);
                contextMenu.Foreground = Brushes.DimGray;
                contextMenu.Background = TryFindResource("ToolbarItemBrush") as Brush;
                contextMenu.HighlightBrush = TryFindResource("LightListBoxHoverCellBackgroundBrush") as Brush;
                contextMenu.BorderThickness = new Thickness(1);
                contextMenu.BorderBrush = Brushes.DarkGray;

                ContextMenu = contextMenu;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirrors the AddValueChanged call in OnLoaded, so the descriptor does not keep calling
        /// this instance after it leaves the tree.
        /// </summary>
        private void OnUnloaded(object a_sender, RoutedEventArgs a_args)
        {
            var dpd = DependencyPropertyDescriptor.FromProperty(IsSelectionActiveProperty, typeof(ButtonTextBox));
            dpd?.RemoveValueChanged(this, OnIsSelectionActiveChanged);
        }

        /// <summary>
        /// Removing the handler before adding it makes the call idempotent. Registering the same
        /// command twice still leaves exactly one subscription.
        /// </summary>
        private void RegisterOnExecuteChangedEvent(ICommand a_oldValue, ICommand a_newValue)
        {
            UnregisterOnExecuteChangedEvent(a_oldValue);

            if (a_newValue != null)
            {
                a_newValue.CanExecuteChanged -= OnCanExecuteChanged;
                a_newValue.CanExecuteChanged += OnCanExecuteChanged;
            }
        }

        private void UnregisterOnExecuteChangedEvent(ICommand a_oldValue)
        {
            if (a_oldValue != null)
            {
                a_oldValue.CanExecuteChanged -= OnCanExecuteChanged;
            }
        }

        /// <summary>
        /// Any exception from CanExecute is handled inside CheckCanExecute, which also moves the
        /// work to the UI thread.
        /// </summary>
        private void OnCanExecuteChanged(object a_sender, EventArgs a_args)
        {
            // note, this can happen on any thread!
            CheckCanExecute();
        }

        /// <summary>
        /// With a null argument it checks Command. If the caller is not on the control's dispatcher
        /// thread, it re-enters itself synchronously through Dispatcher.Invoke, so IsEnabled is
        /// only touched on the UI thread.
        /// </summary>
        private void CheckCanExecute(ICommand a_commandToCheck = null)
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(() =>
                    {
                        CheckCanExecute(a_commandToCheck);
                    });
                    return;
                }

                var canExecute = true;
                var commandToCheck = a_commandToCheck ?? Command;
                if (commandToCheck != null)
                {
                    canExecute = commandToCheck.CanExecute(CommandParameter);
                }

                // IsEnabled is false only when a command reports it cannot execute and
                // IsHyperlinkEnabled is true. Example: if CanExecute returns false with
                // IsHyperlinkEnabled false, the box stays enabled as plain selectable text.
                IsEnabled = canExecute || !IsHyperlinkEnabled;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// CanExecute is re-checked right before Execute with the same parameter, so a stale
        /// IsEnabled cannot lead to an execution. Exceptions from the command are swallowed.
        /// </summary>
        private void ExecuteCommand()
        {
            try
            {
                var command = Command;
                if (command != null)
                {
                    var commandParameter = CommandParameter;
                    if (command.CanExecute(commandParameter))
                    {
                        command.Execute(commandParameter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called before the KeyDown event occurs.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs a_args)
        {
            // Marking Enter as handled keeps the TextBox from processing the key. Other keys, or
            // Enter with hyperlinks disabled, go to the base handler.
            if (a_args.Key == Key.Return && IsHyperlinkEnabled)
            {
                a_args.Handled = true;
                ExecuteCommand();
            }
            else
            {
                base.OnPreviewKeyDown(a_args);
            }
        }

        /// <summary>
        /// Called before the MouseLeftButtonDown event occurs.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs a_args)
        {
            // Remembers a non-null cursor so the release handler can restore it after OnMouseMove
            // has switched to the hand or IBeam cursor.
            if (Cursor != null)
            {
                m_originalCursor = Cursor;
            }

            // Clears any previous selection so a new press starts fresh. The base handler then
            // places the caret or starts a new drag selection.
            Select(0, 0);
            // A press between the paddings is a click candidate: the text turns semibold as visual
            // feedback, and the release handler restores the weight.
            if (IsSensitiveArea(a_args))
            {
                if (IsHyperlinkEnabled)
                {
                    FontWeight = FontWeights.SemiBold;
                }
            }
            else
            {
                // A press outside the paddings captures the mouse. m_captured holds whether
                // capture succeeded, and a captured press is never treated as a click on release.
                m_captured = Mouse.Capture(this);
            }
            // Set on every press. It prevents a release that follows a press elsewhere from
            // executing the command.
            m_clicked = true;
            base.OnPreviewMouseLeftButtonDown(a_args);
        }

        /// <summary>
        /// Called before the MouseLeftButtonUp event occurs.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs a_args)
        {
            if (m_originalCursor != null)
            {
                Cursor = m_originalCursor;
            }

            if (!m_captured)
            {
                // Because && binds tighter than ||, this reads as "selection not allowed, or
                // nothing selected". A drag that selected text therefore does not also fire the
                // command.
                if (IsSelectionAllowed && SelectionLength == 0 || !IsSelectionAllowed)
                {
                    {
                        // A click needs both the release inside the sensitive band and a press
                        // recorded on this control. The event is then handled and the selection
                        // cleared again.
                        if (IsSensitiveArea(a_args) && m_clicked)
                        {
                            a_args.Handled = true;
                            ExecuteCommand();
                            Select(0, 0);
                        }
                    }
                }
            }

            // The reset runs on every release, clicked or not, so capture, flags and font weight
            // never carry over to the next press.
            Mouse.Capture(null);
            m_captured = false;
            m_clicked = false;
            FontWeight = m_originalFontWeight;

            base.OnPreviewMouseLeftButtonUp(a_args);
        }

        /// <summary>
        /// Called before the MouseMove event occurs.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs a_args)
        {
            // By default the hand cursor appears only while no element holds mouse capture. During
            // a drag that began outside the band, the cursor stays IBeam. Setting
            // IgnoreMouseCapturForCursor drops that capture check.
            if (IgnoreMouseCapturForCursor == false)
            {
                Cursor = IsSensitiveArea(a_args) && (Mouse.Captured == null) && IsHyperlinkEnabled ? Cursors.Hand : Cursors.IBeam;
            }
            else
            {
                Cursor = IsSensitiveArea(a_args) && IsHyperlinkEnabled ? Cursors.Hand : Cursors.IBeam;
            }

            base.OnMouseMove(a_args);
        }

        /// <summary>
        /// Called when the mouse leaves the element.
        /// </summary>
        /// <param name="a_e">The event data</param>
        protected override void OnMouseLeave(MouseEventArgs a_e)
        {
            FontWeight = m_originalFontWeight;
            base.OnMouseLeave(a_e);
        }

        /// <summary>
        /// Called before the ContextMenuOpening event occurs.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs a_args)
        {
            // Expects the copy item built in OnLoaded at index 0. If the menu is missing or empty,
            // only the base handler runs.
            var items = ContextMenu?.Items;
            if (items != null && items.Count > 0)
            {
                if (items[0] is MenuItem item)
                {
                    // Example: with Text "12345" and "234" selected, the label is the plain copy
                    // text. With no selection or all five characters selected, the label also gets
                    // " - " plus Target.Text when Target is set, since CopyText then copies the
                    // whole text.
                    if (SelectedText.Length > 0 && SelectedText.Length < Text.Length)
                    {
                        item.Header = Resource.TextBoxContextMenu_Copy;
                    }
                    else
                    {
                        item.Header = $"{Resource.TextBoxContextMenu_Copy}{(Target != null ? " - " + Target.Text : string.Empty)}";
                    }
                }
            }

            base.OnContextMenuOpening(a_args);
        }

        /// <summary>
        /// Drops the selection whenever the selection-active state flips, so leaving the control
        /// does not keep highlighted text.
        /// </summary>
        private void OnIsSelectionActiveChanged(object a_sender, EventArgs a_args)
        {
            SelectionLength = 0;
        }

        /// <summary>
        /// With nothing selected, the whole text is copied. Afterward the selection is collapsed
        /// either way, so copying never leaves text highlighted.
        /// </summary>
        private void CopyText()
        {
            if (SelectionLength == 0)
            {
                SelectAll();
            }
            Copy();
            SelectionLength = 0;
        }

        /// <summary>
        /// Only the X position is tested, with strict bounds. Example: with ActualWidth 100 and
        /// padding 9 on both sides, points where 9 &lt; X &lt; 91 count as sensitive, and X = 9
        /// does not.
        /// </summary>
        private bool IsSensitiveArea(MouseEventArgs a_args)
        {
            var point = a_args.GetPosition(this);
            return point.X > Padding.Left && point.X < ActualWidth - Padding.Right;
        }

        #endregion

        #region private area
        // reference to the original cursor
        private Cursor m_originalCursor;
        // reference to the original font weight
        private FontWeight m_originalFontWeight;
        // true if the content has been captured
        private bool m_captured;
        // true if the content is clicked
        private bool m_clicked;
        // the copy command
        private ICommand m_copyCommand;
        #endregion
    }
}
