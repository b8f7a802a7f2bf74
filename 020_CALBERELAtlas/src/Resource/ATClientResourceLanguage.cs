using System.Web;

namespace CALBEREL.Atlas.Resource
{
    public class ATClientResourceLanguage : IATResourceLanguage
    {
        /// <remarks>
        /// Documented in IATClientResourceLanguage.
        /// Refer to the interface type for usage sample code.
        /// </remarks>
        public System.Globalization.CultureInfo GetResourceLanguage()
        {
            // Outside a request the process UI culture is used; inside one, the culture of the
            // thread serving the request.
            if (HttpContext.Current == null)
            {
                return System.Globalization.CultureInfo.CurrentUICulture; // Not in a request
            }
            else
            {
                return System.Threading.Thread.CurrentThread.CurrentUICulture;
            }
        }
    }
}
