using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.TPL;
using CALBEREL.Common;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
  /// <summary>
  /// An action with no arguments that can be awaited.
  /// </summary>
  public delegate Task ParameterlessActionCommand();

  /// <summary>
  /// Provides a <see cref="Authentication"/> and is used to create an <see cref="IXPDevice"/> implementation.
  /// </summary>
  public sealed class XPDeviceAuthentication : ATPropertyChangedBase, IATExtensibleObject<XPDeviceAuthentication>
  {
    private readonly XPComponentTelephony Component;

    internal XPDeviceAuthentication(XPComponentTelephony a_component, ATTAuthentication a_authentication)
    {
      Component = a_component ?? throw new ArgumentNullException(nameof(a_component));
      Authentication = a_authentication ?? throw new ArgumentNullException(nameof(a_authentication));
    }

    public static ATPropertyInfo DevicesProperty = ATPropertyInfo.Create<XPDeviceAuthentication>(c => c.Devices, true);
    public static ATPropertyInfo IsNoticedProperty = ATPropertyInfo.Create<XPDeviceAuthentication>(c => c.IsNoticed, true);

    public override string ToString()
    {
      return $"XPDeviceAuthentication(IsNoticed={IsNoticed}, {Authentication})";
    }

    internal static XPDeviceAuthentication CreateSimulation(XPComponentTelephony a_component, ATTAuthenticationStatus a_status = ATTAuthenticationStatus.Unauthenticated, int a_authenticationsFailedCount = 0)
    {
      // The simulated account uses the AlcatelCloud provider info with an empty second argument,
      // and defaults to NeedsChange so the login problem shows.
      var i = new XPDeviceAuthentication(a_component, new ATTAuthentication("simulate@pbx-provider.example", string.Empty, ATTPBXType.AlcatelOXE.ToAuthenticationProviderInfo(), a_status, null, a_authenticationsFailedCount)
      {
        AccountDisplayName = "simulate",
        ProviderDisplayName = "Simulated Provider PBX",
        ExternalLogin = new Uri("https://portal.pbx-provider.example/")
      })
      { IsSimulation = true };

      return i;
    }

    internal void UpdateSimulation(ATTAuthenticationStatus? a_status, int? a_authenticationsFailedCount = null)
    {
      // Builds a fresh simulated authentication and merges it into the current one, keeping any
      // value not passed in; a null status keeps the current status.
      ATTAuthentication.AddOrUpdate(CreateSimulation(Component, a_status ?? Authentication.Status, a_authenticationsFailedCount ?? Authentication.AuthenticationsFailedCount).Authentication, new[] { Authentication });
    }

    #region Model Properties

    internal bool IsSimulation { get; private set; }

    /// <summary>
    /// The authentication which is managed by this instance.
    /// </summary>
    public ATTAuthentication Authentication { get; private set; }

    private static readonly IXPDevice[] m_emptyDevices = new IXPDevice[0];

    /// <summary>
    /// All known telephony devices, including the soft phone.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public IXPDevice[] Devices
    {
      get => AutoGet(m_emptyDevices);
      // Null is stored as the shared empty array, so readers never see a null Devices value.
      internal set => AutoSet(value ?? m_emptyDevices);
    }

    /// <summary>
    /// Had the user acknowledged the information about the change of his user configuration by opening the UI where the problem can be resolved?
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public bool IsNoticed
    {
      get => AutoGet(false);
      internal set => AutoSet(value);
    }

    /// <summary>
    /// The sign-in asks for a one-time password; the action waiting for it resumes once the
    /// authentication is the active one.
    /// </summary>
    public bool ShowOTPWorkflow { get; set; }

    /// <summary>
    /// The action that waits for this authentication, run once when it becomes active.
    /// </summary>
    public ParameterlessActionCommand ResumeActionUserAuthentication { get; set; }

    #endregion
    #region Domain Access

    /// <summary>
    /// Authenticates the user on the PBX.
    /// </summary>
    /// <param name="a_password">The user's password.</param>
    /// <returns>True if it was successful; false or exception otherwise.</returns>
    public async Task<bool> Authenticate(string a_password)
    {
      if (IsSimulation)
      {
        // Simulation mode waits five seconds before answering. Password "123" succeeds, "timeout"
        // throws the timeout error, and anything else adds one to the failure count.
        await Task.Delay(5000).ContinueWithThreadPool();
        if (a_password == "123")
          UpdateSimulation(ATTAuthenticationStatus.Authenticated);
        else if (a_password == "timeout")
          throw new XPException(ResX.Ids_Ex_DeviceAuthenticationTimeout, XPException.UXFeatureFlags.IsWarning | XPException.UXFeatureFlags.IsSystemFail | XPException.UXFeatureFlags.ProvidesActionOrHint);
        else
          UpdateSimulation(ATTAuthenticationStatus.Unauthenticated, Authentication.AuthenticationsFailedCount + 1);
        return Authentication.Status == ATTAuthenticationStatus.Authenticated;
      }

      try
      {
        XPLog.Telephony.TRACE(() => $"Authenticate of {this} starting...");
        // The call awaits on the thread pool, so the rest of this method may not run on the UI
        // thread.
        var ret = await Component.UserService.ChangeAuthentication(Authentication, a_password).ContinueWithThreadPool();
        XPLog.Telephony.TRACE(() => $"Authenticate of {this} finished: {ret}");
        switch (ret)
        {
          case ATTChangeAuthenticationResult.Changed:
            TakeNotice();
            break;
          case ATTChangeAuthenticationResult.Timeout:
            throw new XPException(ResX.Ids_Ex_DeviceAuthenticationTimeout, XPException.UXFeatureFlags.IsWarning | XPException.UXFeatureFlags.IsSystemFail | XPException.UXFeatureFlags.ProvidesActionOrHint);
          case ATTChangeAuthenticationResult.Skipped:
          default:
            break;
        }
        // The result code alone does not decide success; the status on the authentication is read
        // after the call, so NoPassword and unknown results return whatever status the service
        // left.
        return Authentication.Status == ATTAuthenticationStatus.Authenticated;
      }
      catch (Exception ex)
      {
        XPLog.Telephony.ERROR(() => $"Authenticate of {this} failed: {ex}");
        // Exceptions that already carry UX features are rethrown unchanged; only unclassified ones
        // trigger a server connection check and are wrapped as an unknown error.
        if (XPException.GetUXFeatures(ex) != null)
          throw;

        Component.Root.GetComponent<XPComponentServer>()?.VerifyServerConnection(true);
        throw new XPException(ResX.Ids_Ex_UnknownError, XPException.UXFeatureFlags.IsError | XPException.UXFeatureFlags.IsSystemFail);//unknown ex, webservice error etc.
      }
    }

    /// <summary>
    /// Sets <see cref="IsNoticed"/> to <c>true</c>.
    /// </summary>
    public void TakeNotice()
    {
      IsNoticed = true;
    }

    #region Helpers

    #region IATExtensibleObject Implementation

    IExtensionCollection<XPDeviceAuthentication> m_extensions;

    /// <summary>
    /// Provides access to extension data added to this instance by the service's extensibility mechanism.
    /// </summary>
    public IExtensionCollection<XPDeviceAuthentication> Extensions
    {
      get
      {
        // Lazy creation without a lock: if two threads race, CompareExchange keeps only the first
        // collection, and both return that same instance.
        if (m_extensions == null)
          Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<XPDeviceAuthentication>(this), null);
        return m_extensions;
      }
    }

    /// <summary>
    /// Gets a value that indicates whether the instance contains extension data.
    /// </summary>
    public bool HasExtensions => m_extensions?.Count > 0;

    /// <summary>
    /// Removes all extension objects from <see cref="Extensions"/>.
    /// </summary>
    public void ClearExtensions()
    {
      m_extensions?.Clear();
    }

    #endregion

    /// <summary>
    /// A compare instance that uses simple object reference equality.
    /// </summary>
    public static readonly IEqualityComparer<XPDeviceAuthentication> CompareAuthenticationByObject = new LambdaEqualityComparer2<XPDeviceAuthentication>((a, b) => a.Authentication == b.Authentication, a => a.Authentication.GetHashCode());
    /// <summary>
    /// A compare instance that uses the primary keys.
    /// </summary>
    public static readonly IEqualityComparer<XPDeviceAuthentication> CompareAuthenticationByAccount = new LambdaEqualityComparer2<XPDeviceAuthentication>((a, b) => a.Authentication.Account == b.Authentication.Account, a => a.Authentication.Account?.GetHashCode() ?? 0);

    #endregion
    #endregion
  }
}
