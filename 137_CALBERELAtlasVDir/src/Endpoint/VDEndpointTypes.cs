/*
 * Holds the endpoint type identifiers, builds the list of endpoint descriptions offered to
 * clients, and checks whether an endpoint is switched on in the server configuration.
 * GetEndpointTypes builds a fresh list on every call, and GetDescription searches that list, so
 * each lookup costs a full rebuild. IsEndpointEnabled finds the configuration file path through
 * reflection in GetServerConfigFile, reads one XPath attribute from that file, and answers false
 * on any failure along the way.
 */
using System.Collections;

using VDirResX = CALBEREL.Atlas.VDir.VDirCltResX;


namespace CALBEREL.Atlas.VDir.Endpoint
{
	/// <summary>
	/// Contains string constants for endpoint types provided by the VDirServer
	/// </summary>
	public static class VDEndpointTypes
	{
        /// <summary>
        /// contains methods that relate to LDAP endpoint
        /// </summary>
        public static class LdapHelper
        {
            /// <summary>
            /// Is the given endpoint an additional interface i.e. like LDAP_AI_.
            /// 
            /// Only LDAP endpoint types can be AIs.
            /// </summary>
            /// <param name="a_endpointType">the endpoint type for which to determine if AI.</param>
            /// <returns>true if AI; false if not or not LDAP.</returns>
            public static bool IsEndpointTypeAnAI( string a_endpointType )
            {
                // A prefix test: "LDAP_AI_SALES" gives true, while plain "LDAP" gives false
                // because it lacks the "_AI_" part. The test is culture-sensitive, as
                // String.StartsWith(string) is, and a null type throws.
                return a_endpointType.StartsWith( LDAP_ADDITIONALINTERFACES_PREFIX );
            }
        }
        
        public const string LDAP = "LDAP";
        public const string EPSIMUL = "EPSIMUL";
        public const string XPS = "XPS";
        public const string WEBCLIENT = "WEBCLIENT";
        public const string MSOFFICECOMMUNICATOR = "MSOFFICECOMMUNICATOR";
        public const string COMMANDER = "COMMANDER";
        public const string HIPATH3000 = "HIPATH3000";
        public const string OPENSCAPE = "OPENSCAPE";
        public const string XPADDRESSBOOK = "XPADDRESSBOOK";
        public const string OPENSTAGE = "OPENSTAGE";
        public const string MACOSX = "MACOSX";
        public const string IPHONE = "IPHONE";
        public const string OUTLOOK = "OUTLOOK";
        public const string THUNDERBIRD = "THUNDERBIRD";
        public const string NOTES = "NOTES";
        public const string OFFICE365 = "OFFICE365";
        public const string SNOM = "SNOM";
        /// <summary>
        /// This is a prefix rather than a complete type; additional LDAP interface types begin with
        /// it and are recognised by LdapHelper.IsEndpointTypeAnAI.
        /// </summary>
        public const string LDAP_ADDITIONALINTERFACES_PREFIX = "LDAP_AI_";
        public const string CSV = "CSV";
        public const string CISCOPHONE = "CISCOPHONE";
        public const string NORRODOR = "NORRODOR";

        /// <summary>
        /// Selects the EnabledEndpoint attribute of the VDir element under the configuration root.
        /// IsEndpointEnabled searches the text of this attribute.
        /// </summary>
        public const string XPath_VDirEnabledEndpoint = @"//configuration/VDir/@EnabledEndpoint";

        /// <summary>
        /// Returns true if the endpoint is enabled
        /// </summary>
        /// <param name="a_endpoint">endpoint</param>
        /// <returns>true if endpoint enabled</returns>
        public static bool IsEndpointEnabled(string a_endpoint)
        {
            bool ret = false;
            try
            {
                System.Xml.XPath.XPathDocument doc = new System.Xml.XPath.XPathDocument(GetServerConfigFile());
                System.Xml.XPath.XPathNavigator itr = doc.CreateNavigator();
                // SelectSingleNode returns the first match or null; a missing attribute means no
                // endpoint counts as enabled.
                System.Xml.XPath.XPathNavigator nav = itr.SelectSingleNode(XPath_VDirEnabledEndpoint);
                if (nav == null) return false;
                // Matching is a case-sensitive substring search over the whole attribute text. For
                // a value "LDAP,CSV", both "LDAP" and "CSV" are found.
                ret = nav.Value.Contains(a_endpoint);
            }
            catch (System.Exception)
            {
                // Every failure lands here and answers not enabled: a null path from
                // GetServerConfigFile, a missing file, malformed XML, or a null a_endpoint.
                ret = false;
            }
            return ret;
        }

