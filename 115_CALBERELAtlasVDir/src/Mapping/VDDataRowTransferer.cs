/*
 * Transfers mapped values into rows of a DataTable that is passed as the transfer parameter.
 * BeginTransfer empties the result list and fails unless that parameter is a DataTable. Each
 * result record is a new row of that table, wrapped in a VDDataRowWrapper. An optional value
 * handler may replace each value before the base stores it.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    using System.Collections.Generic;
    using System.Data;

    public class VDDataRowTransferer : VDTransferer
    {
        public VDDataRowTransferer(IVDTransferStrategyFactory a_tsf) : base(a_tsf) { }

        /// <summary>
        /// With no handler set, every value is stored unchanged.
        /// </summary>
        public void SetValueHandler(IVDTransferersValueHandler a_valueHandler)
        {
            m_valueHandler = a_valueHandler;
        }

        public override bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            // The list is cleared before the base call, so a refused transfer leaves an empty
            // result rather than the previous one.
            m_resultList.Clear();

            if (!base.BeginTransfer(a_mapping, a_sourceVals, a_param))
            {
                return false;
            }

            m_dataTable = a_param as DataTable;
            if (m_dataTable == null)
            {
                return false;
            }
            return true;
        }

        public override IVDRecord CreateEmptyResultRecord()
        {
            // NewRow creates a row with the table's columns without adding it to the table's Rows
            // collection.
            return new VDDataRowWrapper(m_dataTable.NewRow());
        }

        public override void AddRecordToResult(IVDRecord a_record)
        {
            m_resultList.Add(a_record);
        }

        protected override IVDValue CreateEmptyValue(IVDColumn a_column)
        {
            VDValue value = new VDValue();
            ((IVDValue)value).Column = a_column;
            return value;
        }


        protected override void AddValue(IVDRecord a_record, IVDValue a_value)
        {
            if (m_valueHandler == null)
            {
                base.AddValue(a_record, a_value);
                return;
            }
            IVDValue transformedValue;
            // The handler sees the current source record and the value. When it returns false, the
            // untransformed value is stored instead.
            if (m_valueHandler.TryExcec(SourceValues, a_value, out transformedValue))
            {
                base.AddValue(a_record, transformedValue);
            }
            else
            {
                base.AddValue(a_record, a_value);
            }
        }

        public override List<IVDRecord> Result
        {
            get { return m_resultList; }
        }

        public DataRow ResultRow
        {
            get
            {
                // Reads the row behind the first result record.
                VDDataRowWrapper wrapper = Result[0] as VDDataRowWrapper;
                return wrapper.Row;
            }
        }

        protected DataTable m_dataTable;
        private IVDTransferersValueHandler m_valueHandler;
        protected List<IVDRecord> m_resultList = new List<IVDRecord>();
    }
}
