/*
 * Represents one call center user in a container and keeps its role flags in step with its
 * optional agent and supervisor objects. The internal Set* methods change the role bits together
 * with those objects; SetAgent and SetSuperVisor then ask the container's service to update its
 * own queues. Close and SetOffline pass down to the agent and supervisor. SetOnline takes the
 * server's data and adds or drops the supervisor and prospective-agent roles depending on whether
 * each item is present. Extensions are created lazily on first access.
 */
using System;
using System.ServiceModel;
using CALBEREL.Atlas.CallCenter.Info;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.CallCenter.API
{
  public class ATCallCenterUser : ATCallCenterBaseUser, IATExtensibleObject<ATCallCenterUser>
  {
    public ATCallCenterContainer Container { get; private set; }

    public bool IsSelf => Container.SelfUser == this;

    /// <summary>
    /// Role is a flag set, so each of these checks tests one bit and a user can hold several roles
    /// at once.
    /// </summary>
    public bool IsProspectiveAgent => (Role & ATCallCCenterUserType.ProspectiveAgent) != 0;

    public bool IsSuperVisor => (Role & ATCallCCenterUserType.SuperVisor) != 0;

    public bool IsAgent => (Role & ATCallCCenterUserType.Agent) != 0;

    public static readonly ATPropertyInfo RoleProperty = ATPropertyInfo.Create<ATCallCenterUser>(cc => cc.Role);
    [ATSupportPropertyChanged]
    public ATCallCCenterUserType Role
    {
      get => AutoGet(ATCallCCenterUserType.Unknown);
      // Role changes only through the internal Set* methods, which add or clear single bits.
      private set => AutoSet(value);
    }

    public static readonly ATPropertyInfo AgentProperty = ATPropertyInfo.Create<ATCallCenterUser>(cc => cc.Agent);
    [ATSupportPropertyChanged]
    public ATCallCenterAgent Agent
    {
      get => AutoGet<ATCallCenterAgent>();
      private set => AutoSet(value);
    }

    public static readonly ATPropertyInfo SuperVisorProperty = ATPropertyInfo.Create<ATCallCenterUser>(cc => cc.SuperVisor);
    [ATSupportPropertyChanged]
    public ATCallCenterSuperVisor SuperVisor
    {
      get => AutoGet<ATCallCenterSuperVisor>();
      private set => AutoSet(value);
    }

    internal ATCallCenterUser(ATUri a_xmppAddress, string a_displayName, ATCallCenterContainer a_container,
      ATCallCenterAgent a_agent = null, ATCallCenterSuperVisor a_superVisor = null, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown, IATLog a_log= null)
      : base(a_xmppAddress, a_displayName, a_objectState, a_log)
    {
      // A container is required. An agent or supervisor passed here is stored, but no Role bit is
      // set for it, so Role stays Unknown.
      Container = a_container ??
                  throw new ArgumentNullException("a_container");
      Agent = a_agent;
      SuperVisor = a_superVisor;
    }

    #region internal
    /// <summary>
    /// Null clears the agent and its role bit. A new agent is refused with ApplicationException
    /// while one is still set, so the old one must be cleared first.
    /// </summary>
    internal void SetAgent(ATCallCenterAgent a_agent)
    {
      if (a_agent == null)
      {
        Agent = null;
        Role &= ~ATCallCCenterUserType.Agent;
      }
      else
      {
        if (Agent != null)
        {
          throw new ApplicationException("Agent is not null!");
        }
        Agent = a_agent;
        Role |= ATCallCCenterUserType.Agent;
      }
      Container.Service.UpdateSelfQueues();
    }

    /// <summary>
    /// Turning supervisor on builds a new supervisor bound to this user and fails if one already
    /// exists. Turning it off closes and drops it, and an agent who is not also a prospective agent
    /// loses the agent role too.
    /// </summary>
    internal void SetSuperVisor(bool a_isSuperVisor)
    {
      if (a_isSuperVisor)
      {
        if (SuperVisor != null)
        {
          throw new ApplicationException("SuperVisor is not null!");
        }
        SuperVisor = new ATCallCenterSuperVisor(this);
        Role |= ATCallCCenterUserType.SuperVisor;
      }
      else
      {
        if (SuperVisor != null)
        {
          SuperVisor.Close();
          SuperVisor = null;
        }
        Role &= ~ATCallCCenterUserType.SuperVisor;
        if (!IsProspectiveAgent && IsAgent)
        {
          Role &= ~ATCallCCenterUserType.Agent;
          Agent.Close();
          Agent = null;
        }
      }
      Container.Service.UpdateSelfQueues();
    }

    /// <summary>
    /// Unlike the other setters, this one does not ask the service to update its queues; losing the
    /// prospective role also closes and drops the agent.
    /// </summary>
    internal void SetProspectiveAgent(bool a_isProspectiveAgent)
    {
      if (a_isProspectiveAgent)
      {
        Role |= ATCallCCenterUserType.ProspectiveAgent;
      }
      else
      {
        Role &= ~ATCallCCenterUserType.ProspectiveAgent;
        if (IsAgent)
        {
          Role &= ~ATCallCCenterUserType.Agent;
          Agent.Close();
          Agent = null;
        }
      }           
    }

    #endregion


    #region override
    internal override void Close()
    {    
      if (IsClosed)
        return;
      // The check is repeated under the lock so that, of two concurrent callers, only one closes
      // the user and its children.
      lock (m_syncRoot)
      {
        if(IsClosed) 
          return;
        base.Close();
        Agent?.Close();
        SuperVisor?.Close();
      }
    }

    internal override void SetOffline()
    {
      if(IsOffline)
        return;
      base.SetOffline();
      Agent?.SetOffline();
      SuperVisor?.SetOffline();
    }

    /// <summary>
    /// A non-null DTO means the user holds that role, and null means it does not. The user goes
    /// online first, then the supervisor role is synced and, if present, brought online; the agent
    /// object is not brought online here.
    /// </summary>
    internal  void SetOnline(ATCallCenterBaseUserDTO a_prospectiveAgent, ATCallCenterSuperVisorDTO a_superVisor)
    {
      if(IsOnline)
        return;
      base.SetOnline();
      if (!this.IsSuperVisor && a_superVisor != null)
      {
        SetSuperVisor(true);
      }
      else if (this.IsSuperVisor && a_superVisor == null)
      {
        SetSuperVisor(false);
      }
      if (IsSuperVisor)
        SuperVisor.SetOnline();
      if (!this.IsProspectiveAgent && a_prospectiveAgent != null)
      {
        SetProspectiveAgent(true);
      }
      else if (this.IsProspectiveAgent && a_prospectiveAgent == null)
      {
        SetProspectiveAgent(false);
      }
    }

    public override // from Object
        string ToString()
    {
      return string.Format("ATCallCenterUser({0}, state={1}, self={2}, agent={3}, supervisor={4})", XmppAddress?.Value, ObjectState, IsSelf, Agent != null, SuperVisor != null);
    }

    #endregion

    #region IATExtensibleObject<ATCallCenterUser> Member
    public IExtensionCollection<ATCallCenterUser> Extensions
    {
      get
      {
        if (m_extensions == null)
        {
          // Concurrent first calls may each build a collection, but only the first one is stored
          // and every caller returns that one.
          System.Threading.Interlocked.CompareExchange(
            ref m_extensions,
            new ExtensionCollection<ATCallCenterUser>(this), null);
        }

        return m_extensions;
      }
    }

    public bool HasExtensions
    {
      // False when the collection was never created, because comparing the null count with 0
      // yields false.
      get => m_extensions?.Count > 0;
    }

    public void ClearExtensions()
    {
      m_extensions?.Clear();
    }

    private IExtensionCollection<ATCallCenterUser> m_extensions;
    #endregion

  }
}
