/*
 * Tracks paging for sample rows in pages of Rows2Get rows and converts that state to and from
 * MAPIRowCounter. A StartRow of -1 in the MAPIRowCounter marks that no further page exists:
 * Convert writes it when a page came back short or reported no more data, and Create answers any
 * negative start row with null.
 */
using System;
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
   * wrapper class for sample row counter
   */
  public class CLTMAPISampleRowCounter
  {
    public int StartRow;
    /// <summary>
    /// Page size: a page shorter than this is treated as the last one.
    /// </summary>
    public const int Rows2Get = 20;
    public int RowsAdded;
    public bool MoreDataAvailable;

    /**
     * default ctor
     */
    public CLTMAPISampleRowCounter()
    {
    }

    /**
     * copy ctor
     */
    public CLTMAPISampleRowCounter(MAPIRowCounter a_counter)
    {
      if(a_counter != null)
      {
        // Only StartRow is copied; RowsAdded and MoreDataAvailable start at 0 and false.
        StartRow      = a_counter.StartRow;
      }
    }

    /**
     * create 
     */
    public static CLTMAPISampleRowCounter Create(MAPIRowCounter a_counter)
    {
      if(a_counter == null)
      {
        // No incoming counter starts paging from a fresh counter at row 0.
        return new CLTMAPISampleRowCounter();
      }
      if(a_counter.StartRow < 0)
      {
        // A negative start row, such as the -1 written by Convert, yields null.
        return null;
      }
      return new CLTMAPISampleRowCounter(a_counter);
    }

    /**
     * convert
     */
    public static void Convert(CLTMAPISampleRowCounter a_counter, ref MAPIRowCounter a_result)
    {
      if(a_counter == null)
      {
        // A null counter clears the result instead of leaving it unchanged.
        a_result = null;
        return;
      }
      if(a_result == null)
      {
        a_result = new MAPIRowCounter();
      }

      if(a_counter.MoreDataAvailable == false)
      {
        a_result.StartRow = -1;
        return;
      }
      // A short page ends paging even when more data was reported; for example, 12 rows added with
      // a page size of 20 gives -1.
      if(a_counter.RowsAdded < CLTMAPISampleRowCounter.Rows2Get)
      {
        a_result.StartRow = -1;
        return;
      }
      // A full page advances the start row; for example, StartRow 40 with 20 rows added becomes
      // 60.
      a_result.StartRow += a_counter.RowsAdded;
    }
  }


}
