/*
 * Represents a user's membership in one call-center queue. It carries change-notifying Level and
 * Position values that only code in the assembly can set, plus a lazily built WCF extension
 * collection that hides the base class's members of the same names.
 */
using System.Linq.Expressions;
using System.ServiceModel;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
#pragma warning disable 0109
  public class ATCallCenterQueueAgent : ATCallCenterBaseUser, IATExtensibleObject<ATCallCenterQueueAgent>
  {
    public ATCallCenterQueue Queue { get; internal set; }

    [ATSupportPropertyChangedAttribute(true)]
    public int Position
    {
      get { return AutoGet(0); }
      internal set
      { 
        AutoSet(value);
      }
    }

    [ATSupportPropertyChangedAttribute(true)]
    public int Level
    {
      get { return AutoGet(0); }
      internal set
      { 
        AutoSet(value);
      }
    }

    internal ATCallCenterQueueAgent(ATUri a_xmppAddress, string a_displayName = "", ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown, IATLog a_log = null, bool a_readonly = false) : base(a_xmppAddress, a_displayName, a_objectState, a_log, a_readonly)
    {
    }

    public override string ToString()
    {
      // Queue must already be assigned or this throws; a null or empty name falls back to the
      // queue ID, so ID 7 with level 2 and position 1 gives "7 (2, 1)".
      string queueName = string.IsNullOrEmpty(Queue.Name) ? Queue.ID.ToString() : Queue.Name;
      return string.Format("{0} ({1}, {2})", queueName, Level, Position);
    }
    #region ATExtension System.ServiceModel
    #region IExtensibleObject<ATCallCenterQueueAgent>

    public new IExtensionCollection<ATCallCenterQueueAgent> Extensions
    {
      get
      {
        // CompareExchange stores the new collection only if the field is still null, so concurrent
        // first reads all return the same instance and any extra collection built by a losing
        // thread is discarded.
        if (m_extensions == null)
          System.Threading.Interlocked.CompareExchange(
              ref m_extensions,
              new ExtensionCollection<ATCallCenterQueueAgent>(this),
              null
          );
        return m_extensions;
      }
    }

    /// <summary>
    /// A collection that was never created gives null, and the lifted comparison null &gt; 0 is
    /// false.
    /// </summary>
    public new bool HasExtensions => m_extensions?.Count > 0;

    public new void ClearExtensions()
    {
      m_extensions?.Clear();
    }

    private IExtensionCollection<ATCallCenterQueueAgent> m_extensions;

    #endregion
    #endregion

    #region ATProperty Level and Position attached ATProperty

    public static readonly ATPropertyInfo LevelProperty = ATPropertyInfo.Create<ATCallCenterQueueAgent>(cc => cc.Level, true, false);

    public static readonly ATPropertyInfo PositionProperty = ATPropertyInfo.Create<ATCallCenterQueueAgent>(cc => cc.Position, true, false);
    #endregion
  }
#pragma warning restore 0109
}
