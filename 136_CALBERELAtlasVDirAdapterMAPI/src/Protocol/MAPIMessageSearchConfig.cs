using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// Encapsulates the configuration parameters required for the execution of an search/count query (message search).
    /// </summary>
    [ProtoContract]
    public class MAPIMessageSearchConfig
    {
        /// <summary>
        /// the name of the profile (profile section) where the objects to be found reside
        /// </summary>
        [ProtoMember(1)]
        public string ProfileName { get; set; }


        /// <summary>
        /// The hex encoded entry id of the outlook store where the query object reside.
        /// </summary>
        [ProtoMember(2)]
        public string hexStoreId { get; set; }

        /// <summary>
        /// The hex encoded entry id of the outlook folder where the query objects reside.
        /// </summary>
        [ProtoMember(3)]
        public string hexFolderId { get; set; }

        /// <summary>
        /// the entry id of the object in the (sub)tree structure of the folder which serves as starting point for searching;
        /// searching descends the sub tree starting from the object identified by the entry id;
        /// the root of the folder tree is selected when the parameter is null.
        /// </summary>
        [ProtoMember(4)]
        public string hexEntryId { get; set; }

        
        /// <summary>
        /// the parent folder of the entry id uniquely identified by hexEntryId
        /// </summary>
        [ProtoMember(5)]
        public string hexParentId { get; set; }


        /// <summary>
        /// the list of mapi tags/attributes to be returned except in case of
        /// a counting searches where the search would be ignored.
        /// 
        /// Counting an object instance does not require retrieving its
        /// attributes. Hence they are not needed at all for this operation.
        /// 
        /// Providing an empty list or the null value indicates for all object
        /// attributes are to be returned.
        /// </summary>
        [ProtoMember(6)]
        public List<int> ColumnTags { get; set; }


        /// <summary>
        /// MessageId and MessageTimestamp are also part of MAPIMessageSearchResultSet.
        /// </summary>
        [ProtoMember(7)]
        public int MessageId { get; set; }


        [ProtoMember(8)]
        public long MessageTimestamp { get; set; }


        /// <summary>
        /// Any serializer exception is reported as false, with serializedConfig left null. A null
        /// config also returns false.
        /// </summary>
        public static bool Serialize(MAPIMessageSearchConfig config, out byte[] serializedConfig)
        {
            bool succeeded = false;

            serializedConfig = null;

            if (config == null) { return false; }

            var stream = new MemoryStream();

            try
            {
                ProtoBuf.Serializer.Serialize<MAPIMessageSearchConfig>(stream, config);
                serializedConfig = stream.ToArray();
                succeeded = true;
            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        /// Returns null whenever the static overload fails.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializedConfig = null;

            if (Serialize(this, out serializedConfig))
            {
                return serializedConfig;
            }

            return null;
        }


        /// <summary>
        /// Returns false for null input, for malformed bytes and for a null result, and config
        /// stays null in each case. No field of this contract is required, so an empty array
        /// produces a config with all fields at their defaults.
        /// </summary>
        public static bool Deserialize(byte[] serializedConfig, out MAPIMessageSearchConfig config)
        {
            config = null;

            if (serializedConfig == null) { return false; }

            bool succeeded = false;

            try
            {
                var stream = new MemoryStream(serializedConfig);
                stream.Seek(0, SeekOrigin.Begin);

                config = Serializer.Deserialize<MAPIMessageSearchConfig>(stream);

                if (config != null)
                {
                    succeeded = true;
                }

            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        /// Returns null whenever the try-style overload fails.
        /// </summary>
        public static MAPIMessageSearchConfig Deserialize(byte[] serializedConfig)
        {
            MAPIMessageSearchConfig config = null;

            if (Deserialize(serializedConfig, out config)) { return config; }

            return null;
        }

    }
}
