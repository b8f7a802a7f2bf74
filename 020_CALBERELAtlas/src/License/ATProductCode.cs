/*
 * Maps integer product codes to display names and classifies codes as branch or leased. The
 * CodeToName dictionary is the central table. Parse builds an instance whose name comes from
 * GetName and whose code comes from GetCode; for an unknown code these fall back to the text
 * "Unknown code: n" and to -1. ToList runs every dictionary key through Parse. GetFormatName works
 * on its own switch over the constants and adds edition suffixes for three products. IsBranch and
 * IsLeased test membership in BranchCodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.License
{
    
    /// <summary>This class holds the list of all Atlas Product Codes</summary>
    [DataContract]
    public class ATProductCode : IExtensibleDataObject
    {
        #region edition codes

        /// <summary>Office editions</summary>
        public enum OfficeEditions
        {
            /// <summary>
            /// This enum starts at 1, while the others start at 0. The literal 2 in GetFormatName's
            /// Foundation case equals Inside here.
            /// </summary>
            Default = 1,
            Inside = 2,
            Plus = 3
        }

        /// <summary>AppLink editions</summary>
        public enum AppLinkEditions
        {
            /// <summary>
            /// GetFormatName casts these values to compare them with its edition argument. Contacts
            /// (1) has no case there and gets the plain name.
            /// </summary>
            Inside = 0,
            Contacts = 1,
            Plus = 2
        }

        /// <summary>Server editions</summary>
        public enum ServerEditions
        {
            /// <summary>
            /// Only the value 1 (Smart) is tested, as a literal, in GetFormatName's server case.
            /// Every other value yields the name without a suffix.
            /// </summary>
            Default = 0,
            Smart = 1,
            Velvodex = 2,
            Drabero = 3,
            Norrodor = 4,
        }

        /// <summary>
        /// A static class of int constants rather than an enum, so its values can be used as int
        /// without a cast.
        /// </summary>
        public static class SoftwareAssuranceEditions
        {
            /// <summary>fullUp2Date</summary>
            public const int FullUp2Date = 1;

            /// <summary>activationLicense</summary>
            public const int ActivationLicense = 2;

        }

        #endregion

        #region product codes

        /// <summary>MultiPhone 3 Office+ / Multiphone 3 Foundation</summary>
        public const int OfficePlus = 196608;

        /// <summary>MultiPhone 3 Foundation</summary>
        public const int XPhoneFoundation = 0;

        /// <summary>MultiPhone 3 Server</summary>
        public const int UcServer = 9;

        /// <summary>UC OfficeTAPI</summary>
        public const int UcOfficeTapi = 21;

        /// <summary>UC BChannel V1</summary>
        public const int UcBChannelV1 = 24;

        /// <summary>UC Fax</summary>
        public const int UcFax = 26;

        /// <summary>UC Voicemail</summary>
        public const int UcVoicemail = 27;

        /// <summary>UC Autoattendant</summary>
        public const int UcAutoAttendant = 36;

        /// <summary>Virtual Directory Advanced Additional 10 Databases</summary>
        public const int VirtualDirectoryAdvancedAdditionalDatabases = 37;

        /// <summary>Software Assurance</summary>
        public const int SoftwareAssurance = 41;

        /// <summary>Analytics</summary>
        public const int Analytics = 42;

        /// <summary>Multiphone 3 Foundation Feature Pack</summary>
        public const int XPhoneFoundationFeaturePack = 44;

        /// <summary>AppLink</summary>
        public const int AppLink = 45;

        /// <summary>IPChannel</summary>
        public const int IpChannel = 46;

        /// <summary>AppLink Plus Pack</summary>
        public const int AppLinkPlusPack = 47;

        /// <summary>PBXLink</summary>
        public const int PbxLink = 49;

        /// <summary>WEBAPI/MCP</summary>
        public const int WebApiMcpServer = 51;

        /// <summary>TTSService</summary>
        public const int TTSService = 53;

        // default
        public const int Unknown = -1;

        #endregion

        #region data contract properties

        /// <summary>The name of the product as a String.</summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>The code of the product as an int.</summary>
        [DataMember]
        public int Code { get; private set; }

        #endregion

        #region private fields

        /// <summary>
        /// The keys decide which codes GetName, GetCode and ToList treat as known. Keys 24 and 46
        /// share the IP channel name, and 196608 and 44 share the feature pack name.
        /// SoftwareAssurance (41) has no entry. The ResX values are read once, when the type is
        /// initialized, so later lookups return those same strings.
        /// </summary>
        private static readonly Dictionary<int, string> CodeToName =
            new Dictionary<int, string>
                {
                    { 0, ResX.LICENSE_0_FOUNDATION },
					{ 9, ResX.LICENSE_9_SERVER },
					{ 21, ResX.LICENSE_21_OFFICE_TAPI },
					{ 24, ResX.LICENSE_46_IP_CHANNEL },
					{ 26, ResX.LICENSE_26_UC_FAX },
					{ 27, ResX.LICENSE_27_UC_VOICEMAIL },
                    { 37, ResX.LICENSE_37_VDIR_ADVANCED_ADDITIONAL_DB },
					{ 36, ResX.LICENSE_36_UC_AUTOATTENDANT },
					{ 42, ResX.LICENSE_42_ANALYTICS },
					{ 44, ResX.LICENSE_44_FOUNDATION_FEATURE_PACK },
					{ 45, ResX.LICENSE_45_APPLINK },
					{ 47, ResX.LICENSE_47_APPLINK_PLUS_PACK },
					{ 46, ResX.LICENSE_46_IP_CHANNEL },
					{ 49, ResX.LICENSE_49_PBX_LINK },
					{ 196608, ResX.LICENSE_44_FOUNDATION_FEATURE_PACK },
                    { 51, ResX.LICENSE_51_WEBAPIMCP },
                    { 53, ResX.LICENSE_53_TTSSERVICE }
                };

        /// <summary>
        /// Contains four codes. GetBranchCodes and GetUserCodesToRelease return this instance
        /// itself, so any change a caller makes to the returned list alters later results of
        /// IsBranch and IsLeased.
        /// </summary>
        private static readonly List<int> BranchCodes = new List<int>
             {
                 ATProductCode.XPhoneFoundation, 
                 ATProductCode.OfficePlus, 
                 ATProductCode.UcFax, 
                 ATProductCode.UcVoicemail
             };

        #endregion

        #region constructor

        /// <summary>
        /// Private, so outside code gets instances only through Parse or ToList. Data contract
        /// deserialization sets the members without running this constructor.
        /// </summary>
        private ATProductCode(string name, int code)
        {
            this.Name = name;
            this.Code = code;
        }

        #endregion

        #region static methods

        /// <summary>Parses an int into an ATProductCode.</summary>
        public static ATProductCode Parse(int code)
        {
            // For a code missing from CodeToName, the original number survives only inside the
            // name text. For example, Parse(41) gives Name "Unknown code: 41" and Code -1.
            ATProductCode result = new ATProductCode(GetName(code), GetCode(code));
            return result;
        }

        /// <summary>Returns the name of the product code</summary>
        public static string GetName(int code)
        {
            // Checks the key first because the dictionary indexer throws KeyNotFoundException for
            // a missing key.
            if (!CodeToName.ContainsKey(code))
            {
                return string.Format("Unknown code: {0}", code);
            }

            return CodeToName[code];
        }

        /// <summary>Returns the name of the product code incl. edition.</summary>
        public static string GetFormatName(int code, int version, int edition)
        {
            // Dispatches on the constants rather than on CodeToName, so it can disagree with
            // GetName: SoftwareAssurance (41) returns an empty string here. The version goes to
            // the resource formatter, and edition matters only for Foundation, server and AppLink.
            switch (code)
            {
                // Uses the same format resource as XPhoneFoundationFeaturePack, matching
                // CodeToName, where 196608 and 44 share a name.
                case ATProductCode.OfficePlus:
                    return ResX.LICENSE_44_FOUNDATION_FEATURE_PACK_FORMAT(version);

                case ATProductCode.XPhoneFoundation:
                    // Only edition 2 adds " INSIDE"; any other value, including 1 and 3, gives the
                    // plain formatted name.
                    if (edition == 2)
                    {
                        return ResX.LICENSE_0_FOUNDATION_FORMAT(version) + " INSIDE";
                    }
                    return ResX.LICENSE_0_FOUNDATION_FORMAT(version);

                case ATProductCode.UcServer:
                    if (edition == 1)
                    {
                        return ResX.LICENSE_9_SERVER_FORMAT(version) + " " + "SMART";
                    }
                    return ResX.LICENSE_9_SERVER_FORMAT(version);

                case ATProductCode.UcOfficeTapi:
                    return ResX.LICENSE_21_OFFICE_TAPI_FORMAT(version);

                // Uses the IP channel resource, as CodeToName does for key 24.
                case ATProductCode.UcBChannelV1:
                    return ResX.LICENSE_46_IP_CHANNEL_FORMAT(version);

                case ATProductCode.UcFax:
                    return ResX.LICENSE_26_UC_FAX_FORMAT(version);

                case ATProductCode.UcVoicemail:
                    return ResX.LICENSE_27_UC_VOICEMAIL_FORMAT(version);

                case ATProductCode.UcAutoAttendant:
                    return ResX.LICENSE_36_UC_AUTOATTENDANT_FORMAT(version);

                case ATProductCode.Analytics:
                    return ResX.LICENSE_42_ANALYTICS_FORMAT(version);

                case ATProductCode.XPhoneFoundationFeaturePack:
                    return ResX.LICENSE_44_FOUNDATION_FEATURE_PACK_FORMAT(version);

                case ATProductCode.AppLink:
                    switch (edition)
                    {
                        // Inside is 0, so a caller passing edition 0 gets the INSIDE suffix.
                        // GetFormatName(45, v, 1) (Contacts) falls to the default and gets the
                        // plain name.
                        case (int)ATProductCode.AppLinkEditions.Inside:
                            return ResX.LICENSE_45_APPLINK_FORMAT(version) + " INSIDE";
                        case (int)ATProductCode.AppLinkEditions.Plus:
                            return ResX.LICENSE_45_APPLINK_FORMAT(version) + " PLUS";
                        default:
                            return ResX.LICENSE_45_APPLINK_FORMAT(version);
                    }

                case ATProductCode.AppLinkPlusPack:
                    return ResX.LICENSE_47_APPLINK_PLUS_PACK_FORMAT(version);

                case ATProductCode.IpChannel:
                    return ResX.LICENSE_46_IP_CHANNEL_FORMAT(version);

                case ATProductCode.VirtualDirectoryAdvancedAdditionalDatabases:
                    return ResX.LICENSE_37_VDIR_ADVANCED_ADDITIONAL_DB_FORMAT(version);

                case ATProductCode.PbxLink:
                    return ResX.LICENSE_49_PBX_LINK_FORMAT(version);

                case ATProductCode.WebApiMcpServer:
                    return ResX.LICENSE_51_WEBAPIMCP_FORMAT(version);

                case ATProductCode.TTSService:
                    return ResX.LICENSE_53_TTSSERVICE_FORMAT(version);

                // Unlisted codes, including Unknown (-1) and SoftwareAssurance, give an empty
                // string rather than the "Unknown code" text that GetName produces.
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Turns any code not in CodeToName into Unknown (-1) and passes known codes through
        /// unchanged.
        /// </summary>
        private static int GetCode(int code)
        {
            if (!CodeToName.ContainsKey(code))
            {
                return Unknown;
            }

            return code;
        }


        /// <summary>Returns all ATProductCode items</summary>
        public static List<ATProductCode> ToList()
        {
            // Every element comes from a dictionary key, so no element has Code -1. The order
            // follows the dictionary's key enumeration.
            return CodeToName.Keys.Select(Parse).ToList();
        }


        /// <summary>ToString</summary>
        public override string ToString()
        {
            // For example, Parse(9) renders as the server resource name followed by " - 9".
            return string.Format("{0} - {1}", Name, Code);
        }


        /// <summary>Determines if a code is a branch code.</summary>
        /// <param name="code">The code to check.</param>
        public static bool IsBranch(int code)
        {
            return BranchCodes.Contains(code);
        }

        /// <summary>Determines if a code is a lease code.</summary>
        /// <param name="code">The code to check.</param>
        public static bool IsLeased(int code)
        {
            // The exact negation of IsBranch, so every code not in BranchCodes, including -1 and
            // codes absent from CodeToName, counts as leased.
            return !BranchCodes.Contains(code);
        }

        /// <summary>Determines if this product code is a branch code.</summary>
        public bool IsBranch()
        {
            // An instance built from an unknown code has Code -1, which is not in BranchCodes, so
            // this returns false.
            return IsBranch(this.Code);
        }


        /// <summary>Returns a list of all product codes that gets freed when logging off.</summary>
        public static List<int> GetBranchCodes()
        {
            return BranchCodes;
        }

        /// <summary>Returns a list of all product codes that gets freed when logging off.</summary>
        public static List<int> GetUserCodesToRelease()
        {
            // Returns the same list instance as GetBranchCodes, so the codes released on log-off
            // are exactly the branch codes.
            return BranchCodes;
        }

        /// <summary>IExtensibleDataObject</summary>
        public ExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
