using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.VDir.Adapter;
using static CALBEREL.Atlas.VDir.VDServices;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.XPS;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.VDir.VDSearchService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir {
  /// <summary>
  /// Implements the job base for the XPS adapter search for adapter only.
  /// </summary>
  class VDJobSearchXPSGenerator4Adapter : VDJobSearchXPSGeneratorBase<VDJobSearchXPS4Adapter> {
    private ATQuery m_query;

    public VDJobSearchXPSGenerator4Adapter(ATQuery a_query) {
      m_query = a_query;
    }

    protected override VDJobSearchXPS4Adapter CreateJob(
      IVDVirtualDirectory a_vdir,
      VDEndpointBase a_xpsEp,
      ManualResetEvent a_finishedEvent
    ) {
      return VDJobSearchXPS4Adapter.Create(
        a_vdir,
        a_xpsEp,
        a_finishedEvent,
        m_query );
    }

    protected override VDJobSearchXPS4Adapter CreateJob(
      IVDVirtualDirectory a_vdir,
      VDEndpointBase a_xpsEp,
      ManualResetEvent a_finishedEvent,
      VDContactsFoundDelegate a_contactsFoundCallback,
      VDSearchFinishedDelegate a_searchFinishedCallback,
      ATGuid a_queryKey
    ) {
      // This generator only supports the overload without callbacks; it is used for adapter
      // searches, which run synchronously.
      throw new NotSupportedException( "VDJobSearchXPSGenerator4Adapter should use the other CreateJob" );
    }
  }
  /// <summary>
  /// Implement the job base for the XPS sync search.
  /// </summary>
  class VDJobSearchXPSGeneratorSyncQuery : VDJobSearchXPSGeneratorBase<VDJobSearchXPSSyncQuery> {
    private ATQuery m_query;
    private Func<string, string> m_columnTranslator;

    public VDJobSearchXPSGeneratorSyncQuery(Func<string, string> a_columnTranslator, ATQuery a_query) {
      m_query = a_query;
      m_columnTranslator = a_columnTranslator;
    }

    protected override VDJobSearchXPSSyncQuery CreateJob(
      IVDVirtualDirectory a_vdir,
      VDEndpointBase a_xpsEp,
      ManualResetEvent a_finishedEvent
    ) {
      return VDJobSearchXPSSyncQuery.Create(
        a_vdir,
        a_xpsEp,
        m_columnTranslator,
        m_query,
        a_finishedEvent );
    }

    protected override VDJobSearchXPSSyncQuery CreateJob(
      IVDVirtualDirectory a_vdir,
      VDEndpointBase a_xpsEp,
      ManualResetEvent a_finishedEvent,
      VDContactsFoundDelegate a_contactsFoundCallback,
      VDSearchFinishedDelegate a_searchFinishedCallback,
      ATGuid a_queryKey
    ) {
      // Synchronous queries return results after the wait rather than through callbacks, so the
      // callback overload is not supported.
      throw new NotSupportedException( "VDJobSearchXPSGeneratorSyncQuery should use the other CreateJob" );
    }
  }


  public class VDEndpointXPSMediator : IVDEndpointXPS {

    private const string LogSource = "VDEndpointXPSMediator";

    private const int ServerErrorResult = 200;

    /// <summary>
    /// There shall be no more than one instance.
    /// </summary>
    private VDEndpointXPSMediator() {
    }

    /// <summary>
    /// The singleton instance.
    /// </summary>
    public static VDEndpointXPSMediator Instance = new VDEndpointXPSMediator();

    /// <summary>
    /// This method may be called from the workflow. The method triggers a synchronuous search.
    /// Results are stored in a table.
    /// </summary>
    /// <param name="a_endpointName">Name of XPS endpoint.</param>
    /// <param name="a_query">Query string.</param>
    /// <param name="a_table">Resulting table.</param>
    /// <returns>ResultCode that can be mapped to a CCM message.</returns>
    public int SyncQuery(string a_endpointName, ATQuery a_query, out DataTable a_table) {
      // The table is created before the endpoint lookup so the out parameter is always a valid,
      // possibly empty table, even when ServerErrorResult is returned.
      a_table = VDirCltDefines.AppLinkColumns.CreateTable();

      if (!TryGetVDirsByEndpoint(a_endpointName, out var vdirs2XpsEps))
        return ServerErrorResult;

      bool isXpsQuery = false;
      foreach( var virtualDir in vdirs2XpsEps ) {
        if( virtualDir.Value.GetEndpointType() == "XPS" ) {
          isXpsQuery = true;
          break;
        }
      }

      // Create jobs for search on all VDirs.
      var eventList = CreateManualResetEventList(vdirs2XpsEps);

      // Column names are mapped to schema IDs only when at least one endpoint for this name is of
      // type XPS; otherwise the table column names are used unchanged as IDs.
      var jobGenerator = new VDJobSearchXPSGeneratorSyncQuery(x => isXpsQuery ? FieldMapper.TableColumnToSchemaId( x ) : x, a_query);

      jobGenerator.Create(eventList, vdirs2XpsEps, out var jobList);
      {
        WaitHandle[] waitHandles = eventList.ToArray();
        // Blocks until every job has set its event; there is no timeout, so one job that never
        // signals holds this call forever. WaitHandle.WaitAll also throws when given more than 64
        // handles.
        WaitHandle.WaitAll( waitHandles ); // Wait once per VDir.

        // Merging must follow the wait, since job Results are read without waiting again.
        int result = VDJobSearchXPSResultManager.MergeResultsDataTable( isXpsQuery, jobList, a_table );

        // Jobs are cancelled only after their results are merged, whether or not the merge
        // reported an error.
        jobList.ForEach( j => j.Cancel() );

        return result;
      }
    }

    private bool TryGetVDirsByEndpoint(string a_endpointName, out Dictionary<IVDVirtualDirectory, VDEndpointBase> a_vdirs2XpsEndpoint) {
      a_vdirs2XpsEndpoint = VDEngine.Instance.GetVDirsByEndPoint(a_endpointName);
      // A null or empty mapping counts as a missing endpoint; every public search then returns its
      // empty value or ServerErrorResult without creating jobs.
      if( a_vdirs2XpsEndpoint != null && a_vdirs2XpsEndpoint.Count != 0 && a_vdirs2XpsEndpoint.Values.Count != 0 )
        return true;

      LogDebug( () => "SyncQuery. Endpoint is missing. No search is executed." );
      return false;
    }
    /// <summary>
    /// This method may be called from the workflow. The method triggers a synchronuous search.
    /// Results are provided as list of VDRecords.
    /// </summary>
    /// <param name="a_endpointName">Name of XPS endpoint.</param>
    /// <param name="a_query">Query string.</param>
    /// <param name="a_results">Resulting list of VDRecords containing results for min card.</param>
    /// <returns>ResultCode that can be mapped to a CCM message.</returns>
    public int SyncQuery(string a_endpointName, ATQuery a_query, out List<VDRecord> a_results) {
      if( !TryGetVDirsByEndpoint(a_endpointName, out var vdirs2XpsEps) ) {
        a_results = new List<VDRecord>();
        return ServerErrorResult;
      }

      // Create jobs for search on all VDirs.
      var eventList = CreateManualResetEventList(vdirs2XpsEps);

      var jobGenerator = new VDJobSearchXPSGeneratorSyncQuery(x => x, a_query);
      jobGenerator.Create(eventList, vdirs2XpsEps, out var jobList);

      WaitHandle[] waitHandles = eventList.ToArray();
      WaitHandle.WaitAll( waitHandles ); // Wait once per VDir.

      int result = VDJobSearchXPSResultManager.MergeResults( jobList, out a_results );

      jobList.ForEach( j => j.Cancel() );

      return result;
    }

    /// <summary>
    /// This metthod may be called from the workflow. The method triggers an asynchronuous search and returns immediately.
    /// Found results are provided by a callback.
    /// </summary>
    /// <param name="a_endpointName">Name of XPS endpoint.</param>
    /// <param name="a_queryKey">Query key. It shall be used for asynchronuous results.</param>
    /// <param name="a_query">Query string.</param>
    /// <param name="a_callbackContactsFound">Callback called when contacts are found.</param>
    /// <param name="a_callbackSearchFinished">Callback called when search is finished.</param>
    /// <returns>ResultCode that can be mapped to a CCM message.</returns>
    public int QueryForAsynchronousSearch(string a_endpointName, ATGuid a_queryKey, ATQuery a_query, VDContactsFoundDelegate a_callbackContactsFound, VDSearchFinishedDelegate a_callbackSearchFinished) {
      if( !TryGetVDirsByEndpoint(a_endpointName, out var vdirs2XpsEps) ) {
        // The finished callback fires synchronously on the failure path, so callers get a
        // ServerError notification with zero results as well as the return code.
        a_callbackSearchFinished( a_queryKey, VDCSearchFinishedReason.Failed, 0 );
        return ServerErrorResult;
      }

      // Create jobs for search on all VDirs.
      var eventList = CreateManualResetEventList( vdirs2XpsEps );

      var jobGenerator = new VDJobSearchXPSGeneratorAsyncQuery(x => x, a_query);
      jobGenerator.Create( eventList, vdirs2XpsEps, out var jobList, a_callbackContactsFound, a_callbackSearchFinished, a_queryKey );

      // Although results arrive by callback, this call still blocks until all jobs signal, so it
      // does not return before the search ends.
      WaitHandle[] waitHandles = eventList.ToArray();
      WaitHandle.WaitAll( waitHandles ); // Wait once per VDir.

      // The merged list is discarded; only the aggregated result code matters here, as records
      // were already delivered through the callbacks.
      int result = VDJobSearchXPSResultManager.MergeResults( jobList, out var results );

      jobList.ForEach( j => j.Cancel() );

      return result;
    }

    /// <summary>
    /// Gets list of adapter names that match the specified query. (Replacement for CollectAdapterData()).
    /// </summary>
    /// <param name="a_endpointName">Name of the endpoint.</param>
    /// <param name="a_query">Query.</param>
    /// <returns>List of adapter names.</returns>
    public ArrayList GetAvailableAdapterNames(string a_endpointName, ATQuery a_query) {
      if( !TryGetVDirsByEndpoint(a_endpointName, out var vdirs2XpsEps) )
        return new ArrayList();

      // Create jobs for search on all VDirs.
      var eventList = CreateManualResetEventList( vdirs2XpsEps );

      var jobGenerator = new VDJobSearchXPSGenerator4Adapter(a_query);
      jobGenerator.Create(eventList, vdirs2XpsEps, out var jobList);

      WaitHandle[] waitHandles = eventList.ToArray();
      WaitHandle.WaitAll( waitHandles ); // Wait once per VDir.

      return VDJobSearchXPSResultManager.GetAdapterNames( jobList );
    }

    /// <summary>
    /// Gets list of adapter infos that match the specified query.
    /// </summary>
    /// <param name="a_endpointName">Name of the endpoint.</param>
    /// <param name="a_query">Query.</param>
    /// <returns>List of adapter infos.</returns>
    public SortedList<string, Tuple<string, string>> GetAvailableAdapterInfos(string a_endpointName, ATQuery a_query) {
      if( !TryGetVDirsByEndpoint(a_endpointName, out var vdirs2XpsEps) )
        return new SortedList<string, Tuple<string, string>>();

      // Create jobs for search on all VDirs.
      var eventList = CreateManualResetEventList( vdirs2XpsEps );

      var jobGenerator = new VDJobSearchXPSGenerator4Adapter(a_query);
      jobGenerator.Create(eventList, vdirs2XpsEps, out var jobList);

      WaitHandle[] waitHandles = eventList.ToArray();
      WaitHandle.WaitAll( waitHandles ); // Wait once per VDir.

      return VDJobSearchXPSResultManager.GetAdapterInfos( jobList );
    }

    /// <summary>
    /// Gets list of adapter infos that match the specified query.
    /// </summary>
    /// <param name="a_endpointName">Name of the endpoint.</param>
    /// <param name="a_query">Query.</param>
    /// <returns>List of CALBEREL.Atlas.VDir.Contacts.IVDCAdapter.</returns>
    public List<IVDCAdapter> GetAvailableAdapters(string a_endpointName, ATQuery a_query) {
      if( !TryGetVDirsByEndpoint(a_endpointName, out var vdirs2XpsEps) )
        return new List<IVDCAdapter>();

      // Create jobs for search on all VDirs.
      var eventList = CreateManualResetEventList( vdirs2XpsEps );

      var jobGenerator = new VDJobSearchXPSGenerator4Adapter(a_query);
      jobGenerator.Create(eventList, vdirs2XpsEps, out var jobList);

      WaitHandle[] waitHandles = eventList.ToArray();
      WaitHandle.WaitAll( waitHandles ); // Wait once per VDir.

      var adapters = VDJobSearchXPSResultManager.GetAdapters( jobList );

      return AdapterInfoBuilder.Build( adapters.Values.ToList(), VDCProvider.VDir );
    }

    /// <summary>
    /// Gets the adapter object for the specified adapter.
    /// </summary>
    /// <param name="a_endpointName">Name of the endpoint.</param>
    /// <param name="a_query">The query.</param>
    /// <param name="a_adapterDN">Adapter DN that shall be found.</param>
    /// <returns>Adapter object for the specified DN, or null if not found.</returns>
    public IVDCAdapter GetAdapter(string a_endpointName, ATQuery a_query, string a_adapterDN) {
      if( !TryGetVDirsByEndpoint(a_endpointName, out var vdirs2XpsEps) )
        return null;

      // Create jobs for search on all VDirs.
      var eventList = CreateManualResetEventList( vdirs2XpsEps );

      var jobGenerator = new VDJobSearchXPSGenerator4Adapter(a_query);
      jobGenerator.Create(eventList, vdirs2XpsEps, out var jobList);

      WaitHandle[] waitHandles = eventList.ToArray();
      WaitHandle.WaitAll( waitHandles ); // Wait once per VDir.

      VDAdapterBase adapter;
      // A DN that is present but maps to null is treated the same as a missing DN.
      if( !VDJobSearchXPSResultManager.GetAdapters( jobList ).TryGetValue( a_adapterDN, out adapter ) || adapter == null )
        return null;

      // Build is given exactly one adapter, so index 0 assumes it returns one entry per input.
      return AdapterInfoBuilder.Build( new List<VDAdapterBase>() { adapter }, VDCProvider.VDir ) [0];
    }

    /// <summary>
    /// Determines whether endpoint active .
    /// </summary>
    /// <param name="a_epName">Name of endpoint.</param>
    /// <param name="a_isActive"> A flag value, True indicates endpoint is running/active and False indicates endpoint is not active</param>
    /// <returns>Returns True if endpoint active status is retrive successfully otherwise false, False indicates fail to
    /// fetch endpoint status</returns>
    public bool TryIsActive(string a_epName, out bool a_isActive) {
      bool result = true; //Successfully fetched endpoint status
      a_isActive = false;
      try {
        var vdirs2XpsEndpoint = VDEngine.Instance.GetVDirsByEndPoint( a_epName );
        // A missing endpoint is reported as a successful lookup with a_isActive false; false is
        // returned only when an exception occurs.
        if( vdirs2XpsEndpoint == null || vdirs2XpsEndpoint.Count == 0 )
          return true;

        // The mapping values are filtered by name again, so entries for other endpoints never
        // count as active.
        var endpoints = vdirs2XpsEndpoint.Values.Where(ep => ep.Name == a_epName);
        if( !endpoints.Any() )
          return true;

        IEnumerable<VDEndpointBase> endpointActive = endpoints.Where(ep => ep.State == VDEndpointState.Active);
        if( endpointActive != null && endpointActive.Count() > 0 ) {
          a_isActive = true;
        }
      } catch( Exception ) {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Creates the manual reset events for given VDirs 
    /// </summary>
    /// <param name="a_vdirs2XpsEps">Dictionary of VD to EP for the XPS</param>
    private List<ManualResetEvent> CreateManualResetEventList(Dictionary<IVDVirtualDirectory, VDEndpointBase> a_vdirs2XpsEps) {
      var eventList = new List<ManualResetEvent>();
      // One unsignalled event per VDir; the generator is expected to pair each event with one job
      // and set it when that job finishes, or the WaitAll calls never return.
      for( int i = 0; i < a_vdirs2XpsEps.Count; i++ ) {
        eventList.Add( new ManualResetEvent( false ) );
      }

      return eventList;
    }

    /// <summary>
    /// The message is built lazily, so no string work happens when debug logging is off.
    /// </summary>
    private void LogDebug(Func<string> getMessage) {
      try {
        if( Log.Common.IsDebugEnabled ) {
          Log.Common.LOG_DEBUG( LogSource, getMessage() );
        }
      } catch( Exception ex ) {
        ((IATLog)Log.Common).ERROR( ex, null, ATLogLevel.Warning );// Do not allow exceptions on logging.
      }
    }
  }

  static class VDJobSearchXPSResultManager {
    private const int ResultSuccess = 0;
    private const int ResultError = 1;

    private static object m_sync = new object();

    /// <summary>
    /// Merges results of all jobs to one result list.
    /// </summary>
    /// <typeparam name="T">VDJobSearchXPSBase kind</typeparam>
    /// <param name="a_jobs">List of jobs.</param>
    /// <param name="a_results">Resulting results.</param>
    public static int MergeResults<T>(List<T> a_jobs, out List<VDRecord> a_results) where T : VDJobSearchXPSBase {
      a_results = null;
      // A nonzero job code overwrites the aggregate, so when several jobs fail the code of the
      // last failing job in list order is the one returned.
      int aggregatedResult = ResultSuccess;
      lock( m_sync ) {
        foreach( var job in a_jobs ) {
          if( job.ResultCode != ResultSuccess )
            aggregatedResult = job.ResultCode;

          // The first job's own Results list becomes the merged list and later jobs are appended
          // to it, so that job's list grows in place; a job whose Results is null here makes the
          // next AddRange throw.
          if( a_results == null )
            a_results = job.Results;
          else
            a_results.AddRange( job.Results );
        }
      }

      // Make sure there is empty result instead of null if there was an error before.
      if( a_results == null ) {
        a_results = new List<VDRecord>();
        aggregatedResult = ResultError;
      }

      return aggregatedResult;
    }

    public static int MergeResultsDataTable(bool a_isXpsQuery, List<VDJobSearchXPSSyncQuery> a_jobs, DataTable a_resultTable) {
      int result = MergeResults( a_jobs, out var results );
      if( result == ResultError )
        return result;

      ConvertVDRecords2DataTable( a_isXpsQuery, results, a_resultTable );

      return result;
    }

    private static void ConvertVDRecords2DataTable(bool a_isXpsQuery, List<VDRecord> a_records, DataTable a_resultTable) {
      foreach( VDRecord a_rec in a_records ) {
        FillTable( a_isXpsQuery, a_rec, a_resultTable );
      }
    }

    private static void FillTable(bool a_isXpsQuery, VDRecord a_sourceRecord, DataTable a_resultTable) {
      // A row that throws while being filled or added is dropped as a whole, not just the
      // offending column.
      try {
        DataRow rowToAdd = a_resultTable.NewRow();
        FillRow( a_isXpsQuery, rowToAdd, a_sourceRecord );
        a_resultTable.Rows.Add( rowToAdd );
      } catch( Exception ) {
        // ignore columns that are not defined in resultssheme
      }
    }

    /// <summary>
    /// Converts a VDRecord to a DataRow
    /// </summary>
    private static void FillRow(bool a_isXpsQuery, DataRow a_row, VDRecord a_result) {
      foreach( VDValue att in a_result ) {
        string key;
        if (a_isXpsQuery) {
          key = FieldMapper.SchemaIdToTableColumn( att.Column.ID.ToString() );
        }
        else {
          key = att.Column.ID.ToString();
        }

        // Attributes with no mapped column, or whose column is absent from the table, are skipped;
        // only the first raw value of each attribute is stored.
        if( key != null && a_row.Table.Columns.Contains( key ) ) {
          a_row[key] = att.GetRawValue( 0 );
        }
      }
    }

    /// <summary>
    /// Gets a list of adapter names.
    /// </summary>
    public static ArrayList GetAdapterNames(List<VDJobSearchXPS4Adapter> a_jobs) {
      lock( m_sync ) {
        HashSet<string> adapterSet = new HashSet<string>();
        foreach( var job in a_jobs ) {
          // Names are de-duplicated across VDirs; the order of the returned list is not defined.
          adapterSet.UnionWith( job.AvailableAdapterInfos.Keys );
        }

        return new ArrayList( adapterSet.ToList() );
      }
    }

    /// <summary>
    /// Gets a sorted list of adapter informations.
    /// </summary>
    public static SortedList<string, Tuple<string, string>> GetAdapterInfos(List<VDJobSearchXPS4Adapter> a_jobs) {
      lock( m_sync ) {
        SortedList<string, Tuple<string, string>> adapterList = new SortedList<string, Tuple<string, string>>();
        foreach( var job in a_jobs ) {
          foreach( string adapter in job.AvailableAdapterInfos.Keys ) {
            // When several jobs report the same adapter, the info from the last job in the list
            // wins.
            adapterList[adapter] = job.AvailableAdapterInfos[adapter];
          }
        }

        return adapterList;
      }
    }

    /// <summary>
    /// Gets a dictionary of adapters.
    /// </summary>
    /// <param name="a_jobs">Jobs that provide adapters.</param>
    /// <returns>Dictionary of adapters, key is the adapter DN.</returns>
    public static Dictionary<string, VDAdapterBase> GetAdapters(List<VDJobSearchXPS4Adapter> a_jobs) {
      lock( m_sync ) {
        var result = new Dictionary<string, VDAdapterBase>();
        foreach( var job in a_jobs ) {
          foreach( string adapterDN in job.AvailableAdaptersByDN.Keys )
            result[adapterDN] = job.AvailableAdaptersByDN[adapterDN];
        }

        return result;
      }
    }
  }
}
