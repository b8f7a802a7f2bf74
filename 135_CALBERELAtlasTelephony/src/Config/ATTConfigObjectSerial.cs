namespace CALBEREL.Atlas.Telephony.Config
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// Base of the configuration objects exchanged with the server (PBX, PBX line, dial parameter,
    /// virtual line, variable config, user data). A new object has an empty guid.
    /// </summary>
    [Serializable]
    public abstract class ATTConfigObjectSerial : ICloneable
    {
        private readonly ATStringDictionary m_varConfig = new ATStringDictionary();

        protected ATTConfigObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
        {
            Guid = a_guid;
            ModifyTimeStamp = a_modifyTimeStamp;
        }

        public abstract ATTConfigObject Type { get; }

        public ATGuid Guid { get; private set; }

        /// <summary>
        /// UTC time of the last change on the server; DateTime.MinValue for a new object.
        /// </summary>
        public DateTime ModifyTimeStamp { get; set; }

        public void SetGuid(ATGuid a_guid)
        {
            Guid = a_guid;
        }

        /// <summary>
        /// Variable configuration: name to value.
        /// </summary>
        public ATStringDictionary VarConfig { get { return m_varConfig; } }

        public string GetVarConfigString(string a_key, string a_default = null)
        {
            return m_varConfig.ContainsKey(a_key) ? m_varConfig[a_key] : a_default;
        }

        public int GetVarConfigInt(string a_key, int a_default = 0)
        {
            int ret;
            return int.TryParse(GetVarConfigString(a_key), out ret) ? ret : a_default;
        }

        /// <summary>
        /// Deep copy.
        /// </summary>
        public object Clone()
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }
    }
}
