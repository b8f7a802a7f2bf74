/*
 * Converts the binary jpegPhoto value of a source record into a Base64 string value for the same
 * column.
 */
using System;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public class VDTransferersValueHandlerImages : IVDTransferersValueHandler
    {
        #region IVDTransferersValueHandler Member 

        public bool TryExcec(IVDRecord a_sourceRecord, IVDValue a_valueToAddToRecord, out IVDValue a_processedValue)
        {
            a_processedValue = null;
            try
            {
                // Returns false with no output for any column other than jpegPhoto, and also when
                // the source record lacks jpegPhoto.
                if (a_valueToAddToRecord.Column.ID.ToString() != "jpegPhoto")
                {
                    return false;
                }

                IVDValue sourceColumn;
                if (!a_sourceRecord.TryGetValue("jpegPhoto", out sourceColumn))
                {
                    return false;
                }
                // Only the first value is converted; for example, the bytes FF D8 become "/9g=".
                var val = Convert.ToBase64String(sourceColumn.GetByteValue(0));
                a_processedValue = new VDValue(a_valueToAddToRecord.Column.ID.ToString(), val);
                return true;
            }
            catch (Exception Exc)
            {
                // Any exception is logged and reported to the caller as false.
                CALBEREL.Atlas.VDir.Log.Common.ERROR(Exc);
            }
            return false;
        }

        #endregion
    }
}
