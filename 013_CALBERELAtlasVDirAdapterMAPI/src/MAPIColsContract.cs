/*
 * Packs an ArrayList of columns into a byte array with BinaryFormatter so the list can travel as a
 * data-contract member, and unpacks it again. Decoding accepts only types that ColsBinder allows,
 * and every decode failure, from bad bytes or a refused type, ends in an empty list rather than an
 * exception.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    [Serializable()]
    [DataContractAttribute()]
    public class MAPIColsContract
    {
        /// <summary>
        /// The only data member; Cols exposes the same array.
        /// </summary>
        [DataMemberAttribute()]
        private byte[] m_cols;

        public byte[] Cols
        {
            get { return m_cols; }
            set { m_cols = value; }
        }

        /// <summary>
        /// A null list clears the bytes and counts as success; a serialization error also clears
        /// them but returns false.
        /// </summary>
        public Boolean Encode(ArrayList al)
        {
            if (al == null)
            {
                m_cols = null;
                return true;
            }
            try
            {
                m_cols = SerializeToByteArray(al);
                return true;
            }
            catch
            {
                m_cols = null;
                return false;
            }
        }

        /// <summary>
        /// Never returns null: missing bytes, an exception or a null result all give a new empty
        /// ArrayList.
        /// </summary>
        public ArrayList Decode()
        {
            if (m_cols == null)
            {
                return new ArrayList();
            }

            ArrayList al;
            try
            {
                al = DeserializeFromByteArray<ArrayList>(m_cols);
            }
            catch
            {
                al = null;
            }
            if (al == null)
            {
                return new ArrayList();
            }
            return al;
        }


        /// <summary>
        /// Null or empty input, or any exception including a binder refusal, yields default(T),
        /// which is null for reference types such as ArrayList.
        /// </summary>
        public static T DeserializeFromByteArray<T>(byte[] a_byteArray)
        {
            T rval = default(T);

            try
            {
                if (a_byteArray != null && a_byteArray.Length > 0)
                {
                    using (MemoryStream ms = new MemoryStream(a_byteArray))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Binder = new ColsBinder(typeof(T));
                        rval = (T)bf.Deserialize(ms);
                    }
                }
            }
            catch (Exception)
            {
                // return null
            }

            return rval;
        }

        /// <summary>
        /// Accepts a named type only if its element type, after stripping array levels, is the root
        /// type, a primitive, an enum, object, string, decimal, DateTime, Guid, ArrayList or a type
        /// from this assembly; for example uint[] unwraps to uint and passes as a primitive.
        /// </summary>
        private sealed class ColsBinder : SerializationBinder
        {
            private readonly Type m_root;

            public ColsBinder(Type root)
            {
                m_root = root;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false an unresolvable name yields null and reaches the
                // explicit SerializationException below.
                Type t = Type.GetType(typeName + ", " + assemblyName, false);
                if (t == null)
                {
                    throw new SerializationException("Unknown type: " + typeName);
                }
                Type e = t;
                while (e.IsArray)
                {
                    e = e.GetElementType();
                }
                if (e == m_root || e.IsPrimitive || e.IsEnum || e == typeof(object) || e == typeof(string)
                    || e == typeof(decimal) || e == typeof(DateTime) || e == typeof(Guid)
                    || e == typeof(ArrayList) || e.Assembly == typeof(MAPIColsContract).Assembly)
                {
                    return t;
                }
                throw new SerializationException("Type not permitted: " + typeName);
            }
        }

        /// <summary>
        /// Returns null for a null object; serialization errors propagate to the caller, where
        /// Encode catches them.
        /// </summary>
        public static byte[] SerializeToByteArray(object a_object)
        {
            if (a_object == null) return null;
            byte[] rval;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, a_object);
                rval = ms.ToArray();
            }
            return rval;
        }
    }
}
