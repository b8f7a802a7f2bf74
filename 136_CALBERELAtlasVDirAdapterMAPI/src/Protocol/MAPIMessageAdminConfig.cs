/*
 * Holds the administrative settings of one adapter instance as a protocol-buffers contract:
 * adapter, directory, server, store, folder and profile names and ids, plus a nested column
 * mapping. It converts them to and from bytes through protobuf-net. The static methods report
 * success through a bool and an out value. The instance Serialize and the one-argument Deserialize
 * wrap them and turn failure into null. The ProtoMember numbers identify members in the encoded
 * bytes, so changing or reusing a number breaks data written earlier.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    [ProtoContract]
    public class MAPIMessageAdminConfig
    {
        [ProtoMember(1, IsRequired = true)] public string AdapterName { get; set; }
        [ProtoMember(2)] public string AdapterDN { get; set; }

        [ProtoMember(3)] public string VirtualDirectoryName { get; set; }
        [ProtoMember(4)] public string ServerName { get; set; }

        [ProtoMember(5)] public string StoreName { get; set; }
        [ProtoMember(6)] public string StoreId { get; set; }

        [ProtoMember(7)] public string FolderName { get; set; }
        [ProtoMember(8)] public string FolderId { get; set; }
        [ProtoMember(9)] public string ContainerClass { get; set; }

        [ProtoMember(10)] public string ProfileName { get; set; }

        /// <summary>
        /// Encoded as a nested message, so the column mapping travels inside the same byte array as
        /// the rest of the config.
        /// </summary>
        [ProtoMember(11)] public MAPIMessageCols ColumnMapping { get; set; }

        /// <summary>
        /// Returns false with a null output for a null config or any serializer exception. On
        /// success the whole stream content is copied out with ToArray.
        /// </summary>
        public static bool Serialize(MAPIMessageAdminConfig config, out byte[] serializedConfig)
        {
            serializedConfig = null;
            if (config == null) return false;

            bool rv = false;
            MemoryStream ms = new MemoryStream();
            try
            {
                Serializer.Serialize(ms, config);
                serializedConfig = ms.ToArray();
                rv = true;
            }
            catch (Exception)
            {
                rv = false;
            }
            return rv;
        }
        public byte[] Serialize()
        {
            byte[] serializedAdminConfig = null;
            if (MAPIMessageAdminConfig.Serialize(this, out serializedAdminConfig))
            {
                return serializedAdminConfig;

            }
            return null;
        }
        /// <summary>
        /// Returns false for null input, for an exception while reading, or when the serializer
        /// yields null. In the first two cases config stays null.
        /// </summary>
        public static bool Deserialize(byte[] serializedConfig, out MAPIMessageAdminConfig config)
        {
            config = null;
            if (serializedConfig == null)
                return false;

            bool rv = false;
            try
            {
                MemoryStream ms = new MemoryStream(serializedConfig);
                ms.Seek(0L, SeekOrigin.Begin);
                config = Serializer.Deserialize<MAPIMessageAdminConfig>(ms);
                if (config != null)
                    rv = true;
            }
            catch (Exception)
            {
                rv = false;
            }
            return rv;
        }
        /// <summary>
        /// Collapses every failure case of the bool overload into a null return.
        /// </summary>
        public static MAPIMessageAdminConfig Deserialize(byte[] serializedConfig)
        {
            MAPIMessageAdminConfig recConfig = null;
            if (MAPIMessageAdminConfig.Deserialize(serializedConfig, out recConfig))
            {
                return recConfig;
            }
            return null;
        }
    }
}
