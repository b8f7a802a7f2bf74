/*
 * Records which parts of the WebClient endpoint UI are hidden, as a flags value; a new instance
 * hides nothing.
 */
namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System;

    /// <summary>
    /// Specialized UI for WebClient endpoint.
    /// </summary>
    [Serializable]
    public class WebClientEpSpecializedUIConfig
    {
        public WebClientEpActionAllowedUIType AllowedUI
        {
            get;
            set;
        }

        public WebClientEpSpecializedUIConfig()
        {
            // AllowedUI starts at 0, and 0 OR 0 stays 0, so every UI option is allowed.
            AllowedUI |= WebClientEpActionAllowedUIType.AllowEverything;
        }
    }
}
