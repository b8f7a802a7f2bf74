using System;
using System.Globalization;
using System.Windows;
using CALBEREL.XPhone.Converters;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using Xunit;

namespace Views.Tests
{
    /// <summary>
    /// A converter group as a view declares it (its converters as XAML content, one ConverterParameter split at '|'):
    /// a member's call media status picked from the bound pair and turned into the status text of the media named.
    /// </summary>
    public class ConverterGroupTests
    {
        private static object Convert(object a_value, string a_parameter) =>
            new ConverterGroupConverter { new ConverterParameterToPropertyConverter(), new XPCMediaStatusToStringConverter() }
                .Convert(a_value, typeof(string), a_parameter, CultureInfo.InvariantCulture);

        // The model's resource table holds the text its generated class states for a key ("Microphone locked"), else the key itself.
        [Fact]
        public void Each_converter_gets_its_own_parameter_segment_and_the_status_rules_pick_the_media_text()
        {
            var speaking = Tuple.Create("member", XPCMediaStatus.Speaking);

            Assert.Equal("ids_MediaStatus_Speech_Speaking", Convert(speaking, "Item2|Speech"));
            Assert.Equal("Microphone locked", Convert(Tuple.Create("member", XPCMediaStatus.Muted), "Item2|AUDIO"));
            // Chat has no "speaking" text; an unknown media name leaves the binding unset.
            Assert.Equal(string.Empty, Convert(speaking, "Item2|Chat"));
            Assert.Same(DependencyProperty.UnsetValue, Convert(speaking, "Item2|Fax"));
        }
    }
}
