using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Accessibility to export the config as XElement.
	/// </summary>
	public interface IVDConfigExporter
	{
		/// <summary>
		/// Creates the config as XElement from the current domain.
		/// <para>Note: No address references will be created in the export when not all referenced endpoints and addreses
		/// are located in the same adapter.</para>
		/// </summary>
		/// <returns>the new created XElement wich contains all informations of the current domain.</returns>
		XElement CreateConfigXml();
	}
}
