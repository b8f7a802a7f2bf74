/*
 * Wraps a duplex conference service: the constructor builds the contract wrapper with this
 * instance as the callback target, so pushed changes reach OnUpdate and are re-raised as Update.
 * GetAllAsync connects, then pages through the current user's conferences by passing each reply's
 * DateTime cursor back until it is null. Dispose releases the wrapper once, whether called
 * directly or from the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;

using Unity;

namespace CALBEREL.Atlas.Conference
{
  /// <summary>
  /// Proxy class that encapsulates WS interface.
  /// </summary>
  public class ConferenceViewClient : IDisposable, IConferenceViewCallbackContract
  {
    private readonly ATContractWrapper<IConferenceViewContract, IConferenceViewCallbackContract> m_service;
    private readonly IATLog m_log;
    private bool m_disposed;

    /// <summary>
    /// Event that arrives when something changes.
    /// </summary>
    public event EventHandler<ConferenceEntriesResult> Update;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ConferenceViewClient (IUnityContainer a_unity, IATLog a_log)
    {
      // A null log falls back to ATLogVerifier.Instance, so m_log is never null afterwards.
      m_log = a_log ?? ATLogVerifier.Instance;
      // Passing this registers the instance as the receiver of service callbacks such as OnUpdate.
      m_service = ATContractWrapper<IConferenceViewContract, IConferenceViewCallbackContract>.Create (a_unity, this);
    }

    ~ConferenceViewClient ()
    {
      Dispose (false);
    }

    public void Dispose ()
    {
      Dispose (true);
      GC.SuppressFinalize (this);
    }

    /// <summary>
    /// Dispose.
    /// </summary>
    protected virtual void Dispose (bool a_disposing)
    {
      // The flag is set before disposing, so repeated or finalizer calls release the wrapper only
      // once.
      if (m_disposed == false)
      {
        m_disposed = true;
        ATCSServices.SafeDispose (m_service, a_disposing);
      }
    }

    /// <summary>
    /// Event - update conferences.
    /// </summary>
    public void OnUpdate (ConferenceEntriesResult a_data)
    {
      // With no subscribers the update is silently dropped.
      Update?.Invoke (this, a_data);
    }

    /// <summary>
    /// Retrieve all conferences asynchronously.
    /// </summary>
    public async Task<ConferenceEntriesResult> GetAllAsync ()
    {
      try
      {
        // Client versions below 39 get an empty GetAll result without any service call.
        if ((int) m_service.ClientVersion < 39)
        {
          return new ConferenceEntriesResult
          {
            ConferenceEntries = new List<Telephony.Conference.ATTSetupConference> (),
            Action = ConferenceEntriesResultActions.GetAll
          };
        }

        m_log.TRACE (() => "BEGIN ConferenceViewClient.GetAllAsync.");
        m_log.TRACE (() => "Calling Alive");
        m_service.Interface.Connect ();

        m_log.TRACE (() => "Calling GetConferencesForUserAsync");
        var result = new List<Telephony.Conference.ATTSetupConference> ();
        // A null cursor requests the first page.
        Tuple<DateTime?, List<Telephony.Conference.ATTSetupConference>> chunk =
          await m_service.Interface.GetConferencesForUserAsync (m_service.UserInfo.Guid, null).ConfigureAwait (false);

        if (chunk?.Item2 != null)
        {
          result.AddRange (chunk.Item2);

          // Item1 is the continuation cursor: replies carrying cursors t1, t2, then null produce
          // three calls in total.
          while (chunk.Item1 != null)
          {
            chunk = await m_service.Interface.GetConferencesForUserAsync (m_service.UserInfo.Guid, chunk.Item1).ConfigureAwait (false);

            if (chunk?.Item2 != null)
            {
              result.AddRange (chunk.Item2);
            }
          }
        }

        m_log.TRACE (() => $"END ConferenceViewClient.GetAllAsync. Found {result.Count} comference(s): [" + string.Join (Environment.NewLine, result) + "].");
        return new ConferenceEntriesResult
        {
          ConferenceEntries = result,
          Action = ConferenceEntriesResultActions.GetAll
        };
      }
      catch (Exception ex)
      {
        // The failure is logged and rethrown with its original stack.
        m_log.ERROR (() => $"EXCEPTION ConferenceViewClient.GetAllAsync: {ex}");
        throw;
      }
    }
  }
}
