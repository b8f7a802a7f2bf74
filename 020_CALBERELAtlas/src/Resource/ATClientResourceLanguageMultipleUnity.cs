using Unity;
using System;
using System.Globalization;
using System.Threading;
using System.Web;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Resource
{
	/// <summary>
	/// Culture lookup order: Unity container from the call context, then deserialized call-context
	/// info, then the thread's UI culture.
	/// </summary>
	public class ATClientResourceLanguageMultipleUnity : IATResourceLanguage
	{
        private const string UserCultureKey = "AT_USERCULTURE";

        public CultureInfo GetResourceLanguage()
		{
            CultureInfo resourceCI = ATClientResourceLanguageMultipleUnity.GetCulture();

            return resourceCI;
		}

        /// <summary>
        /// Both arguments are required; a failed registration is logged as a warning and rethrown.
        /// </summary>
        public static void SetCulture(IUnityContainer a_unity, CultureInfo a_ci)
        {
            if (a_unity == null)
            {
                throw new ArgumentNullException("a_unity");
            }

            if (a_ci == null)
            {
                throw new ArgumentNullException("a_ci");
            }

            try
            {
                SetUserCultureToUnity(a_unity, a_ci);
            }
            catch (Exception e)
            {
                AtlasCltLog.Common.WARNING(e, null, ATLogLevel.Warning);

                throw;
            }
        }

        public static CultureInfo GetCulture()
		{
            // Attention! It's needed for all applications while we are using different languages for exception localization
            // Attention! Don't use TRACE here, there is a chance for recursive trace calls
			try
			{
                IUnityContainer container = ATUnityExtensions.GetFromCallContext();

                if (container != null)
                {
                    CultureInfo userCulture = GetUserCultureFromUnity(container);

                    if (userCulture != null)
                    {
                        return userCulture;
                    }
                }

                Guid? userGuid;
                CultureInfo cultureInfo;

                if (CallContextUnityWrapper.TryGetDeserializedInfos(out userGuid, out cultureInfo) && cultureInfo != null)
                {
                    return cultureInfo;
                }
			}
			// Attention! It's needed for all applications while we are using different languages for exception localization
			// Attention! Don't use TRACE here, there is a chance for recursive trace calls
            catch (Exception)
            {}

            // Both branches return the current thread's UI culture.
            if (HttpContext.Current == null)
            {
                return CultureInfo.CurrentUICulture;
            }

            return Thread.CurrentThread.CurrentUICulture;
        }

        internal static CultureInfo GetUserCultureFromUnity(IUnityContainer a_container)
        {
            // Returns null when no culture is registered under the key instead of letting Resolve
            // fail.
            if (!a_container.IsValidInstance<CultureInfo>(UserCultureKey))
            {
                return null;
            }

            CultureInfo ci = a_container.Resolve<CultureInfo>(UserCultureKey);
            return ci;
        }

        internal static void SetUserCultureToUnity(IUnityContainer a_container, CultureInfo a_cultureInfo)
        {
            // Registering again under the same key replaces the previous culture for that
            // container.
            a_container.RegisterInstance(UserCultureKey, a_cultureInfo);
        }
	}
}
