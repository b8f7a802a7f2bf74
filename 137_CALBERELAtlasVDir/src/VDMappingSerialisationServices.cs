/*
 * Turns a serializable object into Base64 text through BinaryFormatter and restores it again,
 * passing the caller's StreamingContext to the formatter in both directions. Reading uses
 * VDColumnBinder so that certain column type names resolve to VDColumn. Both formatters use the
 * simple assembly style, which does not require assembly versions to match when reading.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using CALBEREL.Atlas.Cryptography;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Provides serialization- and remoting-support.
	/// </summary>
	public static class VDMappingSerialisationServices
	{
		/// <summary>
		/// Serializes the object <paramref name="a_obj"/> into a string representation.
		/// </summary>
		/// <param name="a_obj">The object to serialize.</param>
		/// <param name="a_ctx">The streaming context.</param>
		/// <returns>The serialized string.</returns>
		public static string ToBinaryString(object a_obj, StreamingContext a_ctx)
		{
			MemoryStream ms = null;
			try
			{
				ms = new MemoryStream();
				var bf = new BinaryFormatter {AssemblyFormat = FormatterAssemblyStyle.Simple, Context = a_ctx};
                bf.Serialize(ms, a_obj);
				// If nothing was written, an empty string is returned instead of an encoded one.
				if (ms.Length <= 0)
				{
					return "";
				}
				// Closing before ToArray is allowed, because MemoryStream.ToArray still returns
				// the contents of a closed stream; the second Close in the finally block has no
				// further effect.
				ms.Close();
				byte[] barr;
				ATCryptographyBaseServices.ToBase64(ms.ToArray(), out barr);
				// The encoded bytes from ToBase64 are read as ASCII text, matching the ASCII
				// GetBytes that FromBinaryString applies before decoding.
				return new ASCIIEncoding().GetString(barr);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (ms != null)
				{
					ms.Close();
				}
			}
		}

		/// <summary>
		/// Restores an object from a string representation that is retrieved from 
		/// <see cref="VDMappingSerialisationServices.ToBinaryString"/>.
		/// </summary>
		/// <param name="a_binaryString">The encoded representation of the object.</param>
		/// <param name="a_ctx">The streaming context.</param>
		/// <returns>The deserialized object.</returns>
		public static Object FromBinaryString(string a_binaryString, StreamingContext a_ctx)
		{
			MemoryStream ms = null;
			try
			{
				byte[] barr;
				var aenc = new ASCIIEncoding();
				ATCryptographyBaseServices.FromBase64(aenc.GetBytes(a_binaryString), out barr);
				ms = new MemoryStream(barr);
				// VDColumnBinder takes part in resolving each type name read from the stream.
				var bf = new BinaryFormatter { AssemblyFormat = FormatterAssemblyStyle.Simple, Context = a_ctx, Binder = new VDColumnBinder()};
				return (bf.Deserialize(ms));
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (ms != null)
				{
					ms.Close();
				}
			}
		}
	}

    /// <summary>
    /// Defers to the base binder first. Only when that returns null does it map the ten listed
    /// adapter and endpoint column type names onto VDColumn, so such data loads as the general
    /// column type. Any other unresolved name stays null.
    /// </summary>
    internal sealed class VDColumnBinder : ATVersionSetterBinder
    {
        public override Type BindToType(string a_assemblyName, string a_typeName)
        {
            Type retType = base.BindToType(a_assemblyName, a_typeName);

            if (retType == null)
            {
                if (a_typeName == "CALBEREL.Atlas.VDir.Endpoint.XPS.PersonalContactsColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.AD.ADColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.CSV.CVSColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.LDAP.LDAPColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.MSCRM.MSCRMColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.NAVISION.NAVISIONColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.ODBC.ODBCColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.SampleData.SampleDataColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.XPSUser.XPSUserColumn"
                    || a_typeName == "CALBEREL.Atlas.VDir.Adapter.XPSUser.ATUserItemColumn")
                {
                    retType = typeof(VDColumn);
                }
            }

            return retType;
        }
    }

}
