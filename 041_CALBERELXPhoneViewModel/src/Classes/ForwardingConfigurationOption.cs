/*
 * Holds the bindable state for one call-forwarding option and the forwarding type it uses.
 * ForwardingConfigurationOption carries the display texts, the edit flag and the list of choices,
 * and it points at one ForwardingConfigurationType. That type wraps a model XPForwarding. When its
 * ForwardNumber is set, the typed text is stored and also converted into a model call number,
 * which is written straight into the wrapped forwarding. The text and the model are therefore
 * updated together, with no separate commit step.
 */
using System.Collections.Generic;
using System.Globalization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model.Converter;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class ForwardingConfigurationOption : ATPropertyChangedBase
    {
        [ATSupportPropertyChanged]
        public string ForwardMode
        {
            get;
            set;
        }

        [ATSupportPropertyChanged]
        public string DisplayNumber
        {
            get;
            set;
        }

        [ATSupportPropertyChanged]
        public string DeviceDisplayNumber
        {
            get;
            set;
        }

        [ATSupportPropertyChanged(true)]
        public bool IsEdited
        {
            get;
            set;
        }
        
        [ATSupportPropertyChanged]
        public ForwardingConfigurationType ForwardingType
        {
            get;
            set;
        }
        
        [ATSupportPropertyChanged]
        public bool ForwardingNumberIsEmpty
        {
            get;
            set;
        }
        
        public IReadOnlyCollection<ForwardingConfigurationType> AvailableForwardings
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Returns an empty string while running in the designer, so the design surface never
            // reads these properties.
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                // The bracketed part is empty when no ForwardingType is assigned, because the
                // null-conditional yields null.
                return $"Mode={ForwardMode}, Number={DisplayNumber}, Expanded={IsEdited} [{ForwardingType?.Forwarding}]";
            }
            return string.Empty;
        }
    }

    public class ForwardingConfigurationType : ATPropertyChangedBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForwardingConfigurationType"/> class.
        /// </summary>
        public ForwardingConfigurationType(Model.XPForwarding a_forwarding)
        {
            Forwarding = a_forwarding;
        }

        [ATSupportPropertyChanged]
        public Model.XPForwarding Forwarding
        {
            get;
            private set;
        }
         
        [ATSupportPropertyChanged]
        public string ForwardNumber
        {
            get => AutoGet<string>(a_propertyName: nameof(ForwardNumber));
            set
            {
                // The text is stored first and then pushed to the model, so the bound value
                // updates even when the conversion fails.
                AutoSet(value, nameof(ForwardNumber));
                SetForwardNumber(value);
            }
        }
        
        [ATSupportPropertyChanged]
        public string ForwardModeString
        {
            get;
            set;
        }

        /// <summary>
        /// This is computed on every read from the wrapped forwarding and has no backing value of
        /// its own.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool CanSetForwardNumber => Forwarding.CanSetForwardNumber;

        public override string ToString()
        {
            // Returns null until ForwardModeString is assigned, because nothing sets it in the
            // constructor.
            return ForwardModeString;
        }

        private void SetForwardNumber(string a_forwardNumber)
        {
            // If the converter returns anything other than an XPCallNumber, the as-cast yields
            // null, and null is then written to the model's ForwardNumber.
            var callNumber = XPCallNumberConverter.Instance.ConvertBack(a_forwardNumber, typeof(string), null, CultureInfo.CurrentCulture) as Model.XPCallNumber;
            Forwarding.ForwardNumber = callNumber;
        }
    }
    
}
