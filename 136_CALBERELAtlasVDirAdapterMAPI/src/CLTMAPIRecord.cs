/*
 * Holds one MAPI result row as a dictionary from property tag to CLTMAPIValue and serves it to the
 * mapping through IVDRecord lookups by tag. SetRow rebuilds the dictionary from a
 * MAPIMessageSearchResult and can pass each value through CLTMAPIMessageResultEncoder.Decode,
 * while AddValue adds values one at a time and appends to the entry already stored under the same
 * tag. The dictionary is created lazily, so lookups on a record that was never filled return
 * false.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /** 
   * maps a search result row by column number to a column value object
   */
  public class CLTMAPIRecord : IVDRecord
  {

    /** search result set */
    private  Dictionary<UInt32, CLTMAPIValue> m_row;

    /**
     * default ctor
     */
    public CLTMAPIRecord()
    {
      ;
    }

    /** 
     * get value
     */
    public Boolean TryGetValue(Object a_key, out IVDValue a_value, Object a_param)
    {
      a_value = null;

      if(m_row == null)
      {
        return false;
      }

      // The key must be a boxed UInt32; a boxed int such as 5 fails this test and returns false.
      // a_param is not used.
      if (!( a_key is UInt32 ))
      {
        return false;
      }

      UInt32 a_tag;

      try
      {
        a_tag = (UInt32)a_key;
      }
      catch
      {
        return false;
      }

      CLTMAPIValue theValue;
      if(m_row.TryGetValue(a_tag, out theValue))
      {
        a_value = (IVDValue)theValue;
        return true;
      }
      return false;
    }

    /** 
     * get value
     */
    public Boolean TryGetValue(Object a_key, out IVDValue a_value)
    {
      return this.TryGetValue(a_key, out a_value, null);
    }

    /** 
     * add value (adds to array) 
     */
    public void AddValue(IVDValue a_value)
    {
      // Only CLTMAPIValue instances with a column are accepted; anything else is dropped without
      // error.
      CLTMAPIValue theValue = a_value as CLTMAPIValue;
      if(theValue == null)
      {
        return;
      }
      if(theValue.GetCol() == null)
      {
        return;
      }

      UInt32 a_tag = theValue.GetCol().GetTag();

      if(m_row == null)
      {
        m_row = new Dictionary<UInt32,CLTMAPIValue>();
      }
      CLTMAPIValue existVal = null;
      // A value whose tag is already present is merged into the existing entry instead of being
      // stored twice.
      if(m_row.TryGetValue(a_tag, out existVal))
      {
        existVal.AddValue(theValue);
        return;
      }
      m_row.Add(a_tag, theValue);
      return;
    }

    /**
     * sets a result row
     */
    public void SetRow(MAPIMessageSearchResult row, bool bUseDecoder)
    {
      if(row == null)
      {
        return;
      }
      // parseRow clears the dictionary, so each call replaces the previous row rather than adding
      // to it.
      parseRow(row, bUseDecoder);
    }

    /** 
     * convert a row to a dictionary
     */
    Dictionary<UInt32, CLTMAPIValue> parseRow(MAPIMessageSearchResult a_row, bool bUseDecoder)
    {
      if(m_row == null)
      {
        m_row = new Dictionary<UInt32,CLTMAPIValue>();
      }
      // Clearing here drops values from any earlier SetRow or AddValue before the new row is read.
      m_row.Clear();

      int rowCount = a_row.Count;
      if(rowCount < 1)
      {
        // An empty result row leaves the record empty, and lookups then return false.
        return m_row;
      }

      object val;
      MAPIMessageSearchResultValue rowVal;
      String colVal = null;
      String strVal = null;
      UInt32 tagName;

      // Values under CONTENTS_TAG bypass the decoder and are kept as a string.
      const UInt32 CONTENTS_TAG = 0x0FFF0102;
      for(int i = 0; i<rowCount; i++)
      {
        rowVal = a_row[i];
        if(rowVal == null)
        {
          continue;
        }
        tagName = (UInt32)rowVal.TagName;
        if(CONTENTS_TAG == tagName)
        {
          strVal      = rowVal.TagValue;
          // A null contents value is stored as an empty string, so the tag is always present when
          // the row carries it.
          colVal      = (strVal != null) ? strVal : "";
          m_row.Add(CONTENTS_TAG,new CLTMAPIValue(CONTENTS_TAG, colVal ) ) ;
        }
        else
        {
          if(bUseDecoder == true)
          {
            // With bUseDecoder set, the decoder produces the stored object; otherwise the raw
            // TagValue is stored.
            CLTMAPIMessageResultEncoder.Decode( rowVal, out val);
          }
          else
          {
            val = rowVal.TagValue;
          }
          // Dictionary.Add throws on a duplicate key, so each tag may appear only once in a row.
          m_row.Add( tagName, new CLTMAPIValue(tagName, val) ) ;
        }
      }

      return m_row;
    }
  }
}
