/*
 * Describes whether a license package carries software assurance and until when. Instances come
 * only from the two factory methods, since the constructor is private. Up2DateValidity reports
 * Expired or Available only for a package license of kind ContainsSas that has a date, comparing
 * that date with today's local date. Every other combination gives NotAvailable.
 */
using System;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.License
{
	[Serializable]
	public class ATSoftwareAssuranceInfo
	{
		public enum AssuranceKind
		{
			Missing = -1,
			ContainsSas = 1,
			ServerActivation = 2
		}

		public bool ExistsLicenseInPackage { get; private set; }

		public AssuranceKind Kind { get; private set; }

		public DateTime? Date { get; private set; }

		public Up2DateOptions Up2DateValidity
		{
			get
			{
				if (this.ExistsLicenseInPackage && this.Kind == AssuranceKind.ContainsSas)
				{
					if (this.Date.HasValue)
					{
						if (this.Date.Value < DateTime.Today)
						{
							return Up2DateOptions.Expired;
						}
					}
				}

				if (this.ExistsLicenseInPackage && this.Kind == AssuranceKind.ContainsSas)
				{
					if (this.Date.HasValue)
					{
						// DateTime.Today is local midnight, so a date falling on today, at any
						// time of day, is Available.
						if (this.Date.Value >= DateTime.Today)
						{
							return Up2DateOptions.Available;
						}
					}
				}

				return Up2DateOptions.NotAvailable;
			}
		}

        private ATSoftwareAssuranceInfo()
		{ }

		public static ATSoftwareAssuranceInfo CreateExistingLicense(DateTime date, string edition)
		{
			return new ATSoftwareAssuranceInfo
			{
				Date = date,
				ExistsLicenseInPackage = true,
				Kind = GetKind(edition)
			};
		}

		private static AssuranceKind GetKind(string edition)
		{
			switch (edition)
			{
				case "0":
					return AssuranceKind.ServerActivation;
				case "1":
					return AssuranceKind.ContainsSas;
			}

			// Any edition other than "1", including "0", unknown strings and null, maps to
			// ServerActivation.
			return AssuranceKind.ServerActivation;
		}

		public static ATSoftwareAssuranceInfo CreateMissingLicenseInPackage()
		{
			return new ATSoftwareAssuranceInfo
			{
				ExistsLicenseInPackage = false,
				Kind = AssuranceKind.Missing
			};
		}
	}
}
