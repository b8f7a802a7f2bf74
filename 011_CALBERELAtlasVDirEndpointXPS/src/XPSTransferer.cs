/*
 * Gathers the records produced while mapping one search result entry into a plain list.
 * BeginTransfer clears that list, so it holds only the latest transfer's records. Empty records
 * and values are plain VDRecord and VDValue instances.
 */
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
	class XPSTransferer : VDEndpointSearchResultTransferer
	{
		readonly List<VDRecord> m_results = new List<VDRecord>();

		public XPSTransferer(VDEndpointBase a_endpoint) : base(new VDDefaultTransferStrategyFactory(), a_endpoint)
		{
		}

		public List<VDRecord> Results { get { return m_results; } }

		public override IVDRecord CreateEmptyResultRecord()
		{
			return new VDRecord();
		}

		protected override IVDValue CreateEmptyValue(IVDColumn a_column)
		{
			return new VDValue();
		}

		public override bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
		{
			m_results.Clear();
			return base.BeginTransfer(a_mapping, a_sourceVals, a_param);
		}

		protected override void AddValue(IVDRecord a_record, IVDValue a_value)
		{
			base.AddValue(a_record, a_value);
		}

		public override void AddRecordToResult(IVDRecord a_record)
		{
			// The cast throws InvalidCastException for any record that is not a VDRecord.
			m_results.Add((VDRecord)a_record);
		}
	}
}
