using CALBEREL.Atlas.DirectoryConnector;
using System;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Resource type with its list of mappings.
	/// </summary>
	[Serializable()]
	public class DCResourceTypes
	{
		private DCResource.DCResourceType m_type;
		private DCMappingElementCollection m_mappings;

		// Pure XML Serializer for Shuttle usage
		private DCResourceTypes()
		{
		}


		/// <summary>
		/// Construct a Typ
		/// </summary>
		/// <param name="a_type">Typ to construct</param>
		public DCResourceTypes(DCResource.DCResourceType a_type)
		{
			// Mappings stays null until it is set; Clone and every loop over Mappings need it to
			// be set first.
			m_type = a_type;
		}

		/// <summary>
		/// ReadOnly property for all observers
		/// </summary>
		/// <value>Typ of Resource</value>
		public DCResource.DCResourceType Type
		{
			get { return m_type; }
		}

		/// <summary>
		/// List of Mappings defined in the Connector.
		/// </summary>
		public DCMappingElementCollection Mappings
		{
			get { return m_mappings; }
			set { m_mappings = value; }
		}

		/// <summary>
		/// Clone a Typ
		/// </summary>
		/// <returns>DCResourceTypes (Clone) </returns>
		public DCResourceTypes Clone()
		{
			DCResourceTypes ret = new DCResourceTypes(this.m_type);
			// Throws if Mappings was never set.
			ret.Mappings = this.m_mappings.Clone();
			return ret;
		}
	} //DCResourceTypes
} //Namespace
