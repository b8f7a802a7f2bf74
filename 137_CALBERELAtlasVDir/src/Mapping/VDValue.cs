using System;
using System.Collections;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Gemappte Daten als VDValue record. 
    /// 
    /// Jeder VDValue besteht aus einem VDColumn, welches die Bezeichung und sonstige Informationen zu einer Relationenspalte.
    /// 
    /// Die VDValue-Instanz enthält eine Werteliste.
    /// </summary>
    [Serializable]
    [KnownType(typeof(VDColumn))]
    public class VDValue : IVDValue
    {
        /// <summary>
        /// Eine Arraylist der Werte
        /// </summary>
        private ArrayList m_values = null;

        /// <summary>
        /// Leerer Ctor
        /// </summary>
        public VDValue()
        {
            // The column stays null until it is assigned; VDRecord.AddValue needs it to be set.
            Column = null;
            m_values = new ArrayList();
        }

        /// <summary>
        /// Ganz normaler Ctor
        /// </summary>
        /// <param name="a_columnName"></param>
        /// <param name="a_value"></param>
        public VDValue(string a_columnName, object a_value)
        {
            Column = new VDColumn(a_columnName);
            m_values = new ArrayList();
            m_values.Add(a_value);
        }

        /// <summary>
        /// Ganz normaler Ctor
        /// </summary>
        /// <param name="a_column"></param>
        /// <param name="a_values"></param>
        public VDValue(IVDColumn a_column, object[] a_values)
        {
            Column = a_column;
            m_values = new ArrayList();
            // AddRange throws on a null array.
            m_values.AddRange(a_values);
        }

        /// <summary>
        /// Die zugeordnete Column
        /// </summary>
        public IVDColumn Column { get; set; }

        /// <summary>
        /// Hizufügen eines Werten
        /// </summary>
        /// <param name="a_val"></param>
        public void AddValue(object a_val)
        {
            m_values.Add(a_val);
        }

        /// <summary>
        /// Methode zur Rückgabe eines Stringwertes aus m_values an Position x.
        /// Bytearrays werden als Hex-Darstellung (max. 16 Bytes) geliefert,
        /// sonstige Werte per ToString().
        /// </summary>
        /// <param name="a_idx"></param>
        /// <returns></returns>
        public string GetStringValue(int a_idx)
        {
            if (m_values[a_idx] is string)
            {
                return m_values[a_idx] as string;
            }

            // Only the first 16 bytes are shown, space-separated; a 20-byte array yields 16 hex
            // pairs.
            if (m_values[a_idx] is byte[])
            {
                byte[] bbuf = m_values[a_idx] as byte[];
                if (bbuf.Length > 16)
                {
                    return BitConverter.ToString(bbuf, 0, 16).Replace("-", " ");
                }
                else
                {
                    return BitConverter.ToString(bbuf).Replace("-", " ");
                }
            }

            if (m_values[a_idx] != null)
            {
                return m_values[a_idx].ToString();
            }

            // A null value remains null instead of an empty string.
            return null;
        }

        /// <summary>
        /// Methode zur Rückgabe eines Bytearrays aus m_values an Position x.
        /// Die Rückgabe ist nur zulässig, wenn es sich bei dem Wert um einen
        /// bytearray handelt; Imagewert werden als bytearray gehalten.
        /// </summary>
        /// <param name="a_idx"></param>
        /// <returns></returns>
        public byte[] GetByteValue(int a_idx)
        {
            return m_values[a_idx] as byte[];
        }

        /// <summary>
        /// Double-Wert
        /// </summary>
        /// <param name="a_idx"></param>
        /// <returns></returns>
        public double GetDoubleValue(int a_idx)
        {
            if (m_values[a_idx] is double)
            {
                return (double)m_values[a_idx];
            }

            // Non-double values, including integers and floats, yield 0.0 without conversion.
            return 0.0;
        }

        /// <summary>
        /// Generischer Getter zur Feststellung des im Ergebnistyp 
        /// benötigten Wertes und dessen Rückgabe an den Aufrufer.
        /// </summary>
        /// <param name="a_idx"></param>
        /// <param name="a_valueType"></param>
        /// <returns></returns>
        public object GetValue(int a_idx, Type a_valueType)
        {
            if (a_valueType == typeof(string))
            {
                return GetStringValue(a_idx);
            }
            else if (a_valueType == typeof(byte[]))
            {
                return GetByteValue(a_idx);
            }
            else if (a_valueType == typeof(double))
            {
                return GetDoubleValue(a_idx);
            }

            return null;
        }

        public T GetValue<T>(int a_idx)
        {
            var retVal = GetValue(a_idx, typeof(T));
            // This covers string, byte[] and double; the fallback below handles other stored types
            // whose runtime type already matches T.
            if (retVal != null && retVal is T)
            {
                return (T)retVal;
            }

            // sicherheitshalber bzw. für andere Werte.
            if (m_values[a_idx] != null && m_values[a_idx] is T)
            {
                return (T)m_values[a_idx];
            }

            // An index out of range throws before this line; only a type mismatch ends here.
            return default(T);
        }

        public object GetRawValue(int a_idx)
        {
            return m_values[a_idx];
        }

        public void SetValue(int a_idx, object a_val)
        {
            m_values[a_idx] = a_val;
        }

        public int ValueCount
        {
            get 
            {
                return m_values.Count;
            }
        }

        public void RemoveAllValues()
        {
            m_values.Clear();
        }
    }
}
