/*
 * Holds one MAPI property column and the list of values found for it, and exposes them through
 * IVDValue as strings, byte arrays or raw objects. CLTMAPIRecord merges values with the same tag
 * through the internal AddValue overload, so one instance can gather several values. Null values
 * are skipped on add, and the Column setter keeps only IMAPIColumn instances.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /** 
   * value adapter
   */
  internal class CLTMAPIValue : IVDValue
  {
    /** column */
    private IMAPIColumn m_column;

    /** column values */
    private List<object> m_values = new List<object>();

    /**
     * default ctor
     */
    public CLTMAPIValue()
    {
      m_column = null;
    }
    
    /**
     * init ctor
     */
    public CLTMAPIValue(UInt32 PropTag, String a_value)
    {
      // The column is built from the property tag, and a null value leaves the list empty.
      m_column = new MAPICol(PropTag);
      if(a_value != null)
      {
        m_values.Add(a_value);
      }
    }
    
    /**
     * init ctor
     */
    public CLTMAPIValue(IVDColumn a_column, String[] a_values)
    {
      this.Column = a_column;
      // AddRange throws on a null array, and any null elements inside it are kept.
      m_values.AddRange(a_values);
    }
    
    /**
     * init ctor
     */
    public CLTMAPIValue(UInt32 PropTag, Object a_value)
    {
      m_column = new MAPICol(PropTag);
      if(a_value != null)
      {
        m_values.Add(a_value);
      }
    }
    
    /**
     * init ctor
     */
    public CLTMAPIValue(IVDColumn a_column, Object[] a_values)
    {
      this.Column = a_column;
      m_values.AddRange(a_values);
    }

    /** column */
    public IVDColumn Column
    {
      get
      {
        return m_column;
      }

      set
      {
        // A column that is not an IMAPIColumn is stored as null, and CLTMAPIRecord.AddValue then
        // ignores the value.
        m_column = value as IMAPIColumn;
      }
    }

    /** add value */
    public void AddValue(object a_val)
    {
      if(a_val == null)
      {
        return;
      }

      m_values.Add(a_val);
    }

    /** get string value */
    public String GetStringValue(int a_idx)
    {
      // An index outside the list throws from List<T>, not null.
      if( m_values[a_idx] is string)
      {
        return m_values[a_idx] as String;
      }
      else if( m_values[a_idx] is byte[] )
      {
        byte[] rval = m_values[a_idx] as Byte[];

        const int MAX_LEN = 16;
        if(rval.Length > MAX_LEN)
        {
          // Byte arrays become space-separated hex pairs cut to the first 16 bytes; for example,
          // bytes 1 and 255 give "01 FF", and a 20-byte array shows only 16 pairs.
          return BitConverter.ToString(rval,0,MAX_LEN).Replace("-", " ");
        }
        return BitConverter.ToString(rval).Replace("-", " ");
      }
      else if( m_values[a_idx] is Object )
      {
        return m_values[a_idx].ToString();
      }
      // Reached only for a null element, since any other object matches the test above.
      return (String)null;
    }

    /** get byte[] value */
    public byte[] GetByteValue(int a_idx)
    {
      // Returns null when the stored value is not a byte array.
      return m_values[a_idx] as byte[];
    }

    /** get value by type */
    public Object GetValue(int a_idx, Type a_valueType)
    {
      if( a_valueType == typeof(String) )
      {
        return this.GetStringValue(a_idx);
      }
      
      if( a_valueType == typeof(byte[]) )
      {
        return this.GetByteValue(a_idx);
      }

      // Only string and byte[] are supported; every other requested type yields null.
      return null;
    }

    /** 
      * get raw value 
    */
    public object GetRawValue(int a_idx)
    {
      return m_values[a_idx];
    }

    /** set value by type */
    public void SetValue(int a_idx, Object a_val)
    {
      m_values[ a_idx ] = a_val;
    }

    /** returns  number of values */
    public int ValueCount
    {
      get
      {
        return m_values.Count;
      }
    }

    /** removes all values */
    public void RemoveAllValues()
    {
      m_values.Clear();
    }

    /** 
     * get column 
     */
    internal IMAPIColumn GetCol()
    {
      return m_column;
    }

    /** 
     * add values
     */
    internal void AddValue(CLTMAPIValue a_val)
    {
      if(a_val == null)
      {
        return;
      }
      // Appends all values of the other instance, keeping its order, and ignores its column.
      m_values.AddRange(a_val.m_values);
    }
    
    /** 
     * add values
     */
    internal void AddValue(String a_val)
    {
      if(a_val == null)
      {
        return;
      }
      m_values.Add(a_val);
    }

  }
}
