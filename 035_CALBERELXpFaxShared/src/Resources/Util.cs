/*
 * Lets code outside this assembly set the culture used for its internal resource strings, such as
 * exception messages.
 */
using System.Drawing.Imaging;
using System.Net.Mime;
using System.Windows.Forms;

using Microsoft.Win32;

namespace CALBEREL.XpFaxShared.Resources {
    public class Util {
        public static System.Globalization.CultureInfo Culture {
            get { return Resource.Culture; }
            set { Resource.Culture = value; }
        }
    }
}
