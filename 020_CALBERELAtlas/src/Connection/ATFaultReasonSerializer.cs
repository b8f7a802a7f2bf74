/*
 * Converts a WCF FaultReason to and from a binary string or byte array so a fault reason can
 * travel as serialized data. Both directions go through a plain Dictionary<string, string> that
 * maps each translation's language code to its text. The dictionary is the form handed to
 * ATSerialisationServices, and it is rebuilt into FaultReasonText entries on the way back.
 */
using CALBEREL.Atlas.Serialisation;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Connection
{
    // ------------------------------------------------------------------------
    public static class ATFaultReasonSerializer
    {
        // --------------------------------------------------------------------
        public static string SerializeToBinaryString(this FaultReason a_reason, StreamingContext a_context)
        {
            // The StreamingContext is passed through to the serializer; the byte-array path takes
            // none.
            return ATSerialisationServices.ToBinaryString(CreateDict(a_reason), a_context);
        }

        // --------------------------------------------------------------------
        public static FaultReason DeserializeFromBinaryString(string a_faultReasonString, StreamingContext a_context)
        {
            // Throws InvalidCastException if the string does not decode to a Dictionary<string,
            // string>.
            var __deserializedDict = (Dictionary<string, string>)ATSerialisationServices.FromBinaryString(a_faultReasonString, a_context);
            return CreateFault(__deserializedDict);
        }

        // --------------------------------------------------------------------
        public static byte[] SerializeToByteArray(this FaultReason a_reason)
        {
            return ATSerialisationServices.ToByteArray(CreateDict(a_reason));
        }

        // --------------------------------------------------------------------
        public static FaultReason DeserializeFromByteArray(byte[] a_serializedReason)
        {
            var __deserializedDict = ATSerialisationServices.FromByteArray<Dictionary<string, string>>(a_serializedReason, false);
            return CreateFault(__deserializedDict);
        }

        #region Private Functions

        // --------------------------------------------------------------------
        private static Dictionary<string, string> CreateDict(FaultReason a_reason)
        {
            // Keys on the XmlLang of each translation; two translations with the same language
            // make ToDictionary throw ArgumentException, so each language may appear once.
            return a_reason.Translations.ToDictionary(
                a_reasonTextKey => a_reasonTextKey.XmlLang,
                a_reasonTextValue => a_reasonTextValue.Text);
        }

        // --------------------------------------------------------------------
        private static FaultReason CreateFault(Dictionary<string, string> a_dict)
        {
            // Turns each pair back into a FaultReasonText with the value as text and the key as
            // language, the reverse of CreateDict.
            return new FaultReason(a_dict.Select(a_kv => new FaultReasonText(a_kv.Value, a_kv.Key)));
        }
        #endregion
    }
}
