/*
 * Chains the converters declared as its XAML content. Convert runs them first to last, each one
 * taking the previous result. ConvertBack calls their ConvertBack in reverse order, and every step
 * gets the same target type, parameter and culture. An empty collection returns the value
 * unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace CALBEREL.XPhone.Converters
{
	/// <summary>   Bind text with trimmed string and emoticons. </summary>
	/// <typedef direction="string to emoticons to text" />	
	[ContentProperty("Converters")]
	[ContentWrapper(typeof(ValueConverterCollection))]
	public class TrimmedStringAndEmoticonsToTextConverter : IValueConverter
	{

		/// <summary>
		/// ContentProperty routes child converters written in markup into this collection, which is
		/// created once and never replaced.
		/// </summary>
		public ValueConverterCollection Converters
		{
			get { return _converters; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Converters.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Converters.Reverse().Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
		}

		private readonly ValueConverterCollection _converters = new ValueConverterCollection();
	}

	public sealed class ValueConverterCollection : Collection<IValueConverter>
	{
	}
}
