/*
 * Data contract for one licensed product: identity, demo and per-user flags, total and leased
 * counts, an optional end date and sync bookkeeping. Implementing IExtensibleDataObject keeps
 * members this type does not know in ExtensionData, so they survive a round trip. After
 * deserialization the stored dates are marked as UTC. Expiration relies on this when it compares
 * ValidUntil with DateTime.UtcNow.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.License
{
	[DataContract]
	public class ATLicenseProduct : IExtensibleDataObject
	{
		public ATLicenseProduct()
		{
			IsDemo = false;
			LastRetrieved = null;
			LicenseForUsers = false;
			LeasedLicenseCount = 0;
			ProductGuid = ATGuid.EmptyGuid();
			ProductName = null;
			TotalCount = 0;
			ValidUntil = null;
		}
		public ATLicenseProduct(ATGuid productGuid, string productName, bool licenseForUsers, bool isDemo, DateTime? validUntil, int totalCount, int leasedLicenseCount)
		{
			IsDemo = isDemo;
			LicenseForUsers = licenseForUsers;
			LeasedLicenseCount = leasedLicenseCount;
			ProductGuid = productGuid;
			ProductName = productName;
			TotalCount = totalCount;
			ValidUntil = validUntil;
		}

		public int Expiration
		{
			get
			{
				if (ValidUntil.HasValue)
				{
					// Whole days left, truncated toward zero. 36 hours ahead gives 1.5 and so 1;
					// 12 hours past gives -0.5 and so 0; dates further in the past give negative
					// values.
					return (int)(ValidUntil.Value.Subtract(DateTime.UtcNow)).TotalDays;
				}

				// No end date counts as unlimited.
				return Int32.MaxValue;
			}
			set {}
		}

		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember]
		public bool IsDemo { get; set; }
		[DataMember]
		public int LeasedLicenseCount { get; set; }
		[DataMember]
		public DateTime? LastRetrieved { get; set; }
		[DataMember]
		public Boolean? LastAutoSyncSucceeded { get; set; }
		[DataMember]
		public DateTime? LastAutoSyncDate { get; set; }
		[DataMember]
		public bool IsExcludedFromSync { get; set; }
		[DataMember]
		public bool LicenseForUsers { get; set; }
		[DataMember]
		public ATGuid ProductGuid { get; set; }
		[DataMember]
		public string ProductName { get; set; }
		[DataMember]
		public int TotalCount { get; set; }
		[DataMember]
		public DateTime? ValidUntil { get; set; }

		/// <summary>
		/// DataContractSerializer does not run constructors, so the defaults set above do not apply
		/// here. SpecifyKind only relabels the values as UTC without shifting them.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			if (LastRetrieved.HasValue)
			{
				LastRetrieved = DateTime.SpecifyKind(LastRetrieved.Value, DateTimeKind.Utc);
			}

			if (LastAutoSyncDate.HasValue)
			{
				LastAutoSyncDate = DateTime.SpecifyKind(LastAutoSyncDate.Value, DateTimeKind.Utc);
			}

			if (ValidUntil.HasValue)
			{
				ValidUntil = DateTime.SpecifyKind(ValidUntil.Value, DateTimeKind.Utc);
			}
		}
	}
}
