namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System;

    /// <summary>
    /// WebAppUrl is a pair of the Url and a corresponding boolean value
    /// indicating, whether the webapplication at this url is available or not.
    /// </summary>
    [Serializable]
    public class WebAppUrl
    {
        /// <summary>
        /// The address whose web application was checked; IsAvailable holds the result of that
        /// check.
        /// </summary>
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// True only when the application at Url is reachable; defaults to false.
        /// </summary>
        public bool IsAvailable
        {
            get;
            set;
        }
    }
}
