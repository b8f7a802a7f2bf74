using CALBEREL.XPhone.Controls.ElementPositioner;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The class XTabControl represents an extended TabControl.
    /// </summary>
    [Description("The class XTabControl represents an extended TabControl.")]
    [Category("CALBEREL Additional")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(XTabItem))]
    [StyleTypedProperty(Property = "ScrollViewerStyle", StyleTargetType = typeof(ScrollViewer))]
    public sealed class XTabControl : TabControl
    {
        #region Private fields
        /// <summary>
        /// There is one positioner per control instance. It is created in the constructor and
        /// released when the control unloads.
        /// </summary>
        private readonly ElementPositioner.ElementPositioner _elementPositioner;
        #endregion

        #region Public properties
        /// <summary>
        /// The CornerRadiusProperty.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(XTabControl),
                                        new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Gets or sets the CornerRadius.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            // The wrapper only forwards to the dependency property. Styles and bindings bypass it.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// The HighlightBorderThicknessProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderThicknessProperty =
            DependencyProperty.Register(nameof(HighlightBorderThickness), typeof(Thickness), typeof(XTabControl),
                                        new PropertyMetadata(new Thickness()));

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

        /// <summary>
        /// The HighlightBorderBrushProperty.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty =
            DependencyProperty.Register(nameof(HighlightBorderBrush), typeof(Brush), typeof(XTabControl),
                                        new PropertyMetadata(null));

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
        /// The FocusColorProperty.
        /// </summary>
        public static readonly DependencyProperty FocusColorProperty =
            DependencyProperty.Register(nameof(FocusColor), typeof(Brush), typeof(XTabControl),
                                        new PropertyMetadata(null));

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
        /// The HeaderProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(XTabControl), 
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the a header.
        /// </summary>
        [Description("Gets or sets the a header.")]
        [Category("CALBEREL Additional")]
        public object Header
        {
            // This is a control-level header typed as object, separate from the headers of the
            // individual tabs. How it is shown is left to the template.
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The ScrollViewerStyle.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(XTabControl),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a scroll viewer style.
        /// </summary>
        [Description("Gets or sets a scroll viewer style.")]
        [Category("CALBEREL Additional")]
        public Style ScrollViewerStyle
        {
            // This is registered with a literal name rather than nameof. Renaming the property
            // requires changing that string as well, or XAML will no longer find the dependency
            // property.
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Static constructor.
        /// </summary>
        static XTabControl()
        {
            // Without this override the control would use TabControl's theme style, and the added
            // properties would have no template using them.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XTabControl),
                                                     new FrameworkPropertyMetadata(typeof(XTabControl)));
        }
  
        public XTabControl()
        {
            // The positioner has to exist before the handlers below are attached, because both
            // handlers call it.
            _elementPositioner = new ElementPositioner.ElementPositioner();

            Loaded += XTabControlLoaded;
            Unloaded += XTabControlUnloaded;
            // StatusChanged is raised for every generator state change, not only when generation
            // completes. The handler filters the states.
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Occurs when the XTabControl has been loaded and is ready for the user interaction.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        private void XTabControlLoaded(object sender, RoutedEventArgs e)
        {
            // Positions are adjusted on load, when the template is applied and elements can be
            // reached. The generator handler detached on unload is attached again.
            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
            _elementPositioner.AdjustElementPositions(this);
        }

        /// <summary>
        /// Occurs when the XTabControl is about to unload.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        private void XTabControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Resources are released before the generator handler is detached. Loaded and Unloaded
            // stay attached, so loading the control again repositions its elements.
            _elementPositioner.CleanResources();
            ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
        }

        /// <summary>
        /// Occurs when the ItemContainerGenerator status changed.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">Contains state information and event data associated with the event.</param>
        private void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // recalc stuff when the generator is done generating our items
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                // Only the ContainersGenerated state triggers positioning. The other states are
                // ignored, because the containers may not all exist yet.
                _elementPositioner.AdjustElementPositions(this);
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Determines if the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>true if the item is (or is eligible to be) its own container; otherwise, false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // XTabItem instances are used as they are. Anything else, including a plain TabItem or
            // a data item, is wrapped in a new XTabItem.
            return item is XTabItem;
        }

        /// <summary>
        /// Returns a new XTabItem to use as the container for the specified XTabControl.
        /// </summary>
        /// <returns>An empty XTabItem.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is an XTabItem, so ItemContainerStyle can always target
            // XTabItem.
            return new XTabItem();
        }
        #endregion
    }
}
