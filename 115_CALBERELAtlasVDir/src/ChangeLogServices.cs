namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Writes the configuration changes of adapters and endpoints (created, activated, changed,
    /// removed ...) to the change log of the VDir log.
    /// </summary>
    public static class ChangeLogServices
    {
        /// <param name="a_activated">For Create: the new adapter or endpoint starts at once (autostart).</param>
        public static void WriteToChangeLog(ChangeLogActionId a_actionId, ChangeLogComponent a_component, string a_name, bool a_activated)
        {
            Log.Common.INFO("ChangeLog: {0} '{1}' {2}{3}", a_component, a_name, a_actionId, a_activated ? " (activated)" : string.Empty);
        }
    }
}
