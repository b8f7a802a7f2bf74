/*
 * Produces a placeholder hasPhoto attribute, always false, when an LDAP search request asks for
 * that attribute, either by name or by asking for all attributes; otherwise it returns null.
 */
using System.Linq;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Extensions
{
    public static class Extensions4RfcSearchRequest
    {
        /// <summary>
        /// Return a hasPhoto value (false) if the request queries this attribute, otherwise null.
        /// </summary>
        public static IVDValue GetHasPhotoValue(this RfcSearchRequest a_request)
        {
            if (a_request == null)
            {
                return null;
            }

            bool returnHasPhoto = false;
            string[] attributes = a_request.attributesArray;

            // In LDAP, an empty list or "*" asks for all user attributes, and a lone "1.1" asks
            // for none. Example: {"1.1"} gives null, but {"1.1","hasPhoto"} has two entries and so
            // falls through to the exact, case-sensitive name check below.
            if (attributes.Length == 0 || (attributes.Length == 1 && attributes[0] == "*"))
            {
                returnHasPhoto = true;
            }
            else if (attributes.Length == 1 && attributes[0] == "1.1")
            {
                returnHasPhoto = false;
            }
            else if (attributes.Where(attribute => attribute == "hasPhoto").Count() > 0)
            {
                returnHasPhoto = true;
            }

            IVDValue value = null;
            if (returnHasPhoto )
            {
                value = new VDValue("hasPhoto", false);
            }

            return value;
        }
    }
}
