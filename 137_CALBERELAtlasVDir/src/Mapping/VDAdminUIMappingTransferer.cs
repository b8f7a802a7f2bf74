/*
 * Collects the records of one transfer in an in-memory list. BeginTransfer creates the list or
 * empties it, then hands over to the base transferer. Records passed to AddRecordToResult
 * accumulate in the list until the next BeginTransfer, and Result returns that same list.
 * Serialization stores only the transfer strategy factory, as a binary string under the key "tsf".
 * The list is not serialized, so a deserialized instance has no list until BeginTransfer runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// transferer for admin ui
    /// </summary>
    [Serializable]
    public class VDAdminUIMappingTransferer 
        : VDTransferer, ISerializable
    {
        /// <summary>
        /// Null until the first BeginTransfer, so AddRecordToResult must not be called before it.
        /// </summary>
        [NonSerialized]
        List<IVDRecord> m_resultList;

        public VDAdminUIMappingTransferer(IVDTransferStrategyFactory a_tsf)
            : base(a_tsf)
        {
        }

        /// <summary>
        /// Rebuilds the instance through the public constructor from the string that GetObjectData
        /// wrote; the key "tsf" must match in both places.
        /// </summary>
        internal VDAdminUIMappingTransferer(SerializationInfo info, StreamingContext context)
            : this((IVDTransferStrategyFactory)CALBEREL.Atlas.Serialisation.ATSerialisationServices
            .FromBinaryString((string)info.GetValue("tsf", typeof(string)), context))
        {
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            string tsf = CALBEREL.Atlas.Serialisation.ATSerialisationServices.ToBinaryString(TransferStrategyFactory, context);
            info.AddValue("tsf", tsf);
        }

        public override List<IVDRecord> Result
        {
            get { return m_resultList; }
        }

        public override bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            // The list is reused on later transfers, so a Result reference taken earlier is
            // emptied as well.
            if (m_resultList == null)
            {
                m_resultList = new List<IVDRecord>();
            }
            else
            {
                m_resultList.Clear();
            }

            return base.BeginTransfer(a_mapping, a_sourceVals, a_param);
        }

        public override IVDRecord CreateEmptyResultRecord()
        {
            return new VDRecord();
        }

        public override void AddRecordToResult(IVDRecord a_record)
        {
            m_resultList.Add(a_record);
        }

        protected override IVDValue CreateEmptyValue(IVDColumn a_column)
        {
            return new VDValue() { Column = a_column };
        }
    }
}
