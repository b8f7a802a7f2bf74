using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// Provides methods for decoding values from Mapi search results.
    /// </summary>
    public class CLTMAPIMessageResultEncoder
    {
        /// <summary>
        /// Decodes the value returned by MapiControl.SearchMessage projecting the object type onto managed types when possible.
        /// </summary>
        public static bool Decode(MAPIMessageSearchResultValue msgSearchResultValue, out object decodedValue)
        {
            // On every path that returns true, decodedValue holds at least the raw hex string, so
            // callers always get something to show.
            decodedValue = null;

            if (msgSearchResultValue == null) { return false; }

            string hexValue = msgSearchResultValue.TagValue;
            decodedValue = hexValue;

            uint tag = (uint)msgSearchResultValue.TagName;

            // Entry ids are passed through as hex on purpose, even when their type would otherwise
            // select the binary branch.
            if (MapiTags.IsEntryId(tag))
            {
                //nothing to decode since semantics are clear (hex string)
                return true;
            }

            byte[] value = null;
            // This is only a placeholder for the ref argument; it reaches decodedValue only when
            // SystimeEncoder.Decode succeeds.
            DateTime time = DateTime.Now;
            uint type = MapiTags.GetType(tag);

            switch (type)
            {
                case (uint)MapiPropType.PT_SYSTIME:
                    {
                        // If the systime cannot be decoded, decodedValue keeps the hex string and
                        // the method still returns true.
                        if (SystimeEncoder.Decode(hexValue, ref time))
                        {
                            decodedValue = time;
                        }
                    }
                    break;

                case (uint)MapiPropType.PT_BINARY:
                    {
                        value = HexEncoder.Decode(hexValue);
                        decodedValue = value;
                    }
                    break;
            }


            // Any type other than systime or binary is returned as the undecoded hex string, and
            // this still counts as success.
            return true;
        }

    }
}
