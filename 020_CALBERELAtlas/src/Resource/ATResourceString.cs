using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Resource
{
	/// <summary>
	/// Resource reference that stays unresolved until it is read, so every reader resolves it in
	/// its own culture.
	/// </summary>
	[Serializable]
	public class ATResourceString: ATFormatString
	{
        #region Statics
        /// <summary>
        /// Captured once at type initialization. Fault reasons always cover exactly these cultures,
        /// in this order.
        /// </summary>
        private static CultureInfo[] s_allCultureInfos =
            ATLanguage.SupportedLanguages.Select( a_i => a_i.Culture ).ToArray();
        #endregion

        private string m_shortKey;

        /// <summary>
        /// ATResourceString with full key is passed
        /// </summary>
        public ATResourceString( string a_fullKey )
        {
            m_value = a_fullKey;
            m_shortKey = null;
            m_params = null;
        }

        public object[] Params
        {
            get { return m_params; }
        }

        /// <summary>
        /// Identifier of the langauge key if partial key 
        /// has been passed.
        /// </summary>
        public string Identifier
        {
            get
            {
                // An empty short key marks a literal format string created by CreateFormatString.
                // In that case there is no identifier.
                if ( m_shortKey != null && m_shortKey.Length == 0 )
                    return String.Empty;

                return m_value;
            }
        }

        /// <summary>
        /// Unqualified key of the resource string if partial key has been passed.
        /// </summary>
        public string ShortKey
        {
			get {return m_shortKey;} 
		}

        /// <summary>
        /// Parms should contain the ATRessourceString.set
        /// </summary>
        /// <param name="a_fullKey"></param>
        /// <param name="args"></param>
        public ATResourceString( String a_fullKey, params object[] args )
        {
            m_value = a_fullKey;
            m_shortKey = null;
            m_params = args;
        }

        /// <summary>
        /// Creates an ATResourceString from a given partial key.
        /// Note that the Key will be set as fullkey.
        /// </summary>
        /// <param name="a_identifier"></param>
        /// <param name="a_shortKey"></param>
        public ATResourceString( String a_identifier, String a_shortKey )
        {
            m_value = a_identifier;
            m_shortKey = a_shortKey;
            m_params = null;
        }

        /// <summary>
        /// Creates an ATResourceString from a given partial key plus a set of parameters.
        /// FullKey will be set as first value.
        /// Parms should contain the ATRessourceString.
        /// </summary>
        /// <param name="a_identifier"></param>
        /// <param name="a_shortKey"></param>
        /// <param name="args"></param>
        public ATResourceString( String a_identifier, String a_shortKey, params object[] args )
        {
            m_value = a_identifier;
            m_shortKey = a_shortKey;
            m_params = args;
        }


		public static ATResourceString CreateFormatString( String a_format )
		{
			ATResourceString crs = new ATResourceString( a_format );
            // An empty, non-null short key means m_value is a literal format, not a key. Every
            // value getter checks this first.
            crs.m_shortKey = "";
			return crs;
		}

		public static ATResourceString CreateFormatString( String a_format, params object[] args )
		{
			ATResourceString crs = new ATResourceString( a_format, args );
            crs.m_shortKey = "";
			return crs;
		}


		/// <summary>
		/// Holt den im aktuellen Resourcefile nach a_key() gesuchten Wert und stellt ihn zur Verfï¿½gung. Wird kein String mit dem gesuchten 
		/// Key gefunden, so enthï¿½lt der ATResourceString-Wert einen der ï¿½bergebenen Parameter.
		/// Der Wert (string) - Methode bzw. Eigenschaft liefert einen String mit dem definierten Format zurï¿½ck, d.h. die Parameter sind mit Anfï¿½hrungszeichen eingefasst.
		/// </summary>
		/// <value></value>
		/// <returns></returns>
		public override string Value
		{
			get { return this.GetValue(); }
		}

        private String GetValue( bool a_throwException = false )
        {
            // A literal format bypasses the resource lookup and goes to ATFormatString.
            if ( m_shortKey != null && m_shortKey.Length == 0 )
                return base.Value;

            if ( m_params == null )
            {
                if ( m_value == null )
                    return "";

                // A null short key means m_value holds a full "id:key".
                if ( m_shortKey == null )
                    return ATResourceServices.GetString( m_value, a_throwException );

                return ATResourceServices.GetString( m_value, m_shortKey, a_throwException );
            }

            if ( m_shortKey == null )
                return ATResourceServices.Format( m_value, a_throwException, m_params );

            return ATResourceServices.Format( m_value, m_shortKey, a_throwException, m_params );
        }

        public string GetLocalValue( string a_language )
        {

            CultureInfo ci = null;
            try
            {
                // An invalid language name leaves ci null, which later resolves to the inspector's
                // culture.
                ci = new CultureInfo( a_language );
            }
            catch { }
            return GetLocalValue( ci );
        }

        internal bool IsResourceStringValid()
        {
            try
            {
                // Forces a throwing lookup, so a missing identifier or key is logged and reported
                // as invalid.
                string t = GetValue( true );
                return true;
            }
            catch ( Exception x )
            {
                AtlasCltLog.Connection.ERROR( x );
                return false;
            }
        }

		/// <summary>
		/// Holt den Wert in der aktuellen UI-Sprache
		/// </summary>
		/// <returns></returns>
        public string GetLocalValue( bool a_throwException = false )
        {
            // This uses the thread UI culture, unlike Value, which uses the resource inspector's
            // culture.
            return GetLocalValue( CultureInfo.CurrentUICulture, a_throwException );
        }
        /// <summary>
        /// Liefert den Ã¼bersetzten Wert als string entsprechend dem aktuellen CultureInfo 
        /// </summary>
        /// <returns></returns>
        public string GetLocalValue( CultureInfo a_cultureInfo, bool a_throwException = false )
        {
            if ( m_shortKey != null && m_shortKey.Length == 0 )
                return base.Value;

            if ( m_params == null )
            {
                if ( m_value == null )
                    return "";

                // These overloads never throw, so a_throwException has no effect on them.
                if ( m_shortKey == null )
                    return ATResourceServices.GetString( m_value, a_cultureInfo );

                return ATResourceServices.GetString( m_value, m_shortKey, a_cultureInfo );
            }

            if ( m_shortKey == null )
                return ATResourceServices.Format( m_value, a_cultureInfo, m_params );

            return ATResourceServices.Format( m_value, m_shortKey, a_cultureInfo, m_params );
        }

        /// <summary>
        /// Formatted the string for logging purposes.
        /// </summary>
        /// <param name="a_debug"></param>
        /// <returns></returns>
        public override string GetValueForLogging( bool a_debug )
        {
            if ( m_shortKey != null && m_shortKey.Length == 0 )
                return base.GetValueForLogging( a_debug );

            if ( m_params == null )
            {
                if ( m_value == null )
                    return "";

                // Without parameters, a_debug does not matter and the plain text in the
                // inspector's culture is logged.
                if ( m_shortKey == null )
                    return ATResourceServices.GetString( m_value );

                return ATResourceServices.GetString( m_value, m_shortKey );
            }

            if ( m_shortKey == null )
                return ATResourceServices.FormatForLogging( m_value, a_debug, m_params );

            return ATResourceServices.FormatForLogging( m_value, m_shortKey, a_debug, m_params );
        }

        public System.ServiceModel.FaultException CreateFaultException()
        {
            return new System.ServiceModel.FaultException( GetAsFaultReasons() );
        }

        /// <summary>
        /// Creates a FaultException with current language LocalValue as FaultReason and an В¨ResourceStringwith the current Language as language tag, 
        /// as well as all supported languages.
        /// 
        /// According to WCF spec:
        ///
        /// A FaultReason value is intended to provide a human-readable legible summary of the fault. If a BCL
        /// type, FaultReason contains an ordered collection of FaultReasonText, each a localized text translation of
        /// the fault reason. The collection is ordered from the most to least preferred translation of the reason of the
        /// original fault message. Thus you use the FaultReason property to indicate the default reason for the fault
        /// or to retrieve it on the client.
        /// </summary>
        /// <param name="a_hresult"></param>
        /// <returns></returns>
        public System.ServiceModel.FaultException CreateFaultException( int a_hresult )
        {
            return new System.ServiceModel.FaultException( GetAsFaultReasons(), ATWcfFaultExceptionHelper.CreateHResultSubCode(a_hresult) );
        }

        /// <summary>
        /// Creates a FaultReason of the curren language value and an ResourceString with the current Language as language tag, and all supported languages.
        /// 
        /// According to WCF spec:
        ///
        /// A FaultReason value is intended to provide a human-readable legible summary of the fault. If a BCL
        /// type, FaultReason contains an ordered collection of FaultReasonText, each a localized text translation of
        /// the fault reason. The collection is ordered from the most to least preferred translation of the reason of the
        /// original fault message. Thus you use the FaultReason property to indicate the default reason for the fault
        /// or to retrieve it on the client.
        /// </summary>
        /// <returns></returns>
        public System.ServiceModel.FaultReason GetAsFaultReasons()
        {
            System.ServiceModel.FaultReasonText[] reasons = new System.ServiceModel.FaultReasonText[s_allCultureInfos.Length];
            for ( int i=0; i < s_allCultureInfos.Length; ++i )
            {                
                // One entry per supported culture, in s_allCultureInfos order, so the first
                // supported language is the preferred reason.
                reasons[i] = new System.ServiceModel.FaultReasonText( GetLocalValue( s_allCultureInfos[i] ), s_allCultureInfos[i] );
            }
            return new System.ServiceModel.FaultReason( reasons );
        }

        /// <summary>
        /// Creates a FaultReason of an Exception instance.
        /// 
        /// According To WCF spec:
        ///
        /// A FaultReason value is intented to provide a human-readable legible summary of the fault. If a BCL
        /// type, FaultReason contains an ordered collection of FaultReasonText, each a localized text translation of
        /// the fault reason. The collection is ordered from the most to least prefered translastion of the reason of the original 
        /// fault message. Thus you use the FaultReason property to indicate the default reason for the fault or to retrieve it on 
        /// the client.
        /// </summary>
        /// <param name="a_ex"></param>
        /// <returns></returns>
        public static System.ServiceModel.FaultReason GetAsFaultReasons( Exception a_ex )
        {
            if ( a_ex == null )
                return new System.ServiceModel.FaultReason( "<null>" );

            // An ATException carries its resource string, so it is localized properly instead of
            // relying on the exception type.
            if ( a_ex is ATException )
                return ( (ATException)a_ex ).OriginalResourceString.GetAsFaultReasons();

            System.ServiceModel.FaultReasonText[] reasons = new System.ServiceModel.FaultReasonText[s_allCultureInfos.Length];

            CultureInfo oldCurrentUICultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                for ( int i = 0; i < s_allCultureInfos.Length; ++i )
                {
                    // Value comparison. The existing message is reused when the thread culture
                    // equals this supported culture.
                    if ( oldCurrentUICultureInfo.Equals( s_allCultureInfos[i] ) )
                    {
                        reasons[i] = new System.ServiceModel.FaultReasonText( a_ex.Message, s_allCultureInfos[i] );
                    }
                    else
                    {
                        // The UI culture is switched so that a freshly constructed exception of
                        // the same type builds its default message in that language. Without a
                        // public parameterless constructor, the original message is used.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = s_allCultureInfos[i];
                        Exception ex = null;
                        try { ex = (Exception) Activator.CreateInstance( a_ex.GetType() ); }
                        catch ( MissingMethodException ) { }
                        reasons[i] = new System.ServiceModel.FaultReasonText( ex != null ? ex.Message : a_ex.Message, s_allCultureInfos[i] );
                    }
                }
            }
            finally
            {
                // Restores the caller's UI culture even if constructing an exception throws.
                System.Threading.Thread.CurrentThread.CurrentUICulture = oldCurrentUICultureInfo;
            }

            return new System.ServiceModel.FaultReason( reasons );
        }
	}
}
