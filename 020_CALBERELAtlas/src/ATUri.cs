using Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas
{
	#region Contract

	/// <summary>
	/// Precise URI of resource or target
	/// </summary>
	[DataContract]
	[TypeConverter(typeof(ATUriConverter))]
    public class ATUri : ICloneable, IComparable, IExtensibleDataObject
    {
		#region Constants

		/// <summary>
		/// Seperator between from URI-Scheme and URI-Value
		/// </summary>
		public static readonly string SchemeDelimiter = ":";

		/// <summary>
		/// URI scheme for 'ATGUID'
		/// Custom URI scheme for referencing Atlas users independent of a single organisation (first specified, current default)
		/// </summary>
		public static readonly string UriSchemeUserGuid = "atguid";

		/// <summary>
		/// URI scheme type for 'mailto'
		/// Common for email addresses
		/// </summary>
		public static readonly string UriSchemeMailto = "mailto";

		/// <summary>
		/// URI scheme for 'tel'
		/// 'rfc3966' phone numbers for internal usage (may only differ in their optional canonical-format)
		/// </summary>
		public static readonly string UriSchemeTel = "tel";

		/// <summary>
		/// URI scheme for 'xmpp'
		/// 'rfc3920' (RFC3920)/'rfc5122' (XMPP Address Format)
		/// Common for chat user namings
		/// </summary>
		public static readonly string UriSchemeXMPP = "xmpp";

		/// <summary>
		/// URI scheme for 'sip'
		/// 'rfc3261' (RFC3261/sip) and related
		/// sips ('secure' sip) is identified with other property
		/// </summary>
		public static readonly string UriSchemeSip = "sip";

		/// <summary>
		/// URI scheme for 'sip'
		/// 'rfc3261' (RFC3261/sips) and related
		/// </summary>
		public static readonly string UriSchemeSipSecure = "sips";

		/// <summary>
		/// URI scheme for 'vdir' 
		/// 'RFC6350' base URI of vCard (see CSA for sample)
		/// </summary>
		public static readonly string UriSchemeVDir = "vdir";

		/// <summary>
		/// URI scheme for 'turn' 
		/// 'RFC5766' and related
		/// </summary>
		public static readonly string UriSchemeTurn = "turn";

		/// <summary>
		/// URI scheme for 'turns(ecure)' 
		/// 'RFC5766' and related
		/// </summary>
		public static readonly string UriSchemeTurnSecure = "turns";

		/// <summary>
		/// URI scheme for 'stun' 
		/// 'RFC7064' and 'RFC7065' and related
		/// </summary>
		public static readonly string UriSchemeStun = "stun";

		/// <summary>
		/// URI scheme for 'stuns(ecure)' 
		/// 'RFC7064' and 'RFC7065' and related
		/// </summary>
		public static readonly string UriSchemeStunSecure = "stuns";

		/// <summary>
		/// Define public 'Empty' ATUri class
		/// </summary>
		public static readonly ATUri Empty = new ATUri(); // UriSchemeKind.Unknown + String.Empty
		
		// regular expressions for telephone numbers
		// responsible for: ^[ ]*(CentralOfficeCode[-]LineNumber | ( AreaCode[-] CentralOfficeCode[-] LineNumber ) | ( [CountryCodePrefix] AreaCode [-] CentralOfficeCode [-] LineNumber ))$ with spaces, points, slashes, 
		private static readonly Regex RegexTel = new Regex(@"^(?<Uri>tel)\:[ ]*(?<Number>[i]?[\+]?[01234567890*#\.\-/\(\) \u00a0]+)?(?:;(?<Params>.*))?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		// responsible for: ^[ ]*(CentralOfficeCode[-]LineNumber | ( AreaCode[-] CentralOfficeCode[-] LineNumber ) | ( [CountryCodePrefix] AreaCode [-] CentralOfficeCode [-] LineNumber ))$ with spaces, points, slashes, 
		private static readonly Regex RegexTelNumber = new Regex(@"^[ ]*(?<Number>[i]?[\+]?[01234567890*#\.\-/\(\) \u00a0]+)$", RegexOptions.Compiled|RegexOptions.IgnoreCase);
		// responsible for: ^[ ]*(CentralOfficeCode[-]LineNumber | ( AreaCode[-] CentralOfficeCode[-] LineNumber ) | ( [CountryCodePrefix] AreaCode [-] CentralOfficeCode [-] LineNumber ))$ with spaces, points, slashes, 
		private static readonly Regex RegexTelNumberMatch = new Regex(@"(?<Number>[i]?[\+]?[01234567890*#\.\-/\(\) \u00a0]+)", RegexOptions.Compiled|RegexOptions.IgnoreCase);
		private static readonly Regex RegexTrimTelNumber = new Regex(@"[^i\+01234567890*#\.\-/\(\) \u00a0]", RegexOptions.Compiled|RegexOptions.IgnoreCase);

		private const string RegexTelNumberExpression1 = @"(?<Number>[i]?[\+]?[01234567890*#\.\-/() \u00a0]+)";
		private const string RegexTelNumberExpression2 = @"(?<Number>[i]?[\+]?[01234567890*#\.\-/() \u00a0]+)";

		private const string m_matchSipTurnStun = "sip|sips|turn|turns|stun|stuns";

		#endregion

		#region Statics

		/// <summary>
		/// Specific 'Guid' generated URI reference for atlas user or organization entity 
		/// </summary>
		public static ATUri FromUserGuid(ATGuid a_guid)
        {
            return new ATUri(a_guid.ToString(), UriKind.UserGuid);
        }

        /// <summary>
        /// Specific 'Guid' extraction (properly scheme checked) from ATUri reference for atlas user or organization entity 
        /// </summary>
        public static ATGuid ToUserGuid(ATUri a_uri)
        {
            if (a_uri == null) return ATGuid.Empty;

            return a_uri.ToUserGuid();
        }

        /// <summary>
        /// Specific 'Guid' extraction (properly scheme checked) from ATUri reference for atlas user or organization entity 
        /// </summary>
        public ATGuid ToUserGuid()
        {
            if (Kind != UriKind.UserGuid) return ATGuid.Empty;
            ATGuid.TryParse(Value, out var userId);
            return userId;
        }

        /// <summary>
        /// Specific 'Guid' extraction (properly scheme checked) , also from old XMPP URI
        /// </summary>
        public bool TryGetUserGuid(out ATGuid a_userGuid)
	    {
	        switch (Kind)
	        {
                case UriKind.UserGuid:
           	        return ATGuid.TryParse(Value, out a_userGuid);
                case UriKind.XMPP:
        	        // An XMPP address can also yield a user GUID when the user services recognise
        	        // it; any other kind gives false and the all-zero GUID.
        	        var r = ATUserCltServices.TryParseXPhoneUserConstXmpp(this);
        	        if (r != null)
        	        {
        	            a_userGuid = r.Value.Item1;
        	            return true;
        	        }
        	        break;
            }

	        a_userGuid = ATGuid.Empty;
	        return false;
	    }

        /// <summary>
        /// Specific 'XMPP' URI for atlas user or organization entity 
        /// </summary>
        public static ATUri ToXMPPUser(ATUri a_uri)
        {
            if (a_uri == null) return Empty;

            return a_uri.ToXMPPUser();
        }

        /// <summary>
        /// Specific 'XMPP' URI for atlas user or organization entity 
        /// </summary>
        public ATUri ToXMPPUser()
        {
            if (Kind != UriKind.XMPP) return Empty;
            // With no path the same instance is returned; otherwise the path is dropped and a new
            // bare user@host XMPP URI is built.
            if (String.IsNullOrEmpty(Path)) return this;
            return new ATUri(UserInfo + "@" + Host, UriKind.XMPP);
        }
        
        /// <summary>
        /// Clear parameters from any 'schemed' ATUri
        /// </summary>
        public static ATUri ClearParameter(ATUri a_uri)
        {
            if (a_uri == null)
                return Empty;

            return a_uri.ClearParameter();
        }

        /// <summary>
        /// Clear parameters from any 'schemed' ATUri
        /// </summary>
        public ATUri ClearParameter()
        {
            String p = Parameter;
            if (String.IsNullOrEmpty(p)) // no parameter found or uri scheme unsupported
                return this;

            String t = Value;
            // A parameter is removed only when it is the literal tail of Value. Tel_Hash and
            // Tel_Internal keep their context outside Value, so they come back unchanged.
            if (!t.EndsWith(p))
                return this;

            return new ATUri(t.Substring(0, t.Length - p.Length), Kind);
        }

        /// <summary>
        /// NULL save check of URI validity
        /// </summary>
        public static bool IsUriValid(ATUri a_uri)
        {
            return ((a_uri != null) && a_uri.IsValid);
        }

        /// <summary>
        /// NULL save check of URI validity
        /// </summary>
        public static bool IsUriValidAndNotEmpty(ATUri a_uri, UriKind a_kind = UriKind.Unknown, bool a_forceEqualKind = true)
        {
            bool test = ((a_uri != null) && a_uri.IsValid && !a_uri.IsEmpty);

            if (test && a_kind != UriKind.Unknown)
            {
                test = SameKind(a_uri.Kind, a_kind, a_forceEqualKind);

                // A UserGuid counts as present only when it parses to a non-zero GUID.
                if (test && a_kind == UriKind.UserGuid)
                    test = ATUri.ToUserGuid(a_uri) != ATGuid.Empty;
            }

            return test;
        }

        /// <summary>
        /// NULL save check of URI validity
        /// </summary>
        /// <param name="a_uri"></param>
        /// <param name="a_forceEqualKind"></param>
        /// <param name="a_kinds"></param>
        /// <returns></returns>
        public static bool IsUriValidAndNotEmpty(ATUri a_uri, bool a_forceEqualKind, params UriKind[] a_kinds)
        {
            bool test = ((a_uri != null) && a_uri.IsValid && !a_uri.IsEmpty);

            if (test && a_kinds != null && a_kinds.Length > 0)
            {
                foreach(var kind in a_kinds)
                {
                    if(kind != UriKind.Unknown)
                    {
                        test = false;
                        if (SameKind(a_uri.Kind, kind, a_forceEqualKind))
                        {
                            // Returns at the first matching kind. A UserGuid match also needs a
                            // non-zero GUID; if only Unknown kinds are passed, the validity result
                            // stands.
                            if (kind != UriKind.UserGuid || ATUri.ToUserGuid(a_uri) != ATGuid.Empty)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return test;
        }


        /// <summary>
        /// NULL separated check of URI validity
        /// </summary>
        public static bool IsUriNullOrEmpty(ATUri a_uri)
        {
            // Uses value equality, so any URI whose Uri string is empty, i.e. every Unknown kind,
            // compares equal to Empty.
            return ((a_uri == null) || (a_uri == Empty));
        }

        /// <summary>
        /// Simple compare special from ATUri.Kind types (the 'Tel' is same as 'Tel_e164')
        /// </summary>
        private static bool SameKind(UriKind a_kind, UriKind a_kindExpected, bool a_forceEqual = true)
	    {
	        // Without a forced match, a secure or E164 variant matches its base kind, but not the
	        // other way round: Tel as actual kind never matches an expected Tel_E164.
	        if (!a_forceEqual)
	        {
	            switch (a_kindExpected)
	            {
	                case UriKind.Tel:
	                    a_kind = a_kind == UriKind.Tel_E164 ? UriKind.Tel : a_kind;
	                    break;
	                case UriKind.Sip:
	                    a_kind = a_kind == UriKind.Sip_Secure ? UriKind.Sip : a_kind;
	                    break;
	                case UriKind.Turn:
	                    a_kind = a_kind == UriKind.Turn_Secure ? UriKind.Turn : a_kind;
	                    break;
	                case UriKind.Stun:
	                    a_kind = a_kind == UriKind.Stun_Secure ? UriKind.Stun : a_kind;
	                    break;
                }
	        }

	        return a_kind == a_kindExpected;
	    }


        /// <summary>
        /// Parse URI string (for scheme and value)
        /// <para>( 'mailto' <see cref="ATValidation.IsValidEmail(String)"/> eval of value)</para>
        /// <para>( 'atguid' evaluate only to <see cref="Guid"/> type value!</para>
        /// <para>( 'tel' (telephone) without scheme considers e164/rfc3966 include and extensions of field and kind, mandatory for usage with scheme)</para>
        /// <para>( 'xmpp'/'sip' expect for value with <code>username@hostname</code>format and considers parameters for schemes, mandatory for usage with scheme )</para>
        /// <para>( no specific protocol definition fallback to URI with corresponding schemes and no parameter elimination )</para>
        /// </summary>
        /// <returns>ATUri object reference, never NULL!</returns>
        /// <exception cref="ArgumentOutOfRangeException">Check parse given string as valid URI with special scheme evaluation for common protocols</exception>
        public static ATUri Parse(String a_uri)
        {
            return DoParse(a_uri, null, true).Item2;
        }

        /// <summary>
        /// Specific 'try' of protocol related parsing for given string into valid URI with special scheme evaluation for common protocols
        /// </summary>
        /// <returns>True when successful</returns>
        public static bool TryParse(String a_uri, out ATUri a_usuri)
        {
            var r = DoParse(a_uri, null, false);
            a_usuri = r.Item2;
            return r.Item1;
        }

        public static ATUri Deserialize(string a_value)
        {
            ATUri uri;
            if (ATUri.TryParse(a_value, out uri))
                return uri;
            return ATUri.Empty;
        }

        public string Serialize()
        {
            return this.Uri;
        }


        /// <summary>
        /// Specific 'try' of 'schemed' related parsing for given string into valid URI with special scheme evaluation for common protocols
        /// </summary>
        /// <returns>True when successful in accordance and strict to given scheme kind reference (also valid for any default 'UriKind.Unknown')</returns>
        public static bool TryParse(String a_uri, UriKind a_kind, out ATUri a_usuri)
        {
            var r = DoParse(a_uri, null, false, a_kind);
            a_usuri = r.Item2;
            return r.Item1;
        }

        /// <summary>
        /// Shared result for failures; it holds Empty, so callers must not change the returned
        /// ATUri.
        /// </summary>
        private static readonly Tuple<bool, ATUri> m_tryParseFalse = Tuple.Create(false, Empty);
        /// <summary>
        /// Specific 'try' of 'schemed' related parsing for given string into valid URI with special scheme evaluation for common protocols
        /// </summary>
        /// <returns>True when successful in accordance and strict to given scheme kind reference (also valid for any default 'UriKind.Unknown')</returns>
        public static Tuple<bool, ATUri> TryParse(String a_uri, bool a_anyScheme, params UriKind[] a_kind)
        {
            if (string.IsNullOrWhiteSpace(a_uri))
                return m_tryParseFalse;

            if (a_kind != null && a_kind.Length > 0)
            {
                String t;
                var k = DoParseScheme(a_uri, out t);
                // A scheme in the string decides the kind. If it is listed, or any scheme is
                // allowed, only that kind is tried; otherwise each requested kind is tried in
                // order as a bare value, and a mismatching scheme makes each of those tries fail.
                if ((k != UriKind.Unknown) && (a_kind.Contains(k) || a_anyScheme))
                    return DoParse(a_uri, null, false, k);

                foreach(var i in a_kind)
                {
                    var r = DoParse(a_uri, null, false, i);
                    if (r.Item1)
                        return r;
                }

            }
            else if (a_anyScheme) // only when specific any scheme is expected
            {
                return DoParse(a_uri, null, false);
            }
            return m_tryParseFalse;
        }

        static readonly IReadOnlyList<ATUri> m_emptyList = new List<ATUri>().AsReadOnly();
        /// <summary>
        /// Specific 'try' of multi value 'schemed' related parsing for given string into valid URIs with special scheme evaluation for common protocols
        /// </summary>
        /// <returns>True when successful in accordance and strict to given scheme kinds reference (also valid for any default 'UriKind.Unknown')</returns>
        public static IReadOnlyList<ATUri> TryMultiParse(IEnumerable<string> a_uri, bool a_removeFailedOrEmpty, bool a_anySchema, params UriKind[] a_kind)
        {
            if (a_uri == null)
                return m_emptyList;

            // The list is created only when something is added, so an empty result is the shared
            // read-only empty list, not a new one.
            Lazy<List<ATUri>> r = new Lazy<List<ATUri>>();
            foreach (var tx in a_uri)
            {
                var val = TryParse(tx, a_anySchema, a_kind);
                // With a_removeFailedOrEmpty false, failed entries are kept as Empty, so the
                // output keeps the input positions.
                if (val.Item1 || !a_removeFailedOrEmpty)
                    r.Value.Add(val.Item2);
            }

            return r.IsValueCreated ? r.Value : m_emptyList;
        }

        /// <summary>
        /// Try to convert 'persistent' ATUri into losely coupled ATUri
        /// </summary>
        public Tuple<bool, ATUri> TryConvert(UriKind a_targetKind, ATUri a_fallback = null)
        {
            if (a_targetKind == UriKind.Unknown)
                throw new ArgumentOutOfRangeException(nameof(a_targetKind));
            // A valid fallback must already be of the target kind; an Empty or null fallback is
            // accepted as is.
            if (IsUriValidAndNotEmpty(a_fallback, UriKind.Unknown, true) && a_targetKind != a_fallback.Kind)
                throw new ArgumentOutOfRangeException(nameof(a_fallback));

            if (!(IsValid && !IsEmpty))
                return Tuple.Create(false, a_fallback);

            if (this.Kind == a_targetKind)
                return Tuple.Create(true, this);

            ATUri re;
            // Conversion reparses the normalized Value as a bare value of the target kind, e.g. a
            // Tel Value to Sip.
            if (!TryParse(this.Value, a_targetKind, out re))
                return Tuple.Create(false, a_fallback);

            return Tuple.Create(true, re);
        }



        /// <summary>
        /// Guid comparison equal
        /// </summary>
        /// <param name="a_uri1"></param>
        /// <param name="a_uri2"></param>
        /// <returns></returns>
        public static bool operator !=(ATUri a_uri1, ATUri a_uri2)
        { return (!(a_uri1 == a_uri2)); }

        /// <summary>
        /// Guid comparison unequal
        /// </summary>
        /// <param name="a_uri1"></param>
        /// <param name="a_uri2"></param>
        /// <returns></returns>
        public static bool operator ==(ATUri a_uri1, ATUri a_uri2)
        {
            // Null-safe: two nulls are equal, and a single null is never equal. Otherwise the
            // comparison is the case-insensitive Uri comparison.
            if (ReferenceEquals(a_uri1, a_uri2)) return true;
            if (ReferenceEquals(a_uri1, null)) return ReferenceEquals(a_uri2, null);
            return a_uri1.Equals(a_uri2);
        }


		#endregion

		#region Constructor

		/// <summary>
		/// Create empty and invalid URI object for specific kind
		/// </summary>
		public ATUri()
        {
            Clear();
        }

        /// <summary>
        /// Create URI with value (check corresponding format to specific kind and prepare parse etc.)
        /// </summary>
        public ATUri(string a_uri)
            : this()
        {
            DoParse(a_uri, this, false);
        }

        /// <summary>
        /// Create URI from value without scheme for specific kind (empty and invalid when value does not fit to kind)
        /// </summary>
        public ATUri(string a_value, UriKind a_kind)
            : this()
        {
            // Tel_Hash and Tel_Internal get their phone-context parameter added so that DoParse
            // gives back the same kind. If the parsed kind does not match a_kind (Tel and Tel_E164
            // count as the same, and secure variants as their base), the instance is cleared.
            String scheme = ToScheme(a_kind, true);
            if (a_value != null && scheme != null)
            {
                if (a_kind == UriKind.Tel_Hash)
                    DoParse(scheme + a_value + ";phone-context=hash.context.example", this, false);
                else if (a_kind == UriKind.Tel_Internal)
                    DoParse(scheme + a_value + ";phone-context=internal.context.example", this, false);
                else
                    DoParse(scheme + a_value, this, false);
            }

            // Example: new ATUri("+4930", UriKind.Tel) parses to Tel_E164 and is kept; new
            // ATUri("x@y", UriKind.Tel) fails and ends Empty.
            if (!SameKind(Kind, a_kind, false))
                Clear();
        }

        /// <summary>
        /// Reset instance to empty and invalid URI
        /// </summary>
        private void Clear()
        {
            OriginalString = String.Empty;
            Value = String.Empty;
            Kind = UriKind.Unknown;
        }

		#endregion

		#region Properties 1

		/// <summary>
		/// Test 'OriginalString' for empty string value ('NULL' or 'Empty')
		/// </summary>
		public Boolean IsEmpty
		{ get { return String.IsNullOrEmpty(this.OriginalString); } }

		/// <summary>
		///  Test 'Kind' for specific schema valid value ('UriKind.Unknown' = false)
		/// </summary>
		public Boolean IsValid { get { return Kind != UriKind.Unknown; } }

		/// <summary>
		/// Type of URI
		/// </summary>
		[DataMember]
		public UriKind Kind { get; private set; }


		/// <summary>
		/// Base scheme of URI (only for most common telephone {Tel,Tel_E164}, guid {Mailto}, xmpp {UriKind.XMPP}, sip {Sip, Sip_Secure})
		/// </summary>
		public UriKind SchemeKind
		{
			get
			{
				switch (Kind)
				{
					case UriKind.Tel_E164:
					case UriKind.Tel_Hash:
                    case UriKind.Tel_Internal:
						return UriKind.Tel;
                    default:
						return Kind;
				}
			}
		}

		/// <summary>
		/// 'True' when the string starts with scheme and delimiter of the given kind ('False' for UriKind.Unknown)
		/// </summary>
		public static bool StartsWithScheme(string a_uri, UriKind a_scheme)
		{
			if (string.IsNullOrWhiteSpace(a_uri) || a_scheme == UriKind.Unknown)
				return false;

			String scheme = ToScheme(a_scheme, true);
			return a_uri.StartsWith(scheme, StringComparison.InvariantCultureIgnoreCase);
		}


        /// <summary>
        /// Property value with 'UriKind.Tel', 'UriKind.Mailto', 'UriKind.XMPP', 'UriKind.Sip/Sip_Secure' will be corresponding normalized Adress specification and parameter purged!
        /// <para>(UriKind = <code>ATUri.ATUriKind</code>)</para>
        /// </summary>
        [DataMember]
        public String Value { get; private set; }

        /// <summary>
        /// Original URI string (common empty for 'ATUri.Empty' instances and UriKind.Unknown)
        /// </summary>
        [DataMember]
        public String OriginalString { get; private set; }

        /// <summary>
        /// True when 'OriginalString' represent value with scheme
        /// </summary>
        public Boolean OriginalStringStartsWithScheme
        {
            get { return StartsWithScheme(OriginalString, SchemeKind); }
        }

        /// <summary>
        /// Provide default mechanism for corresponding protocol schemes (prefix of 'tel', 'mailto', 'xmpp', 'sip' and delimiter)
        /// e.g. Value with 'UriKind.Tel', 'UriKind.Mailto', 'UriKind.XMPP', 'UriKind.Sip/Sip_Secure' will be corresponding normalized Adress specification and parameter purged!
        /// </summary>
        public String Uri
        {
            get
            {
                switch (Kind)
                {
                    case UriKind.Tel_Hash:
                        // Hash and internal Tel URIs get their context parameter back here, so Uri
                        // round-trips through Parse to the same kind.
                        return ATUri.ToScheme(Kind, true) + Value + ";phone-context=hash.context.example";
                    case UriKind.Tel_Internal:
                        return ATUri.ToScheme(Kind, true) + Value + ";phone-context=internal.context.example";
                    default:
                        // Unknown gives an empty string instead of a bare delimiter, which makes
                        // Serialize of Empty or invalid URIs empty.
                        return Kind != UriKind.Unknown ? ATUri.ToScheme(Kind, true) + Value : String.Empty;
                }
            }
		}

		#endregion

		#region Special Properties

		/// <summary>
		/// NULL-save property 'Host' reference for URI ('normalized' sorted to lower and without default port)
		/// </summary>
		public String Host
		{
			get
			{
				String re = null;

				switch (Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
					case UriKind.Turn:
					case UriKind.Turn_Secure:
					case UriKind.Stun:
					case UriKind.Stun_Secure:
						var match = ATValidation.RegexMatchUriValue.Match(Value).Groups["Host"];
						if (match != null && match.Success)
							re = match.Value;
						break;

					case UriKind.Mailto:
					case UriKind.XMPP:
						// Mailto and XMPP values are handed to System.Uri under the mailto scheme
						// just to split user and host. A value that System.Uri rejects throws
						// here.
						var uri = new Uri(UriSchemeMailto + ATUri.SchemeDelimiter + Value);
						re = uri.Host;
						break;
				}

				return re != null ? re : String.Empty;
			}
		}

		/// <summary>
		/// NULL-save property 'HostNameType' reference for URI (possible use without default number validation !)
		/// </summary>
		public UriHostNameType HostNameType
		{
			get
			{
                String hostname = Host;
                if (!String.IsNullOrEmpty(hostname))
                {
                    // Only the host matters; the user part is a fixed placeholder so that
                    // System.Uri can classify the host.
                    var uri = new Uri(UriSchemeMailto + ATUri.SchemeDelimiter+"Alice@" + hostname);
                    return uri.HostNameType;
                }

				return UriHostNameType.Unknown;
			}
		}

		/// <summary>
		/// NULL-save check for URI IsDefaultPort
		/// </summary>
		public Boolean IsDefaultPort
		{
			get
			{
				switch (Kind)
				{
					case UriKind.Sip:
                    case UriKind.Sip_Secure:
					case UriKind.Turn:
                    case UriKind.Turn_Secure:
					case UriKind.Stun:
                    case UriKind.Stun_Secure:
						// Port is read from OriginalString, not Value, because Value has the
						// default Sip ports removed. A URI built from a value without a scheme may
						// not match this pattern, which is treated as default port.
						var match = ATValidation.RegexMatchUri(m_matchSipTurnStun).Match(OriginalString).Groups["Port"];
                        return ( match == null || !match.Success ? true : DefaultPort == this.Port );
				}

				return true;
			}
		}

		/// <summary>
		/// Default port for generic URIs (scheme kind)
		/// </summary>
		public int DefaultPort
		{
			get
			{
				switch (Kind)
				{
					case UriKind.Sip: return 5060;
					case UriKind.Sip_Secure: return 5061;
					case UriKind.Turn: return 3478;
					case UriKind.Stun: return 3478;
					case UriKind.Turn_Secure: return 5349;
					case UriKind.Stun_Secure: return 5349;
					default: return 0;
				}
			}
		}


		/// <summary>
		/// NULL-save property 'Port' reference for URI ('normalized' sorted to lower and without default port)
		/// </summary>
		public int Port
		{
			get
			{
				switch (Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
                    case UriKind.Turn:
                    case UriKind.Turn_Secure:
                    case UriKind.Stun:
                    case UriKind.Stun_Secure:
						int p = 0;
						var match = ATValidation.RegexMatchUri(m_matchSipTurnStun).Match(OriginalString).Groups["Port"];
						if (match != null && match.Success)
							if (int.TryParse(match.Value, out p))
								return p;
						break;
				}

				return 0;
			}
		}

		/// <summary>
		/// NULL-save property 'Port' string reference for URI ('normalized' sorted to lower and without default port)
		/// </summary>
		public String PortString
		{
			get
			{
				switch (Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
					case UriKind.Turn:
					case UriKind.Turn_Secure:
					case UriKind.Stun:
					case UriKind.Stun_Secure:
						var match = ATValidation.RegexMatchUri(m_matchSipTurnStun).Match(OriginalString).Groups["Port"];
						if (match != null && match.Success)
							return match.Value;
						break;
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Scheme name of given kind, optional with scheme delimiter (NULL for UriKind.Unknown)
		/// </summary>
		public static String ToScheme(UriKind a_kind, Boolean a_withDelimiter = false)
		{
			String re = (a_kind == UriKind.Mailto ? UriSchemeMailto :
				(a_kind == UriKind.UserGuid ? UriSchemeUserGuid :
				(a_kind == UriKind.Tel || a_kind == UriKind.Tel_E164 || a_kind == UriKind.Tel_Hash || a_kind == UriKind.Tel_Internal ? UriSchemeTel :
				(a_kind == UriKind.XMPP ? UriSchemeXMPP :
				(a_kind == UriKind.Sip ? UriSchemeSip :
				(a_kind == UriKind.Sip_Secure ? UriSchemeSipSecure :
				(a_kind == UriKind.VDir ? UriSchemeVDir :
				(a_kind == UriKind.Turn ? UriSchemeTurn :
				(a_kind == UriKind.Turn_Secure ? UriSchemeTurnSecure :
                (a_kind == UriKind.Stun ? UriSchemeStun :
				(a_kind == UriKind.Stun_Secure ? UriSchemeStunSecure : 
				null)))))))))));

			return a_withDelimiter && re != null ? re + SchemeDelimiter : re;
		}

		/// <summary>
		/// NULL-save property 'Scheme' reference for URI
		/// </summary>
		public String Scheme
		{
			get { return ATUri.ToScheme(this.Kind); }
		}

		/// <summary>
		/// NULL-save property 'Parameter' reference for URI
		/// </summary>
		public String Parameter
		{
			get
			{
				String re = null;

				switch (Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
					case UriKind.Turn:
					case UriKind.Turn_Secure:
					case UriKind.Stun:
					case UriKind.Stun_Secure:
						var matchU = ATValidation.RegexMatchUriValue.Match(Value).Groups["Params"];
						if (matchU != null && matchU.Success)
						{
							re = matchU.Value;
							if (re.Length > 0 && !re.StartsWith(";"))
								re = ";" + re;
						}
						break;

					case UriKind.Tel:
					case UriKind.Tel_E164:
                    case UriKind.Tel_Hash:
                    case UriKind.Tel_Internal:
                        var matchT = RegexTel.Match(this.Uri).Groups["Params"];
						if (matchT != null && matchT.Success)
						{
							re = matchT.Value;
							if (re.Length > 0 && !re.StartsWith(";"))
								re = ";" + re;
						}
						break;
				}

				return re == null ? String.Empty : re;
			}
		}
		/// <summary>
		/// Return only given parameter value as NULL-save string by property 'Parameter' reference of URI when exist
		/// </summary>
		public String GetParameter(String a_name)
		{ return GetParameter(a_name, null); }

		/// <summary>
		/// Return parameter value as NULL-save string by property 'Parameter' reference of URI when exist
		/// </summary>
		public String GetParameter(String a_name, String a_default)
		{ return GetSplitValue(this.Parameter, a_name, a_default, ";"); }

		/// <summary>
		/// NULL-save property 'Query' reference for URI
		/// </summary>
		public String Query
		{
			get
			{
				String re = null;

				switch (Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
					case UriKind.Turn:
					case UriKind.Turn_Secure:
					case UriKind.Stun:
					case UriKind.Stun_Secure:
                        return String.Empty;
					case UriKind.VDir:
						return Value;
				}

				return re == null ? String.Empty : re;
			}
		}

		/// <summary>
		/// Return query value as NULL-save string by property 'Query' reference of URI when exist
		/// </summary>
		public String GetQuery(String a_name)
		{ return GetQuery(a_name, null); }

		/// <summary>
		/// Return query value as NULL-save string by property 'Query' reference of URI when exist
		/// </summary>
		public String GetQuery(String a_name, String a_default)
		{ return Kind == UriKind.VDir ? GetSplitValue(this.Query, a_name, a_default, ",&?") : GetSplitValue(this.Query, a_name, a_default, ";&"); }

		/// <summary>
		/// NULL-save property 'Number' reference for based on URI Kind type definition, not attached to Uri.Kind here
		/// </summary>
		public String Number
		{
			get
			{
				switch (Kind)
				{
					case UriKind.Tel:
					case UriKind.Tel_E164:
						return UserInfo;

					case UriKind.Tel_Hash:
						// Tel_Hash stores its number without the "+"; it is put back here for
						// display.
						return "+" + this.Value;// customized pluss for number 

					case UriKind.Tel_Internal:
						return "i" + this.Value;// customized i for number 
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// NULL-save property 'UserInfo' reference for URI, property 'Number' for Tel URI
		/// </summary>
		public String UserInfo
		{
			get
			{
				String re = null;

				switch (Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
					case UriKind.Turn:
					case UriKind.Turn_Secure:
					case UriKind.Stun:
					case UriKind.Stun_Secure:
						var groupsU = ATValidation.RegexMatchUriValue.Match(Value).Groups;

						var group1 = groupsU["User1"];
						var group2 = groupsU["User2"];

						if (group1 != null && group1.Success)
							re = group1.Value;
						if (group2 != null && group2.Success)
						{
							if (re == null)
								re = group2.Value;
							else
							{
								if (re.Length > 0)
									re += ":";
								re += group2.Value;
							}
						}
						break;

					case UriKind.Tel:
					case UriKind.Tel_E164:
                    case UriKind.Tel_Hash:
                    case UriKind.Tel_Internal:
                        var match = RegexTel.Match(this.Uri).Groups["Number"];
						if (match != null && match.Success)
							re = match.Value;
						break;

					case UriKind.Mailto:
					case UriKind.XMPP:
						var uri = new Uri(UriSchemeMailto + ATUri.SchemeDelimiter+Value);
						re = uri.UserInfo;
						break;
				}

				return re != null ? re : String.Empty;
			}
		}

		/// <summary>
		/// Check UserInfo on schema-specific Username value resource identification
		/// </summary>
		public string UserName
		{
			get
			{
				String u = UserInfo;

				switch (this.Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
					case UriKind.Turn:
					case UriKind.Turn_Secure:
					case UriKind.Stun:
					case UriKind.Stun_Secure:
						// depend on optional scheme specific password separation before first colon, optional configuration only
						var i = u.IndexOf(':');
						if (i > 0)
							u = System.Uri.UnescapeDataString(u.Substring(0, i));
						break;
				}

				return u == null ? String.Empty : u;
			}
		}

		/// <summary>
		/// Check UserInfo on schema-specific Password value resource identification
		/// </summary>
		public string UserPwd
		{
			get
			{
				String u = UserInfo;

				switch (this.Kind)
				{
					case UriKind.Sip:
					case UriKind.Sip_Secure:
					case UriKind.Turn:
					case UriKind.Turn_Secure:
					case UriKind.Stun:
					case UriKind.Stun_Secure:
						// depend on optional scheme specific password separation before first colon, optional configuration only
						var i = u.IndexOf(':');
						if (i > 0)
							u = System.Uri.UnescapeDataString(u.Remove(0, i + 1));
						break;
				}

				return u == null ? String.Empty : u;
			}
		}

		/// <summary>
		/// NULL-save property 'Path' reference for URI
		/// </summary>
		public String Path
		{
			get
			{
				switch (Kind)
				{
					case UriKind.XMPP:
						// A '/' at index 0 is not treated as a path.
						int i = this.Value.IndexOf('/');
						if (i > 0)
							return this.Value.Substring(i);
						break;
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Check as NULL-save boolean flag for URI 'Path' property reference
		/// </summary>
		public Boolean HasPath
		{
			get
			{
				switch (Kind)
				{
					case UriKind.XMPP:
						return this.Value.IndexOf('/') > 0;
				}

				return false;
			}
		}

		/// <summary>
		/// Searches the data for the provided key and extracts its value as a string.
		/// </summary>
		private static string GetSplitValue(string a_data, string a_name, string a_default, string a_seperators)
		{
			if (string.IsNullOrEmpty(a_data))
				return a_default;

			if (String.IsNullOrEmpty(a_name))
				return a_default;

			// Parameter names go into the pattern unescaped. The data is wrapped in the first
			// separator on both sides so that the first and last entries match, e.g. ";a=1;b=2"
			// becomes ";;a=1;b=2;". Values are URI-unescaped.
			Regex regex = new Regex(string.Format("[{0}]{1}=(?<Value>[^{0}]*)", a_seperators, a_name));
			Match match = regex.Match(string.Format("{0}{1}{0}", a_seperators[0], a_data));

			if (match != null && match.Success)
				return System.Uri.UnescapeDataString(match.Groups["Value"].Value);

			return a_default;
		}

		private static string SortSplitValues(string a_data, string a_seperators)
		{
			if (string.IsNullOrEmpty(a_data))
				return string.Empty;

			// Empty segments are dropped and the rest sorted ordinally by List.Sort's default
			// comparer, then rejoined with a leading first separator: "b=2;a=1" becomes
			// ";a=1;b=2".
			List<string> l = a_data.Split(a_seperators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
			l.Sort();

			if (l.Count > 0)
				return string.Concat(a_seperators[0].ToString(), string.Join(a_seperators[0].ToString(), l));

			return string.Empty;
		}

        public static Boolean IsValidTelephoneNumber(String a_number)
        {
            if (string.IsNullOrWhiteSpace(a_number))
                return false;

            return RegexTelNumber.IsMatch(a_number);
        }

        public static String TrimTelephoneNumber(String a_number)
        {
            if (!IsValidTelephoneNumber(a_number))
                return String.Empty;

            // Strips every character the pattern does not allow. The later steps then remove every
            // inner "i" and "+", and restore them only as a prefix when the number started with
            // them.
            a_number = RegexTrimTelNumber.Replace(a_number, "");

            Boolean ii = a_number.StartsWith("i", StringComparison.InvariantCultureIgnoreCase) ;
            int i;
            while ((i = a_number.IndexOf("i", StringComparison.InvariantCultureIgnoreCase)) >= 0)
            {                
                a_number = a_number.Remove(i, 1);
            }

            Boolean pp = a_number.StartsWith("+", StringComparison.InvariantCultureIgnoreCase);
            a_number = a_number.Replace("+", "");

            // Leading ')' and trailing '(' are trimmed as leftovers of unbalanced grouping; the
            // balanced brackets inside are kept.
            a_number = a_number.TrimStart(new char[] { ' ', '-', '.', ')', '/', '\u00A0' });
            a_number = a_number.TrimEnd(new char[] { ' ', '-', '.', '(', '/', '\u00A0' });

            if(ii & pp)
                return "i+" + a_number;

            if(ii)
                return "i" + a_number;

            if (pp)
                return "+" + a_number;

            return a_number;
        }

        public static IReadOnlyList<String> FindTelephoneNumbers(String a_text)
        {
            if (String.IsNullOrWhiteSpace(a_text))
                return null;

            Lazy<List<String>> re = new Lazy<List<String>>();
            for (var m = RegexTelNumberMatch.Match(a_text); m != null && m.Success; m = m.NextMatch())
            {
                var t = m.Value.TrimStart(new char[] { ' ', '.', ')', '(', '-', '/' }).TrimEnd(new char[] { ' ', '.', ')', '(', '-', '/' });
                var i = t.IndexOf(')');
                // A number whose opening bracket was trimmed off gets it put back at the front,
                // e.g. "030) 1234" becomes "(030) 1234".
                if (i > 0 && t.IndexOf('(') < 0)
                    t = "(" + t;
                if (t.Length > 0)
                    re.Value.Add(t);
            }
            return re.IsValueCreated ? re.Value : null;
        }

        /// <summary>
        /// Try to evaluate UriScheme concerning 'Kind' of ATUri and on success recreate a_uri on a_value as cleaned string
        /// </summary>
        private static UriKind DoParseScheme(String a_uri, out String a_value)
        {
            a_value = null;
            if (String.IsNullOrWhiteSpace(a_uri))
                return UriKind.Unknown;

            // Only the scheme test is case-insensitive; the value handed back keeps the caller's
            // casing because it is cut from the unlowered string.
            var l = a_uri.ToLowerInvariant();
            foreach (UriKind i in Enum.GetValues(typeof(UriKind)))
            {
                switch (i)
                {
                    case UriKind.Unknown:
                    case UriKind.Tel_E164:
                    case UriKind.Tel_Hash:
                    case UriKind.Tel_Internal:
                        continue;    // by CONTINUE
                }

                var d = ToScheme(i, true);
                if (l.StartsWith(d))
                {
                    a_value = a_uri.Remove(0, d.Length);
                    return i; // by RETURN
                }
            }

            return UriKind.Unknown;
        }

        /// <summary>
        /// Real implementation of Parse a_uri (to value) and tuning with known scheme kind or properly defined object container reference and provide 'normalization' (default scheme = <see cref="UriKind.Unknown"/> )
        /// </summary>
        /// <param name="a_uri">Remains untouched</param>
        /// <param name="a_obj">Modified on success and given reference container (scheme = <see cref="UriKind.Unknown"/> )</param>
        /// <param name="a_throw"></param>
        /// <param name="a_kind">Nullable chooser on eval behavior, may NULL then first test with ':' keyword.</param>
        /// <returns>True on success requested kind result</returns>
        private static Tuple<bool, ATUri> DoParse(String a_uri, ATUri a_obj, bool a_throw, UriKind? a_kind = null)
		{
            // reset instance imidiatly (custom 'object' or index this-based instance)
            if (a_obj != null)
                a_obj.Clear();

            // return instance with 'Empty' (a_obj) or new 'Empty' and valid status
            if (string.IsNullOrWhiteSpace(a_uri))
            {
                // Blank input counts as success: a new ATUri or Empty comes back, or the given
                // container after Clear. Parse("") never throws, and TryParse("") returns true.
                return a_obj != null ? Tuple.Create(true, a_obj) : Tuple.Create(true, ATUri.Empty);
            }


			// collect original string when external container reference
			if (a_obj != null)
                a_obj.OriginalString = a_uri;

            // custom lazy 'a_obj' fallback and preparation
            Lazy<ATUri> ure = new Lazy<ATUri>(() =>
            {
                if (a_obj != null)
                    return a_obj;

                a_obj = new ATUri();
                a_obj.OriginalString = a_uri;
                return a_obj;
            }
            );


            // eval trimmed uri with scheme
            String uri = a_uri.Trim();
            String val;

			// test Kind on provided uri
			var kind = ATUri.DoParseScheme(uri, out val);

            // With a requested kind, a string without a known scheme is parsed as a bare value of
            // that kind (e.g. "+49 30 1234" as Tel). A string whose scheme differs from the
            // requested kind is turned into Unknown, so it ends in the failing default branch.
            if (a_kind.HasValue)
            {
                // accept any custom kind tried when Unknown
                if (kind == UriKind.Unknown)
                {
                    kind = a_kind.Value;
                    val = uri;
                }
                // only accept uri kind equal to custom
                else if (kind != a_kind.Value)
                {
                    kind = ATUri.UriKind.Unknown;
                }
            }


            switch (kind)
			{
                case UriKind.UserGuid:
                    Guid guid;
                    if (Guid.TryParse(val, out guid))
                        ure.Value.Value = guid.ToString();
                    else if (String.IsNullOrEmpty(val))
                        ure.Value.Value = Guid.Empty.ToString();
                    else
                    {
                        if (a_throw)
                            throw new ArgumentOutOfRangeException(nameof(a_uri), val,"Invalid value for ATUri(UserGuid)");
                        return Tuple.Create(false, ure.Value);
                    }

					break;

				case UriKind.Mailto:// scheme:address@sip_domain
                    if (!ATValidation.IsValidEmail(val))
                    {
                        if (a_throw)
                            throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(Mailto)");
                        return Tuple.Create(false, ure.Value);
                    }
                    else
                        ure.Value.Value = val.ToLowerInvariant();
                    break;

				case UriKind.XMPP: // scheme:address@sip_domain
					{
						String p = String.Empty; // path
						int i = val.IndexOf('@');
						// A path is searched for only after an '@' that is not the last character,
						// so in "host/res" without a user the '/' stays in the validated value.
						if (i > -1 && i < val.Length - 1)
						{
                            // remove path from address for validation
							i = val.IndexOf('/', i + 1); // path is optional

                            if (i > -1)
                            {
                                p = val.Substring(i);

                                // remove different XMPP forms by early test on identical path!
                                if (p.StartsWith("//") || p.IndexOfAny(new char[] { '?', '#' }) != -1)
                                {
                                    if (a_throw)
                                        throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(XMPP)");
                                    return Tuple.Create(false, ure.Value);
                                }

                                val = val.Substring(0, i);
                            }
						}

						if (!ATValidation.IsValidUri(val, true))
						{
							if (a_throw)
								throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(XMPP)");
							return Tuple.Create(false, ure.Value);
						}
						else
						{
							ure.Value.Value = val.ToLowerInvariant() + p; // path is optional
						}
						break;
					}

				case UriKind.VDir:// scheme:?adapter=webdav&vdir={guid}&remoteuser={guid}&login={guid}&password={guid}
                    if (val.IndexOf("adapter=") < 0 || val.IndexOf("vdir=") < 0)
                    {
                        if (a_throw)
                            throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(VDir)");
                        return Tuple.Create(false, ure.Value);
                    }
                    else
                    {
                        ure.Value.Value = val;
                    }
                    break;

                case UriKind.Tel:
				case UriKind.Tel_E164:
                case UriKind.Tel_Hash:
				case UriKind.Tel_Internal:
                    if (val.Length > 0)
                    {
                        // Tel is reset to plain Tel here and then raised again from the number
                        // prefix ("+" gives Tel_E164, "i" gives Tel_Internal) and from the
                        // phone-context parameter. The parameter check comes later, so it
                        // overrides the prefix.
                        kind = UriKind.Tel;

                        Match match;
                        try
                        {
                            match = RegexTel.Match(ATUri.ToScheme(kind, true) + val.ToLowerInvariant());
                            // ure.Value must be read before any a_obj.Value access, because that
                            // read creates a_obj when the caller passed null. Moving this line
                            // below the group handling would dereference null.
                            ure.Value.Value = "";

                            // get number field we should use it for analyze 
                            var g = match.Groups["Number"];
                            if (g != null && g.Success)
                            {
                                if (g.Value.StartsWith("+"))
                                {
                                    kind = UriKind.Tel_E164;
                                    a_obj.Value += g.Value;
                                }
                                else if (g.Value.StartsWith("I", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    kind = UriKind.Tel_Internal;
                                    a_obj.Value += g.Value.Substring(1);
                                }
                                else
                                    a_obj.Value += g.Value;
                            }

                            // get complete params (we should consider conistence on scheme) field we should use it for analyze
                            g = match.Groups["Params"];
                            if (g != null && g.Success)
                            {
                                // For the hash and internal contexts the parameter string is left
                                // out of Value; Uri adds it back. Any other parameters are sorted
                                // so that "tel:1;b=2;a=1" and "tel:1;a=1;b=2" normalize to the
                                // same Value and compare equal.
                                if( (";" + g.Value).IndexOf(";phone-context=hash.context.example") >= 0 )
                                {
                                    kind = UriKind.Tel_Hash;
                                }
                                else if ((";" + g.Value).IndexOf(";phone-context=internal.context.example") >= 0)
                                {
                                    kind = UriKind.Tel_Internal;
                                }
                                else
                                    a_obj.Value += SortSplitValues(g.Value, ";");
                            }

                            // Tel_Hash may keep an empty Value. Any other Tel kind with non-blank
                            // input that produced no number fails the parse.
                            if (kind != UriKind.Tel_Hash && String.IsNullOrWhiteSpace(a_obj.Value) && !String.IsNullOrWhiteSpace(val))
                            {
                                if (a_throw)
                                    throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(Tel)");
                                return Tuple.Create(false, ure.Value);
                            }
                        }
                        catch
                        {
                            if (a_throw)
                                throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(Tel)");
                            return Tuple.Create(false, ure.Value);
                        }
                    }
                    break;

				case UriKind.Sip:
				case UriKind.Sip_Secure:
				case UriKind.Turn:
				case UriKind.Turn_Secure:
				case UriKind.Stun:
				case UriKind.Stun_Secure:
                if (val.Length > 0)
                {
                    try
                    {
                        var match = ATValidation.RegexMatchUriValue.Match(val);
                        ure.Value.Value = "";

                        if (!match.Success)
                        {
                            if (a_throw)
                                throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(Sip/Sips/Turn/Turns/Stun/Stuns)");
                            return Tuple.Create(false, ure.Value);
                        }

                        var g = match.Groups["User1"];
                        if (g != null && g.Success)
                            a_obj.Value += g.Value.ToLowerInvariant();

                        g = match.Groups["User2"];
                        if (g != null && g.Success)
                        {
                            // A second user part is appended after a colon with its case kept.
                            // Only the first part, or a lone second part, is lowered; UserName and
                            // UserPwd split on this colon.
                            if (a_obj.Value.Length > 0)
                                a_obj.Value += ":" + g.Value;
                            else
                                a_obj.Value += g.Value.ToLowerInvariant();
                        }

                        g = match.Groups["Host"];
                        if (g != null && g.Success)
                        {
                            if (!string.IsNullOrEmpty(a_obj.Value))
                                a_obj.Value += "@";

                            a_obj.Value += g.Value.ToLowerInvariant();
                        }

                        g = match.Groups["Port"];
                        if (g != null && g.Success)
                        {
                            int i;
                            if (int.TryParse(g.Value, out i))
                            {
                                // Default ports are dropped for Sip (5060) and Sips (5061) only,
                                // so "sip:a@h:5060" normalizes to "sip:a@h". Turn and Stun always
                                // keep an explicit port.
                                if ((kind == UriKind.Sip && i != 5060) || (kind == UriKind.Sip_Secure && i != 5061) || kind == UriKind.Turn || kind == UriKind.Turn_Secure || kind == UriKind.Stun || kind == UriKind.Stun_Secure)
                                    a_obj.Value += ":" + i.ToString();
                            }
                            else
                                a_obj.Value += ":" + g.Value.ToLowerInvariant();
                        }

                        g = match.Groups["Params"];
                        if (g != null && g.Success)
                        {
                            // Parameters are sorted so that differing orders give equal Value, Uri
                            // and hash code.
                            a_obj.Value += SortSplitValues(g.Value, ";");
                        }
                    }
                    catch
                    {
                        if (a_throw)
                            throw new ArgumentOutOfRangeException(nameof(a_uri), val, "Invalid value for ATUri(Sip/Sips/Turn/Turns)");
                        return Tuple.Create(false, ure.Value);
                    }
                }
                break;

				// Unknown schemes fail and return the shared Empty, not the caller's container.
				// When a_obj was given it still holds OriginalString with Kind Unknown.
				default:
					if (a_throw)
						throw new ArgumentOutOfRangeException(nameof(a_uri), a_uri, "Invalid value for ATUri");
					return Tuple.Create(false, ATUri.Empty);
			}

            // Kind is set only at the end, so a failed parse leaves the container with Kind
            // Unknown, which IsValid reports as false.
            ure.Value.Kind = kind;
            return Tuple.Create(true, ure.Value); // by RETURN
		}
		#endregion

		#region Misc Methods

		/// <summary>
		/// NULL save Comparison (Compare to <code>Object</code>)
		/// </summary>
		public int CompareTo(object obj)
		{
			// `this == obj` resolves to reference equality on object, which avoids recursing
			// through the overloaded operator. Non-ATUri arguments throw, and Equals turns that
			// into false.
			if (this == obj) return 0;
			if (obj == null) return -1;

			if (!(obj is ATUri)) throw new InvalidCastException();
			return String.Compare(this.Uri, ((ATUri)obj).Uri, true, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// NULL save Comparison (Static compare to <code>Object</code>)
		/// </summary>
		public static int Compare(ATUri x, ATUri y)
		{
			if (x == y) return 0;
			if (x == null) return -1;
			if (y == null) return 1;

			// comparison      
			return String.Compare(x.Uri, y.Uri, true, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reference duplicate for current object instance
		/// </summary>
		public ATUri Clone()
		{ return (ATUri)((ICloneable)this).Clone(); }

		/// <summary>
		/// Reference duplicate for single current object instance, current implementation identic to standard 'MemberwiseClone()'
		/// </summary>
		object ICloneable.Clone()
		{ return MemberwiseClone(); }

		public System.Runtime.Serialization.ExtensionDataObject ExtensionData
		{ get; set; }

		/// <summary>
		/// Current object comparison (respect CompareTo(Object) - fast comparison)
		/// </summary>
		public override bool Equals(object obj)
		{
			try
			{ return CompareTo(obj) == 0; }
			catch
			{ }

			return false;
		}

		/// <summary>
		/// String comparison of formated ATUri NULL-save, calculated by corresponding scheme.
		/// </summary>
		public bool Equals(String a_uri)
		{
			if (String.IsNullOrEmpty(a_uri))
				return IsEmpty;

			return String.Equals(this.Uri, a_uri, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Provide hashcode for formated ATUri NULL-save, calculated by corresponding scheme.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash is case-sensitive while Equals ignores case. Two URIs differing only in the
			// case of a kept part (e.g. a password) are equal but can hash differently.
			return Uri.GetHashCode();
		}

		/// <summary>
		/// Provide formated ATUri NULL-save, calculated by corresponding scheme ('UriKind.Empty' string return value without scheme delimiter) 
		/// </summary>
		public override string ToString()
		{
            // Unknown kinds have an empty Uri, so the unparsed original string is shown instead.
            String re = Uri;
            if (String.IsNullOrEmpty(re))
                re = OriginalString;

            return re ?? String.Empty;
		}

		#endregion

		#region Types

		/// <summary>
		/// Kind of URI scheme
		/// </summary>
		[DataContract]
		public enum UriKind : int
		{
			[EnumMember]
			Unknown = 0,
			[EnumMember]
			UserGuid = 1,
			[EnumMember]
			Mailto = 2,
			[EnumMember]
			Tel = 3,
			[EnumMember]
			Tel_E164 = 4,
			[EnumMember]
			Tel_Hash = 5,
			[EnumMember]
			XMPP = 6,
			[EnumMember]
			Sip = 7,
			[EnumMember]
			Sip_Secure = 8,
			[EnumMember]
			VDir = 9,
			[EnumMember]
			Tel_Internal = 10,
			[EnumMember]
			Turn = 11,
			[EnumMember]
			Turn_Secure = 12,
			[EnumMember]
			Stun = 13,
			[EnumMember]
			Stun_Secure = 14,
		}

		#endregion
	}
	#endregion
}
