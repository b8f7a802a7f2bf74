/*
 * Holds an auto attendant's description, guid, name and phone number as serialized strings. Each
 * setter trims its input and replaces null, so an instance made by either constructor never holds
 * null. ToString shows the name.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Namespace = ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSPAAutoAttendant : ATVisualParamObject
	{
		[DataMember]
		private string description;

		[DataMember]
		private string guid;

		[DataMember]
		private string name;

		[DataMember]
		private string phoneNumber;



		public CFGUMSPAAutoAttendant()
			: base()
		{
			// These assignments go through the setters, so the fields end up with empty values
			// rather than null.
			Description = null;
			Guid = null;
			Name = null;
			PhoneNumber = null;
		}

		public CFGUMSPAAutoAttendant(string description, string guid, string name, string phoneNumber)
			: base()
		{
			Description = description;
			Guid = guid;
			Name = name;
			PhoneNumber = phoneNumber;
		}



		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				// Trimming stores "  Main desk " as "Main desk"; null becomes an empty string.
				if (value == null)
					description = string.Empty;
				else
					description = value.Trim();
			}
		}

		public string Guid
		{
			get
			{
				return guid;
			}
			set
			{
				// Unlike the other three fields, null becomes the text of ATGuid.EmptyGuid()
				// rather than an empty string.
				if (value == null)
					guid = ATGuid.EmptyGuid().ToString();
				else
					guid = value.Trim();
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (value == null)
					name = string.Empty;
				else
					name = value.Trim();
			}
		}

		public string PhoneNumber
		{
			get
			{
				return phoneNumber;
			}
			set
			{
				if (value == null)
					phoneNumber = string.Empty;
				else
					phoneNumber = value.Trim();
			}
		}



		public override string ToString()
		{
			return Name;
		}
	}
}
