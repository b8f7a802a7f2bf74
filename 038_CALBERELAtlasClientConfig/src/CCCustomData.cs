namespace CALBEREL.Atlas.ClientConfig
{
    #region Using Directives

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;

    #endregion

    /// <summary>
    /// Wraps key-value pairs as a section held in a cache.
    /// </summary>
    [TypeConverter(typeof(CCCustomDataConverter))]
    public class CCCustomData
    {
        #region Private Fields

        /// <summary>
        /// Makes the instance read only.
        /// </summary>
        private readonly bool IsReadOnly;

        /// <summary>
        /// The object used to serialize access to the section.
        /// </summary>
        private object SyncSection = new object();

        #endregion

        #region Properties

        /// <summary>
        /// Get the associated Cache.
        /// </summary>
        internal CCCache CacheAccess { get; private set; }

        /// <summary>
        /// Gets the count of keys.
        /// </summary>
        public int Count
        {
            // Counts every cache entry, including the "/Count" and index entries a stored list
            // adds, so a three-item list adds four to this number.
            get { return this.CacheAccess.Count; }
        }

        #endregion

        #region Constructor, Destructor

        /// <summary>
        /// Creates a new instance using the given cache or a new one.
        /// </summary>
        public CCCustomData(CCCache a_cache = null)
        {
            CacheAccess = a_cache;

            // A missing cache is replaced by a new empty one, so CacheAccess is never null after
            // construction and no member below checks it.
            if (CacheAccess == null)
            {
                CacheAccess = new CCCache();
            }
        }

        #endregion

        #region Reader methods

        #region bool

        /// <summary>
        /// Get the value to the specified key.
        /// </summary>
        /// <param name="aKey">
        /// The key to read.
        /// </param>
        /// <param name="aValue">
        /// The returned value.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the key was found, <see langword="false"/>
        /// otherwise.
        /// </returns>
        public bool Get(string aKey, out bool aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }

            // The out value is assigned before any early return, so a missing key or a failed
            // parse still leaves false in it.
            aValue = false;

            string
                tValue;

            if (this.CacheAccess.TryGetValue(aKey, out tValue) == false)
            {
                return false; // key not found
            }

            try
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case and trims
                // surrounding white space. A stored null yields false and still reports found. A
                // stored "1" or "0" throws and ends in the catch below.
                aValue = Convert.ToBoolean(tValue);
                return true;
            }
            catch (Exception ex)
            {
                // A value that exists but does not parse is logged and reported as not found, so
                // the typed getters fall back to their default.
                CCUserSettings.CltLog.ERROR(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the boolean value of a key or a a default value, if the key
        /// does not exist in the section.
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aDefaultValue"></param>
        /// <returns></returns>
        public bool GetBool(string aKey, bool aDefaultValue)
        {
            // The default covers both a missing key and a stored value that fails to parse.
            if (!this.Get(aKey, out bool value))
            {
                return aDefaultValue;
            }

            return value;
        }

        #endregion

        #region int

        /// <summary>
        /// Get the value for the given key.
        /// </summary>
        /// <param name="aKey">
        /// The key to read.
        /// </param>
        /// <param name="aValue">
        /// The returned value.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the key was found, <see langword="false"/>
        /// otherwise.
        /// </returns>
        public bool Get(string aKey, out int aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }

            aValue = 0;

            string
                tValue;

            if (this.CacheAccess.TryGetValue(aKey, out tValue) == false)
            {
                return false; // key not found
            }

            try
            {
                // Convert.ToInt32 parses with the current culture. A stored null yields 0 and
                // reports found. A value outside the Int32 range throws OverflowException, which
                // the catch turns into false.
                aValue = Convert.ToInt32(tValue);
                return true;
            }
            catch (Exception ex)
            {
                CCUserSettings.CltLog.ERROR(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the int value of a key or a a default value, if the key
        /// does not exist in the section.
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aDefaultValue"></param>
        /// <returns></returns>
        public int GetInt(string aKey, int aDefaultValue)
        {
            if (!this.Get(aKey, out int value))
            {
                return aDefaultValue;
            }

            return value;
        }

        #endregion

        #region ATGuid

        /// <summary>
        /// Get the value to the specified key.
        /// </summary>
        /// <param name="aKey">
        /// The key to read.
        /// </param>
        /// <param name="aValue">
        /// The returned value.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the key was found, <see langword="false"/>
        /// otherwise.
        /// </returns>
        public bool Get(string aKey, out ATGuid aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }

            // The out value is assigned before the lookup, so every return path leaves it set.
            aValue = ATGuid.EmptyGuid();

            string
                tValue;

            if (this.CacheAccess.TryGetValue(aKey, out tValue) == false)
            {
                return false; // key not found
            }

            try
            {
                aValue = ATGuid.Parse(tValue);
                return true;
            }
            catch (Exception ex)
            {
                CCUserSettings.CltLog.ERROR(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the Guid value of a key or a a default value, if the key
        /// does not exist in the section.
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aDefaultValue"></param>
        /// <returns></returns>
        public ATGuid GetGuid(string aKey, ATGuid aDefaultValue)
        {
            if (!this.Get(aKey, out ATGuid value))
            {
                return aDefaultValue;
            }

            return value;
        }
        #endregion

        #region DateTime

        /// <summary>
        /// Get the value for the given key.
        /// </summary>
        /// <param name="aKey">
        /// The key to read.
        /// </param>
        /// <param name="aValue">
        /// The returned value.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the key was found, <see langword="false"/>
        /// otherwise.
        /// </returns>
        public bool Get(string aKey, out DateTime aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }

            aValue = DateTime.MinValue;

            string
                tValue;

            if (this.CacheAccess.TryGetValue(aKey, out tValue) == false)
            {
                return false; // key not found
            }

            try
            {
                // AssumeUniversal reads text without an offset as UTC, but Parse then hands back
                // local time. On a machine at UTC+2, a stored "T12:00:00" first comes back as
                // 14:00 local.
                aValue = DateTime.Parse(tValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

                // Converts the local result back, so a successful read always returns a Utc-kind
                // value; the 14:00 local above becomes 12:00 UTC again.
                if (aValue.Kind != DateTimeKind.Utc)
                {
                    aValue = aValue.ToUniversalTime();
                }

                return true;
            }
            catch (Exception ex)
            {
                CCUserSettings.CltLog.ERROR(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the Date/Time value of a key or a a default value, if the key
        /// does not exist in the section.
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aDefaultValue"></param>
        /// <returns></returns>
        public DateTime GetDateTime(string aKey, DateTime aDefaultValue)
        {
            if (!this.Get(aKey, out DateTime value))
            {
                return aDefaultValue;
            }

            return value;
        }

        #endregion

        #region string

        /// <summary>
        /// Get the string value for the given key.
        /// </summary>
        /// <param name="aKey">
        /// The key to read.
        /// </param>
        /// <param name="aValue">
        /// The returned value.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the key was found, <see langword="false"/>
        /// otherwise.
        /// </returns>
        public bool Get(string aKey, out string aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }

            // A key stored with null reports found and returns null, not the empty string set
            // here.
            aValue = string.Empty;

            string
                tValue;

            if (this.CacheAccess.TryGetValue(aKey, out tValue) == false)
            {
                return false; // key not found
            }

            aValue = tValue;
            return true;
        }

        /// <summary>
        /// Gets the string value of a key or a a default value, if the key
        /// does not exist in the section.
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aDefaultValue"></param>
        /// <returns></returns>
        public string GetString(string aKey, string aDefaultValue)
        {
            // The stored value is returned even when it is null or empty; the default applies only
            // to a missing key.
            if (!this.Get(aKey, out string value))
            {
                return aDefaultValue;
            }

            return value;
        }

        #endregion

        #endregion // Reader methods

        #region Mutator methods

        #region bool

        /// <summary>
        /// Modify existing value.
        /// </summary>
        /// <param name="aKey">
        /// The key to modify.
        /// </param>
        /// <param name="aValue">
        /// The value to set.
        /// </param>
        public void Set(string aKey, bool aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }
            else if (IsReadOnly)
            {
                throw new InvalidOperationException("Section is read only.");
            }

            // bool.ToString writes "True" or "False", which Convert.ToBoolean reads back.
            this.CacheAccess[aKey] = aValue.ToString();
        }
        #endregion

        #region int

        /// <summary>
        /// Modify existing value.
        /// </summary>
        /// <param name="aKey">
        /// The key to modify.
        /// </param>
        /// <param name="aValue">
        /// The value to set.
        /// </param>
        public void Set(string aKey, int aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }
            else if (IsReadOnly)
            {
                throw new InvalidOperationException("Section is read only.");
            }

            // Written with the current culture, which Convert.ToInt32 in the reader also uses.
            this.CacheAccess[aKey] = aValue.ToString();
        }

        #endregion

        #region ATGuid

        /// <summary>
        /// Modify existing value.
        /// </summary>
        /// <param name="aKey">
        /// The key to modify.
        /// </param>
        /// <param name="aValue">
        /// The value to set.
        /// </param>
        public void Set(string aKey, ATGuid aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }
            else if (IsReadOnly)
            {
                throw new InvalidOperationException("Section is read only.");
            }

            this.CacheAccess[aKey] = aValue.ToString();
        }
        #endregion

        #region string

        /// <summary>
        /// Modify existing value.
        /// </summary>
        /// <param name="aKey">
        /// The key to modify.
        /// </param>
        /// <param name="aValue">
        /// The value to set.
        /// </param>
        public void Set(string aKey, string aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }
            else if (IsReadOnly)
            {
                throw new InvalidOperationException("Section is read only.");
            }

            // A null value is stored as an entry rather than removing the key, so ContainsKey
            // stays true and Get returns null.
            this.CacheAccess[aKey] = aValue;
        }
        #endregion string

        #region DateTime

        /// <summary>
        /// Set the value for the given key.
        /// </summary>
        /// <param name="aKey">The key.</param>
        /// <param name="aValue">A DateTime value.</param>
        public void Set(string aKey, DateTime aValue)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }
            else if (IsReadOnly)
            {
                throw new InvalidOperationException("Section is read only.");
            }

            // The "s" pattern has no zone suffix and no fractional seconds, so sub-second parts
            // are dropped. A value of Kind Unspecified is treated as local before conversion. The
            // reader's AssumeUniversal reads the text back as UTC.
            this.CacheAccess[aKey] = aValue.ToUniversalTime().ToString("s", CultureInfo.InvariantCulture);
        }

        #endregion DateTime

        #endregion

        #region user-defined values

        #region ContainsKey

        /// <summary>
        /// Return <see langword="true"/> if the key exists.
        /// </summary>
        /// <param name="aKey">The key.</param>
        /// <returns><see langword="true"/> if the key exists.</returns>
        public bool ContainsKey(string aKey)
        {
            if (aKey == null)
            {
                throw new ArgumentNullException("aKey");
            }

            return this.CacheAccess.ContainsKey(aKey);
        }
        #endregion

        #region T Set<T>(string aKey, T aValue)

        /// <summary>
        /// Set the value for the given key.
        /// </summary>
        /// <remarks>This method uses a <see cref="TypeConverter"/>
        /// to convert the value.</remarks>
        /// <typeparam name="T">
        /// The type of the value.
        /// </typeparam>
        /// <param name="aKey">
        /// The key.
        /// </param>
        /// <param name="aValue">
        /// The value.
        /// </param>
        public void Set<T>(string aKey, T aValue)
        {
            // The argument checks sit inside the try, so a null key or a read-only section is
            // logged instead of thrown, unlike the typed setters.
            try
            {
                if (aKey == null)
                {
                    throw new ArgumentNullException("aKey");
                }
                else if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                // The converter is chosen by the static type T, not by the runtime type of aValue.
                TypeConverter
                    tConverter = TypeDescriptor.GetConverter(typeof(T));

                // Null is stored as an entry rather than removing the key.
                if (aValue == null)
                {
                    this.CacheAccess[aKey] = null;
                }
                else
                {
                    // ConvertToString without a culture formats with the current culture.
                    string
                        out_string = tConverter.ConvertToString(aValue);

                    this.CacheAccess[aKey] = out_string;
                }
            }
            catch (Exception ex)
            {
                CCUserSettings.CltLog.ERROR(ex);
            }
        }

        #endregion // T Set<T>(string aKey, T aValue)

        #region bool Get<T>(string aKey, out T aValue)

        /// <summary>
        /// Get the value for the given key.
        /// </summary>
        /// <remarks>This method uses a <see cref="TypeConverter"/>
        /// to convert the value.</remarks>
        /// <typeparam name="T">
        /// The type of the value.
        /// </typeparam>
        /// <param name="aKey">
        /// The key.
        /// </param>
        /// <param name="aValue">
        /// The returned value.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the key was found, <see langword="false"/>
        /// otherwise. If the key was not found, <c>aValue</c> will be the
        /// default for type <c>T</c>.
        /// </returns>
        public bool Get<T>(string aKey, out T aValue)
        {
            // A null key is thrown and caught here, so it is logged and returns false rather than
            // reaching the caller.
            try
            {
                if (aKey == null)
                {
                    throw new ArgumentNullException("aKey");
                }

                aValue = default(T);

                string
                    tValue;

                if (this.CacheAccess.TryGetValue(aKey, out tValue) == false)
                {
                    return false;   // key not found
                }

                TypeConverter tConverter = TypeDescriptor.GetConverter(typeof(T));
                // A stored null skips conversion and reports found with default(T).
                if (tValue != null)
                {
                    var os = tConverter.ConvertFrom(tValue);

                    // ChangeType returns the object unchanged when it already is T. Otherwise it
                    // converts through IConvertible, and an InvalidCastException lands in the
                    // catch.
                    aValue = (T)Convert.ChangeType(os, typeof(T));
                }
        
                return true;
            }
            catch (Exception ex)
            {
                CCUserSettings.CltLog.ERROR(ex);
                // Assigned again because the exception may come from the key check, before the
                // first assignment.
                aValue = default(T);
                return false;
            }
        }

        /// <summary>
        /// Gets the value of a key or a a default value, if the key
        /// does not exist in the section.
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aDefaultValue"></param>
        /// <returns></returns>
        public T Get<T>(string aKey, T aDefaultValue)
        {
            if (!this.Get(aKey, out T value))
            {
                return aDefaultValue;
            }

            return value;
        }
        #endregion // bool Get<T>(string aKey, out T aValue)

        #region List<T>

        #region void SetList<T>(string aKey, List<T> aValue)

        /// <summary>
        /// Set the value for the given key.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the value.
        /// </typeparam>
        /// <param name="aKey">
        /// The key.
        /// </param>
        /// <param name="aValue">
        /// The value.
        /// </param>
        public void SetList<T>(
            string
                aKey,
            List<T>
                aValue)
        {
            // Layout: key "K" with items a and b becomes "K/Count"="2", "K/0"="a", "K/1"="b".
            try
            {
                if (aKey == null)
                {
                    throw new ArgumentNullException("aKey");
                }
                else if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                // The lock stops GetList from seeing a half-cleared or half-written list. The
                // single-key getters and setters do not take it.
                lock (this.SyncSection)
                {
                    // The count drops to zero before old items are removed, so it never claims
                    // more items than remain.
                    this.CacheAccess[aKey + "/Count"] = "0";
                    // Removes /0, /1, ... up to the first missing index. An old five-item list
                    // loses five entries and stops at "/5".
                    for (int i = 0; ; i++)
                    {
                        string
                            tSubKey = "/" + i.ToString();

                        string
                            tKey = aKey + tSubKey;

                        if (this.CacheAccess.ContainsKey(tKey) == false)
                        {
                            // all subkeys removed
                            break;
                        }

                        string
                            tOld;

                        this.CacheAccess.TryRemove(tKey, out tOld);
                    }

                    // Null and empty lists both leave count "0", so GetList returns true with an
                    // empty list, unlike a key never written, which returns false.
                    if (aValue == null || aValue.Count == 0)
                    {
                        this.CacheAccess[aKey + "/Count"] = "0";
                        return;
                    }

                    TypeConverter
                        tConverter = TypeDescriptor.GetConverter(typeof(T));

                    this.CacheAccess[aKey + "/Count"] = aValue.Count().ToString();

                    for (int i = 0; i < aValue.Count(); i++)
                    {
                        string
                            tSubKey = "/" + i.ToString();

                        // value conversion and store
                        T
                            tValue = aValue[i];

                        // Null items still get an entry at their index. This keeps the index run
                        // unbroken for the removal loop and for GetList, which reads them back as
                        // default(T).
                        if (tValue == null)
                        {
                            this.CacheAccess[aKey + tSubKey] = null;
                            continue;
                        }

                        string
                            out_string = tConverter.ConvertToString(tValue);

                        this.CacheAccess[aKey + tSubKey] = out_string;
                    }
                } // lock
            }
            catch (Exception ex)
            {
                // Any failure, including a null key, is logged. Entries written before a failing
                // conversion stay in the cache.
                CCUserSettings.CltLog.ERROR(ex);
            }
        }
        #endregion // void SetList<T>(string aKey, List<T> aValue)

        #region bool GetList<T>(string aKey, out List<T> aValue)

        /// <summary>
        /// Get the value for the given key.
        /// </summary>
        /// <remarks>This method uses a <see cref="TypeConverter"/>
        /// to convert the value.</remarks>
        /// <typeparam name="T">
        /// The type of the value.
        /// </typeparam>
        /// <param name="aKey">
        /// The key.
        /// </param>
        /// <param name="aValue">
        /// The returned value.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the key was found, <see langword="false"/>
        /// otherwise. If the key was not found, <c>aValue</c> will be an
        /// empty list.
        /// </returns>
        public bool GetList<T>(string aKey, out List<T> aValue)
        {
            try
            {
                if (aKey == null)
                {
                    throw new ArgumentNullException("aKey");
                }

                // Starts empty, so a missing "/Count" entry returns false with an empty list.
                aValue = new List<T>();

                lock (this.SyncSection)
                {
                    string
                        tReadValue;

                    if (this.CacheAccess.TryGetValue(aKey + "/Count", out tReadValue) == false)
                    {
                        return false; // key not found
                    }

                    TypeConverter
                        tConverter = TypeDescriptor.GetConverter(typeof(T));

                    // A count that is not an integer in the current culture throws and ends in the
                    // catch.
                    int
                        tCount = int.Parse(tReadValue);

                    for (int i = 0; i < tCount; i++)
                    {
                        string
                            tSubKey = "/" + i.ToString();

                        // Reads the raw text through the string overload. A missing index fails
                        // the whole call rather than returning a shorter list.
                        if (this.Get(aKey + tSubKey, out tReadValue) == false)
                        {
                            throw new Exception(aKey + tSubKey + " not found.");
                        }

                        if (tReadValue == null)
                        {
                            aValue.Add(default(T));
                        }
                        else
                        {
                            var os = tConverter.ConvertFrom(tReadValue);
                            aValue.Add((T)Convert.ChangeType(os, typeof(T)));
                        }
                    }
                } // lock

                return true; // key found
            }
            catch (Exception ex)
            {
                CCUserSettings.CltLog.ERROR(ex);
                // Items read before a failure are discarded; callers get an empty list and false.
                aValue = new List<T>();
                return false;
            }
        }

        public List<T> GetList<T>(string aKey)
        {
            // The found flag is dropped, so a missing key, an empty list and a failed read all
            // return an empty list.
            this.GetList<T>(aKey, out List<T> aValue);
            return aValue;
        }

        #endregion // bool GetList<T>(string aKey, out List<T> aValue)

        #endregion // List<T>

        #endregion user-defined values

        #region Object methods

        /// <summary>
        /// Compares the caches of both instances.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Reference comparison, since both operands are typed as object.
            if (obj == this)
            {
                return true;
            }

            CCCustomData
                other = obj as CCCustomData;

            if (other == null)
            {
                return false;
            }

            // Equality and the hash code both defer to the cache, so they agree only as far as the
            // cache's own Equals and GetHashCode agree.
            return other.CacheAccess.Equals(this.CacheAccess);
        }

        /// <summary>
        /// Returns the hash code of the cache.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return this.CacheAccess.GetHashCode();
        }

        #endregion
    }
}
