using System;


namespace CALBEREL.Atlas.VDir.Adapter
{
	[Serializable]
	public class VDAdapterCache: ICloneable
    {
		#region Construction
		public VDAdapterCache()
		{
            Enabled = true;
            // Default when a cache setting is absent or empty: enabled, refreshed after 10
            // seconds.
            ExpirationInterval = 10;  // seconds
		}
        public VDAdapterCache(bool a_enabled, int a_expirationInterval)
        {
            Enabled = a_enabled;
            ExpirationInterval = a_expirationInterval; // seconds
        }
		#endregion

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VDAdapterCache"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
		{
            get;
            set;
		}
        /// <summary>
        /// Gets or sets the expiration interval.  Data is refreshed from VDir if cache information
        /// is older than the expiration interval.
        /// </summary>
        /// <value>The expiration interval.</value>
        public int ExpirationInterval
		{
            get;
            set;
		}

        public override string ToString()
        {
            // Format read back by Parse, for example "True~10".
            return Enabled.ToString() + "~" + ExpirationInterval.ToString();
        }

        /// <summary>
        /// Parses the specified a_from.
        /// </summary>
        /// <param name="a_from">A_from.</param>
        public static VDAdapterCache Parse(string a_from)
        {
            VDAdapterCache cache = new VDAdapterCache();
            if (string.IsNullOrEmpty(a_from))
                return cache;

            // Needs both fields: "True" alone throws IndexOutOfRangeException, and bad text throws
            // FormatException; extra fields are ignored.
            string[] tokens = a_from.Split(new char[] { '~' });
            cache.Enabled = Convert.ToBoolean(tokens[0]);
            cache.ExpirationInterval = Convert.ToInt32(tokens[1]);

            return cache;
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        object ICloneable.Clone()
        {
            // Only two value-type properties, so a field-by-field copy is a full copy.
            VDAdapterCache clone = new VDAdapterCache();
            clone.Enabled = this.Enabled;
            clone.ExpirationInterval = this.ExpirationInterval;
            return clone;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance, with the return typed correctly.
        /// </summary>
        /// <returns>A new object that is a copy of the current instance.</returns>
        public VDAdapterCache Clone()
        {
            return (this as ICloneable).Clone() as VDAdapterCache;
        }
        #endregion
    }
}
