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
                // The interpreter extension is no page of this dialog and has no page text.
                if (option == ConfigurationOption.None || option == ConfigurationOption.All || option == ConfigurationOption.Outlook || option == ConfigurationOption.InterpreterExtension)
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
        public void The_configuration_dialog_request_lists_every_page_and_the_interpreter_request_only_the_extension()
        {
            // The main window's show-configuration request opens the dialog on ConfigurationPages,
            // the switch-interpreter-language request on InterpreterExtension.
            var viewModel = new ConfigurationDialogViewModel();
            viewModel.Initialize(ConfigurationOption.ConfigurationPages);
            Assert.Equal(15, viewModel.Options.Count);
            Assert.Equal(ConfigurationOption.General, viewModel.Options[0]);
            Assert.Equal(ConfigurationOption.Info, viewModel.Options[14]);

            viewModel.Initialize(ConfigurationOption.InterpreterExtension);
            Assert.Equal(ConfigurationOption.InterpreterExtension, Assert.Single(viewModel.Options));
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
