using System;
using System.ComponentModel;
using System.Diagnostics;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModels;
using Xunit;

namespace Dialog.Tests
{
    /// <summary>
    /// Rules of the settings dialog that carry no WPF types.
    /// </summary>
    public class SettingsPageTests
    {
        [Fact]
        public void Category_list_shows_each_page_by_its_text_and_reads_it_back()
        {
            // The category list of the dialog shows the options through the enum's own converter.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(ConfigurationOption));

            Assert.Equal(Resource.ConfigurationGeneral_Fax, converter.ConvertToString(ConfigurationOption.Fax));
            Assert.Equal(Resource.ConfigurationGeneral_Adressbooks, converter.ConvertToString(ConfigurationOption.AdressBooks));
            foreach (ConfigurationOption option in Enum.GetValues(typeof(ConfigurationOption)))
            {
                if (option == ConfigurationOption.None || option == ConfigurationOption.All || option == ConfigurationOption.Outlook)
                {
                    continue;
                }

                Assert.Equal(option, converter.ConvertFromString(converter.ConvertToString(option)));
            }

            // Combined flags fall back to the enum names, which no page text matches.
            string combined = converter.ConvertToString(ConfigurationOption.General | ConfigurationOption.Fax);
            Assert.Equal("General, Fax", combined);
            Assert.Throws<NotSupportedException>(() => converter.ConvertFromString(combined));
        }

        [Fact]
        public void Logging_category_switch_maps_to_trace_levels()
        {
            var info = new ATClientLogCategoryInfo(default(ATLogLevelCategory), TraceLevel.Verbose);
            var category = new LoggingCategoryData(info);
            Assert.True(category.Enabled);

            category.Enabled = false;
            Assert.Equal(TraceLevel.Off, info.LogLevel);
            Assert.False(category.Enabled);

            // Anything but false switches the category fully on.
            category.Enabled = null;
            Assert.Equal(TraceLevel.Verbose, info.LogLevel);

            // A level between Off and Verbose (set elsewhere) shows the last value set here.
            info.LogLevel = TraceLevel.Warning;
            Assert.Null(category.Enabled);
        }
    }
}
