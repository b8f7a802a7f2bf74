/*
 * Registers a licence with the XML runtime, sets XSD schema mode and turns off the banner. This
 * runs once, through a static field initializer that the generated classes touch in Init.
 */
using LiquidTechnologies.Runtime.Net35;
using System.IO.Compression;
using System.Xml.Schema;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	class Registration
	{
		public static int iRegistrationIndicator = RegisterLicense();
		private static int RegisterLicense()
		{
			XmlObjectBase.Register("Example Licensee (1 * Developer Edition Concurrent)", "ATTConfigData.xsd", "YOUR-LICENSE-KEY");
			XmlSerializationContext.Default.SchemaType = SchemaType.XSD;
			XmlObjectBase.NoBanner = true ;
			return 1;
		}
	}
}
