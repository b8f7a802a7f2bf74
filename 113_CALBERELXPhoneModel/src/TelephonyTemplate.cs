using System;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.XPhone.Model.Extensions;


namespace CALBEREL.XPhone.Model
{
    /// <summary>Defines the <see cref="XPDevice"/> state filter.</summary>
    internal class TelephonyTemplate : ICloneable
    {
        public TelephonyTemplate(CCServerSectionTelephonyTemplate a_template = null)
        {
            if (a_template != null)
            {
                ConferencingEnabled = a_template.ConferencingEnabled;
            }
        }

        #region Properties

        /// <summary>Get or set whether conferencing is supported. Default: false</summary>
        public bool ConferencingEnabled { get; set; }

        #endregion Properties


        #region Interface

        /// <summary>
        /// Equality covers only ConferencingEnabled; Object.Equals and GetHashCode are not
        /// overridden.
        /// </summary>
        public bool Equals(TelephonyTemplate other)
        {
            if ((object)other == (object)this)
                return true;

            if (other == null)
                return false;

            return ConferencingEnabled == other.ConferencingEnabled;
        }


        /// <summary>Is the line device usable respecting the template configuration and the <see cref="XPDevice.IsUsed"/> device setting.</summary>
        public bool IsDeviceUsed(XPDevice a_device)
        {
            if (a_device == null)
                return false;

            // FMC devices that are not softphones count as used only when they have both a display
            // name and a display number; IsUsed is ignored for them.
            if (a_device.Type == XPDeviceType.FMC && !a_device.IsSoftphoneDevice())
                return !String.IsNullOrEmpty(a_device.DisplayName) && !XPCallNumber.IsNullOrEmpty(a_device.DisplayNumber);

            return a_device.IsUsed;
        }

        /// <summary>Is the device enabled respecting the template configuration.</summary>
        public bool IsDeviceEnabled(XPDevice a_device)
        {
            if (a_device == null)
                return false;

            // Only conference devices depend on the template; every other non-null device is
            // enabled.
            return a_device.Type != XPDeviceType.Conference || ConferencingEnabled;
        }


        #endregion Interface


        #region ICloneable

        /// <summary>
        /// The clone is shallow, which is enough while the only state is a bool.
        /// </summary>
        public TelephonyTemplate Clone() => MemberwiseClone() as TelephonyTemplate;

        object ICloneable.Clone() => MemberwiseClone();

        #endregion ICloneable
    }
}
