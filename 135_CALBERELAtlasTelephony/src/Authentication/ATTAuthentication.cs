/*
 * Models a telephony account login entry with its password, status, failure count, status
 * timestamp and assigned lines, and supplies static helpers that add, update, delete and serialize
 * arrays of such entries. The AddOrUpdate overloads look up an entry by Account and either append
 * a new one or merge the changes into the existing instance through Update, which also advances
 * LastStatusChange when content changed. The helpers return a new list only when something changed
 * and null otherwise, so callers check the flag before they use the list. Persistence goes through
 * the nested ATTAuthenticationDB type, which carries the account, provider info, status,
 * timestamp, failure count and an encrypted password, and is written as DataContract XML in a
 * UTF-8 string.
 */
#region Using Directives

using CALBEREL.Atlas;
using CALBEREL.Atlas.Cryptography;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Authentication;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.IO;
using System.ServiceModel;
using System.Xml;
using System.Text;

#endregion // Using Directives

namespace CALBEREL.Atlas.Telephony.Authentication
    {
    /// <summary>
    /// Authentication entry of a telephony account with its status and assigned lines.
    /// </summary>
    [DataContract]
    public class ATTAuthentication : ATPropertyChangedBase, IExtensibleDataObject, IATExtensibleObject<ATTAuthentication>
        {
        #region static data members

        /// <summary>
        /// Property descriptors handed to Set in Update. Each one is created from a lambda that
        /// selects the matching property.
        /// </summary>
        public static readonly ATPropertyInfo PasswordProperty = ATPropertyInfo.Create<ATTAuthentication>(c => c.Password, true, false);
        public static readonly ATPropertyInfo StatusProperty = ATPropertyInfo.Create<ATTAuthentication>(c => c.Status, true, false);
        public static readonly ATPropertyInfo LastStatusChangeProperty = ATPropertyInfo.Create<ATTAuthentication>(c => c.LastStatusChange, true, false);
        public static readonly ATPropertyInfo AuthenticationsFailedCountProperty = ATPropertyInfo.Create<ATTAuthentication>(c => c.AuthenticationsFailedCount, true, false);
        public static readonly ATPropertyInfo LinesProperty = ATPropertyInfo.Create<ATTAuthentication>(c => c.Lines, true, false);

        /// <summary>
        /// One shared zero-length array, used both when null is assigned to Lines and as the
        /// default passed to AutoGet.
        /// </summary>
        private static readonly ATGuid[] m_emptyLines = new ATGuid[0];

        #endregion // static data members

        #region data members

        /// <summary />
        [DataMember(Name = "AccountDisplayName")]
        string m_accountDisplayName;

        /// <summary>Deliver .NET Framework infrastructure access to extensions from the extended object.</summary>
        IExtensionCollection<ATTAuthentication> m_extensions;

        #endregion

        #region constructors

        /// <summary>
        /// Account is the key for every lookup, so a null, empty or whitespace account throws
        /// ArgumentNullException. Optional values that are missing default to Unused status, the
        /// current UTC time and zero failures.
        /// </summary>
        public ATTAuthentication(
            string                      a_account           = null, 
            string                      a_password          = null,
            string                      a_providerInfo      = null,
            ATTAuthenticationStatus?    a_status            = null, 
            DateTime?                   a_lastStatusChange  = null,
            int?                        a_authenticationsFailedCount = null)
            {
            if(string.IsNullOrWhiteSpace(a_account))
                throw new ArgumentNullException(nameof(a_account));

            Account                     = a_account;
            Password                    = a_password;
            ProviderInfo                = a_providerInfo;
            Status                      = a_status ?? ATTAuthenticationStatus.Unused;
            LastStatusChange            = a_lastStatusChange ?? DateTime.UtcNow;
            AuthenticationsFailedCount  = a_authenticationsFailedCount ?? 0;
            }

        #endregion // constructors

        #region attributes

        /// <summary />
        [DataMember]
        public string ProviderDisplayName { set; get; }

        /// <summary />
        [DataMember]
        public string ProviderInfo { private set; get; }

        /// <summary />
        public string AccountDisplayName
            {
            // An empty string is stored as null so that the getter falls back to Account: after
            // AccountDisplayName = "", reading the property returns Account.
            set { m_accountDisplayName = string.IsNullOrEmpty(value) ? null : value; }
            get { return m_accountDisplayName ?? Account; }
            }

        /// <summary />
        [DataMember]
        public string Account { private set; get; }

        /// <summary />
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public string Password { private set; get; }

        /// <summary />
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public ATTAuthenticationStatus Status { private set; get; }

        /// <summary />
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public DateTime LastStatusChange { private set; get; }

        /// <summary />
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public int AuthenticationsFailedCount { private set; get; }

        /// <summary />
        [DataMember]
        [ATSupportPropertyChanged(true)]
        public ATGuid[] Lines
            {
            // Null is replaced by the shared empty array before it is stored. The lambda pairs the
            // new array with a flag that is true when there was no old array or when the elements
            // differ in order or value.
            set    { AutoSetAndValidateUpdate(value ?? m_emptyLines, (ov, nv) => Tuple.Create(ov == null || !ov.SequenceEqual(nv), nv)); }
            get    { return AutoGet(m_emptyLines); }
            }

        /// <summary />
        [DataMember]
        public Uri ExternalLogin { set; get; }

        /// <summary />
        [DataMember]
        public string Options { set; get; }
        #endregion // attributes

        #region methods

        /// <summary />
        /// <param name="a_update"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <returns></returns>
        internal (bool modified, bool keyChanged) Update(ATTAuthentication a_update)
            {
            // Merges a_update into this instance. modified is true when any content property
            // differed. keyChanged reports a move of LastStatusChange, and because it is OR-ed
            // with modified at the end, it is true whenever modified is.
            if(a_update == null)
                throw new ArgumentNullException(nameof(a_update));

            // Only entries of the same account can be merged, so a different Account throws rather
            // than overwriting another entry's data.
            if(a_update.Account != Account)
                throw new ArgumentOutOfRangeException(nameof(a_update), "Account differs");

            // nm collects whether any content property changed, and km whether LastStatusChange
            // changed.
            bool nm = false, km = false;
            // All assignments from a_update happen inside the suspension scope returned by
            // SuspendPropertyChanged. The timestamp adjustment further down runs after that scope
            // has been disposed.
            using(SuspendPropertyChanged())
				{
				nm |= Set(a_update.Password                 , PasswordProperty);
				nm |= Set(a_update.Status                   , StatusProperty);
                nm |= Set(a_update.AuthenticationsFailedCount, AuthenticationsFailedCountProperty);

				// The incoming timestamp counts toward km, not nm, so a newer timestamp on its own
				// is not reported as a modification.
				km |= Set(a_update.LastStatusChange         , LastStatusChangeProperty);

				// The arrays are compared element by element in order, so the same GUIDs in a
				// different order count as a change.
				if(!Lines.SequenceEqual(a_update.Lines))
                    {
                    nm = true;
                    Lines = a_update.Lines;
                    }

                // object.Equals copes with null on either side, and Uri instances compare by
                // value.
                if(!Equals(ExternalLogin, a_update.ExternalLogin))
                    {
                    nm = true;
                    ExternalLogin = a_update.ExternalLogin;
                    }

                // string.Equals treats null and empty as different, so changing Options from null
                // to "" counts as a modification.
                if(!string.Equals(Options, a_update.Options))
                    {
                    nm = true;
                    Options = a_update.Options;
                    }



                if(!string.Equals(ProviderInfo, a_update.ProviderInfo))
                    {
                    nm = true;
                    ProviderInfo = a_update.ProviderInfo;
                    }
                
                if(!string.Equals(ProviderDisplayName, a_update.ProviderDisplayName))
                    {
                    nm = true;
                    ProviderDisplayName = a_update.ProviderDisplayName;
                    }

                // Both sides are read through the getter, which falls back to Account. A null
                // display name on one side and a name equal to Account on the other therefore
                // compare equal, and no change is recorded.
                if(!string.Equals(AccountDisplayName, a_update.AccountDisplayName))
                    {
                    nm = true;
                    AccountDisplayName = a_update.AccountDisplayName;
                    }
                }

            // When content changed but the timestamp did not, LastStatusChange is set to the
            // current time. If that Set reports no change, a second attempt uses a value one tick
            // later.
            if(nm && !km)
                {
                km |= Set(DateTime.UtcNow, LastStatusChangeProperty);
                if(!km)
                    km |= Set(DateTime.UtcNow + TimeSpan.FromTicks(1), LastStatusChangeProperty);
                }
            
            // Any content change is also reported as keyChanged.
            km |= nm;

            return (nm, km);
            }
        #endregion // methods

        #region IExtensibleDataObject impl
        /// <summary>
        /// Keeps XML members this contract does not know, so they survive a round trip through
        /// DataContractSerializer.
        /// </summary>
        public ExtensionDataObject ExtensionData {
            get;
            set;
        }
        #endregion // IExtensibleDataObject impl

        #region IExtensibleObject

        /// <summary>Deliver access to extensions from the extended object.</summary>
        public IExtensionCollection<ATTAuthentication> Extensions => m_extensions ?? Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<ATTAuthentication>(this), null) ?? m_extensions;

        /// <summary></summary>
        public bool HasExtensions => m_extensions?.Count > 0;

        /// <summary>Clear the whole extension list of the object.</summary>
        public void ClearExtensions() => m_extensions?.Clear();
        #endregion // IExtensibleObject

        /// <summary />
        /// <returns></returns>
        public override string ToString()
            {
            // The password itself is not written out; only whether it is empty shows, as <empty>
            // or ***.
            string password = string.IsNullOrEmpty(Password) ? "<empty>" : "***";
            return $"{nameof(ATTAuthentication)}({Account}, {Status}, {LastStatusChange}, pwd={password}, failed={AuthenticationsFailedCount}, lines={Lines?.Length})";
            }

        #region admin

        #region add or update

        /// <summary />
        /// <param name="a_authentication"></param>
        /// <param name="a_authentications"></param>
        /// <returns></returns>
        public static (bool changed, List<ATTAuthentication> authentications) AddOrUpdate(
            ATTAuthentication       a_authentication,
            ATTAuthentication[]     a_authentications = null)
            {
            // Null is rejected. With no existing list, a new list holding just this entry is
            // returned and reported as changed.
            if(a_authentication == null)
                throw new ArgumentNullException(nameof(a_authentication));

            if(a_authentications == null)
                return (true, new List<ATTAuthentication> { a_authentication });

            // Matching uses exact, case-sensitive Account equality, and only the first match is
            // used.
            var auth = a_authentications.FirstOrDefault(x => x.Account == a_authentication.Account);
            if(auth == null)
                {
                // The input array is copied rather than resized, and the new entry goes at the end
                // of the copy.
                var au = a_authentications.ToList();
                au.Add(a_authentication);
                return (true, au);
                }

            // A found entry is merged in place, so the instance inside the caller's array changes
            // too, and the returned list is a copy holding that updated instance. Only modified is
            // checked, and an entry that did not change yields (false, null).
            if(auth.Update(a_authentication).modified)
                return (true, a_authentications.ToList());

            return (false, null);
            }

        /// <summary />
        /// <param name="a_account"></param>
        /// <param name="a_password"></param>
        /// <param name="a_providerInfo"></param>
        /// <param name="a_status"></param>
        /// <param name="a_authenticationsFailedCount"></param>
        /// <param name="a_lines"></param>
        /// <param name="a_authentications"></param>
        /// <returns></returns>
        public static (bool changed, List<ATTAuthentication> authentications) AddOrUpdate(
            string                                  a_account, 
            string                                  a_password                  = null,
            string                                  a_providerInfo              = null,
            Func<ATTAuthentication, ATTAuthenticationStatus> a_status           = null,
            Func<ATTAuthentication, int>            a_authenticationsFailedCount= null,
            ATGuid[]                                a_lines                     = null,
            ATTAuthentication[]                     a_authentications           = null)
            {
            // parameter check
            if(string.IsNullOrWhiteSpace(a_account))
                throw new ArgumentNullException(nameof(a_account));

            // With no list there is no existing entry, so both callbacks are invoked with null,
            // and LastStatusChange defaults to the current time.
            if(a_authentications == null)
                {
                bool     changed = true;
                var auths   = new List<ATTAuthentication>();
                auths.Add(new ATTAuthentication(a_account, a_password, a_providerInfo, a_status?.Invoke(null), null, a_authenticationsFailedCount?.Invoke(null))
                    {
                    Lines       = a_lines
                    });
                return (changed, auths);
                }

            // get existing profile
            var auth = a_authentications.FirstOrDefault(x => x.Account == a_account);
            // Unknown account: the callbacks again receive null, and the new entry is appended to
            // a copy of the array.
            if(auth == null)
                {
                var au = a_authentications.ToList();
                au.Add(new ATTAuthentication(a_account, a_password, a_providerInfo, a_status?.Invoke(null), null, a_authenticationsFailedCount?.Invoke(null))
                    {
                    Lines       = a_lines
                    });
                return (true, au);
                }

            // Builds a candidate from the existing entry in which each non-null argument overrides
            // its field. For example, passing only a_password changes just Password. The existing
            // timestamp is passed on, so Update sees no timestamp change and moves it to the
            // current time if anything else differs. Display names, options and external login are
            // copied over so they compare equal in Update.
            var a = new ATTAuthentication(a_account, a_password ?? auth.Password, a_providerInfo ?? auth.ProviderInfo, a_status?.Invoke(auth) ?? auth.Status, auth.LastStatusChange, a_authenticationsFailedCount?.Invoke(auth) ?? auth.AuthenticationsFailedCount)
                {
                Lines               = a_lines ?? auth.Lines,
                ProviderDisplayName = auth.ProviderDisplayName,
                Options             = auth.Options,
                AccountDisplayName  = auth.AccountDisplayName,
                ExternalLogin       = auth.ExternalLogin
                };
            // A copy of the array comes back only when the merge modified the existing entry.
            if(auth.Update(a).modified)
                return (true, a_authentications.ToList());

            return (false, null);
            }
        #endregion // add or update

        #region delete

        /// <summary />
        /// <param name="a_account"></param>
        /// <param name="a_providerInfo"></param>
        /// <param name="a_authentications"></param>
        /// <returns></returns>
        public static (bool changed, List<ATTAuthentication> authentications) Delete(
            string           a_account          = null,
            string[]        a_providerInfo      = null,
            ATTAuthentication[] a_authentications  = null)
            {
            // With no list there is nothing to delete, and (false, null) is returned.
            if(a_authentications == null)
                return (false, null);

            List<ATTAuthentication> auths = a_authentications.ToList();
            bool changed = false;

            // Both filters run in turn on the same copy. An account removes every entry with
            // exactly that account. Provider infos remove every entry whose ProviderInfo is in the
            // array, including entries with a null ProviderInfo if the array contains null.
            if(a_account != null)
                changed |= auths.RemoveAll(x => x.Account == a_account) > 0;

            if(a_providerInfo?.Length > 0)
                changed |= auths.RemoveAll(x => a_providerInfo.Contains(x.ProviderInfo)) > 0;

            // For example, deleting an account that is not present leaves changed false, and the
            // result is (false, null) rather than an unchanged copy.
            return (changed, changed ? auths : null);
            }
        #endregion // delete

        #region serialization

        #region serialize

        /// <summary />
        /// <param name="a_authentications"></param>
        /// <returns></returns>
        public static string Serialize(IEnumerable<ATTAuthentication> a_authentications)
            {
            // Null or empty input gives null rather than an empty XML array. Each entry goes
            // through the implicit conversion, so only the fields ATTAuthenticationDB carries are
            // written.
            if(a_authentications == null || !a_authentications.Any())
                return null;

            return ATTAuthenticationDB.Serialize(a_authentications.Select(x => (ATTAuthenticationDB)x));
            }
        #endregion // serialize

        #region deserialize

        /// <summary />
        /// <param name="a_serialized"></param>
        /// <returns></returns>
        public static ATTAuthentication[] Deserialize(string a_serialized)
            {
            // A null, empty or whitespace string yields null from the inner Deserialize and
            // therefore null here.
            return Deserialize(ATTAuthenticationDB.Deserialize(a_serialized));
            }

        /// <summary>
        /// Each stored entry goes through the implicit conversion and then the entry constructor,
        /// so a stored entry with a blank Account throws ArgumentNullException. Lines, display
        /// names, options and external login come back at their defaults.
        /// </summary>
        public static ATTAuthentication[] Deserialize(IEnumerable<ATTAuthenticationDB> a_authentications)
            {
            if(a_authentications == null)
                return null;

            return a_authentications.Select(x => (ATTAuthentication)x).ToArray();
            }
        #endregion // deserialize

        #endregion // serialization

        #endregion // admin

        /// <summary />
        [DataContract(Name = "ATTAuthentication")]
        public class ATTAuthenticationDB : IExtensibleDataObject
            {
            internal static ATKey m_encriptKey = new ATKey(new byte[]
                {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                });

            #region type conversion

            /// <summary />
            /// <param name="a_value"></param>
            public static implicit operator ATTAuthenticationDB(ATTAuthentication a_value)
                {
                // Null maps to null. Lines, display names, external login and options are not
                // copied, so they do not survive persistence through this type.
                if(a_value == null)
                    return null;

                return new ATTAuthenticationDB
                    {
                    ProviderInfo    = a_value.ProviderInfo,
                    Account         = a_value.Account,
                    Password        = a_value.Password == null ? null : ATCryptographyBaseServices.Encrypt2String(a_value.Password, m_encriptKey),
                    Status          = a_value.Status,
		            LastStatusChange= a_value.LastStatusChange,
		            AuthenticationsFailedCount = a_value.AuthenticationsFailedCount,
                    };
                }

            /// <summary />
            /// <param name="a_value"></param>
            public static implicit operator ATTAuthentication(ATTAuthenticationDB a_value)
                {
                // Because any exception from decryption is caught, a stored password that cannot
                // be decrypted becomes null and the entry still loads.
                if(a_value == null)
                    return null;

                string password = null;
                try
                    {
                    if(a_value.Password != null)
                        password = ATCryptographyBaseServices.Decrypt2String(a_value.Password, m_encriptKey);
                    }
                catch {}

                // Goes through the public constructor, so its account check and its defaults apply
                // here as well.
                return new ATTAuthentication(a_value.Account, 
                    password,
                    a_value.ProviderInfo,
                    a_value.Status,
                    a_value.LastStatusChange,
                    a_value.AuthenticationsFailedCount);
                }
            #endregion // type conversion

            #region data members

            /// <summary />
            [DataMember]
            public string ProviderInfo { set; get; }

            /// <summary />
            [DataMember]
            public string Account { set; get; }

            /// <summary />
            [DataMember]
            public string Password { set; get; }

            /// <summary />
            [DataMember]
            public ATTAuthenticationStatus Status { set; get; }

            /// <summary />
            [DataMember]
            public DateTime LastStatusChange { set; get; }

            /// <summary />
            [DataMember]
            public int AuthenticationsFailedCount{ set; get; }
            #endregion

            #region IExtensibleDataObject impl
            public ExtensionDataObject ExtensionData{ set; get; }
            #endregion // IExtensibleDataObject impl

            #region serialize
            /// <summary>
            /// Serialize whole list to a serialized string
            /// </summary>
            /// <returns>A valid serialized string or null if there is no authentication stored</returns>
            public static string Serialize(IEnumerable<ATTAuthenticationDB> a_authentications)
                {
                // An empty sequence serializes to null, not to an empty array element.
                if(a_authentications == null || !a_authentications.Any())
                    return null;

                using(var ms = new MemoryStream())
                    {
                    // The serializer works on arrays of this class, whose contract name is
                    // ATTAuthentication, so the text has to be read back with the same array type,
                    // as Deserialize does.
                    var serializer = new DataContractSerializer(typeof(ATTAuthenticationDB[]));
                    serializer.WriteObject(ms, a_authentications.Select(x => x).ToArray());
                    // WriteObject writes UTF-8 XML into the stream, and those bytes are decoded as
                    // UTF-8 into the returned string.
                    return Encoding.UTF8.GetString(ms.ToArray());
                    }
                }

            /// <summary>
            /// Deserialize an authentication list
            /// </summary>
            /// <param name="a_serialized"></param>
            /// <returns></returns>
            public static ATTAuthenticationDB[] Deserialize(string a_serialized)
                {
                return Deserialize<ATTAuthenticationDB>(a_serialized);
                }

            /// <summary>
            /// Puts the string back into a memory stream through a StreamWriter, rewinds the stream
            /// and reads it as XML text. Blank input returns null before any stream is created.
            /// </summary>
            internal static T[] Deserialize<T>(string a_serialized)
                {
                if(string.IsNullOrWhiteSpace(a_serialized))
                    return null;

                MemoryStream    ms = null;
                StreamWriter    sw = null;

                try
                    {
                    ms      = new MemoryStream();
                    sw      = new StreamWriter(ms);
                    sw.Write(a_serialized);
                    // Without the flush, buffered characters would not yet be in the stream, and
                    // the reader would see incomplete XML after the rewind.
                    sw.Flush();
                    ms.Position = 0;
                    // new XmlDictionaryReaderQuotas() applies the default reader limits.
                    var rd  = XmlDictionaryReader.CreateTextReader(ms, new XmlDictionaryReaderQuotas());
                    var ser = new DataContractSerializer(typeof(T[]));
                    // With verifyObjectName set to true, the root element must match the array
                    // contract, so XML of another type fails with a SerializationException.
                    return (T[])ser.ReadObject(rd, true);
                    }
                finally
                    {
                    // Disposing the writer also closes the memory stream underneath it.
                    sw?.Dispose();
                    }
                }
            #endregion // serialize

            }

        }
    }
