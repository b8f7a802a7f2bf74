/*
 * Adds a highlight border thickness and brush to a combo box item, plus a position value that
 * defaults to Middle. The position is stored in a read-only dependency property, so templates and
 * triggers can read it but ordinary setters and bindings cannot write it. Changes go through
 * _SetElementPosition, which uses the private setter and therefore the property key. The static
 * constructor points the item at a default style keyed to its own type.
 */
namespace CALBEREL.XPhone.Controls
{
	using CALBEREL.XPhone.Controls.Enum;
	using CALBEREL.XPhone.Controls.ElementPositioner;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// The class XComboBoxItem represents an extended ComboBoxItem.
	/// This class also implements IElementPositon for getting a position within a items control.
	/// </summary>
	[DescriptionAttribute("The class XComboBoxItem represents an extended ComboBoxItem. This class also implements IElementPositon for getting a position within a items control.")]
	[CategoryAttribute("CALBEREL Additional")]
	public sealed class XComboBoxItem: System.Windows.Controls.ComboBoxItem, IElementPositon
	{
		#region -- static ------------------------------------------------------

		static XComboBoxItem()
		{
			// Makes WPF look up a style keyed by XComboBoxItem rather than reusing ComboBoxItem's.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(XComboBoxItem), new FrameworkPropertyMetadata(typeof(XComboBoxItem)));
		}

		// Dependency properties
		public static readonly DependencyProperty HighlightBorderThicknessProperty =
				DependencyProperty.Register("HighlightBorderThickness", typeof(System.Windows.Thickness), typeof(XComboBoxItem), new PropertyMetadata(new System.Windows.Thickness(0.0)));
		public static readonly DependencyProperty HighlightBorderBrushProperty =
				DependencyProperty.Register("HighlightBorderBrush", typeof(System.Windows.Media.Brush), typeof(XComboBoxItem), new PropertyMetadata(null));

		/// <summary>
		/// RegisterReadOnly returns a key, and only code holding that key can set the value. An
		/// item that is never given a position reports Middle.
		/// </summary>
		public static DependencyPropertyKey ElementPositionPropertyKey =
				DependencyProperty.RegisterReadOnly("ElementPosition", typeof(ElementPosition), typeof(XComboBoxItem), new PropertyMetadata(ElementPosition.Middle));

		/// <summary>
		/// This is the public read side of the key, used by GetValue and triggers. Calling SetValue
		/// with it throws, because the property is read-only.
		/// </summary>
		public static readonly DependencyProperty ElementPositionProperty = ElementPositionPropertyKey.DependencyProperty;

		#endregion -- static ------------------------------------------------------

		#region -- public --------------------------------------------------------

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

		#endregion -- public --------------------------------------------------------

		#region -- IElementPositon --------------------------------------------------------

		/// <summary>
		/// Gets or sets the position of the element.
		/// </summary>
		[DescriptionAttribute("Gets or sets the position of the element.")]
		[CategoryAttribute("CALBEREL Additional")]
		public ElementPosition ElementPosition
		{
			get { return (ElementPosition)GetValue(ElementPositionProperty); }
			// Writes through the key, since SetValue with ElementPositionProperty would be
			// rejected for a read-only property.
			private set { SetValue(ElementPositionPropertyKey, value); }
		}

		/// <summary>
		/// Lets code outside the class assign the position despite the private setter. The value
		/// goes through the read-only key, so triggers on ElementPosition react as they would to
		/// any dependency property change.
		/// </summary>
		public void _SetElementPosition(ElementPosition position)
		{
			ElementPosition = position;
		}

		#endregion -- IElementPositon --------------------------------------------------------
	}
}
