using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using System.ComponentModel;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// AutomationPeer for ForwardingSelector.
    /// </summary>
    public class ForwardingSelectorAutomationPeer : ComboBoxAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ForwardingSelectorAutomationPeer" />
        /// </summary>
        /// <param name="owner"> The ForwardingSelector.</param>
        public ForwardingSelectorAutomationPeer(ForwardingSelector owner) : base(owner)
        {
        }

        /// <summary>
        /// Gets the class name.
        /// </summary>
        /// <returns></returns>
        protected override string GetClassNameCore()
        {
            // Screen readers get this fixed class name rather than the base ComboBox class name.
            return "ForwardingSelector";
        }

        /// <summary>
        /// Gets the type of a ForwardingSelector - combobox.
        /// </summary>
        /// <returns></returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ComboBox;
        }

        /// <summary>
        /// Gets the text of the name and selected item.
        /// </summary>
        /// <returns></returns>
        protected override string GetNameCore()
        {
            // SelectedItem is expected to be a Tuple of XPForwarding and display text. Any other
            // item type, or no selection, gives only the base name.
            var comboBox = (Owner as ForwardingSelector)?.SelectedItem as Tuple<XPForwarding,string>;

            if (comboBox != null)
            {
                // The spoken name joins the localized label with the visible text of the entry,
                // for example "<label>: <entry text>".
                return CALBEREL.XPhone.Properties.Resource.ScreenReader_ForwardingSelector + ": " + comboBox.Item2;
            }
            return CALBEREL.XPhone.Properties.Resource.ScreenReader_ForwardingSelector;            }

        /// <summary>
        /// Gets a hint text to control.
        /// </summary>
        /// <returns></returns>
        protected override string GetHelpTextCore()
        {
          return CALBEREL.XPhone.Properties.Resource.ScreenReader_ForwardingSelectorHelpText;
        }

        /// <summary>
        /// Gets information that the user can interact with this control.
        /// </summary>
        /// <returns></returns>
        protected override bool IsKeyboardFocusableCore()
        {
            return true;
        }

        /// <summary>
        /// Determines whether focus is on control.
        /// </summary>
        /// <returns></returns>
        protected override bool HasKeyboardFocusCore()
        {
            // The owner is always a ForwardingSelector, because the constructor only accepts that
            // type, so a direct cast is used.
            ForwardingSelector combobox = (ForwardingSelector)this.Owner;
            return combobox.IsKeyboardFocused;
        }

        /// <summary>
        /// Sets the focus on the ForwardingSelector.
        /// </summary>
        protected override void SetFocusCore()
        {
            ForwardingSelector combobox = (ForwardingSelector)this.Owner;
            combobox.Focus();
        }

        /// <summary>
        /// Gets the text of selected item.
        /// </summary>
        /// <returns></returns>
        protected override string GetItemStatusCore()
        {
            // Same tuple check as in GetNameCore. The item status is the display text of the
            // selected entry, and without a matching selection the base behaviour is used.
            var comboBox = (Owner as ForwardingSelector)?.SelectedItem as Tuple<XPForwarding,string>;
            if (comboBox != null)
            {
                return comboBox.Item2;
            }
            return base.GetItemStatusCore();
        }

        /// <summary>
        /// Gets the item type.
        /// </summary>
        /// <returns></returns>
        protected override string GetItemTypeCore()
        {
            return CALBEREL.XPhone.Properties.Resource.ScreenReader_ForwardingSelectorItemType;
        }
    }

    /// <summary>
    /// The class IconPresenter represents a icon presenter. Bind an image source
    /// or a drawing bursh to the icon property.
    /// </summary>
    [Description("The class IconPresenter represents a icon presenter. Bind an image source or a drawing bursh to the icon property.")]
    [Category("CALBEREL Additional")]
    public class IconPresenter : Control
    {
        #region Attributes

        private ContentPresenter _presenter;

        private bool _isLoaded;

        #endregion Attributes

        #region Construction

        /// <summary>
        /// Class constructor.
        /// </summary>
        static IconPresenter()
        {
            // Points the default style key at this type, so its default template should supply
            // PART_ContentPresenter.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconPresenter), new FrameworkPropertyMetadata(typeof(IconPresenter)));
        }

        /// <summary>
        /// Initializes new instance of <code>IconPresenter</code>.
        /// </summary>
        public IconPresenter()
        {
            // The change callbacks check this flag so that no icon is built before the control is
            // in the visual tree.
            _isLoaded = false;
            // Handlers are attached per instance. Loaded and Unloaded can fire more than once, for
            // example when the control is moved in the tree.
            Loaded += IconPresenterLoaded;
            Unloaded += IconPresenterUnloaded;
        }

        #endregion Construction

        #region Properties

        private ContentPresenter Presenter
        {
            set { _presenter = value; }
        }

        #region Dependency Properties

        /// <summary>
        /// Backing store with behavior of DependencyProperty <code>CornerRadius</code>.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), typeof(IconPresenter), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// Gets or sets the <code>CornerRadius</code>.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Backing store with behavior of DependencyProperty <code>Icon</code>.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon",
            typeof(object), typeof(IconPresenter), new FrameworkPropertyMetadata(null, OnIconChanged));

        /// <summary>
        /// Gets or sets a nice and fancy icon.
        /// </summary>
        [Description("Gets or sets a nice and fancy icon.")]
        [Category("CALBEREL Additional")]
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Backing store with behavior of DependencyProperty <code>IconChecked</code>.
        /// </summary>
        public static readonly DependencyProperty IconCheckedProperty = DependencyProperty.Register("IconChecked",
            typeof(object), typeof(IconPresenter), new FrameworkPropertyMetadata(null, OnCheckedIconChanged));

        /// <summary>
        /// Gets or sets a icon for checked state.
        /// </summary>
        [Description("Gets or sets a icon for checked state.")]
        [Category("CALBEREL Additional")]
        public object IconChecked
        {
            get { return GetValue(IconCheckedProperty); }
            set { SetValue(IconCheckedProperty, value); }
        }

        /// <summary>
        /// Backing store with behavior of DependencyProperty <code>IsChecked</code>.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked",
            typeof(bool?), typeof(IconPresenter), new FrameworkPropertyMetadata(false, OnIsCheckedChanged));

        /// <summary>
        /// Gets or sets is checked state.
        /// </summary>
        [Description("Gets or sets is checked state.")]
        [Category("CALBEREL Additional")]
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Backing store with behavior of DependencyProperty <code>IconStretch</code>.
        /// </summary>
        public static readonly DependencyProperty IconStretchProperty = DependencyProperty.Register("IconStretch",
            typeof(Stretch), typeof(IconPresenter), new FrameworkPropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// Stretch mode.
        /// </summary>
        [Description("Stretch mode.")]
        [Category("CALBEREL Additional")]
        public Stretch IconStretch
        {
            get { return (Stretch)GetValue(IconStretchProperty); }
            set { SetValue(IconStretchProperty, value); }
        }

        #endregion Dependency Properties

        #endregion Properties

        #region Methods

        /// <summary>
        /// Action on loaded event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="args">Event arguments.</param>
        private void IconPresenterLoaded(object sender, RoutedEventArgs args)
        {
            _isLoaded = true;

            // The presenter may still be unset if the template has not been applied yet.
            // ApplyTemplate runs OnApplyTemplate, which finds the part.
            if (_presenter == null)
            { ApplyTemplate(); }

            // A template without a ContentPresenter named PART_ContentPresenter leaves nothing to
            // show the icon in, so nothing is loaded.
            if (_presenter == null)
            { return; }

            // Changes made before Loaded were skipped by the change handlers, so the icon that
            // fits the current state is loaded here.
            TryLoadResAndSetupIcon(IsCheckedTest(IsChecked) ? IconChecked : Icon);
        }

        /// <summary>
        /// Action on unloaded event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private void IconPresenterUnloaded(object sender, RoutedEventArgs args)
        {
            // Content is cleared on unload so a later Loaded builds it again from the current
            // properties. _isLoaded is reset so that changes are ignored until then.
            if (_presenter != null)
            { _presenter.Content = null; }

            _isLoaded = false;
        }

        /// <summary>
        /// Action on apply template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing or wrongly typed part sets the presenter to null, and
            // TryLoadResAndSetupIcon then does nothing.
            Presenter = GetTemplateChild("PART_ContentPresenter") as ContentPresenter;
        }

        /// <summary>
        /// Action on change icon.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="args">The event arguments.</param>
        protected void OnIconChangedAction(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // Before Loaded, or after Unloaded, changes are only stored; IconPresenterLoaded
            // applies them later.
            if (!_isLoaded)
            { return; }

            // While checked, IconChecked is on display, so a change to Icon is kept for later and
            // shows when IsChecked turns false or null.
            if (IsCheckedTest(IsChecked))
            { return; }

            // This compares references, so a boxed value equal to the old one still counts as a
            // change and reloads the icon.
            if (args.NewValue == args.OldValue)
            { return; }

            TryLoadResAndSetupIcon(args.NewValue);
        }

        /// <summary>
        /// Action on change checked icon.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void OnCheckedIconChangedAction(DependencyPropertyChangedEventArgs args)
        {
            if (!_isLoaded)
            { return; }

            // The checked icon shows only when IsChecked is true. With false or null, a change
            // here has no visible effect until the control is checked.
            if (false == IsCheckedTest(IsChecked))
            { return; }

            if (args.NewValue == args.OldValue)
            { return; }

            TryLoadResAndSetupIcon(args.NewValue);
        }

        /// <summary>
        /// Action on change is checked.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        private void OnIsCheckedChangedAction(DependencyPropertyChangedEventArgs args)
        {
            if (!_isLoaded)
            { return; }

            if (args.NewValue == args.OldValue)
            { return; }

            // This uses the new value from args rather than the property getter, and a null value
            // counts as unchecked, so Icon is shown.
            TryLoadResAndSetupIcon(IsCheckedTest(args.NewValue as bool?) ? IconChecked : Icon);
        }

        /// <summary>
        /// Try to find resources to set the icon.
        /// </summary>
        /// <param name="icon">The icon icon.</param>
        private void TryLoadResAndSetupIcon(object icon)
        {
            if (_presenter == null) { return; }
            // A non-empty string is taken as a resource key and looked up through TryFindResource,
            // so a key that matches nothing yields null and clears the content. Null, an empty
            // string and any non-string value are passed on unchanged, so a bound ImageSource or
            // DrawingBrush is used directly.
            SetupIcon((string.IsNullOrEmpty(icon as string) ? icon : TryFindResource(icon)));
        }

        /// <summary>
        /// Set up the icon.
        /// </summary>
        /// <param name="icon">The icon.</param>
        private void SetupIcon(object icon)
        {
            // A null icon, including a resource key that was not found, leaves the presenter
            // empty.
            if (icon == null)
            {
                _presenter.Content = null;
                return;
            }

            var imgr = icon as ImageSource;
            if (imgr != null)
            {
                // An existing Image is reused, so switching between two image sources does not
                // build a new element each time.
                var img = _presenter.Content as Image;
                if (img != null)
                {
                    img.Source = imgr;
                    img.Stretch = IconStretch;
                }
                else
                {
                    _presenter.Content = new System.Windows.Controls.Image { Source = imgr, Stretch = IconStretch };
                }
                return;
            }

            var dwbr = icon as DrawingBrush;
            if (dwbr != null)
            {
                // An existing Rectangle is reused and only its Fill and Stretch are updated, so
                // the fixed size given to it in the Fill case below stays as it was.
                var rect = _presenter.Content as System.Windows.Shapes.Rectangle;
                if (rect != null)
                {
                    rect.Fill = dwbr;
                    rect.Stretch = IconStretch;
                }
                else if(IconStretch != Stretch.Fill)
                {
                    _presenter.Content = new System.Windows.Shapes.Rectangle { Fill = dwbr, Stretch = IconStretch };
                }
                else
                {
                    // With Stretch.Fill the rectangle takes the current ActualWidth, ActualHeight
                    // and Padding as fixed values, so it keeps this size even if the control is
                    // resized later. A 32x24 control at load time gives a 32x24 rectangle.
                    _presenter.Content = new System.Windows.Shapes.Rectangle { Fill = dwbr, Stretch = IconStretch, Margin = this.Padding, Height = this.ActualHeight, Width = this.ActualWidth, RenderSize = new System.Windows.Size(this.ActualWidth, this.ActualHeight) };
                }
                return;
            }

            // Any other value, such as a UIElement or plain text, becomes the presenter content as
            // it is.
            _presenter.Content = icon;
        }

        /// <summary>
        /// Value of nullable boolean value if not null, else return false.
        /// </summary>
        /// <param name="check">Nullable boolean value.</param>
        /// <returns></returns>
        private static bool IsCheckedTest(bool? check)
        {
            // Null, or an indeterminate state, counts as unchecked.
            return check.HasValue && check.Value;
        }

        #endregion Methods

        #region Events

        #region Methods

        /// <summary>
        /// Catch changes in <code>Icon</code>.
        /// </summary>
        /// <param name="source">Source of the event.</param>
        /// <param name="e">Arguments of the event.</param>
        protected static void OnIconChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var sndr = source as IconPresenter;
            // Any other DependencyObject is ignored. The property is registered on IconPresenter,
            // so normally only IconPresenter instances reach here.
            if (sndr != null) { sndr.OnIconChangedAction(source, e); }
        }

        /// <summary>
        /// Catch changes in <code>IconChecked</code>.
        /// </summary>
        /// <param name="source">Source of the event.</param>
        /// <param name="e">Arguments of the event.</param>
        protected static void OnCheckedIconChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var sndr = source as IconPresenter;
            if (sndr != null) { sndr.OnCheckedIconChangedAction(e); }
        }

        /// <summary>
        /// Catch changes in <code>IsChecked</code>.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="e">The arguments of the event.</param>
        protected static void OnIsCheckedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var sndr = source as IconPresenter;
            if (sndr != null) { sndr.OnIsCheckedChangedAction(e); }
        }


        #endregion

        #endregion Events
    }
}
