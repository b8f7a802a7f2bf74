/*
 * Turns mapped records into LDAP search result entries. BeginTransfer clears earlier results,
 * records are built from CreateEmptyResultRecord, and AddRecordToResult wraps each one in an entry
 * whose DN combines BaseDN with the record's entryID value.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// transform a record in VD format to a record in LDAP format
	/// </summary>
	public class VDRfcSearchResultEntryTransferer : VDTransferer
	{
		protected List<IVDRecord> m_rfcResults = new List<IVDRecord>();

		/// <summary>
		/// the base class initializes a default transfer strategy factory
		/// </summary>
		public VDRfcSearchResultEntryTransferer(IVDTransferStrategyFactory a_tsf)
			: base(a_tsf)
		{
		}

		#region properties
		
		public virtual RfcLdapDN BaseDN { get; set; }

		public bool TypesOnly { get; set; }

		public override List<IVDRecord> Result
		{
			get { return m_rfcResults; }
		}
		#endregion

		#region template pattern

		public override bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
		{
			m_rfcResults.Clear();
			return base.BeginTransfer(a_mapping, a_sourceVals, a_param);
		}

		public override void AddRecordToResult(IVDRecord a_record)
		{
			IVDValue id;
			// Records without an entryID value get no DN and are left out of the result.
			if (!a_record.TryGetValue("entryID", out id))
			{
				return;
			}
			string idString = id.GetStringValue(0);
			RfcLdapDN dn = new RfcLdapDN(BaseDN, "entryID", idString, true);
			// The as cast yields null for a record that is not an RfcPartialAttributeList.
			m_rfcResults.Add(new RfcSearchResultEntry(dn, a_record as RfcPartialAttributeList));
		}

		public override IVDRecord CreateEmptyResultRecord()
		{
			return new RfcPartialAttributeList(Mapping.Count);
		}

        protected override IVDValue CreateEmptyValue(IVDColumn a_column)
        {
            return new RfcPartialAttribute() { Column = a_column }; 
        }
        protected override void AddValue(IVDRecord a_record, IVDValue a_value)
		{
			// With TypesOnly, each attribute keeps its name but its values are replaced by one
			// empty string.
			if (TypesOnly)
			{
				a_value.RemoveAllValues();
				a_value.AddValue("");
			}
			a_record.AddValue(a_value);
		}
		#endregion
	}
}
