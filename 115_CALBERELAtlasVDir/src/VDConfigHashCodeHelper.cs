using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// A fingerprint of a serializable configuration (adapter or endpoint serial): the SHA-1 of its
    /// binary serialized form, as hex text. Equal configurations give equal strings.
    /// </summary>
    internal static class VDConfigHashCodeHelper
    {
        public static string GetConfigHashString(object a_configuration)
        {
            using (var stream = new MemoryStream())
            using (var sha1 = SHA1.Create())
            {
                new BinaryFormatter().Serialize(stream, a_configuration);
                return BitConverter.ToString(sha1.ComputeHash(stream.ToArray())).Replace("-", string.Empty);
            }
        }
    }
}
