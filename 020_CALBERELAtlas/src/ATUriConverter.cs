/*
 * Lets TypeConverter-based code, such as designers, settings and bindings, turn an ATUri into text
 * and back. Only string is added as a source and target type; everything else goes to the base
 * class. Text is parsed with ATUri.Parse, except empty text, which becomes ATUri.Empty.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Converts ATUri to and from its string form (for designers, settings and bindings).
    /// </summary>
    public class ATUriConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext a_context, Type a_sourceType)
        {
            return a_sourceType == typeof(string) || base.CanConvertFrom(a_context, a_sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext a_context, Type a_destinationType)
        {
            return a_destinationType == typeof(string) || base.CanConvertTo(a_context, a_destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value)
        {
            var text = a_value as string;
            // A non-string value, null included, fails the as-cast and goes to the base converter.
            if (text != null)
                return string.IsNullOrEmpty(text) ? ATUri.Empty : ATUri.Parse(text);
            return base.ConvertFrom(a_context, a_culture, a_value);
        }

        public override object ConvertTo(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value, Type a_destinationType)
        {
            if (a_destinationType == typeof(string))
                return a_value == null ? string.Empty : a_value.ToString();
            return base.ConvertTo(a_context, a_culture, a_value, a_destinationType);
        }
    }
}
