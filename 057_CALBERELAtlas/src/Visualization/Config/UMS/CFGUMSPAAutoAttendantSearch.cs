/*
 * Carries an auto-attendant search request and its hits. CFGUMSPAAutoAttendantSearchParam holds a
 * trimmed search string and a list of CFGUMSPAAutoAttendantSearchHit entries. The hit normalises
 * its guid, name and phone number in its setters, and it implements IExtensibleDataObject so that
 * members it does not know survive a round trip.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract]
	public class CFGUMSPAAutoAttendantSearchParam : ATVisualParamObject
	{
		#region ctor/dtor                      --------------------------------------------------
		/// <summary>
		/// Null search text becomes "", and "  smith " becomes "smith". SearchResult is passed
		/// null, which its setter replaces with a new empty list.
		/// </summary>
		public CFGUMSPAAutoAttendantSearchParam(string search)
		{
			Search = search;
			SearchResult = null;
		}
		#endregion             ----------------------------------------------------------------

		#region serialized class members       --------------------------------------------------
		[DataMember]
		private string search;

		[DataMember]
		private List<CFGUMSPAAutoAttendantSearchHit> searchResult;
		#endregion             ----------------------------------------------------------------

		#region public properties(non-static)   --------------------------------------------------
		/// <summary>
		/// The setter is private, so the text can only be set through the constructor or by
		/// deserialization.
		/// </summary>
		public string Search
		{
			get { return search; }
			private set
			{
				if (value == null)
					this.search = string.Empty;
				else
					this.search = value.Trim();
			}
		}

		/// <summary>
		/// A null assignment is turned into an empty list, so an instance built by the constructor
		/// starts with a non-null, empty list.
		/// </summary>
		public List<CFGUMSPAAutoAttendantSearchHit> SearchResult
		{
			get { return searchResult; }
			private set
			{
				if (value == null)
					this.searchResult = new List<CFGUMSPAAutoAttendantSearchHit>();
				else
					this.searchResult = value;
			}
		}
		#endregion             ----------------------------------------------------------------
		
		#region public methods(non-static)      --------------------------------------------------
		/// <summary>
		/// Returns the fixed class name rather than the search text.
		/// </summary>
		public override string ToString()
		{
			return "CFGUMSPAAutoAttendantSearchParam";
		}
		#endregion             ----------------------------------------------------------------
	}

	[DataContract]
	public class CFGUMSPAAutoAttendantSearchHit : IExtensibleDataObject
	{
		#region ctor/dtor                      --------------------------------------------------
		/// <summary>
		/// All three values are passed as null. The setters then store
		/// ATGuid.EmptyGuid().ToString() for Guid and "" for Name and PhoneNumber.
		/// </summary>
		public CFGUMSPAAutoAttendantSearchHit()
		{
			Guid = null;
			Name = null;
			PhoneNumber = null;
		}

		public CFGUMSPAAutoAttendantSearchHit(string guid, string name, string phoneNumber)
		{
			Guid = guid;
			Name = name;
			PhoneNumber = phoneNumber;
		}
		#endregion             ----------------------------------------------------------------
		
		#region serialized class members       --------------------------------------------------
		[DataMember]
		private string guid;

		[DataMember]
		private string name;

		[DataMember]
		private string phoneNumber;
		#endregion             ----------------------------------------------------------------

		#region IExtensibleDataObject implementation --------------------------------------------
		/// <summary>
		/// DataContractSerializer stores unknown incoming members here and writes them back out
		/// again when it serializes.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
		#endregion             ----------------------------------------------------------------
		
		#region public properties(non-static)   --------------------------------------------------
		/// <summary>
		/// Null, "" and whitespace-only input all become the empty-guid string. Any other value is
		/// stored as given, without trimming, unlike Name and PhoneNumber.
		/// </summary>
		public string Guid
		{
			get { return guid; }
			set
			{
				if (value == null || value.Trim().Equals(string.Empty))
					this.guid = ATGuid.EmptyGuid().ToString();
				else
					this.guid = value;
			}
		}

		/// <summary>
		/// Null becomes ""; any other value is trimmed, so " Reception " is stored as "Reception".
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (value == null)
					this.name = string.Empty;
				else
					this.name = value.Trim();
			}
		}

		public string PhoneNumber
		{
			get { return phoneNumber; }
			set
			{
				if (value == null)
					this.phoneNumber = string.Empty;
				else
					this.phoneNumber = value.Trim();
			}
		}
		#endregion             ----------------------------------------------------------------
	}
}
