/*
 * Holds license package details and the customer's address as read-only values. Every property has
 * a private setter and is filled only by its class's constructor, which stores each argument as
 * given without checks, so null or empty strings pass through unchanged. ATLicensePackageInfo
 * keeps a reference to an ATLicensePackageInfoCustomerData instance. Both classes are marked
 * [Serializable], so the pair can be serialized together.
 */
using System;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.License
{
    /// <summary>Holds information about the license</summary>
    [Serializable]
    public class ATLicensePackageInfo
    {
        /// <summary>Version String</summary>
        public string Version { get; private set; }

        public string LicenseNumber { get; private set; }

        public string ComputerIdentifier { get; private set; }

        public string EMail { get; private set; }

        public string InfoTextDe { get; private set; }

        public string InfoTextEn { get; private set; }

        public string WarningTextDe { get; private set; }

        public string WarningTextEn { get; private set; }

        /// <summary>ATLicensePackageInfoCustomerData</summary>
        public ATLicensePackageInfoCustomerData CustomerData { get; private set; }

        public string SystemId { get; private set; }


        /// <summary>
        /// Arguments map one to one onto the properties in the same order. The German and English
        /// info and warning texts are adjacent string parameters, so swapping them at a call site
        /// still compiles.
        /// </summary>
        public ATLicensePackageInfo(
            string version,
            string licenseNumber,
            string computerIdentifier,
            string eMail,
            string infoTextDe,
            string infoTextEn,
            string warningTextDe,
            string warningTextEn,
            ATLicensePackageInfoCustomerData customerData,
            string systemId)
        {
            Version = version;
            LicenseNumber = licenseNumber;
            ComputerIdentifier = computerIdentifier;
            EMail = eMail;
            InfoTextDe = infoTextDe;
            InfoTextEn = infoTextEn;
            WarningTextDe = warningTextDe;
            WarningTextEn = warningTextEn;
            // Stored by reference and may be null; nothing here requires customer data to be
            // present.
            CustomerData = customerData;
            SystemId = systemId;
        }
    }


    /// <summary>ATLicensePackageInfoCustomerData</summary>
    [Serializable]
    public class ATLicensePackageInfoCustomerData
    {
        public string Name { get; private set; }

        public string StreetAndHouseNo { get; private set; }

        public string ZipCode { get; private set; }

        public string City { get; private set; }

        public string Country { get; private set; }


        /// <summary>
        /// Follows the same pattern as the package info constructor: each value is stored
        /// unchanged.
        /// </summary>
        public ATLicensePackageInfoCustomerData(
            string name,
            string streetAndHouseNo,
            string zipCode,
            string city,
            string country)
        {
            Name = name;
            StreetAndHouseNo = streetAndHouseNo;
            ZipCode = zipCode;
            City = city;
            Country = country;
        }
    }

}
