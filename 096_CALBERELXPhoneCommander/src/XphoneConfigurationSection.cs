/*
 * Reads and writes the per-user "xphone" configuration section, whose telhandler element holds a
 * prefix that defaults to "tel:". Instance opens the roaming-and-local user configuration on every
 * access. Save reopens that configuration, copies this object's prefix into the fresh section and
 * writes it back in full.
 */
using System.Configuration;

namespace CALBEREL.XPhone.Commander
{
    public class XPhoneConfigurationSection : ConfigurationSection
    {
        private XPhoneConfigurationSection() { }

        private const string Section = "xphone";
        private const string TelhandlerPrefixProperty = "telhandlerprefix";

        /// <summary>
        /// Each read opens the configuration again, so two reads give separate section objects, and
        /// unsaved changes on one are not seen by the other.
        /// </summary>
        public static XPhoneConfigurationSection Instance => (XPhoneConfigurationSection)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).GetSection(Section);

        public void Save()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            ((XPhoneConfigurationSection)config.GetSection(Section)).Telhandler.Prefix = Telhandler.Prefix;

            ConfigurationManager.RefreshSection(Section);
            config.Save(ConfigurationSaveMode.Full);
        }

        [ConfigurationProperty(name: TelhandlerPrefixProperty, IsRequired = false)]
        public TelhandlerPrefixElement Telhandler
        {
            get => (TelhandlerPrefixElement)this[TelhandlerPrefixProperty];
            set => this[TelhandlerPrefixProperty] = value;
        }
    }

    public class TelhandlerPrefixElement : ConfigurationElement
    {
        private const string PrefixProperty = "prefix";

        /// <summary>
        /// When the prefix attribute is absent, the getter returns "tel:".
        /// </summary>
        [ConfigurationProperty(name: PrefixProperty, IsRequired = false, DefaultValue = "tel:")]
        public string Prefix
        {
            get => (string)this[PrefixProperty];
            set => this[PrefixProperty] = value;
        }
    }
}
