/*
 * Holds a line address to resolve for a user, together with the result: the resolved address, name
 * and line Guid. The two-argument constructor builds an unresolved request with empty results and
 * the empty Guid. The longer one chains to it and then overwrites the three result members.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGResolveLineAddressParm : ATVisualParamObject
	{

		public CFGResolveLineAddressParm(string lineAddress, ATGuid userGuid)
		{
			LineAddress = lineAddress;
			LineGuid = ATGuid.EmptyGuid();
			ResolvedLineAddress = string.Empty;
			ResolvedLineName = string.Empty;
			UserGuid = userGuid;
		}

		public CFGResolveLineAddressParm(string lineAddress, ATGuid userGuid, string resolvedLineAddress, string resolvedLineName, ATGuid lineGuid)
			: this(lineAddress, userGuid)
		{
			LineGuid = lineGuid;
			ResolvedLineAddress = resolvedLineAddress;
			ResolvedLineName = resolvedLineName;
		}

		/// <summary>
		/// All setters are private, so after construction only deserialization changes these
		/// values.
		/// </summary>
		[DataMember]
		public string LineAddress
		{
			get;
			private set;
		}

		[DataMember]
		public ATGuid LineGuid
		{
			get;
			private set;
		}

		[DataMember]
		public string ResolvedLineAddress
		{
			get;
			private set;
		}

		[DataMember]
		public string ResolvedLineName
		{
			get;
			private set;
		}

		[DataMember]
		public ATGuid UserGuid
		{
			get;
			private set;
		}

		public override string ToString()
		{
			// Returns the address as given, which is null if the constructor received null.
			return LineAddress;
		}
	}
}
