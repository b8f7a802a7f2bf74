/*
 * Serializable server settings: auto logon, push notifications, proxy and published-server
 * endpoints, a set of URLs each paired with a Default URL, and an XMPP domain. Host and port are
 * stored separately but edited through the ProxyBinding and PublishedServerBinding strings, which
 * join them on read and split them on write. Two bool views map onto the single
 * ProxyAuthenticationMode enum. After construction a caller invokes AddChangeListener so the base
 * class gets a listener for the property names it lists.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;


namespace CALBEREL.Atlas.Visualization.Config.Server
{
  [DataContract]
  public class CFGAtlasServerSettings : ATVisualParamObject
  {
    #region fields
    /// <summary>
    /// Matches a bare port of one to five digits and nothing else, such as "8080" or "99999".
    /// "8080a" or "host:80" fail and fall through to the host branches of the binding setters.
    /// </summary>
    private static readonly Regex regexIPPort = new Regex(@"^\d{1,5}$", RegexOptions.Compiled);
    #endregion

    #region constants
    /// <summary>
    /// Each constant's text equals the name of the property it labels.
    /// </summary>
    public const string ParamAllowAutoLogon = "AllowAutoLogon";
    public const string ParamEnablePushNotifications = "EnablePushNotifications";
    public const string ParamProxyForPushNotificationsEnabled = "ProxyForPushNotificationsEnabled";
    public const string ParamProxyAuthentication = "ProxyAuthentication";
    public const string ParamProxyAuthenticationModeIntegratedWindowsAuthentication = "ProxyAuthenticationModeIntegratedWindowsAuthentication";
    public const string ParamProxyAuthenticationModeUsernamePassword = "ProxyAuthenticationModeUsernamePassword";
    public const string ParamProxyAuthenticationPassword = "ProxyAuthenticationPassword";
    public const string ParamProxyAuthenticationUsername = "ProxyAuthenticationUsername";
    public const string ParamProxyBinding = "ProxyBinding";
    public const string ParamProxyEnabled = "ProxyEnabled";
    public const string ParamPublishedServerBinding = "PublishedServerBinding";
    public const string ParamPublishServer = "PublishServer";
    public const string ParamUrlDocumentation = "UrlDocumentation";
    public const string ParamUrlMobile = "UrlMobile";
    public const string ParamUrlWebClientApi = "UrlWebClientApi";
    public const string ParamUrlSuperUserWebApi = "UrlSuperUserWebApi";
    public const string ParamUrlAuthorizationServerWebApi = "UrlAuthorizationServerWebApi";
    public const string ParamUrlUMSettings = "UrlUMSettings";
    public const string ParamUrlReverseProxy = "UrlReverseProxy";
    public const string ParamUrlWebMeeting = "UrlWebMeeting";
    public const string ParamUrlLicenseServer = "UrlLicenseServer";
    public const string ParamXmppDomain = "XmppDomain";
    #endregion

    #region constructors
    /// <summary>
    /// Only webMeetingAvailable comes from the caller, and it has no setter outside this class.
    /// Hosts start null and ports 0, so both binding strings read as empty. FederationIsActive is
    /// not set here and stays false.
    /// </summary>
    public CFGAtlasServerSettings(bool webMeetingAvailable)
    {
      AllowAutoLogon = true;

      WebMeetingAvailable = webMeetingAvailable;

      EnablePushNotifications = true;

      ProxyForPushNotificationsEnabled = false;
      ProxyAuthentication = false;
      // UsernamePassword is the starting mode, so ProxyAuthenticationModeUsernamePassword reads
      // true until the mode changes.
      ProxyAuthenticationMode = ATCltDefines.ProxyAuthenticationModes.UsernamePassword;
      ProxyAuthenticationPassword = null;
      ProxyAuthenticationUsername = null;
      ProxyEnabled = false;
      ProxyHost = null;
      ProxyPort = 0;
      PublishedServerHost = null;
      PublishedServerPort = 0;
      PublishServer = true;
      UrlDocumentation = null;
      UrlDocumentationDefault = null;
      UrlMobile = null;
      UrlMobileDefault = null;
      UrlWebClientApi = null;
      UrlWebClientApiDefault = null;
      UrlSuperUserWebApi = null;
      UrlSuperUserWebApiDefault = null;
      UrlAuthorizationServerWebApi = null;
      UrlAuthorizationServerWebApiDefault = null;
      UrlUMSettings = null;
      UrlUMSettingsDefault = null;
      UrlReverseProxy = null;
      UrlReverseProxyDefault = null;
      UrlWebMeeting = null;
      UrlWebMeetingDefault = null;
      UrlLicenseServer = null;
      UrlLicenseServerDefault = null;
      XmppDomain = null;
    }
    #endregion

    #region properties
    [DataMember]
    public bool AllowAutoLogon { get; set; }

    [DataMember]
    public bool EnablePushNotifications { get; set; }

    [DataMember]
    public bool ProxyForPushNotificationsEnabled { get; set; }

    [DataMember]
    public bool FederationIsActive { get; set; }

    [DataMember]
    public bool ProxyAuthentication { get;set;}

    [DataMember]
    public ATCltDefines.ProxyAuthenticationModes ProxyAuthenticationMode { get;set;}

    /// <summary>
    /// Two bool views over one enum. Here true selects integrated Windows authentication and false
    /// selects username/password; the sibling below does the reverse, so setting either to false
    /// switches to the other mode.
    /// </summary>
    public bool ProxyAuthenticationModeIntegratedWindowsAuthentication { get { return ProxyAuthenticationMode == ATCltDefines.ProxyAuthenticationModes.IntegratedWindowsAuthentication; } set { if (value == true) ProxyAuthenticationMode = ATCltDefines.ProxyAuthenticationModes.IntegratedWindowsAuthentication; else  ProxyAuthenticationMode = ATCltDefines.ProxyAuthenticationModes.UsernamePassword; } }

    public bool ProxyAuthenticationModeUsernamePassword { get { return ProxyAuthenticationMode == ATCltDefines.ProxyAuthenticationModes.UsernamePassword; } set { if (value == true) ProxyAuthenticationMode = ATCltDefines.ProxyAuthenticationModes.UsernamePassword; else ProxyAuthenticationMode = ATCltDefines.ProxyAuthenticationModes.IntegratedWindowsAuthentication; } }

    [DataMember]
    public string ProxyAuthenticationPassword { get;set;}
    
    [DataMember]
    public string ProxyAuthenticationUsername { get;set;}

    /// <summary>
    /// Host and port give "proxy:8080", host only gives "proxy", and a positive port alone gives
    /// "8080"; otherwise the result is "". The host is trimmed, and a port of 0 or below counts as
    /// absent.
    /// </summary>
    public string ProxyBinding
    {
      get
      {
        if (!string.IsNullOrWhiteSpace(ProxyHost) && ProxyPort > 0)
          return ProxyHost.Trim() + ":" + ProxyPort.ToString();
        else if (!string.IsNullOrWhiteSpace(ProxyHost))
          return ProxyHost.Trim();
        else if (ProxyPort > 0)
          return ProxyPort.ToString();
        return string.Empty; 
      }
      
      set
      {
        // Null clears both parts. An empty string fails the regex and has no colon, so it is
        // stored as an empty host with port 0.
        if (null == value)
        {
          ProxyHost = string.Empty;
          ProxyPort = 0;
        }
        else if (regexIPPort.IsMatch(value))
        {
          // A digits-only value is a port alone: "3128" clears the host and sets port 3128.
          // Convert.ToInt32 cannot overflow here, since five digits give at most 99999.
          ProxyHost = string.Empty;
          ProxyPort = Convert.ToInt32(value);
        }
        else if (value.IndexOf(':').Equals(-1))
        {
          // No colon means a host alone; it is stored untrimmed and the port is reset to 0.
          ProxyHost = value;
          ProxyPort = 0;
        }
        else
        {
          // Text before the first colon becomes the host and text between the first and second
          // colon the port. "proxy:3128" gives proxy and 3128, "proxy:abc" or "proxy:" gives port
          // 0, and "a:1:2" gives a and 1.
          int port;
          ProxyHost = value.Split(':')[0];
          ProxyPort = int.TryParse(value.Split(':')[1], out port) ? port : 0;
        }
      }
    }

    [DataMember]
    public bool ProxyEnabled { get;set;}

    /// <summary>
    /// Raw host as last set; the binding setter stores it untrimmed, while the binding getter trims
    /// it.
    /// </summary>
    [DataMember]
    public string ProxyHost { get; set; }

    /// <summary>
    /// 0 means no port; both the getter and ProxyBinding leave out ports of 0 or less.
    /// </summary>
    [DataMember]
    public int ProxyPort { get; set; }

    /// <summary>
    /// Same join rules as ProxyBinding, applied to the published host and port; for example, "srv"
    /// and 443 read as "srv:443".
    /// </summary>
    public string PublishedServerBinding
    {
      get
      {
        if (!string.IsNullOrWhiteSpace(PublishedServerHost) && PublishedServerPort > 0)
          return PublishedServerHost.Trim() + ":" + PublishedServerPort.ToString();
        else if (!string.IsNullOrWhiteSpace(PublishedServerHost))
          return PublishedServerHost.Trim();
        else if (PublishedServerPort > 0)
          return PublishedServerPort.ToString();
        return string.Empty;
      }

      set
      {
        // Parsed exactly like ProxyBinding's setter: null clears both parts, digits only set the
        // port, a value without a colon sets the host, and anything else is split at the colons.
        if (null == value)
        {
          PublishedServerHost = string.Empty;
          PublishedServerPort = 0;
        }
        else if (regexIPPort.IsMatch(value))
        {
          PublishedServerHost = string.Empty;
          PublishedServerPort = Convert.ToInt32(value);
        }
        else if (value.IndexOf(':').Equals(-1))
        {
          PublishedServerHost = value;
          PublishedServerPort = 0;
        }
        else
        {
          int port;
          PublishedServerHost = value.Split(':')[0];
          PublishedServerPort = int.TryParse(value.Split(':')[1], out port) ? port : 0;
        }
      }
    }

    [DataMember]
    public string PublishedServerHost { get; set; }

    [DataMember]
    public int PublishedServerPort { get; set; }

    [DataMember]
    public bool PublishServer { get; set; }

    /// <summary>
    /// URL zur Dokumentation
    /// </summary>
    [DataMember]
    public string UrlDocumentation { get; set; }


    /// <summary>
    /// Standard URL zur Dokumentation
    /// </summary>
    [DataMember]
    public string UrlDocumentationDefault { get; set; }

    /// <summary>
    /// URL für den Atlas Mobile Client
    /// </summary>
    [DataMember]
    public string UrlMobile { get; set; }

    /// <summary>
    /// Standard URL für den Atlas Mobile Client
    /// </summary>
    [DataMember]
    public string UrlMobileDefault { get; set; }

    /// <summary>
    /// URL für den Atlas WebClient API
    /// </summary>
    [DataMember]
    public string UrlWebClientApi { get; set; }

    /// <summary>
    /// Standard URL für den Atlas WebClient API
    /// </summary>
    [DataMember]
    public string UrlWebClientApiDefault { get; set; }

    /// <summary>
    /// URL für den WebService "SuperUser"
    /// </summary>
    [DataMember]
    public string UrlSuperUserWebApi { get; set; }

    /// <summary>
    /// Standard URL für den WebService "SuperUser"
    /// </summary>
    [DataMember]
    public string UrlSuperUserWebApiDefault { get; set; }

    /// <summary>
    /// URL für den WebService "AuthorizationServer"
    /// </summary>
    [DataMember]
    public string UrlAuthorizationServerWebApi { get; set; }

    /// <summary>
    /// Standard URL für den WebService "AuthorizationServer"
    /// </summary>
    [DataMember]
    public string UrlAuthorizationServerWebApiDefault { get; set; }

    /// <summary>
    /// URL für die UM-Einstellungen
    /// </summary>
    [DataMember]
    public string UrlUMSettings { get; set; }

    /// <summary>
    /// Standard URL für die UM-Einstellungen
    /// </summary>
    [DataMember]
    public string UrlUMSettingsDefault { get; set; }

    /// <summary>
    /// URL für integrierte Reverse-Proxy
    /// </summary>
    [DataMember]
    public string UrlReverseProxy { get; set; }

    /// <summary>
    /// Standard URL für integrierte Reverse-Proxy
    /// </summary>
    [DataMember]
    public string UrlReverseProxyDefault { get; set; }

    /// <summary>
    /// URL für WebMeeting
    /// </summary>
    [DataMember]
    public string UrlWebMeeting { get; set; }

    /// <summary>
    /// Standard URL für WebMeeting
    /// </summary>
    [DataMember]
    public string UrlWebMeetingDefault { get; set; }

    /// <summary>
    /// URL für LicenseServer
    /// </summary>
    [DataMember]
    public string UrlLicenseServer { get; set; }

    /// <summary>
    /// Standard URL für LicenseServer
    /// </summary>
    [DataMember]
    public string UrlLicenseServerDefault { get; set; }

    /// <summary>
    /// Set by the constructor; the private setter makes it read-only for callers, while
    /// deserialization fills it from the DataMember.
    /// </summary>
    [DataMember]
    public bool WebMeetingAvailable { get; private set; }

    [DataMember]
    public string XmppDomain { get; set; }
    #endregion

    #region methods
    /// <summary>
    /// Registers one listener under the class name. The authentication mode is listed by its raw
    /// name, "ProxyAuthenticationMode", not by its two bool views. The proxy and publish endpoints
    /// are listed by their binding strings rather than by the separate host and port properties.
    /// The Default URLs and FederationIsActive are not listed.
    /// </summary>
    public void AddChangeListener()
    {
      base.AddChangeListener(new ATVisualParamChangeListener("CFGAtlasServerSettings",
                                                             new[] {ParamAllowAutoLogon,
                                                             ParamEnablePushNotifications,
                                                             ParamProxyForPushNotificationsEnabled,
                                                             ParamProxyAuthentication,
                                                             ParamProxyAuthenticationPassword,
                                                             ParamProxyAuthenticationUsername,
                                                             ParamProxyBinding,
                                                             ParamProxyEnabled,
                                                             ParamPublishedServerBinding,
                                                             ParamPublishServer,
                                                             ParamUrlDocumentation,
                                                             ParamUrlMobile,
                                                             ParamUrlWebClientApi,
                                                             ParamUrlUMSettings,
                                                             ParamUrlReverseProxy,
                                                             ParamUrlWebMeeting,
                                                             ParamUrlSuperUserWebApi,
                                                             ParamUrlAuthorizationServerWebApi,
                                                             ParamUrlLicenseServer,
                                                             ParamXmppDomain,
                                                             "ProxyAuthenticationMode" })
                                                            );
    }

    public override string ToString()
    {
      // Returns the ResX.Ids_Settings resource text rather than the class name.
      return ResX.Ids_Settings;
    }
    #endregion
  }
}
