/*
 * Bundles everything needed to fill a sample-row result: the DataTable that receives rows, the
 * columns and tag-to-name map keyed by property tag, a size limit, a paging counter and caller
 * data. It is a plain holder with no logic of its own, so every property simply stores and returns
 * what the caller assigns, and none of them is checked or defaulted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.LDAP;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;



namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /**
   * wrapper class for sample rows
   */
  public class CLTMAPISampleRowArguments 
  {
    /** row size limit */
    private int m_sizeLimit;
    /** datatable for results*/
    private DataTable m_table;
    /** row counter */
    private CLTMAPISampleRowCounter m_rowCounter;
    /** columns */
    private Dictionary<UInt32, IMAPIColumn> m_columns;
    /** tag map */
    private Dictionary<UInt32, String> m_tagMap;
    /** user data */
    private Object m_userData;

    /** datatable for results */
    public DataTable Table
    {
      get
      {
        return m_table;
      }
      set
      {
        m_table = value;
      }
    }

    /** columns */
    public Dictionary<UInt32, IMAPIColumn> Columns
    {
      get
      {
        return m_columns;
      }
      set
      {
        m_columns = value;
      }
    }

    /** max number of values */
    public int SizeLimit
    {
      get
      {
        return m_sizeLimit;
      }
      set
      {
        m_sizeLimit = value;
      }
    }

    /** row counter */
    public CLTMAPISampleRowCounter RowCounter
    {
      get
      {
        return m_rowCounter;
      }
      set
      {
        m_rowCounter = value;
      }
    }

    /** user data */
    public Object UserData
    {
      get
      {
        return m_userData;
      }
      set
      {
        m_userData = value;
      }
    }
    
    /** tag map */
    public Dictionary<UInt32, String> TagMap
    {
      get
      {
        return m_tagMap;
      }
      set
      {
        m_tagMap = value;
      }
    }
  }
}