		///===========================================================
        public static ArrayList GetEndpointTypes()
        {
            // Returns a new ArrayList of 16 descriptions in the order they are added, not sorted;
            // callers can Sort it because VDEndpointDescription compares by name. EPSIMUL,
            // MSOFFICECOMMUNICATOR, XPADDRESSBOOK and OFFICE365 have constants but no entry here,
            // so GetDescription returns an empty string for them.
            ArrayList lEndpointTypes = new ArrayList();
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.LDAP, VDirResX.Ids_VDEndpointDescriptionLDAPNameObj, VDirResX.Ids_VDEndpointDescriptionLDAPDescObj, VDEndpointCategory.Generic));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.XPS, VDirResX.Ids_VDEndpointDescriptionXPSNameObj, VDirResX.Ids_VDEndpointDescriptionXPSDescObj, VDEndpointCategory.Application));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.COMMANDER, VDirResX.Ids_VDEndpointDescriptionCommanderNameObj, VDirResX.Ids_VDEndpointDescriptionCommanderDescObj, VDEndpointCategory.Application));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.WEBCLIENT, VDirResX.Ids_VDEndpointDescriptionWebClientNameObj, VDirResX.Ids_VDEndpointDescriptionWebClientDescObj, VDEndpointCategory.Application));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.HIPATH3000, VDirResX.Ids_VDEndpointDescriptionHIPATH3KNameObj, VDirResX.Ids_VDEndpointDescriptionHIPATH3KDescObj, VDEndpointCategory.TelecommunicationPlatform));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.OPENSTAGE, VDirResX.Ids_VDEndpointDescriptionOSTAGE60NameObj, VDirResX.Ids_VDEndpointDescriptionOSTAGE60DescObj, VDEndpointCategory.PhoneOrOtherDevice));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.IPHONE, VDirResX.Ids_VDEndpointDescriptionIPhoneNameObj, VDirResX.Ids_VDEndpointDescriptionIPhoneDescObj, VDEndpointCategory.MobileDevice));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.MACOSX, VDirResX.Ids_VDEndpointDescriptionMacOSXNameObj, VDirResX.Ids_VDEndpointDescriptionMacOSXDescObj, VDEndpointCategory.Application));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.OUTLOOK, VDirResX.Ids_VDEndpointDescriptionOutlookNameObj, VDirResX.Ids_VDEndpointDescriptionOutlookDescObj, VDEndpointCategory.Application));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.THUNDERBIRD, VDirResX.Ids_VDEndpointDescriptionTHUNDER3NameObj, VDirResX.Ids_VDEndpointDescriptionTHUNDER3DescObj, VDEndpointCategory.Application));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.OPENSCAPE, VDirResX.Ids_VDEndpointDescriptionOSCAPEOFNameObj, VDirResX.Ids_VDEndpointDescriptionOSCAPEOFDescObj, VDEndpointCategory.TelecommunicationPlatform));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.NOTES, VDirResX.Ids_VDEndpointDescriptionNotesNameObj, VDirResX.Ids_VDEndpointDescriptionNotesDescObj, VDEndpointCategory.Application));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.SNOM, VDirResX.Ids_VDEndpointDescriptionSNOMNameObj, VDirResX.Ids_VDEndpointDescriptionSNOMDescObj, VDEndpointCategory.PhoneOrOtherDevice));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.CSV, VDirResX.Ids_VDEndpointDescriptionCSVNameObj, VDirResX.Ids_VDEndpointDescriptionCSVDescObj, VDEndpointCategory.Generic));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.CISCOPHONE, VDirResX.Ids_VDEndpointDescriptionCiscoPhoneNameObj, VDirResX.Ids_VDEndpointDescriptionCiscoPhoneDescObj, VDEndpointCategory.PhoneOrOtherDevice));
            lEndpointTypes.Add(new VDEndpointDescription(VDEndpointTypes.NORRODOR, VDirResX.Ids_VDEndpointDescriptionNorroDorNameObj, VDirResX.Ids_VDEndpointDescriptionNorroDorDescObj, VDEndpointCategory.TelecommunicationPlatform));
            return lEndpointTypes;
        }

        /// <summary>
        /// Gets a description for a registered endpoint type.
        /// This description is a translated string typically used for dialogs on the client side.
        /// </summary>
        /// <param name="a_endpointType">
        /// Registered endpoint type - see <see cref="GetEndpointTypes"/> to get all available descriptions.
        /// </param>
        /// <returns>
        /// Endpoint type description or <see cref="String.Empty"/> if there is no such
        /// a registered endpoint type.
        /// </returns>
        public static string GetDescription(string a_endpointType)
        {
            // Rebuilds the whole list and compares with ordinal ==, so matching is case-sensitive,
            // and the first entry with an equal Type wins.
            foreach (VDEndpointDescription ed in GetEndpointTypes())
            {
                if (ed.Type == a_endpointType)
                    return ed.Description;
            }
            // Reached for any type not in the list, including null.
            return string.Empty;
        }
        /// <summary>
        /// Returns the path of the server config file.
        /// </summary>
        private static string GetServerConfigFile()
        {
            try
            {
                // Finds the loader type by its assembly-qualified name and reads its public static
                // ConfigFilePath property through reflection. If the assembly or the type cannot
                // be found, Type.GetType returns null, and the InvokeMember call then throws; the
                // catch absorbs that exception.
                return System.Type.GetType("CALBEREL.Atlas.Loader.ATLoaderServices, atlassrvexport").InvokeMember("ConfigFilePath",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
                    null, null, new object[] { }) as string;
            }
            catch { } // silent
            // A null result here makes IsEndpointEnabled fail inside its try block and answer
            // false.
            return null;
        } // GetServerConfigFile()

	}
}
