using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Contains information about a VD license package, which is currently installed.
	/// A VD license package is a combination of a license number and a list of VD license product
	/// descriptions.
	/// </summary>
	[Serializable]
	public class VDLicensePackage
	{
		//
		// Class Constructor
		//
		/// <summary>
		/// Creates a new instance of VDLicensePackage
		/// </summary>
		/// <param name="a_licenseNumber">Licensenumber</param>
		/// <param name="a_productDescriptions">List of product descriptions</param>
		public VDLicensePackage( string a_licenseNumber, StringCollection a_productDescriptions )
		{
			// Both values are stored as given; null is not rejected here.
			LicenseNumber = a_licenseNumber;
			// The caller's collection is stored by reference, so later changes the caller makes to
			// it show through this package.
			ProductDescriptions = a_productDescriptions;
		}

		//
		// Properties
		//
		/// <summary>
		/// Accesses the license number of the license package.
		/// </summary>
		public string LicenseNumber { get; private set; }

		/// <summary>
		/// Accesses the product descriptions of the VD license package.
		/// </summary>
		/// <remarks>
		/// Each package consists of a collection of product description strings
		/// holding various details about a product.
		/// The product description is a string, which can, for example, have the following format:
		/// Product=VD Server;Base=VDBS;Feature=-;Size=-;Version=4.0;Units=2
		/// </remarks>
		public StringCollection ProductDescriptions { get; private set; }
	}
}
