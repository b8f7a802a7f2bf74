/*
 * Runs one connection attempt as a state machine over a shared connection context. OpenConnection
 * copies the caller's login data, server data and session flags into the context.
 * HandleConnectingStates then starts at DoCheckServerConnectionMode and keeps calling the handler
 * mapped to the current state, each handler returning the next state, until a state without a
 * handler is reached or the cancel flag is set. The automatic branch finds and tests internal and
 * external servers, using integrated Windows or the user's credentials, and saves the discovery
 * results on success. The manual branch checks only the configured address. Dialog states ask the
 * user through AskUserForData and route on the button pressed, while the context carries login
 * data, server data, the next dialog message, the last exception and the reconnect wait time
 * between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Connection.UcSingleSignOn;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// One context object lives for the whole instance and is reused by every OpenConnection call;
    /// OpenConnection overwrites only login data, server data and session flags, so other context
    /// values such as DialogMessage or LastException carry over until a handler replaces them.
    /// </summary>
    internal class ATClientConnectorUcSsoConnecting<TContract> : IDisposable
        where TContract : class, IATServiceBaseContract
    {
        #region members

        /// <summary>
        /// Looked up by server Uri in DoAutoCheckLastConnection and DoManualCheckServer; a null
        /// result is treated as "no information for this server" and sends the flow back to
        /// discovery or to the server dialog.
        /// </summary>
        private readonly ATConnectionInformationServiceClientCache m_serverInfoCache;
        /// <summary>
        /// Does the live checks, single connect attempts and discovery-based server tests that the
        /// handlers route on; its results are copied into the context by the handlers.
        /// </summary>
        private readonly ATClientConnectorUcSsoConnectingServerCheck<TContract> m_serverCheck;

        /// <summary>
        /// Shared by all state handlers as their only argument; created in the constructor and
        /// disposed and set to null in Dispose.
        /// </summary>
        private ATUcSsoConnectionContext m_connectionContext;
        /// <summary>
        /// Reset to false at the start of OpenConnection and set by CancelConnectionEstablishment;
        /// the state loop checks it before every step and DoAutoCheckLastConnection passes it by
        /// ref into WaitForServerOnline so the wait reads its current value.
        /// </summary>
        private bool m_cancel;

        /// <summary>
        /// Final automatic step, reached in this class only after SetDataAsCurrentData has switched
        /// the context to the accepted server. It stores every entry of AllServerInfos, not only
        /// the available ones, as pairs of discovery result and server info, then ends the flow
        /// with success.
        /// </summary>
        private ATUcSsoConnectingState DoAutoSaveSettings(ATUcSsoConnectionContext a_context)
        {
            // The Select is deferred, so the pairs are built while Save enumerates them.
            IEnumerable<Tuple<ATServerDiscoveryResultItem, ATServerInfo>> serverInfos = a_context.AllServerInfos.Select(a_server => new Tuple<ATServerDiscoveryResultItem, ATServerInfo>(a_server.DiscoveryResult, a_server.ServerInfo));
            ATServerDiscoveryServiceStore.Save(serverInfos);
            return ATUcSsoConnectingState.ExitWithSuccess;
        }

        /// <summary>
        /// Entry of the automatic branch: a user who never connected before goes straight to
        /// discovery, anyone else first retries the server used last time.
        /// </summary>
        private ATUcSsoConnectingState DoAutoStart(ATUcSsoConnectionContext a_context)
        {
            if (!a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore))
                return ATUcSsoConnectingState.DoAutoStartGetServers;
            else
                return ATUcSsoConnectingState.DoAutoCheckLastConnection;
        }

        /// <summary>
        /// Chooses the discovery variant: with AutoAuthentication a fresh integrated Windows login
        /// is used, otherwise a clone of the user's own login data.
        /// </summary>
        private ATUcSsoConnectingState DoAutoStartGetServers(ATUcSsoConnectionContext a_context)
        {
            return a_context.CurrentLoginData.AutoAuthentication ? ATUcSsoConnectingState.DoAutoGetServerInfosAndCheckWithIntegratedWindows : ATUcSsoConnectingState.DoAutoGetServerInfosAndCheckWithUserDefinedAuthentication;
        }

        /// <summary>
        /// Retries the last used server before a full discovery. A missing or inactive server info,
        /// an external access type or a failed connect all fall back to DoAutoStartGetServers; only
        /// a server that stays offline during the wait ends with ExitTryAgainLater, and a success
        /// may still need the password dialog.
        /// </summary>
        private ATUcSsoConnectingState DoAutoCheckLastConnection(ATUcSsoConnectionContext a_context)
        {
            ATServerInfo currentServerInfo = null;
            // If the stored address cannot be turned into a Uri, serverUri stays null, no cache
            // lookup happens and the method falls back to discovery below.
            if (ATServerAddressHelper.TryToCreateUri(a_context.CurrentServerData.ServerAddress, out var serverUri))
            {
                currentServerInfo = m_serverInfoCache.GetServerData(serverUri);
            }
            // From here on the context holds its own copy of the server data, so later in-place
            // changes by SetDataAsCurrentData or the dialog affect that copy.
            a_context.CurrentServerData = a_context.CurrentServerData.Clone();

            if (currentServerInfo == null)
            {
                AtlasCltLog.Connection.TRACE("CheckServer: Für den Server mit der Adresse: {0} konnten keine Serverinformationen ermittelt werden.", new object[] { serverUri });
                return ATUcSsoConnectingState.DoAutoStartGetServers;
            }

            AtlasCltLog.Connection.TRACE("CheckServer: Für den Server mit der Adresse: {0} wurden folgende Serverinformationen ermittelt: {1} ", new object[] { serverUri, currentServerInfo });

            // A server known to the cache but not flagged active is skipped in favour of
            // discovery.
            if (!currentServerInfo.ServerInfoState.HasFlag(ATServerInfoStateFlags.IsActive))
                return ATUcSsoConnectingState.DoAutoStartGetServers;

            // On failure the network diagnosis is stored as LastException so callers of
            // OpenConnection can see why the attempt is deferred.
            if (!m_serverCheck.TrafficShapingIndicator.WaitForServerOnline(a_context.CurrentServerData, ref m_cancel, out ATServerLiveInfo a_serverLiveInfo))
            {
                ATConnectionDiagnose.CheckServerOrNetworkConnectivity(a_context.CurrentServerData.ServerAddress, out Exception networkException);
                a_context.LastException = networkException;
                return ATUcSsoConnectingState.ExitTryAgainLater;
            }

            // The invariant-username result and its message are kept in the context;
            // DoAutoCheckExternalServersWithIntegratedWindows later shows that message instead of
            // giving up when no server is available.
            var checkResult = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, a_context.CurrentLoginData, a_serverLiveInfo);
            a_context.SuccessButInvariantUsername = checkResult.SuccessButInvariantUsername;
            if (a_context.SuccessButInvariantUsername)
                a_context.InvariantUsernameErrorMessage = checkResult.ErrorMessage;
            a_context.LastException = checkResult.ResultException;

            // A last server reached externally is not accepted directly even when the connect
            // succeeded; discovery runs again in that case.
            if (a_context.CurrentServerData.AccessType == ATServerDiscoveryAccessType.External)
                return ATUcSsoConnectingState.DoAutoStartGetServers;

            if (!checkResult.IsSucess)
                return ATUcSsoConnectingState.DoAutoStartGetServers;

            // Discovery is only started here, not awaited, so the connection can be used while the
            // server list is refreshed.
            m_serverCheck.StartServerDiscoveryAsync(a_context.ServerDiscovery);

            // Example: LoginMode Atlas, SavePassword false and no earlier connection in this
            // session leads to the password dialog even though the connect above succeeded; with
            // SavePassword true the flow ends with success.
            if (a_context.CurrentLoginData.LoginMode == ATClientLoginMode.Atlas)
            {
                if (!a_context.CurrentLoginData.SavePassword && !a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBeforeInThisSession))
                    return ATUcSsoConnectingState.DoAutoCheckLastConnectionAskForUsernameAndPassword;
            }
            return ATUcSsoConnectingState.ExitWithSuccess;
        }

        /// <summary>
        /// Password dialog after the last server accepted the connection. The username before the
        /// dialog is kept to compare ordinally, so case-sensitively, with the one entered.
        /// </summary>
        private ATUcSsoConnectingState DoAutoCheckLastConnectionAskForUsernameAndPassword(ATUcSsoConnectionContext a_context)
        {
            string oldUcUsername = a_context.CurrentLoginData.UcUsername;
            var dialogResult = AskUserForData(a_context,
                ATConnectionDialogUiOptions.ShowGetPassword |
                ATConnectionDialogUiOptions.AllowAutoAuthentification |
                ATConnectionDialogUiOptions.AllowAutoGetServerAddress |
                ATConnectionDialogUiOptions.AllowAdvancedMode |
                ATConnectionDialogUiOptions.ShowUsernamePasswordForAutoAuthentification);
            string newUcUsername = a_context.CurrentLoginData.UcUsername;
            bool userHasNotChanged = String.CompareOrdinal(oldUcUsername, newUcUsername) == 0;

            switch (dialogResult)
            {
                case ATConnectionDialogResultButton.CancelAndWorkOffline:
                    return ATUcSsoConnectingState.ExitWithWorkOffline;
                case ATConnectionDialogResultButton.Connect:
                    // A user who switched to a manual address goes to the manual check; otherwise
                    // the current address is tried once more without live info.
                    if (!a_context.CurrentServerData.AutoServerDiscovery)
                        return ATUcSsoConnectingState.DoManualCheckConnection;
                    var checkResult = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, a_context.CurrentLoginData, null);
                    a_context.LastException = checkResult.ResultException;
                    if (checkResult.IsSucess)
                    {
                        // On success the server data is replaced by a copy before the flow ends.
                        a_context.CurrentServerData = a_context.CurrentServerData.Clone();
                        return ATUcSsoConnectingState.ExitWithSuccess;
                    }
                    // userHasNotChanged is false when the name differs: a changed name shows the
                    // dialog again, an unchanged name restarts discovery.
                    if (!userHasNotChanged)
                        return ATUcSsoConnectingState.DoAutoCheckLastConnectionAskForUsernameAndPassword;
                    else
                        return ATUcSsoConnectingState.DoAutoStartGetServers;
            }
            // Any button other than Connect or CancelAndWorkOffline ends the attempt for later.
            return ATUcSsoConnectingState.ExitTryAgainLater;
        }

        /// <summary>
        /// Automatic discovery with integrated Windows. The login data is a fresh WindowsIntegrated
        /// login that keeps only the UcUsername. The server check fills the context's server lists,
        /// and a non-null work item is taken as the server to switch to; otherwise external servers
        /// are tried next.
        /// </summary>
        private ATUcSsoConnectingState DoAutoGetServerInfosAndCheckWithIntegratedWindows(ATUcSsoConnectionContext a_context)
        {
            var loginData = CreateIntegratedWindowsClientLoginData(a_context);
            AtlasCltLog.Connection.TRACE("Server werden gesucht...");
            m_serverCheck.CheckAutoGetServerInfosAndCheckWithLoginData(a_context, loginData, out ServerWorkItem a_serverWorkItem);

            // No available server at all: a user who connected before retries later, a first-time
            // user is sent to the manual server dialog.
            if (!a_context.AllAvailableServerInfos.Any())
            {
                if (a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore))
                {
                    AtlasCltLog.Connection.TRACE("Es steht kein Server zur Verfügung: später nochmals versuchen.", new object[] { a_context.AllAvailableServerInfos.Count });
                    return ATUcSsoConnectingState.ExitTryAgainLater;
                }
                // Turning discovery off in the context makes DoManualAskForServer route to the
                // manual check unless the user switches it back on in the dialog.
                a_context.CurrentServerData.AutoServerDiscovery = false;
                a_context.DialogMessage = ResX.Ids_Connection_NoServerWithAutoConnection;
                return ATUcSsoConnectingState.DoManualAskForServer;
            }

            // SetDataAsCurrentData stores a clone of loginData and copies address and access type
            // from the work item before settings are saved.
            if (a_serverWorkItem != null)
            {
                SetDataAsCurrentData(a_context, loginData, a_serverWorkItem);
                return ATUcSsoConnectingState.DoAutoSaveSettings;
            }
            return ATUcSsoConnectingState.DoAutoCheckExternalServersWithIntegratedWindows;
        }

        /// <summary>
        /// Same flow as the integrated Windows variant but with a clone of the user's login data.
        /// The clone is disposed when the using block ends, which is harmless because
        /// SetDataAsCurrentData keeps its own clone; without a work item the external servers are
        /// tried with the same credentials.
        /// </summary>
        private ATUcSsoConnectingState DoAutoGetServerInfosAndCheckUserDefinedAuthentication(ATUcSsoConnectionContext a_context)
        {
            AtlasCltLog.Connection.TRACE("Server werden gesucht, benutzerdefinierte Authentifizierung wird verwendet...");
            using (var loginData = a_context.CurrentLoginData.Clone())
            {
                m_serverCheck.CheckAutoGetServerInfosAndCheckWithLoginData(a_context, loginData, out ServerWorkItem a_serverWorkItem);

                if (!a_context.AllAvailableServerInfos.Any())
                {
                    if (a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore))
                    {
                        AtlasCltLog.Connection.TRACE("Es steht kein Server zur Verfügung: später nochmals versuchen.", new object[] { a_context.AllAvailableServerInfos.Count });
                        return ATUcSsoConnectingState.ExitTryAgainLater;
                    }
                    a_context.CurrentServerData.AutoServerDiscovery = false;
                    a_context.DialogMessage = ResX.Ids_Connection_NoServerWithAutoConnection;
                    return ATUcSsoConnectingState.DoManualAskForServer;
                }

                if (a_serverWorkItem != null)
                {
                    SetDataAsCurrentData(a_context, loginData, a_serverWorkItem);
                    return ATUcSsoConnectingState.DoAutoSaveSettings;
                }
                return ATUcSsoConnectingState.DoAutoCheckExternalServersWithUserDefinedAuthentication;
            }
        }

        /// <summary>
        /// Tests only the external servers with a fresh integrated Windows login and decides what
        /// to do when none accepts it. Example: servers are available, the user connected before,
        /// the setup is not URI-only, LoginMode is Atlas, SavePassword is true and a password is
        /// stored, which leads to DoAutoCheckServersWithUsernameAndPassword.
        /// </summary>
        private ATUcSsoConnectingState DoAutoCheckExternalServersWithIntegratedWindows(ATUcSsoConnectionContext a_context)
        {
            var checkLoginData = CreateIntegratedWindowsClientLoginData(a_context);
            // ToList fixes the filtered list once, so AutoCheckServers works on one snapshot.
            List<ServerWorkItem> availableExternalServers = GetAvailableExternalServers(a_context).ToList();
            bool serverFound = m_serverCheck.AutoCheckServers(checkLoginData, availableExternalServers, out ServerWorkItem foundServer);

            if (serverFound)
			{
                SetDataAsCurrentData(a_context, checkLoginData, foundServer);
                return ATUcSsoConnectingState.DoAutoSaveSettings;
            }
            else
            {
                AtlasCltLog.Connection.TRACE("AllAvailableServerInfos: " + a_context.AllAvailableServerInfos.Count);
                if (a_context.AllAvailableServerInfos.Count > 0)
                {
                    // UseServerUrIsOnly asks the setup again on every access.
                    if (a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore) && !this.UseServerUrIsOnly)
                    {
                        // Only Atlas and WindowsWithUserCredentials logins can fall back to a
                        // stored password; any other login mode of a returning user gives up until
                        // later.
                        if (a_context.CurrentLoginData.LoginMode == ATClientLoginMode.Atlas ||
                            a_context.CurrentLoginData.LoginMode == ATClientLoginMode.WindowsWithUserCredentials)
                        {
                            // The condition below reduces to SavePassword or
                            // WasUserConnectedBeforeInThisSession, and in either case a password
                            // must also be present in the credential store.
                            bool passwordExists = ATCredentialStoreWrapper.ExistsPassword(ATUcSingleSignOnHelper.CredentialStoreKey);
                            bool wasConnectedBeforeOrPasswordStored = (!a_context.CurrentLoginData.SavePassword && a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBeforeInThisSession))
                                                                        || a_context.CurrentLoginData.SavePassword;
                            if (wasConnectedBeforeOrPasswordStored && passwordExists)
                                return ATUcSsoConnectingState.DoAutoCheckServersWithUsernameAndPassword;
                            else
                            {
                                AtlasCltLog.Connection.TRACE("Benutzer war irgendwann bereits verbunden, aber aktuell kein Kennwort vorhanden."); 
                                a_context.DialogMessage = ResX.Ids_Connection_NoAutoLogin;
                                return ATUcSsoConnectingState.DoAutoAskForUsernameAndPassword;
                            }
                        }
                        else
                            return ATUcSsoConnectingState.ExitTryAgainLater;
                    }
                    else
                    {
                        // Reached when the user never connected before or when the setup uses
                        // server URIs only.
                        AtlasCltLog.Connection.TRACE("Server verfügbar, aber Benutzer war noch nie verbunden.");
                        a_context.DialogMessage = ResX.Ids_Connection_NoAutoLogin;
                        return ATUcSsoConnectingState.DoAutoAskForUsernameAndPassword;
                    }
                }
                else
                {
                    // No available server: a returning user retries later unless the last-server
                    // check reported success with an invariant username, in which case that
                    // check's message is shown in the password dialog; a first-time user gets the
                    // manual server dialog.
                    if (a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore))
                    {
                        if (!a_context.SuccessButInvariantUsername)
                            return ATUcSsoConnectingState.ExitTryAgainLater;
                        a_context.DialogMessage = a_context.InvariantUsernameErrorMessage;
                        return ATUcSsoConnectingState.DoAutoAskForUsernameAndPassword;
                    }
                    a_context.DialogMessage = ResX.Ids_Connection_NoServerWithAutoConnection;
                    return ATUcSsoConnectingState.DoManualAskForServer;
                }
            }
        }

        /// <summary>
        /// External-server check with a clone of the user's own login data, disposed at the end of
        /// the using block. Unlike the integrated Windows variant, a returning user with available
        /// servers is never asked for a password here but retries later, unless the setup is
        /// URI-only.
        /// </summary>
        private ATUcSsoConnectingState DoAutoCheckExternalServersWithUserDefinedAuthentication(ATUcSsoConnectionContext a_context)
        {
            using (ATClientLoginData checkLoginData = a_context.CurrentLoginData.Clone())
            {
                List<ServerWorkItem> availableExternalServers = GetAvailableExternalServers(a_context).ToList();
                bool serverFound = m_serverCheck.AutoCheckServers(checkLoginData, availableExternalServers, out ServerWorkItem foundServer);

                if (serverFound)
                {
                    SetDataAsCurrentData(a_context, checkLoginData, foundServer);
                    return ATUcSsoConnectingState.DoAutoSaveSettings;
                }
                else
                {
                    if (a_context.AllAvailableServerInfos.Count > 0)
                    {
                        if (a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore) && !this.UseServerUrIsOnly)
                            return ATUcSsoConnectingState.ExitTryAgainLater;
                        else
                        {
                            a_context.DialogMessage = ResX.Ids_Connection_NoAutoLogin;
                            return ATUcSsoConnectingState.DoAutoAskForUsernameAndPassword;
                        }
                    }
                    else
                        return a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore) ? ATUcSsoConnectingState.ExitTryAgainLater : ATUcSsoConnectingState.DoManualAskForServer;
                }
            }
        }

        /// <summary>
        /// Password dialog for the automatic branch; the only dialog here that also allows an empty
        /// username. A copy of the login data without password is taken first so
        /// HandleAutoDialogResult can tell whether the username changed.
        /// </summary>
        private ATUcSsoConnectingState DoAutoAskForUsernameAndPassword(ATUcSsoConnectionContext a_context)
        {
            var oldLoginData = a_context.CurrentLoginData.CloneWithoutPassword();
            var dialogResult = AskUserForData(a_context,
                ATConnectionDialogUiOptions.ShowGetPassword |
                ATConnectionDialogUiOptions.AllowAutoAuthentification |
                ATConnectionDialogUiOptions.AllowAutoGetServerAddress |
                ATConnectionDialogUiOptions.AllowAdvancedMode |
                ATConnectionDialogUiOptions.ShowUsernamePasswordForAutoAuthentification |
                ATConnectionDialogUiOptions.AllowEmptyUsername);

            return HandleAutoDialogResult(a_context, dialogResult, oldLoginData);
        }

        /// <summary>
        /// Routes the Connect button of the automatic password dialog. The username is compared
        /// case-insensitively here. Example: a new username with an empty password restarts
        /// discovery for that name; an unchanged name with manual addressing goes to
        /// DoManualCheckConnectionMode; with discovery on, AutoAuthentication false restarts
        /// discovery, while AutoAuthentication true tests all servers with the entered credentials.
        /// </summary>
        private ATUcSsoConnectingState HandleAutoDialogResult(ATUcSsoConnectionContext a_context,  ATConnectionDialogResultButton a_resultButton, ATClientLoginData a_oldLoginData)
        {
            switch (a_resultButton)
            {
                case ATConnectionDialogResultButton.CancelAndWorkOffline:
                    return ATUcSsoConnectingState.ExitWithWorkOffline;
                case ATConnectionDialogResultButton.Connect:
                    bool usernameHasBeenChanged = String.Compare(a_oldLoginData.UcUsername, a_context.CurrentLoginData.UcUsername, StringComparison.InvariantCultureIgnoreCase) != 0;
                    // Password is a SecureString; an empty one means the user typed nothing and no
                    // earlier password was carried over by AskUserForData.
                    bool passwordSet = a_context.CurrentLoginData.Password.Length > 0;
                    if (usernameHasBeenChanged && !passwordSet)
                        return ATUcSsoConnectingState.DoAutoStartGetServers;
                    else if (!a_context.CurrentServerData.AutoServerDiscovery)
                        return ATUcSsoConnectingState.DoManualCheckConnectionMode;
                    else if (!a_context.CurrentLoginData.AutoAuthentication)
                        return ATUcSsoConnectingState.DoAutoStartGetServers;
                    else
                        return ATUcSsoConnectingState.DoAutoCheckServersWithUsernameAndPassword;
            }
            // Buttons other than Connect and CancelAndWorkOffline end the attempt for later.
            return ATUcSsoConnectingState.ExitTryAgainLater;
        }

        /// <summary>
        /// Tests the entered credentials against internal servers first, then external ones. A
        /// failure on every server is taken as wrong credentials and leads back to
        /// DoAutoAskForUsernameAndPassword with the login-failed message. That loop runs until a
        /// server accepts the credentials, the user cancels or presses another button, or the
        /// cancel flag is set.
        /// </summary>
        private ATUcSsoConnectingState DoAutoCheckServersWithUsernameAndPassword(ATUcSsoConnectionContext a_context)
        {
            using (ATClientLoginData checkLoginData = a_context.CurrentLoginData.Clone())
            {
                // An integrated Windows login is switched to Atlas on the clone, so the username
                // and password from the dialog are what gets tested.
                if (checkLoginData.LoginMode == ATClientLoginMode.WindowsIntegrated)
                    checkLoginData.LoginMode = ATClientLoginMode.Atlas;

                bool serverFound = this.AutoCheckServersFirstInternalThanExternal(a_context, checkLoginData, out ServerWorkItem a_serverWorkItem);

                if (serverFound)
                {
                    SetDataAsCurrentData(a_context, checkLoginData, a_serverWorkItem);
                    return ATUcSsoConnectingState.DoAutoSaveSettings;
                }
                else
                {
                    a_context.DialogMessage = ResX.Ids_ConnectionLoginFailed;
                    AtlasCltLog.Connection.TRACE("Testen aller Server mit Anmeldename/Kennwort: kein Erfolg! Annahme: Anmeldename/Kennwort war falsch");
                    return ATUcSsoConnectingState.DoAutoAskForUsernameAndPassword;
                }
            }
        }

        /// <summary>
        /// Server address dialog of the manual branch. Server discovery for the UI is started after
        /// the dialog closes whatever button was pressed; Connect then follows the discovery choice
        /// made in the dialog.
        /// </summary>
        private ATUcSsoConnectingState DoManualAskForServer(ATUcSsoConnectionContext a_context)
        {
            var dialogResult = AskUserForData(a_context, ATConnectionDialogUiOptions.ShowGetServerAddress | ATConnectionDialogUiOptions.AllowAutoAuthentification | ATConnectionDialogUiOptions.AllowAdvancedMode);
            StartServerDiscoverForUi(a_context);

            switch (dialogResult)
            {
                case ATConnectionDialogResultButton.CancelAndWorkOffline:
                    return ATUcSsoConnectingState.ExitWithWorkOffline;
                case ATConnectionDialogResultButton.Connect:
                    return a_context.CurrentServerData.AutoServerDiscovery ? ATUcSsoConnectingState.DoAutoStartGetServers : ATUcSsoConnectingState.DoManualCheckServer;
            }
            return ATUcSsoConnectingState.ExitTryAgainLater;
        }

        /// <summary>
        /// Accepts the manual address only if the cache has information for it; otherwise the
        /// server dialog is shown again with the not-available message, so the two states repeat
        /// until a known server is entered or the user leaves the dialog.
        /// </summary>
        private ATUcSsoConnectingState DoManualCheckServer(ATUcSsoConnectionContext a_context)
        {
            Uri serverUri = ATServerAddressHelper.CreateUri(a_context.CurrentServerData.ServerAddress);
            ATServerInfo serverInfo = m_serverInfoCache.GetServerData(serverUri);
            if (serverInfo != null)
                return ATUcSsoConnectingState.DoManualCheckConnectionMode;
            else
            {
                a_context.DialogMessage = ResX.Ids_ConnectionServerNotAvailable;
                return ATUcSsoConnectingState.DoManualAskForServer;
            }
        }

        /// <summary>
        /// Entry of the manual branch: a returning user is checked against the last connection, a
        /// first-time user starts with the server check.
        /// </summary>
        private ATUcSsoConnectingState DoManualStart(ATUcSsoConnectionContext a_context)
        {
            return a_context.SsoSessionStateFlags.HasFlag(ATUcSsoSessionStateFlags.WasUserConnectedBefore) ? ATUcSsoConnectingState.DoManualCheckLastConnection : ATUcSsoConnectingState.DoManualCheckServer;
        }

        /// <summary>
        /// Checks the last manual server once, without waiting. When the server is offline, a
        /// URI-only setup restarts discovery; otherwise the diagnosis and the live info's wait time
        /// are stored and the attempt is deferred. An online server is routed by
        /// AutoAuthentication, then by login mode.
        /// </summary>
        private ATUcSsoConnectingState DoManualCheckLastConnection(ATUcSsoConnectionContext a_context)
        {
            if (!m_serverCheck.TrafficShapingIndicator.IsServerOnline(a_context.CurrentServerData, out ATServerLiveInfo a_serverLiveInfo))
            {
                if (this.UseServerUrIsOnly)
                    return this.GetRestartStateForUseServerUrisOnly();

                ATConnectionDiagnose.CheckServerOrNetworkConnectivity(a_context.CurrentServerData.ServerAddress, out Exception a_networkException);
                a_context.LastException = a_networkException;
                // The wait time comes from the live info even though the server is offline;
                // callers read it through WaitTimeBeforeReconnectInSeconds.
                a_context.WaitTimeForReconnectInSeconds = a_serverLiveInfo.WaitTimeInSeconds;
                return ATUcSsoConnectingState.ExitTryAgainLater;
            }

            if (a_context.CurrentLoginData.AutoAuthentication)
                return DoManualCheckLastConnectionWithAutoAuthentication(a_context, a_serverLiveInfo);
            else if (a_context.CurrentLoginData.LoginMode == ATClientLoginMode.Atlas || a_context.CurrentLoginData.LoginMode == ATClientLoginMode.WindowsWithUserCredentials)
                return DoManualCheckLastConnectionWithCredentials(a_context, a_serverLiveInfo);
            else
            {
                // With AutoAuthentication off and a mode other than Atlas or
                // WindowsWithUserCredentials, the flow ends with success without a connect test,
                // except in a URI-only setup with WindowsIntegrated where a failed connect
                // restarts discovery.
                if (this.UseServerUrIsOnly && a_context.CurrentLoginData.LoginMode == ATClientLoginMode.WindowsIntegrated)
                {
                    ATClientConnectorUcSsoConnectingServerCheck<TContract>.TryConnectToServerResult connectResult = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, a_context.CurrentLoginData, a_serverLiveInfo);
                    if (!connectResult.IsSucess)
                        return this.GetRestartStateForUseServerUrisOnly();
                }
                return ATUcSsoConnectingState.ExitWithSuccess;
            }
        }

        /// <summary>
        /// Tries integrated Windows first on a clone, then the stored credentials. Example: Windows
        /// login fails with an authentication error, LoginMode is Atlas and a password is stored;
        /// the second try uses the context's own login data, and another authentication error shows
        /// the password dialog with the login-failed message. Non-authentication errors defer the
        /// attempt, and a URI-only setup restarts discovery after any failure.
        /// </summary>
        private ATUcSsoConnectingState DoManualCheckLastConnectionWithAutoAuthentication(ATUcSsoConnectionContext a_context, ATServerLiveInfo a_serverLiveInfo)
        {
            using (ATClientLoginData a_loginData = a_context.CurrentLoginData.Clone())
            {
                a_loginData.LoginMode = ATClientLoginMode.WindowsIntegrated;
                var resultAuthenticate = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, a_loginData, a_serverLiveInfo);
                a_context.LastException = resultAuthenticate.ResultException;

                if (resultAuthenticate.IsSucess)
                {
                    // SetDataAsCurrentData stores a clone, so disposing a_loginData at the end of
                    // the using block leaves the context's login data intact.
                    this.SetDataAsCurrentData(a_context, a_loginData);
                    return ATUcSsoConnectingState.DoManualSaveSettings;
                }

                if (this.UseServerUrIsOnly)
                    return GetRestartStateForUseServerUrisOnly();

                if (!ATClientConnectorAuthenticationHelper.IsAuthenticationException(resultAuthenticate.ResultException))
                    return ATUcSsoConnectingState.ExitTryAgainLater;

                // Only credential-based modes need a stored password for the second try; other
                // modes retry directly with the current login data.
                if (a_context.CurrentLoginData.LoginMode == ATClientLoginMode.Atlas || a_context.CurrentLoginData.LoginMode == ATClientLoginMode.WindowsWithUserCredentials)
                {
                    bool passwordExists = ExistsPassword();
                    if (!passwordExists)
                    {
                        a_context.DialogMessage = ResX.Ids_Connection_NoAutoLogin;
                        return ATUcSsoConnectingState.DoManualAskForUsernameAndPassword;
                    }
                }

                // The second try uses the context's login data itself, so success ends directly
                // without SetDataAsCurrentData and without DoManualSaveSettings.
                resultAuthenticate = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, a_context.CurrentLoginData, a_serverLiveInfo);
                a_context.LastException = resultAuthenticate.ResultException;

                if (resultAuthenticate.IsSucess)
                    return ATUcSsoConnectingState.ExitWithSuccess;

                if (this.UseServerUrIsOnly)
                    return GetRestartStateForUseServerUrisOnly();

                if (ATClientConnectorAuthenticationHelper.IsAuthenticationException(resultAuthenticate.ResultException))
                {
                    AtlasCltLog.Connection.TRACE("Passwort vorhanden, aber kein Login möglich => nach Passwort fragen.");
                    a_context.DialogMessage = ResX.Ids_ConnectionLoginFailed;
                    return ATUcSsoConnectingState.DoManualAskForUsernameAndPassword;
                }
                else
                    return ATUcSsoConnectingState.ExitTryAgainLater;
            }
        }

        /// <summary>
        /// Connects with the stored credentials of an Atlas or WindowsWithUserCredentials login. No
        /// stored password shows the password dialog at once; an authentication error shows it with
        /// the login-failed message; a URI-only setup restarts discovery on any failure, and other
        /// errors defer the attempt.
        /// </summary>
        private ATUcSsoConnectingState DoManualCheckLastConnectionWithCredentials(ATUcSsoConnectionContext a_context, ATServerLiveInfo a_serverLiveInfo)
        {
            bool passwordExists = this.ExistsPassword();
            if (!passwordExists)
            {
                a_context.DialogMessage = ResX.Ids_Connection_NoAutoLogin;
                return ATUcSsoConnectingState.DoManualAskForUsernameAndPassword;
            }
            var resultAuthenticate = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, a_context.CurrentLoginData, a_serverLiveInfo);
            a_context.LastException = resultAuthenticate.ResultException;

            if (resultAuthenticate.IsSucess)
            {
                return ATUcSsoConnectingState.ExitWithSuccess;
            }

            if (this.UseServerUrIsOnly)
                return GetRestartStateForUseServerUrisOnly();

            if (ATClientConnectorAuthenticationHelper.IsAuthenticationException(resultAuthenticate.ResultException))
            {
                AtlasCltLog.Connection.TRACE("Passwort vorhanden, aber kein Login möglich => nach Passwort fragen.");
                a_context.DialogMessage = ResX.Ids_ConnectionLoginFailed;
                return ATUcSsoConnectingState.DoManualAskForUsernameAndPassword;
            }
            else
                return ATUcSsoConnectingState.ExitTryAgainLater;
        }

        /// <summary>
        /// AutoAuthentication chooses whether the manual address is first tried with integrated
        /// Windows.
        /// </summary>
        private ATUcSsoConnectingState DoManualCheckConnectionMode(ATUcSsoConnectionContext a_context)
        {
            return a_context.CurrentLoginData.AutoAuthentication ? ATUcSsoConnectingState.DoManualCheckConnectionWithIntegratedWindows : ATUcSsoConnectingState.DoManualCheckConnection;
        }

        /// <summary>
        /// Connects to the manual address with the current login data, after checking once that the
        /// server is online. An authentication error opens the password dialog, and the error
        /// message set from the connect result is what that dialog shows.
        /// </summary>
        private ATUcSsoConnectingState DoManualCheckConnection(ATUcSsoConnectionContext a_context)
        {
            if (!m_serverCheck.TrafficShapingIndicator.IsServerOnline(a_context.CurrentServerData, out ATServerLiveInfo a_serverLiveInfo))
            {
                if (this.UseServerUrIsOnly)
                    return GetRestartStateForUseServerUrisOnly();

                ATConnectionDiagnose.CheckServerOrNetworkConnectivity(a_context.CurrentServerData.ServerAddress, out Exception a_networkException);
                a_context.LastException = a_networkException;
                a_context.WaitTimeForReconnectInSeconds = a_serverLiveInfo.WaitTimeInSeconds;
                return ATUcSsoConnectingState.ExitTryAgainLater;
            }
            var checkResult = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, a_context.CurrentLoginData, a_serverLiveInfo);
            // DialogMessage is taken from the result even on success, where it stays stored in the
            // context until the next dialog clears it.
            a_context.DialogMessage = checkResult.ErrorMessage;
            a_context.LastException = checkResult.ResultException;
            if (checkResult.IsSucess)
            {
                // Passing the context's own login data makes SetDataAsCurrentData skip the dispose
                // and just replace it with a clone.
                this.SetDataAsCurrentData(a_context, a_context.CurrentLoginData);
                return ATUcSsoConnectingState.DoManualSaveSettings;
            }

            if (this.UseServerUrIsOnly)
                return GetRestartStateForUseServerUrisOnly();

            if (ATClientConnectorAuthenticationHelper.IsAuthenticationException(checkResult.ResultException))
                return ATUcSsoConnectingState.DoManualAskForUsernameAndPassword;
            else
                return ATUcSsoConnectingState.ExitTryAgainLater;

        }

        /// <summary>
        /// Tries the manual address with integrated Windows on a clone of the login data. Unlike
        /// DoManualCheckConnection, an offline server only stores the wait time and leaves
        /// LastException unchanged.
        /// </summary>
        private ATUcSsoConnectingState DoManualCheckConnectionWithIntegratedWindows(ATUcSsoConnectionContext a_context)
        {
            using (var loginData = a_context.CurrentLoginData.Clone())
            {
                loginData.LoginMode = ATClientLoginMode.WindowsIntegrated;
                if (!m_serverCheck.TrafficShapingIndicator.IsServerOnline(a_context.CurrentServerData, out ATServerLiveInfo a_serverLiveInfo))
                {
                    if (this.UseServerUrIsOnly)
                        return GetRestartStateForUseServerUrisOnly();

                    a_context.WaitTimeForReconnectInSeconds = a_serverLiveInfo.WaitTimeInSeconds;
                    return ATUcSsoConnectingState.ExitTryAgainLater;
                }
                var checkResult = m_serverCheck.TryConnectToServer(a_context.CurrentServerData.ServerAddress, loginData, a_serverLiveInfo);
                a_context.LastException = checkResult.ResultException;

                if (checkResult.IsSucess)
                {
                    SetDataAsCurrentData(a_context, loginData);
                    return ATUcSsoConnectingState.DoManualSaveSettings;
                }

                if (this.UseServerUrIsOnly)
                    return GetRestartStateForUseServerUrisOnly();

                if (!ATClientConnectorAuthenticationHelper.IsAuthenticationException(checkResult.ResultException))
                    return ATUcSsoConnectingState.ExitTryAgainLater;

                // If the user's own mode is not WindowsIntegrated, the failed Windows login falls
                // back to DoManualCheckConnection with those credentials; otherwise the password
                // dialog is shown with the login-failed message.
                if (a_context.CurrentLoginData.AutoAuthentication && a_context.CurrentLoginData.LoginMode != ATClientLoginMode.WindowsIntegrated)
                    return ATUcSsoConnectingState.DoManualCheckConnection;

                a_context.DialogMessage = ResX.Ids_ConnectionLoginFailed;
                return ATUcSsoConnectingState.DoManualAskForUsernameAndPassword;
            }
        }

        /// <summary>
        /// Password dialog of the manual branch. The server data is copied first to tell afterwards
        /// whether the address changed. Example: discovery off, AutoAuthentication on and the same
        /// address switches the mode to Atlas and connects with the entered credentials; a changed
        /// address goes through DoManualCheckServer, which checks the cache first.
        /// </summary>
        private ATUcSsoConnectingState DoManualAskForUsernameAndPassword(ATUcSsoConnectionContext a_context)
        {
            var oldServerData = a_context.CurrentServerData.Clone();
            var dialogResult = AskUserForData(a_context,
                                                ATConnectionDialogUiOptions.ShowGetPassword |
                                                ATConnectionDialogUiOptions.AllowAutoAuthentification |
                                                ATConnectionDialogUiOptions.AllowAutoGetServerAddress |
                                                ATConnectionDialogUiOptions.AllowAdvancedMode |
                                                ATConnectionDialogUiOptions.ShowUsernamePasswordForAutoAuthentification);

            switch (dialogResult)
            {
                case ATConnectionDialogResultButton.CancelAndWorkOffline:
                    return ATUcSsoConnectingState.ExitWithWorkOffline;
                case ATConnectionDialogResultButton.Connect:
                    if (a_context.CurrentServerData.AutoServerDiscovery)
                        return ATUcSsoConnectingState.DoAutoStartGetServers;
                    else
                    {
                        if (a_context.CurrentLoginData.AutoAuthentication)
                            a_context.CurrentLoginData.LoginMode = ATClientLoginMode.Atlas;
                        return oldServerData.AreUrisEqual(a_context.CurrentServerData) ? ATUcSsoConnectingState.DoManualCheckConnection : ATUcSsoConnectingState.DoManualCheckServer;
                    }
            }
            return ATUcSsoConnectingState.ExitTryAgainLater;
        }

        /// <summary>
        /// Manual success saves nothing here, unlike DoAutoSaveSettings, which stores the discovery
        /// results.
        /// </summary>
        private ATUcSsoConnectingState DoManualSaveSettings(ATUcSsoConnectionContext a_context)
        {
            return ATUcSsoConnectingState.ExitWithSuccess;
        }
        #endregion

        /// <summary>
        /// Only the discovery UI support and the dialog handler go into the context here; login and
        /// server data are set by OpenConnection.
        /// </summary>
        public ATClientConnectorUcSsoConnecting(IATServerDiscoveryUiSupport a_serverDiscovery, IATConnectionDialogHandler a_connectionDialogHandler, ATConnectionInformationServiceClientCache a_serverInfoCache, ATClientConnectorUcSsoConnectingServerCheck<TContract> a_serverCheck)
        {
            m_connectionContext = new ATUcSsoConnectionContext()
            {
                ServerDiscovery = a_serverDiscovery,
                ConnectionDialogHandler = a_connectionDialogHandler,
            };
            m_serverCheck = a_serverCheck;
            m_serverInfoCache = a_serverInfoCache;
        }

        /// <summary>
        /// Passes through to the context; a value set before OpenConnection is replaced there by
        /// clones of its arguments, and after a run it holds the data the flow ended with.
        /// </summary>
        public ATServerAddressData CurrentServerData
        {
            get { return m_connectionContext.CurrentServerData; }
            set { m_connectionContext.CurrentServerData = value; }
        }

        public ATClientLoginData CurrentLoginData
        {
            get { return m_connectionContext.CurrentLoginData; }
            set { m_connectionContext.CurrentLoginData = value; }
        }

        /// <summary>
        /// Set in this class only where a manual check finds the server offline; otherwise it keeps
        /// whatever value the context has.
        /// </summary>
        public int WaitTimeBeforeReconnectInSeconds
        {
            get { return m_connectionContext.WaitTimeForReconnectInSeconds; }
        }

        /// <summary>
        /// Read from the setup on every access, so each check in the state handlers sees the
        /// current setting.
        /// </summary>
        private bool UseServerUrIsOnly => ATServerDiscoveryServiceBySetup.UseServerUrIsOnly();

        /// <summary>
        /// Holds the exception from the last connect, diagnosis or a failure caught by
        /// OpenConnection; successful steps may also store the result's exception value here.
        /// </summary>
        public Exception LastException
        {
            get { return m_connectionContext.LastException; }
        }

        /// <summary>
        /// Runs the state machine once and maps its end state. ExitWithSuccess maps to Connected,
        /// ExitWithWorkOffline to UserCanceled, and ExitTryAgainLater or a state left by
        /// cancellation to NotConnected. Any exception from a handler is logged, stored as
        /// LastException and reported as NotConnected.
        /// </summary>
        public ATClientConnectingUcSsoResult OpenConnection(ATClientLoginData a_clientLoginData, ATServerAddressData a_currentServerData, ATUcSsoSessionStateFlags a_soSessionStateFlags)
        {
            m_cancel = false;
            using (AtlasCltLog.Common.StartTraceActivity("Verbindungsaufbau über UCSingleSignOn"))
            {
                try
                {
                    // Clones are needed because the handlers dispose and replace CurrentLoginData
                    // and change CurrentServerData in place; the caller's objects stay untouched.
                    m_connectionContext.CurrentLoginData = a_clientLoginData.Clone();
                    m_connectionContext.CurrentServerData = a_currentServerData.Clone();
                    m_connectionContext.SsoSessionStateFlags = a_soSessionStateFlags;

                    AtlasCltLog.Connection.TRACE("Parameter a_context.CurrentLoginData: {0}", m_connectionContext.CurrentLoginData);
                    AtlasCltLog.Connection.TRACE("Parameter a_context.CurrentServerData: {0}", m_connectionContext.CurrentServerData);
                    AtlasCltLog.Connection.TRACE("Parameter a_context.SsoSessionStateFlags: {0}", m_connectionContext.SsoSessionStateFlags);

                    ATUcSsoConnectingState result = HandleConnectingStates();

                    AtlasCltLog.Connection.TRACE("Endstatus: {0}", result);
                    // A cancel that arrives during a step leaves the state that step returned, so
                    // the result is Connected or UserCanceled only if that state is already an
                    // exit state.
                    switch (result)
                    {
                        case ATUcSsoConnectingState.ExitWithSuccess:
                            return ATClientConnectingUcSsoResult.Connected;

                        case ATUcSsoConnectingState.ExitWithWorkOffline:
                            return ATClientConnectingUcSsoResult.UserCanceled;

                        default:
                            return ATClientConnectingUcSsoResult.NotConnected;
                    }
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.ERROR(ex);
                    m_connectionContext.LastException = ex;
                    return ATClientConnectingUcSsoResult.NotConnected;
                }
            }
        }

        /// <summary>
        /// Only sets the flag; it takes effect at the next check of the state loop or inside
        /// WaitForServerOnline, and nothing here closes a dialog that is already open.
        /// </summary>
        public void CancelConnectionEstablishment()
        {
            m_cancel = true;
        }

        /// <summary>
        /// Exceptions from disposing the context are swallowed, and the field is nulled so a second
        /// call does nothing.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (m_connectionContext != null)
                {
                    m_connectionContext.Dispose();
                    m_connectionContext = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loops from DoCheckServerConnectionMode until no handler exists for the state. Example
        /// for a first manual connect: DoCheckServerConnectionMode, DoManualStart,
        /// DoManualCheckServer, DoManualCheckConnectionMode, DoManualCheckConnection,
        /// DoManualSaveSettings, then ExitWithSuccess, which has no handler and ends the loop.
        /// </summary>
        private ATUcSsoConnectingState HandleConnectingStates()
        {
            ATUcSsoConnectingState state = ATUcSsoConnectingState.DoCheckServerConnectionMode;
            bool doInLoop = true;
            // Both lookups are built anew per run; the delegates are bound to this instance and so
            // share m_connectionContext.
            var stateFunctions = ConnectingStateFuncs();
            var exitStates = ExitStates();

            while (doInLoop && !m_cancel)
            {
                AtlasCltLog.Connection.TRACE("Aktueller State: {0}", state.ToString());

                // Any state without a handler stops the loop, whether or not it is listed as an
                // exit state, and is returned unchanged.
                if (stateFunctions.TryGetValue(state, out var stateToCall))
                    state = stateToCall.Invoke(m_connectionContext);
                else if (exitStates.Contains(state))
                    doInLoop = false;
                else
                    doInLoop = false;
            }

            if (m_cancel) AtlasCltLog.Connection.TRACE("Verbindungsaufbau wurde abgebrochen!");

            return state;
        }

        /// <summary>
        /// Maps every non-exit state to its handler; a state added without an entry here stops the
        /// loop at once and OpenConnection reports NotConnected.
        /// </summary>
        private Dictionary<ATUcSsoConnectingState, Func<ATUcSsoConnectionContext, ATUcSsoConnectingState>> ConnectingStateFuncs()
        {
            Dictionary<ATUcSsoConnectingState, Func<ATUcSsoConnectionContext, ATUcSsoConnectingState>> stateFunctions = new Dictionary<ATUcSsoConnectingState, Func<ATUcSsoConnectionContext, ATUcSsoConnectingState>>()
            {
                { ATUcSsoConnectingState.DoCheckServerConnectionMode, DoCheckServerConnectionMode },
                { ATUcSsoConnectingState.DoAutoStart, DoAutoStart },
                { ATUcSsoConnectingState.DoAutoStartGetServers, DoAutoStartGetServers },
                { ATUcSsoConnectingState.DoAutoCheckLastConnection, DoAutoCheckLastConnection },
                { ATUcSsoConnectingState.DoAutoCheckLastConnectionAskForUsernameAndPassword, DoAutoCheckLastConnectionAskForUsernameAndPassword },
                { ATUcSsoConnectingState.DoAutoGetServerInfosAndCheckWithIntegratedWindows, DoAutoGetServerInfosAndCheckWithIntegratedWindows },
                { ATUcSsoConnectingState.DoAutoCheckExternalServersWithIntegratedWindows, DoAutoCheckExternalServersWithIntegratedWindows },
                { ATUcSsoConnectingState.DoAutoAskForUsernameAndPassword, DoAutoAskForUsernameAndPassword },
                { ATUcSsoConnectingState.DoAutoCheckServersWithUsernameAndPassword, DoAutoCheckServersWithUsernameAndPassword },
                { ATUcSsoConnectingState.DoAutoSaveSettings, DoAutoSaveSettings },
                { ATUcSsoConnectingState.DoAutoGetServerInfosAndCheckWithUserDefinedAuthentication, DoAutoGetServerInfosAndCheckUserDefinedAuthentication },
                { ATUcSsoConnectingState.DoAutoCheckExternalServersWithUserDefinedAuthentication, DoAutoCheckExternalServersWithUserDefinedAuthentication },
                { ATUcSsoConnectingState.DoManualStart, DoManualStart },
                { ATUcSsoConnectingState.DoManualCheckLastConnection, DoManualCheckLastConnection },
                { ATUcSsoConnectingState.DoManualAskForServer, DoManualAskForServer },
                { ATUcSsoConnectingState.DoManualCheckConnection, DoManualCheckConnection },
                { ATUcSsoConnectingState.DoManualCheckServer, DoManualCheckServer },
                { ATUcSsoConnectingState.DoManualCheckConnectionMode, DoManualCheckConnectionMode },
                { ATUcSsoConnectingState.DoManualCheckConnectionWithIntegratedWindows, DoManualCheckConnectionWithIntegratedWindows },
                { ATUcSsoConnectingState.DoManualSaveSettings, DoManualSaveSettings },
                { ATUcSsoConnectingState.DoManualAskForUsernameAndPassword, DoManualAskForUsernameAndPassword },
            };
            return stateFunctions;
        }

        /// <summary>
        /// The three states that end a run normally; OpenConnection maps all but two of them to
        /// NotConnected.
        /// </summary>
        private HashSet<ATUcSsoConnectingState> ExitStates()
        {
            HashSet<ATUcSsoConnectingState> exitStates = new HashSet<ATUcSsoConnectingState>()
            {
                ATUcSsoConnectingState.ExitWithSuccess,
                ATUcSsoConnectingState.ExitWithWorkOffline,
                ATUcSsoConnectingState.ExitTryAgainLater,
            };
            return exitStates;
        }

        /// <summary>
        /// First step of every run: the discovery setting of the server data selects the automatic
        /// or the manual branch.
        /// </summary>
        private ATUcSsoConnectingState DoCheckServerConnectionMode(ATUcSsoConnectionContext a_context)
        {
            return a_context.CurrentServerData.AutoServerDiscovery ? ATUcSsoConnectingState.DoAutoStart : ATUcSsoConnectingState.DoManualStart;
        }

        /// <summary>
        /// Starts a server search for the dialog without waiting for it, passing true and an empty
        /// string.
        /// </summary>
        private void StartServerDiscoverForUi(ATUcSsoConnectionContext a_context)
        {
            a_context?.ServerDiscovery.FindServerAsync(true, "");
        }

        /// <summary>
        /// Tests internal servers first and external ones only if none accepted the login; the out
        /// value comes from the last AutoCheckServers call made.
        /// </summary>
        private bool AutoCheckServersFirstInternalThanExternal(ATUcSsoConnectionContext a_context, ATClientLoginData a_clientLoginData, out ServerWorkItem a_serverWorkItem)
        {
            AtlasCltLog.Connection.TRACE("Teste Anmeldung der internen Server mit LoginDaten: {0}", a_clientLoginData);
            var availableInternalServers = GetAvailableInternalServers(a_context);
            if (m_serverCheck.AutoCheckServers(a_clientLoginData, availableInternalServers, out a_serverWorkItem))
                return true;

            AtlasCltLog.Connection.TRACE("Teste Anmeldung der externen Server mit LoginDaten: {0}", a_clientLoginData);
            var availableExternalServers = GetAvailableExternalServers(a_context);
            if (m_serverCheck.AutoCheckServers(a_clientLoginData, availableExternalServers, out a_serverWorkItem))
                return true;

            return false;
        }

        /// <summary>
        /// Returns an empty array when AllServerInfos is null; otherwise a deferred filter over
        /// AllAvailableServerInfos keeping every server whose access type is not External, so the
        /// log delegate and the caller each enumerate the list's current contents.
        /// </summary>
        private IEnumerable<ServerWorkItem> GetAvailableInternalServers(ATUcSsoConnectionContext a_context)
        {
            if (a_context.AllServerInfos == null)
                return new ServerWorkItem[0];

            var internalServers = a_context.AllAvailableServerInfos.Where(a_server => a_server.DiscoveryResult.AccessType != ATServerDiscoveryAccessType.External);

            AtlasCltLog.Connection.TRACE(() =>
            {
                var logMsg = new System.Text.StringBuilder();
                logMsg.AppendLine("Interne Serverliste:");
                foreach (var server in internalServers)
                {
                    logMsg.Append("   ");
                    logMsg.AppendLine(server.DiscoveryResult.ToString());
                }
                return logMsg;
            });

            return internalServers;
        }

        /// <summary>
        /// Deferred filter for External servers; it has no null check, so AllAvailableServerInfos
        /// must be set before any external check runs.
        /// </summary>
        private IEnumerable<ServerWorkItem> GetAvailableExternalServers(ATUcSsoConnectionContext a_context)
        {
            var externalServers = a_context.AllAvailableServerInfos.Where(a_server => a_server.DiscoveryResult.AccessType == ATServerDiscoveryAccessType.External);

            AtlasCltLog.Connection.TRACE(() =>
            {
                var logMsg = new System.Text.StringBuilder();
                logMsg.AppendLine("Externe Serverliste:");
                foreach (var server in externalServers)
                {
                    logMsg.Append("   ");
                    logMsg.AppendLine(server.DiscoveryResult.ToString());
                }
                return logMsg;
            });

            return externalServers;
        }

        /// <summary>
        /// Makes the given login data the current one: the old object is disposed unless it is the
        /// same instance, and a clone is stored so the caller may dispose its copy. A work item
        /// overwrites only address and access type in the existing server data; AutoServerDiscovery
        /// keeps its value.
        /// </summary>
        private void SetDataAsCurrentData(ATUcSsoConnectionContext a_context, ATClientLoginData a_loginData, ServerWorkItem a_serverWorkItem = null)
        {
            if (a_context.CurrentLoginData != null && a_context.CurrentLoginData != a_loginData)
                a_context.CurrentLoginData.Dispose();

            a_context.CurrentLoginData = a_loginData.Clone();

            if (a_serverWorkItem != null)
            {
                a_context.CurrentServerData.ServerAddress = a_serverWorkItem.DiscoveryResult.Address;
                a_context.CurrentServerData.AccessType = a_serverWorkItem.DiscoveryResult.AccessType;
            }
        }

        /// <summary>
        /// Shows the connection dialog with a password-free copy of the login data and clears
        /// DialogMessage afterwards. On Connect, the dialog's login and server data replace the
        /// context's, and the old password is kept unless the user changed it. Example: a saved
        /// password and only a new server address gives the dialog's login data with a copy of the
        /// old password.
        /// </summary>
        private ATConnectionDialogResultButton AskUserForData(ATUcSsoConnectionContext a_context, ATConnectionDialogUiOptions a_connectionDialogUiOptions)
        {
            // ShowDummyPassword tells the dialog a password exists without passing it; the server
            // data is handed over as the context's own object.
            using (ATConnectionDialogInit data = new ATConnectionDialogInit()
            {
                LoginData = a_context.CurrentLoginData.CloneWithoutPassword(),
                ServerAddress = a_context.CurrentServerData,
                ServerDiscoveryUiSupport = a_context.ServerDiscovery,
                UiOptions = a_connectionDialogUiOptions,
                ErrorMessage = a_context.DialogMessage,
                SaveUserPassword = a_context.CurrentLoginData.SavePassword,
                ShowDummyPassword = a_context.CurrentLoginData.Password.Length > 0,
                UseServerUrIsOnly = ATServerDiscoveryServiceBySetup.UseServerUrIsOnly()
            })
            {
                ATConnectionDialogResult result = a_context.ConnectionDialogHandler.Show(data);
                a_context.DialogMessage = String.Empty;

                if (result.Button == ATConnectionDialogResultButton.Connect)
                {
                    // The password is copied before the old login data is disposed, so disposal
                    // cannot take it with it; the copy is dropped again if the user entered a new
                    // one.
                    SecureString secureStringToKeep = a_context.CurrentLoginData.Password.Copy();
                    a_context.CurrentLoginData.Dispose();
                    a_context.CurrentLoginData = result.LoginData;
                    a_context.CurrentServerData = result.ServerAddress;
                    if (result.UserHasPasswordChanged)
                    {
                        a_context.CurrentLoginData = result.LoginData;
                        secureStringToKeep.Dispose();
                    }
                    else
                    {
                        a_context.CurrentLoginData = result.LoginData;
                        a_context.CurrentLoginData.Password = secureStringToKeep;
                    }
                }
                return result.Button;
            }
        }

        /// <summary>
        /// Builds a WindowsIntegrated login that keeps only a non-empty UcUsername from the current
        /// login data; the caller owns the returned object.
        /// </summary>
        private ATClientLoginData CreateIntegratedWindowsClientLoginData(ATUcSsoConnectionContext a_context)
        {
            ATClientLoginData loginData = new ATClientLoginData(ATClientLoginMode.WindowsIntegrated);
            if (a_context.CurrentLoginData != null && !String.IsNullOrEmpty(a_context.CurrentLoginData.UcUsername))
                loginData.UcUsername = a_context.CurrentLoginData.UcUsername;
            return loginData;
        }

        /// <summary>
        /// Checks the credential store under the fixed single sign-on key; only existence is
        /// tested, not whether the password is valid.
        /// </summary>
        private bool ExistsPassword()
        {
            return ATCredentialStoreWrapper.ExistsPassword(ATUcSingleSignOnHelper.CredentialStoreKey);
        }

        /// <summary>
        /// Every URI-only restart in the manual branch goes back to discovery, where
        /// AutoAuthentication then picks the login variant.
        /// </summary>
        private ATUcSsoConnectingState GetRestartStateForUseServerUrisOnly()
        {
            return ATUcSsoConnectingState.DoAutoStartGetServers;
        }
    }
}
