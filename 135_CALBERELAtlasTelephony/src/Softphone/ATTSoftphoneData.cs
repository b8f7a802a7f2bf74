using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Data class to hold and transfer data for client channels between client and server 
	/// Suggested values are supported by AtlasClient to sent to lsli-hid service
	/// All other classes must be defined by server.
	/// </summary>
	[DataContract]
	public class ATTSoftphoneData : IExtensibleDataObject
	{
		/// <summary>
		/// null wellknown
		/// </summary>
		public static readonly ATTSoftphoneData Empty = new ATTSoftphoneData();

		/// <summary>
		/// Private parameterless constructor, used for Empty; instances built through it have no
		/// ClassString and so count as empty.
		/// </summary>
		ATTSoftphoneData() { }

		/// <summary>
		/// Class is not a data member, so it must be rebuilt from ClassString after
		/// deserialization.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			Class = ClassToWellknown(ClassString);
		}

		/// <summary>
		/// Well known classes
		/// </summary>
		public enum WellknownClass
		{
			/// <summary>
			/// Unknown
			/// </summary>
			Unknown = 0,

			/// <summary>
			/// Event data, no answer expected
			/// </summary>
			Event = 1,

			/// <summary>
			/// Request data, a response follows
			/// </summary>
			Request = 2,

			/// <summary>
			/// Response data, response to a request
			/// </summary>
			Response = 3
		}

		/// <summary>
		/// Checks of a <see cref="ATTSoftphoneData"/> instance is null or empty.
		/// </summary>
		/// <param name="a_data">Data.</param>
		/// <returns>true, if <paramref name="a_data"/> is null or <see cref="IsEmpty"/> returns true.</returns>
		public static bool IsNullOrEmpty(ATTSoftphoneData a_data)
		{
			return a_data == null || a_data.IsEmpty;
		}

		public static string ClassToString(WellknownClass a_class)
		{
			// Produces lower-case names like "event" or "request", matching the lower-cased
			// ClassString.
			return a_class.ToString().ToLowerInvariant();
		}

		public static WellknownClass ClassToWellknown(string a_class)
		{
			if (string.IsNullOrWhiteSpace(a_class))
				return WellknownClass.Unknown;

			// Parsing ignores case, so "EVENT" and "event" both map to Event; unknown names map to
			// Unknown.
			if (Enum.TryParse<WellknownClass>(a_class, true, out var wellknown))
			{
				return wellknown;
			}
			return WellknownClass.Unknown;
		}

		/// <summary>
		/// ctor
		/// Default guid to the owning client
		/// </summary>
		/// <param name="a_dataClass">Class name</param>
		/// <param name="a_dataId">Identifier</param>
		/// <param name="a_dataType">Type of the data</param>
		/// <param name="a_data">Value</param>
		public ATTSoftphoneData(string a_dataClass, long a_dataId, string a_dataType, string a_data) : this(null, a_dataClass, a_dataId, a_dataType, a_data)
		{
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="a_clientGuid">null (client is sender), or redirect data to a specific client.</param>
		/// <param name="a_dataClass">Class name</param>
		/// <param name="a_dataId">Identifier</param>
		/// <param name="a_dataType">Type of the data</param>
		/// <param name="a_data">Value</param>
		public ATTSoftphoneData(Guid? a_clientGuid, string a_dataClass, long a_dataId, string a_dataType, string a_data)
		{
			ClientGuid = a_clientGuid;

			// A null class leaves ClassString null, which makes the instance report IsEmpty.
			if (a_dataClass != null)
			{
				// Class and type names are stored lower-case, so comparisons on them must use
				// lower-case text.
				ClassString = a_dataClass.ToLowerInvariant();
				Class = ClassToWellknown(a_dataClass);
			}
			Id = a_dataId;
			if (a_dataType != null)
				Type = a_dataType.ToLowerInvariant();
			Data = a_data;
		}

		/// <summary>
		/// Accessor for the well-known class.	
		/// </summary>
		public WellknownClass Class { get; private set; }

		/// <summary>
		/// Is this a well-known class.
		/// </summary>
		public bool IsWellknown { get { return Class != WellknownClass.Unknown; } }

		/// <summary>
		/// Is this instance empty (hold no valid data);
		/// </summary>
		public bool IsEmpty { get { return string.IsNullOrEmpty(ClassString); } }

		/// <summary>
		/// Accessor for class name
		/// </summary>
		[DataMember()]
		public string ClassString { get; private set; }

		/// <summary>
		/// Accessor for identifier
		/// </summary>
		[DataMember()]
		public long Id { get; private set; }

		/// <summary>
		/// Accessor for type name
		/// </summary>
		[DataMember()]
		public string Type { get; private set; }
		
		/// <summary>
		/// null or redirect data to a specific client.
		/// </summary>
		[DataMember()]
		public Guid? ClientGuid { get; private set; }

		/// <summary>
		/// Actual (possibly serialized) string data
		/// </summary>
		[DataMember()]
		public string Data { get; private set; }

		/// <summary>
		/// ExtensionData, implements the IExtensibleDataObject interface
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		public override string ToString()
		{
			return $"ATTSoftphoneData({ClassString}, {Id}, {Type}, {ClientGuid}): {Data}";
		}
	}
}
