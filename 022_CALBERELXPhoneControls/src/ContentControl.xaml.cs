/*
 * Adds styling values (corner radius, highlight border thickness and brush, focus brush) and two
 * extra content slots, an icon and a sub content, to WPF's ContentControl. Each value lives in a
 * dependency property registered once in the static fields. The CLR properties only read and write
 * those, so XAML, bindings, styles and templates can all set them. The static constructor makes
 * the control pick up a default style keyed to its own type.
 */
namespace CALBEREL.XPhone.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel;
	using System.Windows.Media;

	/// <summary>
	/// The class XContentControl represents an extended ContentControl with additional properties like Icon or CornerRadius.
	/// </summary>
	[Description("The class XContentControl represents an extended ContentControl with additional properties like Icon or CornerRadius.")]
	[CategoryAttribute("CALBEREL Additional")]
	public sealed class XContentControl : System.Windows.Controls.ContentControl
	{
		#region -- static --------------------------------------------------------

		/// <summary>
		/// Runs once before the type is first used. Overriding the default style key makes WPF look
		/// up a theme style keyed by XContentControl instead of reusing ContentControl's, so the
		/// control's look has to come from a style defined for this type.
		/// </summary>
		static XContentControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(XContentControl), new FrameworkPropertyMetadata(typeof(XContentControl)));
		}

		/// <summary>
		/// Defaults to a radius of zero on every corner, which gives square corners until a style
		/// or caller sets it.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
				DependencyProperty.Register("CornerRadius", typeof(System.Windows.CornerRadius), typeof(XContentControl), new PropertyMetadata(new System.Windows.CornerRadius(0.0)));
		/// <summary>
		/// Defaults to a thickness of 0, so the highlight border takes no space unless set. The
		/// matching brush below defaults to null, so it paints nothing either.
		/// </summary>
		public static readonly DependencyProperty HighlightBorderThicknessProperty =
				DependencyProperty.Register("HighlightBorderThickness", typeof(System.Windows.Thickness), typeof(XContentControl), new PropertyMetadata(new System.Windows.Thickness(0.0)));
		public static readonly DependencyProperty HighlightBorderBrushProperty =
				DependencyProperty.Register("HighlightBorderBrush", typeof(System.Windows.Media.Brush), typeof(XContentControl), new PropertyMetadata(null));

		/// <summary>
		/// Despite its name this holds a Brush, not a Color, and it is null by default.
		/// </summary>
		public static readonly DependencyProperty FocusColorProperty =
				DependencyProperty.Register("FocusColor", typeof(System.Windows.Media.Brush), typeof(XContentControl), new PropertyMetadata(null));

		/// <summary>
		/// Typed as object, so any value is accepted, such as an element or a plain string. It is
		/// null by default.
		/// </summary>
		public static readonly DependencyProperty IconProperty =
				DependencyProperty.Register("Icon", typeof(object), typeof(XContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty SubContentProperty =
				DependencyProperty.Register("SubContent", typeof(object), typeof(XContentControl), new FrameworkPropertyMetadata(null));

		#endregion -- static --------------------------------------------------------

		#region -- pubilc --------------------------------------------------------

		/// <summary>
		/// Gets or sets the CornerRadius.
		/// </summary>
		[DescriptionAttribute("Gets or sets the CornerRadius.")]
		[CategoryAttribute("CALBEREL Additional")]
		public CornerRadius CornerRadius
		{
			// The cast cannot fail: the property system rejects values that are not a CornerRadius
			// when they are set, and the default is a non-null struct.
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		/// <summary>
		/// Gets or sets the HighlightBorderThickness.
		/// </summary>
		[DescriptionAttribute(" Gets or sets the HighlightBorderThickness.")]
		[CategoryAttribute("CALBEREL Additional")]
		public Thickness HighlightBorderThickness
		{
			get { return (Thickness)GetValue(HighlightBorderThicknessProperty); }
			set { SetValue(HighlightBorderThicknessProperty, value); }
		}

		/// <summary>
		/// Gets or sets the HighlightBorderBrushProperty.
		/// </summary>
		[DescriptionAttribute("Gets or sets the HighlightBorderBrushProperty.")]
		[CategoryAttribute("CALBEREL Additional")]
		public Brush HighlightBorderBrush
		{
			get { return (Brush)GetValue(HighlightBorderBrushProperty); }
			set { SetValue(HighlightBorderBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the color of the focus border.
		/// </summary>
		[DescriptionAttribute("Gets or sets the color of the focus border.")]
		[CategoryAttribute("CALBEREL Additional")]
		public System.Windows.Media.Brush FocusColor
		{
			get { return (System.Windows.Media.Brush)GetValue(FocusColorProperty); }
			set { SetValue(FocusColorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the IconProperty.
		/// </summary>
		[DescriptionAttribute("Gets or sets the IconProperty.")]
		[CategoryAttribute("CALBEREL Additional")]
		public object Icon
		{
			get { return GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// Gets or sets a sub content.
		/// </summary>
		[DescriptionAttribute("Gets or sets a sub content.")]
		[CategoryAttribute("CALBEREL Additional")]
		public object SubContent
		{
			get { return GetValue(SubContentProperty); }
			set { SetValue(SubContentProperty, value); }
		}

		#endregion -- pubilc --------------------------------------------------------
	}
}
