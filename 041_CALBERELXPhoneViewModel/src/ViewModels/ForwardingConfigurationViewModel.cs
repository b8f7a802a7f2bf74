using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Viewmodel to show forwarding configuration
    /// </summary>
    /// <seealso cref="ViewModel"/>
    /// <seealso cref="IDataErrorInfo"/>
    public sealed class ForwardingConfigurationViewModel : ViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The command to save the current forwarding configuration and close the dialog
        /// </summary>
        private ICommand m_saveCommand;
        /// <summary>
        /// The command to expand an option
        /// </summary>
        private ICommand m_expandCommand;
        /// <summary>
        /// The error message
        /// </summary>
        private string m_errorMessage;
        /// <summary>
        /// Flag indicates whether the save command can execute
        /// </summary>
        private bool m_canSave = true;
        /// <summary>
        /// The property observer
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
        /// <summary>
        /// Converter to convert device to display name
        /// </summary>
        private readonly XPDeviceToDisplayConverter m_deviceToDisplayConverter = new XPDeviceToDisplayConverter();
        /// <summary>
        /// Converter to convert forwarding mode to string
        /// </summary>
        private readonly XPForwardingModeToStringConverter m_forwardingModeToStringConverter = new XPForwardingModeToStringConverter();

        /// <summary>
        /// Initializes a new instance of the <see cref="ForwardingConfigurationViewModel"/> class.
        /// </summary>
        public ForwardingConfigurationViewModel()
        {
            // In the designer only sample data is built, so no telephony component or observer
            // source is touched.
            if (IsInDesignModeStatic)
            {
                RetrieveDesignModeData();
                return;
            }

            // Builds the per-device options once; the dialog does not rebuild them if devices
            // change while it is open.
            BuildForwardOptions();
            Logger.TRACE("ForwardingConfigurationViewModel constructed");
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        [NotNull]
        public ATObservableCollection<ForwardingConfigurationOption> Options { get; private set; }

        /// <summary>
        /// Gets the forwarding targets.
        /// </summary>
        /// <value>
        /// The forwarding targets.
        /// </value>
        [CanBeNull]
        public ObservableCollection<string> ForwardingTargets => GetForwardingTargets();

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            internal set
            {
                if(m_errorMessage == value)
                    return;

                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCommand => m_saveCommand ?? (m_saveCommand = new RelayCommand<Window>(Save, a_w => m_canSave));

        /// <summary>
        /// Gets the expand command.
        /// </summary>
        /// <value>
        /// The expand command.
        /// </value>
        public ICommand ExpandCommand => m_expandCommand ?? (m_expandCommand = new RelayCommand<ForwardingConfigurationOption>(Expand));

        /// <summary>
        /// Builds forward options.
        /// </summary>
        private void BuildForwardOptions()
        {
            //Register changes
            m_observer.RegisterHandler<ForwardingConfigurationOption>(a_option => a_option.ForwardingType, (a_option, a_args) => { m_canSave = true; });

            // Options is assigned before the try, so it is never null even when loading the
            // devices throws.
            Options = new ATObservableCollection<ForwardingConfigurationOption>(true);
            try
            {
                var telephonyComponent = MasterViewModel.Instance.Telephony;
                foreach (var device in telephonyComponent.Devices)
                {
                    // The recent-forwarding separator is filtered out because it is not a real
                    // forwarding and must not become a selectable type.
                    var forwardings = telephonyComponent.GetCustomForwarding(device)?.Where(x => x != XPForwarding.SeperatorRecentForwarding).ToList();
                    var option = GetForwardingOption(forwardings);

                    // A device with no active forwarding gets no option at all, so it does not
                    // appear in the dialog.
                    if(option == null)
                        continue;

                    // Every loaded option starts expanded, through the same path the expand
                    // command uses.
                    Expand(option);
                    Options.Add(option);
                    // Adding the option as an observer source is what makes a change of its
                    // ForwardingType re-enable saving.
                    m_observer.AddSource(option);
                }
            }
            catch (Exception ex)
            {
                //Dialog to with reason why forward configuration could not be loaded
                ErrorMessage = ex.GetDetailedMessage(Logger);
                // Besides setting the inline error, the message is also sent to the user
                // information channel so the failure is shown even if the dialog is not.
                Messenger.Default.Send(ErrorMessage, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Gets the forwarding option.
        /// </summary>
        /// <param name="a_forwardings">The forwardings.</param>
        /// <returns>ForwardingConfigurationOption.</returns>
        private ForwardingConfigurationOption GetForwardingOption([CanBeNull] List<XPForwarding> a_forwardings)
        {
            // SingleOrDefault throws if more than one forwarding is active; that exception is
            // caught by the caller and reported as a load error.
            var activeForwarding = a_forwardings?.SingleOrDefault(a_f => a_f.IsActive);
            if (activeForwarding == null)
                return null;

            // Only forwardings without a forward number become selectable types; those carrying a
            // number are listed as targets instead.
            var availableForwardings = GetAvailableForwardings(a_forwardings);
            var option = new ForwardingConfigurationOption();
            option.AvailableForwardings = availableForwardings;

            var forwardNumberDisplayString = activeForwarding.ForwardNumber.DisplayNumber;
            var findCallNumberDescription = FindCallNumberDescriptionFromCurrentUser(activeForwarding.ForwardNumber);
            // With a matching description the text reads "Description | Number", for example
            // "Mobile | 3263"; otherwise only the number is shown.
            option.DisplayNumber = String.IsNullOrEmpty(findCallNumberDescription) ? forwardNumberDisplayString : $"{findCallNumberDescription} | {forwardNumberDisplayString}";
            option.ForwardingType = availableForwardings.FirstOrDefault(a_f => a_f.Forwarding.ForwardMode == activeForwarding.ForwardMode);
            // A Busy forwarding is shown as the Unconditional type, overriding the mode match made
            // just above.
            if (activeForwarding.ForwardMode == ATTSimpleForwardMode.Busy)
                option.ForwardingType = availableForwardings.FirstOrDefault(a_f => a_f.Forwarding.ForwardMode == ATTSimpleForwardMode.Unconditional);

            option.ForwardMode = GetForwardModeString(activeForwarding);

            // ForwardingNumberIsEmpty is true only when the selected type accepts a forward
            // number, so the number field can be offered.
            if (option.ForwardingType != null && option.ForwardingType.CanSetForwardNumber)
                option.ForwardingNumberIsEmpty = true;
            else
                option.ForwardingNumberIsEmpty = false;

            if (option.ForwardingType != null)
            {
                // The selected type's forwarding takes over the active forward number, so
                // activating it on save keeps the current target.
                option.DeviceDisplayNumber = m_deviceToDisplayConverter.Convert(option.ForwardingType.Forwarding.Device, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture) as string;
                option.ForwardingType.Forwarding.ForwardNumber = activeForwarding.ForwardNumber;
                option.ForwardingType.ForwardNumber = forwardNumberDisplayString;
            }

            return option;
        }

        /// <summary>
        /// Gets the available forwardings.
        /// </summary>
        /// <param name="a_forwardings">The forwardings.</param>
        /// <returns>ForwardingConfigurationType[].</returns>
        private ForwardingConfigurationType[] GetAvailableForwardings(IEnumerable<XPForwarding> a_forwardings)
        {
            // Returns null for a null list, so callers must not assume an array; an empty array
            // means no selectable types.
            var forwardings = a_forwardings?.Where(a_f => a_f.ForwardNumber.IsEmpty);
            if (forwardings == null)
                return null;

            var retVal = new List<ForwardingConfigurationType>();

            foreach (var forwarding in forwardings)
            {
                var type = new ForwardingConfigurationType(forwarding);
                type.ForwardModeString = GetForwardModeString(forwarding);
                retVal.Add(type);
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Gets the forwarding mode.
        /// </summary>
        /// <param name="a_forwarding">The forwarding.</param>
        /// <returns>System.String.</returns>
        [CanBeNull]
        private string GetForwardModeString(XPForwarding a_forwarding)
        {
            return m_forwardingModeToStringConverter.Convert(a_forwarding.ForwardMode, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture) as string;
        }

        /// <summary>
        /// Gets the forwarding targets.
        /// </summary>
        /// <returns>ObservableCollection&lt;System.String&gt;.</returns>
        [CanBeNull]
        private ObservableCollection<string> GetForwardingTargets()
        {
            // Lazy is used as a flag: IsValueCreated stays false when no device yielded any
            // forwardings.
            var forwardings = new Lazy<List<string>>();

            var telephonyComponent = MasterViewModel.Instance.Telephony;
            // Called on every read of ForwardingTargets, so each binding refresh queries all
            // devices again.
            foreach (var forwardType in telephonyComponent.Devices.Select(a_device => telephonyComponent.GetCustomForwarding(a_device, false)))
            {
                if (forwardType == null)
                    continue;
                forwardings.Value.AddRange(forwardType.Where(a_f => !a_f.ForwardNumber.IsEmpty).Select(a_f => a_f.ForwardNumber.DisplayNumber));
            }

            //Remove duplicates, so the user doesn't end up with a ridiculously overfilled combo box.
            if (forwardings.IsValueCreated)
            {
                var retVal = new ObservableCollection<string>(forwardings.Value.Distinct());

                // An empty result is reported as null, the same as no forwardings at all.
                if (retVal.Count > 0)
                    return retVal;
            }
            return null;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        private async void Save([CanBeNull] Window a_window)
        {
            try
            {
                // Options are activated one after another; if one fails, the earlier ones stay
                // active and the window stays open with the error.
                foreach (var item in Options)
                {
                    // The selected type is assumed non-null here; an option without a type makes
                    // this line throw, which lands in the catch below.
                    if (item.ForwardingType.Forwarding.CanSetActive)
                        await item.ForwardingType.Forwarding.SetActiveAsync();
                }

                // The window closes only after every activation has completed.
                a_window?.Close();
            }
            catch (Exception ex)
            {
                // Being async void, any exception must be caught here or it would escape to the
                // dispatcher.
                ErrorMessage = ex.GetDetailedMessage(Logger);
            }
        }

        /// <summary>
        /// Expands the specified option.
        /// </summary>
        /// <param name="a_option">The option.</param>
        private static void Expand(ForwardingConfigurationOption a_option)
        {
            if(a_option == null)
                return;

            a_option.IsEdited = true;
        }

        /// <summary>
        /// Tries to find a matching call number description from our users numbers.
        /// Needed because Atlas doesn't seem to provide description for forwarded calls.
        /// Seems to very odd and inconsistent behavior.
        /// </summary>
        /// <param name="a_forwardNumber">The forward number.</param>
        /// <returns>System.String.</returns>
        private static string FindCallNumberDescriptionFromCurrentUser(XPCallNumber a_forwardNumber)
        {
            // Returns null when there is no self contact, no call numbers or no match, and the
            // caller then shows the number alone.
            var matchingCallNumber = MasterViewModel.Instance.Contacts.Self?.CallNumbers?.FirstOrDefault(a_n => a_n.NumberEquals(a_forwardNumber));

            return matchingCallNumber?.Description;
        }

        /// <summary>
        /// Retrieves the design mode data.
        /// </summary>
        private void RetrieveDesignModeData()
        {
            var converter = new XPForwardingModeToStringConverter();
            Options = new ATObservableCollection<ForwardingConfigurationOption>(true)
                      {
                          new ForwardingConfigurationOption
                          {
                              ForwardMode = converter.Convert(ATTSimpleForwardMode.Unconditional, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture) as string,
                              DisplayNumber = "3263",
                              IsEdited = true,
                          },
                      };
        }

        #region Implementation of IDataErrorInfo
        /// <summary>Gets an error message indicating what is wrong with this object.</summary>
        /// <returns>An error message indicating what is wrong with this object.The default is an empty string ("").</returns>
        public string Error => null;

        /// <summary>Gets the error message for the property with the given name.</summary>
        /// <returns>The error message for the property. The default is an empty string ("").</returns>
        /// <param name="a_columnName">The name of the property whose error message to get. </param>
        public string this[string a_columnName]
        {
            get
            {
                switch (a_columnName)
                {
                    case nameof(ErrorMessage):
                        return ErrorMessage;
                    default:
                        return null;
                }
            }
        }
        #endregion

        #region Overrides of ViewModel
        /// <summary>Cleanups this instance.</summary>
        public override void Cleanup()
        {
            // The observer is released before base cleanup so no handler fires on a view model
            // being torn down.
            m_observer.SafeDispose();
            base.Cleanup();
            Logger.TRACE("ForwardingConfigurationViewModel cleaned up");
        }
        #endregion
    }
}
