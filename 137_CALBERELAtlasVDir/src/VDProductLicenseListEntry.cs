using System;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// One entry in the product license list. Contains information about a licensed product.
	/// </summary>
	[Serializable]
	public class VDProductLicenseListEntry
	{
		//
		// Class Constructor
		//
		/// <summary>
		/// Creates a new instance of ProductLicenseListEntry
		/// </summary>
		/// <param name="a_productName">Name of the product</param>
		/// <param name="a_base">License base of the product</param>
		/// <param name="a_totalCount">Total number of licenses for the product.</param>
		/// <param name="a_leasedLicenseCount">Number of licenses, which are currently leased.</param>
		public VDProductLicenseListEntry( string a_productName, string a_base, int a_totalCount, int a_leasedLicenseCount )
		{
			// The values are stored as given, with no check against each other or against
			// negatives.
			ProductName = a_productName;
			Base = a_base;
			TotalCount = a_totalCount;
			// Taken as is; nothing here makes sure it stays at or below TotalCount.
			LeasedLicenseCount = a_leasedLicenseCount;
		}

		//
		// Properties
		//
		/// <summary>
		/// Accesses the name of the product.
		/// </summary>
		public string ProductName { get; private set; }

		/// <summary>
		/// Accesses the license base of the product.
		/// </summary>
		public string Base { get; private set; }

		/// <summary>
		/// Accesses the total number of licenses for this product.
		/// </summary>
		public int TotalCount { get; private set; }

		/// <summary>
		/// Accesses the number of licenses, which are currently leased out.
		/// </summary>
		public int LeasedLicenseCount { get; private set; }
	}
}
