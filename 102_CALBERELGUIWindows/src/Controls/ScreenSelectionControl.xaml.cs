using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using CALBEREL.GUI.Windows.ViewModels;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Interaction logic for ScreenSelectionControl.xaml
    /// </summary>
    public partial class ScreenSelectionControl : UserControl
    {
        #region Constants
        /// <summary>
        /// The default value of <see cref="ItemHeight"/> dependency property.
        /// </summary>
        internal const double DEFAULT_ITEM_HEIGHT = 90d;

        /// <summary>
        /// The default value of <see cref="ItemWidth"/> dependency property.
        /// </summary>
        internal const double DEFAULT_ITEM_WIDTH = 160d;

        /// <summary>
        /// The default value of <see cref="ItemStretch"/> dependency property.
        /// </summary>
        internal const ScreenSelectionItemStretch DEFAULT_ITEM_STRETCH = ScreenSelectionItemStretch.Automatic;

        /// <summary>
        /// The default value of <see cref="Orientation"/> dependency property.
        /// </summary>
        internal const System.Windows.Controls.Orientation DEFAULT_ORIENTATION = System.Windows.Controls.Orientation.Vertical;

        /// <summary>
        /// The default value of <see cref="ResolutionLimit"/> dependency property.
        /// </summary>
        internal const int DEFAULT_RESOLUTION_LIMIT = 0;

        /// <summary>
        /// The default value of <see cref="ResolutionLimitAllowedVariance"/> dependency property.
        /// </summary>
        internal const int DEFAULT_RESOLUTION_LIMIT_ALLOWED_VARIANCE = 10;

        /// <summary>
        /// The default value of <see cref="SelectionColor"/> dependency property.
        /// </summary>
        static readonly Color DEFAULT_SELECTION_COLOR = System.Windows.Media.Colors.Transparent;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionControl"/>.
        /// </summary>
        public ScreenSelectionControl()
        {
            // Each changed callback below forwards the new value to the view model only when
            // DataContext is a ScreenSelectionViewModel; values set before that DataContext exists
            // are not forwarded by these callbacks.
            InitializeComponent();
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        ///  Identifies the <see cref="ItemHeight"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="ItemHeight"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
            "ItemHeight",
            typeof(double),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                ScreenSelectionControl.DEFAULT_ITEM_HEIGHT,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // The sender is always this control type because the property is registered on
                    // it.
                    ScreenSelectionViewModel viewModel = (sender as ScreenSelectionControl).DataContext as ScreenSelectionViewModel;
                    if (viewModel != null)
                        viewModel.ItemHeight = (double)e.NewValue;
                },
            // This callback handler suppresses negative values.
            delegate(DependencyObject sender, object data)
                {
                    // Coercion clamps negatives to 0.0, so -5 is stored and forwarded as 0.
                    if ((double)data < 0)
                        data = 0.0;

                    return data;
                })
            );
        /// <summary>
        /// Gets or sets the height of screen selection item.
        /// </summary>
        /// <value>Default value is <see cref="ScreenSelectionControl.DEFAULT_ITEM_HEIGHT"/>.</value>
        public double ItemHeight
        {
            get
            {
                return (double)GetValue(ItemHeightProperty);
            }
            set
            {
                SetValue(ItemHeightProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="ItemWidth"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="ItemWidth"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            "ItemWidth",
            typeof(double),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                ScreenSelectionControl.DEFAULT_ITEM_WIDTH,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // Forwarded only when the DataContext is a ScreenSelectionViewModel; otherwise
                    // the value just stays on the control.
                    ScreenSelectionViewModel viewModel = (sender as ScreenSelectionControl).DataContext as ScreenSelectionViewModel;
                    if (viewModel != null)
                        viewModel.ItemWidth = (double)e.NewValue;
                },
            // This callback handler suppresses negative values.
            delegate(DependencyObject sender, object data)
                {
                    // Coercion clamps negatives to 0.0, so -5 is stored and forwarded as 0.
                    if ((double)data < 0)
                        data = 0.0;

                    return data;
                })
            );
        /// <summary>
        /// Gets or sets the width of screen selection item.
        /// </summary>
        /// <value>Default value is <see cref="ScreenSelectionControl.DEFAULT_ITEM_WIDTH"/>.</value>
        public double ItemWidth
        {
            get
            {
                return (double)GetValue(ItemWidthProperty);
            }
            set
            {
                SetValue(ItemWidthProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="ItemStretch"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="ItemStretch"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty ItemStretchProperty = DependencyProperty.Register(
            "ItemStretch",
            typeof(ScreenSelectionItemStretch),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                ScreenSelectionControl.DEFAULT_ITEM_STRETCH,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // Forwarded only when the DataContext is a ScreenSelectionViewModel; no
                    // coercion, so any enum value passes.
                    ScreenSelectionViewModel viewModel = (sender as ScreenSelectionControl).DataContext as ScreenSelectionViewModel;
                    if (viewModel != null)
                        viewModel.ItemStretch = (ScreenSelectionItemStretch)e.NewValue;
                })
            );
        /// <summary>
        /// Gets or sets the item stretch mode.
        /// </summary>
        /// <value>Default value is <see cref="ScreenSelectionControl.DEFAULT_ITEM_STRETCH"/>.</value>
        public ScreenSelectionItemStretch ItemStretch
        {
            get
            {
                return (ScreenSelectionItemStretch)GetValue(ItemStretchProperty);
            }
            set
            {
                SetValue(ItemStretchProperty, value);
            }
        }


        /// <summary>
        /// Identifies the <see cref="MessageToken"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="MessageToken"/> dependency property.
        /// </returns>  
        public static readonly DependencyProperty MessageTokenProperty = DependencyProperty.Register(
            "MessageToken",
            typeof(object),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                null,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // Null is forwarded as well, so clearing the token reaches the view model.
                    ScreenSelectionViewModel viewModel = (sender as ScreenSelectionControl).DataContext as ScreenSelectionViewModel;
                    if (viewModel != null)
                        viewModel.MessageToken = e.NewValue;
                })
            );
        /// <summary>
        /// Gets or sets the token that will be used in all messages, sended by control.
        /// 
        /// Null or Silverlight.GalaSoft.MvvmLight.Messaging.Messenger.DefaultToken all messages for this instance of
        /// screen selection control to all subscribers all over application.
        /// May be any object value: string, enum, class, number and so and so forth. But Silverlight.GalaSoft.MvvmLight.Messaging.Messenger.DefaultToken
        /// value is preferred.
        /// Custom person-specific token will send messages only to person subscribers.
        /// 
        /// After assigning new value (not null) to this property user will get new value in Silverlight.GalaSoft.MvvmLight.Messaging.MessageBase.Token
        /// property of all new messages.
        /// Publisher of message may be resolved by checking Silverlight.GalaSoft.MvvmLight.Messaging.MessageBase.Sender property.
        /// </summary>
        /// <value>Default is null.</value>
        public object MessageToken
        {
            get
            {
                return (object)GetValue(MessageTokenProperty);
            }
            set
            {
                SetValue(MessageTokenProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="Orientation"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation",
            typeof(Orientation),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                ScreenSelectionControl.DEFAULT_ORIENTATION,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // Forwarded only when the DataContext is a ScreenSelectionViewModel.
                    ScreenSelectionViewModel viewModel = (sender as ScreenSelectionControl).DataContext as ScreenSelectionViewModel;
                    if (viewModel != null)
                        viewModel.Orientation = (Orientation)e.NewValue;
                })
            );
        /// <summary>
        /// Gets or sets the orientation of screen selection.
        /// </summary>
        /// <value>Default value is <see cref="ScreenSelectionControl.DEFAULT_ORIENTATION"/>.</value>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="PlacementTarget"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="PlacementTarget"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register(
            "PlacementTarget",
            typeof(UIElement),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(null)
            );
        /// <summary>
        /// Gets or sets the location of popup placement help.
        /// 
        /// This property is used when screen selection is opened through popup.
        /// </summary>
        /// <value>Default value is <i>null</i>.</value>
        public UIElement PlacementTarget
        {
            get
            {
                // No changed callback, so this value is never pushed to the view model by this
                // control.
                return (UIElement)GetValue(PlacementTargetProperty);
            }
            set
            {
                SetValue(PlacementTargetProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="ResolutionLimit"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="ResolutionLimit"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty ResolutionLimitProperty = DependencyProperty.Register(
            "ResolutionLimit",
            typeof(int),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                ScreenSelectionControl.DEFAULT_RESOLUTION_LIMIT,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // Forwarded only when the DataContext is a ScreenSelectionViewModel.
                    ScreenSelectionViewModel viewModel = (sender as ScreenSelectionControl).DataContext as ScreenSelectionViewModel;
                    if (viewModel != null)
                        viewModel.ResolutionLimit = (int)e.NewValue;
                },
            // This callback handler suppresses negative values.
            delegate(DependencyObject sender, object data)
                {
                    // Negatives are coerced to 0, the same value as the default.
                    if ((int)data < 0)
                        data = 0;

                    return data;
                })
            );
        /// <summary>
        /// Gets or sets the resolution limit.
        /// 
        /// Screens with height more then this given limit will be signed accordingly and can not be selected until "Limit" is "turned off" within footer actions/buttons.
        /// </summary>
        /// <value>Default value is <see cref="ScreenSelectionControl.DEFAULT_RESOLUTION_LIMIT"/>.</value>
        public int ResolutionLimit
        {
            get
            {
                return (int)GetValue(ResolutionLimitProperty);
            }
            set
            {
                SetValue(ResolutionLimitProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="ResolutionLimitAllowedVariance"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="ResolutionLimitAllowedVariance"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty ResolutionLimitAllowedVarianceProperty = DependencyProperty.Register(
            "ResolutionLimitAllowedVariance",
            typeof(int),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                ScreenSelectionControl.DEFAULT_RESOLUTION_LIMIT_ALLOWED_VARIANCE,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // Forwarded only when the DataContext is a ScreenSelectionViewModel.
                    ScreenSelectionViewModel viewModel = (sender as ScreenSelectionControl).DataContext as ScreenSelectionViewModel;
                    if (viewModel != null)
                        viewModel.ResolutionLimitAllowedVariance = (int)e.NewValue;
                },
            // This callback handler suppresses negative values.
            delegate(DependencyObject sender, object data)
                {
                    // Negatives are coerced to 0, so -3 becomes 0.
                    if ((int)data < 0)
                        data = 0;

                    return data;
                })
            );
        /// <summary>
        /// Gets or sets the resolution limit allowed variance.
        /// </summary>
        /// <value>Default value is <see cref="ScreenSelectionControl.DEFAULT_RESOLUTION_LIMIT_ALLOWED_VARIANCE"/>.</value>
        public int ResolutionLimitAllowedVariance
        {
            get
            {
                return (int)GetValue(ResolutionLimitAllowedVarianceProperty);
            }
            set
            {
                SetValue(ResolutionLimitAllowedVarianceProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="ResolutionLimitNote"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="ResolutionLimitNote"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty ResolutionLimitNoteProperty = DependencyProperty.Register(
            "ResolutionLimitNote",
            typeof(string),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(null)
            );
        /// <summary>
        /// Gets or sets the subscript note.
        /// </summary>
        /// <remarks>
        /// Default value is <i>null</i>.
        /// </remarks>
        public string ResolutionLimitNote
        {
            get
            {
                // No changed callback; the note stays on the control and is not sent to the view
                // model.
                return (string)GetValue(ResolutionLimitNoteProperty);
            }
            set
            {
                SetValue(ResolutionLimitNoteProperty, value);
            }
        }


        /// <summary>
        ///  Identifies the <see cref="SelectionColor"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="SelectionColor"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty SelectionColorProperty = DependencyProperty.Register(
            "SelectionColor",
            typeof(Color),
            typeof(ScreenSelectionControl),
            new FrameworkPropertyMetadata(
                DEFAULT_SELECTION_COLOR)
            );
        /// <summary>
        /// Gets or sets the color that highlights screen selection items and texts while hover.
        /// </summary>
        /// <value>Default value is <see cref="ScreenSelectionControl.DEFAULT_SELECTION_COLOR"/>.</value>
        public Color SelectionColor
        {
            get
            {
                // No changed callback; the default Transparent color shows no highlight until a
                // color is set.
                return (Color)GetValue(SelectionColorProperty);
            }
            set
            {
                SetValue(SelectionColorProperty, value);
            }
        }
        #endregion
    }
}
