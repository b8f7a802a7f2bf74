// Stand-in for Unity's configuration-file support (not served for Unity 5): the "unity" section of the
// application configuration with <register type="..." mapTo="..." name="..."/> elements, loaded into a container.
using System;
using System.Configuration;
using Unity;

namespace Microsoft.Practices.Unity.Configuration
{
    public static class UnityContainerConfigurationExtensions
    {
        /// <summary>Registers every type mapping of the "unity" section; without the section nothing happens.</summary>
        public static IUnityContainer LoadConfiguration(this IUnityContainer a_container)
        {
            var section = ConfigurationManager.GetSection("unity") as UnityConfigurationSection;
            if (section == null)
                return a_container;
            foreach (RegisterElement register in section.Registrations)
            {
                // Type names are resolved only by Type.GetType, which throws on an unknown name,
                // so they must be assembly-qualified; Unity also resolves aliases and
                // <namespace>/<assembly> entries.
                Type from = Type.GetType(register.TypeName, true);
                Type to = string.IsNullOrEmpty(register.MapToName) ? from : Type.GetType(register.MapToName, true);
                // No lifetime manager is passed, so any <lifetime> element is ignored.
                a_container.RegisterType(from, to, string.IsNullOrEmpty(register.Name) ? null : register.Name, null);
            }
            return a_container;
        }
    }

    /// <summary>The "unity" configuration section.</summary>
    public class UnityConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(RegisterElementCollection), AddItemName = "register")]
        public RegisterElementCollection Registrations => (RegisterElementCollection)base[""];
    }

    public class RegisterElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new RegisterElement();

        protected override object GetElementKey(ConfigurationElement a_element)
        {
            var register = (RegisterElement)a_element;
            return register.TypeName + "|" + register.Name;
        }
    }

    public class RegisterElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string TypeName => (string)this["type"];

        [ConfigurationProperty("mapTo")]
        public string MapToName => (string)this["mapTo"];

        [ConfigurationProperty("name")]
        public string Name => (string)this["name"];
    }
}
