/*
 * Holds a serializable summary of an X.509 certificate's string fields and checks host names
 * against its DNS alternative names and subject common name. The second constructor reads DNS
 * names from the alternative-name extension by parsing its formatted text. To do so it uses an
 * extension id, a type label and a delimiter learned by formatting a probe extension, and caches
 * them in static fields. Setters trim strings and turn null into empty, and the short issuer and
 * subject forms come from the first part of the distinguished name. CheckFQDNValidation tries each
 * alternative name, then the subject CN, through one wildcard-aware matcher.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Globalization;

namespace CALBEREL.Atlas
{
    [DataContract]
    public class ATCertificate : IExtensibleDataObject
    {
        private string expirationDate;
        private string friendlyName;
        private string issuer;
        private string subject;
        private string thumbprint;
        /// <summary>
        /// The property setter replaces null with a new list, so this field stays non-null through
        /// it.
        /// </summary>
        private List<string> alternativeNamen = new List<string>();

        public ATCertificate(string expirationDate, string friendlyName, string issuer, string subject, string thumbprint, List<string> alternativeNames)
        {
            ExpirationDate = expirationDate;
            FriendlyName = friendlyName;
            Issuer = issuer;
            Subject = subject;
            Thumbprint = thumbprint;
            // A null list becomes an empty one; a non-null list is kept by reference, not copied.
            AlternativeNamen = alternativeNames;
        }

        public ATCertificate(string expirationDate, string friendlyName, string issuer, string subject, string thumbprint, X509ExtensionCollection extensions)
        {
            ExpirationDate = expirationDate;
            FriendlyName = friendlyName;
            Issuer = issuer;
            Subject = subject;
            Thumbprint = thumbprint;
            AlternativeNamen = new List<string>();

            (string alternateNameOid, string alternateNameTypeDnsName, char alternateNameValueDelimiter) = GetAlternateDnsNameConstants();
            if (alternateNameOid == null)
            {
                return;
            }

            // The collection indexer yields null when the certificate has no such extension.
            var alternateNameExtension = extensions[alternateNameOid];
            if (alternateNameExtension == null)
            {
                return;
            }

            // Multi-line formatting puts one name per line, each expected as type label, delimiter
            // and value.
            var nameValuePairs = alternateNameExtension.Format(true).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var nameValueString in nameValuePairs)
            {
                var nameValue = nameValueString.Split(new[] { alternateNameValueDelimiter });
                // Example: "DNS Name=host.test" splits into two parts, the label without spaces
                // equals the probed label, and "host.test" is added; lines of other types, or
                // whose value contains the delimiter, are skipped.
                if (nameValue.Length == 2 && nameValue[0].Replace(" ", String.Empty) == alternateNameTypeDnsName)
                {
                    AlternativeNamen.Add(nameValue[1]);
                }
            }
        }

        [DataMember]
        public string ExpirationDate
        {
            get
            {
                return expirationDate;
            }
            // Same rule in every string setter here: null becomes empty and anything else is
            // trimmed.
            private set
            {
                if (value == null)
                {
                    expirationDate = String.Empty;
                }
                else
                {
                    expirationDate = value.Trim();
                }
            }
        }

        [DataMember]
        public string FriendlyName
        {
            get
            {
                return friendlyName;
            }
            private set
            {
                if (value == null)
                {
                    friendlyName = String.Empty;
                }
                else
                {
                    friendlyName = value.Trim();
                }
            }
        }

        [DataMember]
        public string Issuer
        {
            get
            {
                return issuer;
            }
            private set
            {
                if (value == null)
                {
                    issuer = String.Empty;
                }
                else
                {
                    issuer = value.Trim();
                }
            }
        }

        [DataMember]
        public string IssuerShort
        {
            get
            {
                return GetFirstDnPart(Issuer);
            }
            // Empty setter, so the data contract has a writable member; any deserialized value is
            // dropped and the getter recomputes it from Issuer.
            private set
            {
            }
        }

        [DataMember]
        public string Subject
        {
            get
            {
                return subject;
            }
            private set
            {
                if (value == null)
                {
                    subject = String.Empty;
                }
                else
                {
                    subject = value.Trim();
                }
            }
        }

        [DataMember]
        public string SubjectShort
        {
            get
            {
                return GetFirstDnPart(Subject);
            }
            // Incoming values are discarded; SubjectShort is always derived from Subject.
            private set
            {
            }
        }

        [DataMember]
        public string Thumbprint
        {
            get
            {
                return thumbprint;
            }
            private set
            {
                if (value == null)
                {
                    thumbprint = String.Empty;
                }
                else
                {
                    thumbprint = value.Trim();
                }
            }
        }

        [DataMember]
        public List<string> AlternativeNamen
        {
            get
            {
                return alternativeNamen;
            }
            private set
            {
                alternativeNamen = value ?? new List<string>();
            }
        }


        /// <summary>
        /// Splits a distinguished name on commas not preceded by a backslash; escaped commas stay
        /// inside the part, backslash included.
        /// </summary>
        private List<string> GetDnParts(string dn)
        {
            List<string> retListe = new List<string>();
            if (dn != null && !dn.Trim().Equals(String.Empty))
            {
                int letztePos = 0;
                // Starts at 1 so that dn[pos - 1] exists; a comma at index 0 never splits.
                for (int pos = 1; pos < dn.Length; pos++)
                {
                    if (!dn[pos - 1].Equals('\\'))
                    {
                        if (dn[pos].Equals(','))
                        {
                            retListe.Add(dn.Substring(letztePos, pos - letztePos).Trim());
                            // The next part starts right after the comma, and the extra increment
                            // means the character after a comma is never tested as a separator.
                            // Example: "CN=a, O=b" yields "CN=a", then "O=b".
                            letztePos = ++pos;
                        }
                    }
                }
                // A trailing part is kept only when at least two characters remain, so a trailing
                // comma adds no empty part and a one-character last part is dropped.
                if (letztePos < dn.Length - 1)
                {
                    retListe.Add(dn.Substring(letztePos).Trim());
                }
            }

            return retListe;
        }

        //zusätzlich subjektsalternativnamen
        public bool CheckFQDNValidation(string a_FQDN, bool a_allowWildcards = true)
        {
            // Any matching alternative name wins; the subject CN is only tried when none matches.
            foreach (var san in AlternativeNamen)
            {
                if (Match(a_FQDN, san, a_allowWildcards))
                    return true;
            }
            return CheckFQDNundSubjectMatching(a_FQDN, a_allowWildcards);
        }

        public bool CheckFQDNundSubjectMatching(string a_FQDN, bool a_allowWildcards = true)
        {
            return checkDomainName(a_FQDN, a_allowWildcards);
        }

        private bool Match(string hostname, string pattern, bool a_allowWildcards = true)
        {
            // Without '*', the pattern must equal the host name, ignoring case under the invariant
            // culture.
            int idx = pattern.IndexOf('*');
            if (idx == -1)
                return String.Compare(hostname, pattern, true, CultureInfo.InvariantCulture) == 0;

            if (!a_allowWildcards)
                return false;

            if (idx != pattern.Length - 1 && pattern[idx + 1] != '.')
                return false; /* Invalid pattern: wildcard is not the last character in the DNS name, and the divider is not . */

            int idx2 = pattern.IndexOf('*', idx + 1);
            if (idx2 != -1) /* Invalid pattern: We have more than 1 wildcard. */
                return false;

            string right;
            right = pattern.Substring(idx + 1);

            // hostlen is how many host characters are left for the wildcard and any prefix; it
            // must be positive.
            int hostlen = hostname.Length - right.Length;
            if (hostlen <= 0)
                return false;

            if (String.Compare(hostname, hostlen, right, 0, right.Length, true, CultureInfo.InvariantCulture) != 0)
                return false;

            // Match found. But if we have a wildcard in the left, we validate no dots after that - as we allow to match on exactly one TLD.
            if (idx == 0)
            {
                // Leading wildcard: the label it covers may not contain a dot. Example:
                // "*.corp.test" with "web.corp.test" gives hostlen 3 and first dot 3, a match;
                // "a.web.corp.test" gives hostlen 5 and first dot 1, no match.
                int firstDot = hostname.IndexOf('.');
                return firstDot == -1 || firstDot >= hostname.Length - right.Length;
            }

            // In other case, validate that the left parts match as well

            string left;
            left = pattern.Substring(0, idx);

            // The prefix must fit, and the host characters between prefix and suffix may not
            // contain a dot. Example: "web*.corp.test" matches "web01.corp.test" and also
            // "web.corp.test", where the wildcard covers nothing.
            if (left.Length > hostlen || hostname.IndexOf('.', left.Length, hostlen - left.Length) != -1)
                return false;

            return String.Compare(hostname, 0, left, 0, left.Length, true, CultureInfo.InvariantCulture) == 0;
        }


        private bool checkDomainName(string target, bool a_allowWildcards = true)
        {
            string CN = string.Empty;
            // Captures the text after "CN=" up to the next comma; spaces are allowed around '='.
            Regex CnRegex = new Regex("CN\\s*=\\s*([^,]*)");
            MatchCollection Results = CnRegex.Matches(Subject);
            // Zero or several CN matches leave CN empty, so no non-empty target can match.
            if (Results.Count == 1 && Results[0].Success)
            {
                CN = Results[0].Groups[1].Value.ToString();
            }

            return Match(target, CN, a_allowWildcards);
        }

        /// <summary>
        /// Returns the value of the first DN part, e.g. "CN=Server, O=Org" gives "Server". If there
        /// are no parts it returns the input, and if '=' is missing or first it returns the part
        /// unchanged.
        /// </summary>
        private string GetFirstDnPart(string dn)
        {
            string part = GetDnParts(dn).FirstOrDefault();
            if (part == null)
            {
                return dn;
            }
            else
            {
                int equalPos = 0;
                if ((equalPos = part.IndexOf('=')) > 0)
                {
                    return part.Substring(equalPos + 1);
                }

                return part;
            }
        }

        private static readonly object s_alternateNameLock = new object();
        private static string s_alternateNameOid = null;
        private static string s_alternateNameTypeDnsName = null;
        private static char s_alternateNameValueDelimiter = '\0';

        /// <summary>
        /// Formats a probe extension with one DNS name to learn the extension id, DNS type label
        /// and delimiter from the platform's own output; the lock makes callers share one result.
        /// </summary>
        private static (string alternateNameOid, string alternateNameTypeDnsName, char alternateNameValueDelimiter) GetAlternateDnsNameConstants()
        {
            lock (s_alternateNameLock)
            {
                if (s_alternateNameOid == null)
                {
                    string alternateNameOid = null;
                    string alternateNameTypeDnsName = null;
                    char alternateNameValueDelimiter = '\0';

                    // find out the oid for subject alternate names
                    var san = new SubjectAlternativeNameBuilder();
                    var dummyName = "dummy.de";
                    san.AddDnsName(dummyName);
                    var extension = san.Build(false);
                    alternateNameOid = extension.Oid.Value;
                    // Spaces are removed, so "DNS Name=dummy.de" would become "DNSName=dummy.de",
                    // and parsed labels are compared the same way.
                    var extensionString = extension.Format(false).Replace(" ", String.Empty);

                    // find out the type for dns names and the value delimiter
                    // sample: "DNSName=dummy.de"
                    int pos = extensionString.IndexOf(dummyName, StringComparison.InvariantCultureIgnoreCase);
                    // A label and one delimiter must come before the name; on failure nothing is
                    // cached, so the next call probes again.
                    if (pos <= 1)
                    {
                        return (null, null, '\0');
                    }
                    // The single character before the name is the delimiter, and everything before
                    // it is the type label.
                    alternateNameValueDelimiter = extensionString[pos - 1];
                    alternateNameTypeDnsName = extensionString.Substring(0, pos - 1);

                    // s_alternateNameOid also serves as the marker checked above, and all three
                    // statics are filled together under the lock.
                    s_alternateNameOid = alternateNameOid;
                    s_alternateNameTypeDnsName = alternateNameTypeDnsName;
                    s_alternateNameValueDelimiter = alternateNameValueDelimiter;
                }

                return (s_alternateNameOid, s_alternateNameTypeDnsName, s_alternateNameValueDelimiter);
            }
        }

        /// <summary>
        /// Keeps unknown members across a DataContract round trip; CreateDeepCopy does not carry it
        /// over.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        public ATCertificate CreateDeepCopy()
        {
            // String.Clone returns the same instance, so the copy shares the strings but gets its
            // own list.
            return new ATCertificate(ExpirationDate, FriendlyName, Issuer, Subject, Thumbprint, AlternativeNamen.Select(item => (string)item.Clone()).ToList());
        }
    }
}
