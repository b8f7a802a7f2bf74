using System.Collections;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.Visualization
{
	/// <summary>
	/// ATVisualActionInfoPropertyCollection
	/// </summary>
	[CollectionDataContract]
	public class ATVisualActionInfoPropertyCollection : Hashtable, IExtensibleDataObject
	{
		/// <summary>
		/// Gets or sets the extension data.
		/// </summary>
		/// <value>
		/// The extension data.
		/// </value>
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
	}
}
