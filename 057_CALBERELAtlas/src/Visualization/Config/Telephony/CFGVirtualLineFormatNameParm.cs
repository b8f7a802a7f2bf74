/*
 * Pairs a user with a virtual line collection, both serialized through private fields and null
 * until set. ToString formats the user's name as "LastName, FirstName".
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization.Config.User;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGVirtualLineFormatNameParm : ATVisualParamObject
	{
		#region private members data
		[DataMember]
		private CFGVirtualLineCollectionParam m_virtualParmCollection;
		[DataMember]
		private CFGUser m_user;
		#endregion

		public CFGVirtualLineFormatNameParm()
		{

		}

		public CFGUser User
		{
			get
			{
				return m_user;
			}
			set
			{
				m_user = value;
			}
		}

		public CFGVirtualLineCollectionParam VirtualLineCollection
		{
			get
			{
				return m_virtualParmCollection;
			}
			set
			{
				m_virtualParmCollection = value;
			}
		}

		public override string ToString()
		{
			if (User == null)
			{
				return string.Empty;
			}
			// Trimming spaces and commas at both ends drops the separator when one part is empty,
			// e.g. a last name alone yields just that name, and both empty yield an empty string.
			// A comma inside a name stays.
			return (this.User.LastName + ", " + this.User.FirstName).Trim(' ', ',');
		}
	}
}
