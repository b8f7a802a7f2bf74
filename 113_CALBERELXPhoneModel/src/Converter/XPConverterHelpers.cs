/*
 * Turns a converter parameter into a struct, usually an enum: null gives a_default, a T passes
 * through, anything whose text is an integer becomes that number, other text is parsed as enum
 * names, and the rest gives a_default.
 */
using System;
using System.Windows;

namespace CALBEREL.XPhone.Model.Converter
{
    internal static class XPConverterHelpers
    {
        public static T ConvertParameter<T>(object a_parameter, T a_default = default(T)) where T : struct, IConvertible
        {
            if (a_parameter == null)
                return a_default;

            if (a_parameter is T)
                return (T)a_parameter;

            int l_int;
            if (int.TryParse(a_parameter.ToString(), out l_int))
                return (T)(object)l_int;

            if (a_parameter is string)
            {
                var l_param = a_parameter as string;
                if (string.IsNullOrWhiteSpace(l_param) == false)
                {
                    T l_enumParse;
                    // Pipes become commas and case is ignored, so "tuple1|initials" parses as a
                    // flag combination.
                    if (Enum.TryParse<T>(l_param.Replace('|', ','), true, out l_enumParse))
                        return l_enumParse;
                }
            }

            return a_default;
        }
    }
}
