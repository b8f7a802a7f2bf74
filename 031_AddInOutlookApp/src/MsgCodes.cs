namespace AddinOutlookApp
{
    /// <summary>
    /// Window messages that AddinModule sends to itself (AddinModule_OnSendMessage); the values are the module's WM_* constants.
    /// </summary>
    internal enum MsgCodes
    {
        DelConnectionConnected = AddinModule.WM_CONNECTION_CHANGED_TO_CONNECTED,
        DelConnectionDisconnected = AddinModule.WM_CONNECTION_CHANGED_TO_NOTCONNECTED,
        UpdateButtonQuickStart = AddinModule.WM_INITIALIZE_MODULES,
        EventSetSettingEBCs = AddinModule.WM_UPDATE_SETTINGS,
    }
}
