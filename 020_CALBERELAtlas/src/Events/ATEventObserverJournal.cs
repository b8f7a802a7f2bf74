/*
 * Subscribes the client to journal events from the server's events distributor. The constructor
 * opens a contract wrapper with this object as the callback, Initialize then calls the contract's
 * Init once through reflection, and Dispose releases the wrapper before the base class cleans up.
 * The user guid and language name are read from the wrapper's user info.
 */
using System;
using System.IO;

using Unity;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Events.Wcf.Contracts;

namespace CALBEREL.Atlas.Events
{
  /// <summary>
  /// Implements the journal callback contract itself, so callbacks from the server arrive on this
  /// instance.
  /// </summary>
  public class ATEventObserverJournal : ATEventObserver, IATEventsDistributorJournalCallbackContract
  {
    //******************************************************************
    public ATEventObserverJournal(IUnityContainer unity)
    {
      ContractWrapper = ATContractWrapper<IATEventsDistributorJournalContract, IATEventsDistributorJournalCallbackContract>.Create(unity, this);

      // Stays false until Init has succeeded on the server.
      Initialized = false;
    }
    //******************************************************************
    public override string UserGuid
    {
      get
      {
        // Null while no wrapper or user info is present, rather than throwing.
        if (ContractWrapper == null
          || ContractWrapper.UserInfo == null)
          return null;

        return ContractWrapper.UserInfo.Guid.ToString();
      }
    }
    //******************************************************************
    public override string UserLanguageName
    {
      get
      {
        if (ContractWrapper == null
          || ContractWrapper.UserInfo == null)
          return null;

        return ContractWrapper.UserInfo.LanguageName;
      }
    }
    //******************************************************************
    private ATContractWrapper<IATEventsDistributorJournalContract, IATEventsDistributorJournalCallbackContract> ContractWrapper { get; set; }
    //******************************************************************
    public override void Initialize()
    {
      if (!Initialized)
      {
        var contractWrapper = ContractWrapper;
        if (contractWrapper != null)
        {
          // Init is found by name via reflection; a contract without a public Init method throws
          // MethodAccessException instead.
          var initMethod = typeof(IATEventsDistributorJournalContract).GetMethod("Init");
          if (initMethod != null)
          {
            try
            {
              // Any failure, including exceptions from Init, is swallowed and leaves Initialized
              // false, so a later Initialize call tries again.
              initMethod.Invoke(contractWrapper.Interface, null);

              Initialized = true;
            }
            catch { }
          }
          else
            throw new MethodAccessException(String.Format("Der Kontrakt \"{0}\" muss eine Methode \"Init\" implementieren. Bitte korrigieren Sie entspr. den Kontrakt.", typeof(IATEventsDistributorJournalContract).Name));
        }
        else
          throw new MethodAccessException("Sie müssen die Eigenschaft \"ContractWrapper\" im Konstruktor der erbenden Klasse festlegen, bevor Sie die Methode \"Init\" aufrufen.");
      }
    }
    //******************************************************************
    public override void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    //******************************************************************
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Errors from disposing the wrapper are swallowed so the base Dispose still runs.
        try
        {
          var contractWrapper = ContractWrapper;
          if (contractWrapper != null)
            contractWrapper.Dispose();
        }
        catch { }
      }

      base.Dispose(disposing);
    }
  }
}
