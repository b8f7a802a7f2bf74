/*
 * Looks up localized strings by a key made of an identifier and a short key, formats them, and
 * replaces product placeholders of the form $$prefix_tag$$ in the text. A request first finds a
 * ResourceLoader for the identifier: from a static cache, then from loaded assemblies marked with
 * a matching ATResourceAttribute, and finally by loading an assembly of that name. The loader
 * returns the text for the culture that was passed in, or for the culture given by the language
 * inspector. ReplaceProductCode then substitutes each placeholder with an entry from a resource
 * set embedded in this assembly. The nested wrapper types apply the same replacement to strings
 * read through ordinary ResourceManager and ResourceSet objects. Helpers at the end convert
 * between cultures and Win32 language IDs.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;
using System.Resources;
using System.ComponentModel;
using System.Globalization;

namespace CALBEREL.Atlas.Resource
{
	/// <summary>
	/// Static-only class. The private constructor prevents instances, and all shared state sits in
	/// static fields that the static constructor sets up.
	/// </summary>
	public class ATResourceServices
	{

        #region Statics
        // AtlasSrv
        public const string SystemResourceIdentifierSrv = "AtlasSrv";
        /// <summary>
        /// These pairs of constants name resource identifiers and base names for the two resource
        /// groups. GetProductString uses only the client base name below.
        /// </summary>
        public const string SystemRecourceBaseNameSrv = "CALBEREL.Atlas.AtlasSrv";
        public const string SystemSatelliteAssemblyBaseNameSrv = "AtlasSrvExport";
        // AtlasClt
        public const string SystemResourceIdentifierClt = "AtlasClt";
        /// <summary>
        /// GetProductString appends ".resources" to this value to build the name of the embedded
        /// manifest resource that holds the product strings.
        /// </summary>
        public const string SystemRecourceBaseNameClt = "CALBEREL.Atlas.AtlasClt";
        public const string SystemSatelliteAssemblyBaseNameClt = "AtlasCltExport";
        // Hashtable: string ResourceIdentifier -> ResourceLoader      
        private static Hashtable m_resourceLoaderLookup;
        /// <summary>
        /// Loaded once from this assembly's manifest resources on the first call to
        /// GetProductString, inside a lock on the type. It stays null if the resource stream is
        /// missing.
        /// </summary>
        private static ResourceSet m_resourceSetCltExport = null;
        /// <summary>
        /// Supplies the culture used when a caller passes none. It is reset to an
        /// ATClientResourceLanguage when null is set.
        /// </summary>
        private static IATResourceLanguage m_resourceInspector;
        /// <summary>
        /// Supplies the installed product used to build placeholder lookup keys. It is recreated on
        /// demand in ReplaceProductCode if it is null.
        /// </summary>
        private static IATProductInfoCALBEREL m_productInfo;
        /// <summary>
        /// A compiled pattern that splits a string into alternating free text and $$prefix_tag$$
        /// tokens. It is built once in the static constructor.
        /// </summary>
        private static Regex m_regProductKeys;
        #endregion


        #region Access Methods

        /// <summary>
        /// Kurzform, wenn parameter de Identifier ermittelt werden kann.
        /// </summary>
        /// <param name="a_fullKey"></param>
        /// <returns></returns>
        public static String GetString( string a_fullKey, bool a_throwException = false )
        {
            string identifier;
            string shortKey;
            // A key without a colon yields an empty identifier, so the lookup then searches for a
            // resource attribute whose identifier is the empty string.
            ParseFullKey( a_fullKey, out identifier, out shortKey );
            return GetString( identifier, shortKey, a_throwException );
        }

        /// <summary>
        /// Kurzform, wenn parameter de Identifier ermittelt werden kann.
        /// </summary>
        /// <param name="a_fullKey"></param>
        /// <returns></returns>
        public static String GetString( string a_fullKey, CultureInfo a_cultureInfo )
        {
            string identifier;
            string shortKey;
            // The culture passed here overrides the one the language inspector would supply.
            // Errors are returned as text, not thrown.
            ParseFullKey( a_fullKey, out identifier, out shortKey );
            return GetString( identifier, shortKey, a_cultureInfo, false );
        }

        public static String GetString( string a_identifier, string a_shortKey )
        {
            // Passes false, so a failed lookup returns the exception message as the result string.
            return GetString( a_identifier, a_shortKey, false );
        }
        public static String GetString( string a_identifier, string a_shortKey, CultureInfo a_cultureInfo )
        {
            return GetString( a_identifier, a_shortKey, a_cultureInfo, false );
        }
        public static String GetString( string a_identifier, string a_shortKey, bool a_bThrow )
        {
            // A null culture makes the core overload fall back to CurrentResourceCultureInfo.
            return GetString( a_identifier, a_shortKey, null, a_bThrow );
        }
        public static String GetString( string a_identifier, string a_shortKey, CultureInfo a_cultureInfo, bool a_bThrow )
        {
            // Product placeholder replacement is always on for the public overloads.
            return GetString( a_identifier, a_shortKey, a_cultureInfo, a_bThrow, true );
        }

        /// <summary>
        /// Core lookup that every public GetString overload reaches. It resolves or loads the
        /// cached loader, picks the culture, fetches the text and optionally replaces product
        /// placeholders. When a_bThrow is false, any failure yields the exception's Message in
        /// place of the text, so callers cannot tell an error from real content by type alone.
        /// </summary>
        protected static String GetString( string a_identifier, string a_shortKey, CultureInfo a_cultureInfo, bool a_bThrow, bool a_bReplaceProduct )
        {
            string errMessage = null;
            try
            {
                // Throws ATResourceException when no assembly provides the identifier. With
                // a_bThrow false, that message becomes the return value.
                ResourceLoader rl = GetResourceLoader( a_identifier );

                if ( a_cultureInfo == null )
                    a_cultureInfo = CurrentResourceCultureInfo;

                string value = rl.GetString( a_shortKey, a_cultureInfo );
                // A missing entry is turned into an exception that carries the loader's path,
                // satellite name, base name and the rebuilt full key, so it is reported the same
                // way as a missing loader.
                if ( value == null )
                    throw new ATResourceException( rl.BasePath, rl.SatelliteAssemblyBaseName, rl.ResourceBaseName, BuildFullKey( a_identifier, a_shortKey ) );

                if ( a_bReplaceProduct )
                    return ReplaceProductCode( value );

                return value;
            }
            catch ( Exception x )
            {
                // A bare throw keeps the original exception type and stack trace. Format relies on
                // this to catch ATResourceException separately.
                if ( a_bThrow )
                    throw;

                errMessage = x.Message;
            }
            return errMessage;
        }

        public static string BuildFullKey( string a_identifier, string a_shortKey )
        {
            // Inverse of ParseFullKey. For example, ("AtlasClt", "Title") gives "AtlasClt:Title".
            return String.Format( "{0}:{1}", a_identifier, a_shortKey );
        }

        /// <summary>
        /// Splits at the first colon only, so "A:B:C" gives identifier "A" and short key "B:C".
        /// Both parts are trimmed. Null input leaves both outputs null, and input without a colon
        /// gives an empty identifier.
        /// </summary>
        public static void ParseFullKey( String a_fullKey, out String a_identifier, out String a_shortKey )
        {
            a_identifier = null;
            a_shortKey = null;

            if ( a_fullKey == null )
                return;

            string[] akeys = a_fullKey.Split( new char[] { ':' }, 2 );
            // Split with a count of 2 always returns at least one element for a non-null string,
            // so akeys[0] is safe here.
            if ( akeys.Length < 2 )
            {
                a_identifier = "";
                a_shortKey = akeys[0].Trim();
                return;
            }
            a_identifier = akeys[0].Trim();
            a_shortKey = akeys[1].Trim();
        }

        /// <summary>
        /// Formats without ever throwing. Null format gives "", and a hopeless case gives
        /// String.Empty.
        /// </summary>
        public static String StringFormat( string a_format, params object[] args )
        {
            if ( a_format == null )
                return "";

            // Original funktioniert meistens...
            try
            {
                // String.Format throws on too few arguments, a bad placeholder, or an argument
                // whose formatting throws. Each case drops to the fallback.
                return String.Format( a_format, args );
            }
            catch { }

            // Fallback für komische Argumente
            try
            {
                // The fallback turns every argument into a plain string first, so a failing
                // ToString or IFormattable call on an argument becomes an empty string and cannot
                // break the format.
                ArrayList aname = new ArrayList();
                if ( args != null )
                {
                    for ( int t = 0; t < args.Length; t++ )
                    {
                        try
                        {
                            object o = args[t];
                            if ( o == null )
                                aname.Add( String.Empty );
                            else
                                aname.Add( args[t].ToString() );
                        }
                        catch ( Exception )
                        {
                            aname.Add( String.Empty );
                        }
                    }
                }
                // add more
                for ( int t = 0; t < a_format.Length / 3; t++ )
                {
                    aname.Add( String.Empty );
                }
                return String.Format( a_format, aname.ToArray() );
            }
            catch { }

            return String.Empty;
        }

        /// <summary>
        /// Builds log text that does not throw. In debug mode, a plain format is tried first, so
        /// exception arguments render through their own ToString. Otherwise only the fallback runs.
        /// Any exception argument is shown by its Message inline, and its full ToString is appended
        /// after two newlines. Example: "Failed: {0}" with an exception gives "Failed:
        /// &lt;message&gt;" followed by the full trace.
        /// </summary>
        public static String StringFormatForLogging( string a_format, bool a_debug, params object[] args )
        {
            // Original funktioniert meistens...
            try
            {
                if ( a_debug )
                    return String.Format( a_format, args );
            }
            catch { }

            // Fallback für komische Argumente
            try
            {
                string innerEx = "";
                ArrayList aname = new ArrayList();
                if ( args != null )
                {
                    for ( int t = 0; t < args.Length; t++ )
                    {
                        try
                        {
                            Exception ex = args[t] as Exception;
                            if ( ex != null )
                            {
                                if ( a_debug )
                                    aname.Add( ex.ToString() );
                                else
                                {
                                    aname.Add( ex.Message );
                                    // Collects the full text of every exception argument. It is
                                    // appended to whichever formatted result is returned below.
                                    innerEx += "\n\n" + ex.ToString();
                                }
                            }
                            else
                            {
                                object o = args[t];
                                if ( o == null )
                                    aname.Add( String.Empty );
                                else
                                    aname.Add( args[t].ToString() );
                            }

                        }
                        catch ( Exception )
                        {
                            aname.Add( String.Empty );
                        }
                    }
                }                
                // add more
                try
                {
                    // The first fallback attempt uses exactly the converted arguments. Padding is
                    // only added if this one fails.
                    return String.Format( a_format, aname.ToArray() ) + innerEx;
                }
                catch ( Exception ex )
                {
                    // A null format cannot be padded or formatted, so the text of the format
                    // exception is returned as the log line.
                    if ( a_format == null )
                        return ex.ToString();
                }

                // Same padding rule as in StringFormat. If this format still fails, the outer
                // catch returns that exception's text.
                for ( int t = 0; t < a_format.Length / 3; t++ )
                {
                    aname.Add( "" );
                }
                return String.Format( a_format, aname.ToArray() )+ innerEx;
            }
            catch ( Exception ex )
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Formats a resource text. Placeholder replacement happens in GetString before the
        /// arguments are inserted.
        /// </summary>
        public static String Format( string a_identifier, string a_shortKey, params object[] args )
        {
            return Format( a_identifier, a_shortKey, false, args );
        }

        /// <summary>
        /// The lookup is forced to throw so that a missing resource is told apart from valid text.
        /// StringFormat itself never throws, so the handlers below only see lookup failures.
        /// </summary>
        public static String Format( string a_identifier, string a_shortKey, bool a_throwException, params object[] args )
        {
            try
            {
                return StringFormat( ATResourceServices.GetString( a_identifier, a_shortKey, true ), args );
            }
            catch ( ATResourceException )
            {
                if ( a_throwException )
                    throw;
                // Looks the resource up again in non-throwing mode, which returns the exception
                // message. The caller then gets an error description, unformatted, in place of the
                // text.
                return ATResourceServices.GetString( a_identifier, a_shortKey, false );
            }
            catch ( Exception )
            { }

            // Reached only for non-resource exceptions, which are swallowed and yield an empty
            // string.
            return "";
        }
        public static String Format( string a_identifier, string a_shortKey, CultureInfo a_cultureInfo, params object[] args )
        {
            return Format( a_identifier, a_shortKey, a_cultureInfo, false, args );
        }
        /// <summary>
        /// Same flow as the culture-less overload, but the given culture is passed through both the
        /// throwing lookup and the fallback lookup.
        /// </summary>
        public static String Format( string a_identifier, string a_shortKey, CultureInfo a_cultureInfo, bool a_throwException, params object[] args )
        {
            try
            {
                return StringFormat( ATResourceServices.GetString( a_identifier, a_shortKey, a_cultureInfo, true ), args );
            }
            catch ( ATResourceException )
            {
                if ( a_throwException )
                    throw;
                return ATResourceServices.GetString( a_identifier, a_shortKey, a_cultureInfo, false );
            }
            catch ( Exception )
            { }
            return "";
        }
        /// <summary>
        /// A missing resource never propagates from here. The result is the error message from a
        /// second, non-throwing lookup.
        /// </summary>
        public static String FormatForLogging( string a_identifier, string a_shortKey, bool a_debug, params object[] args )
        {
            try
            {
                return StringFormatForLogging( GetString( a_identifier, a_shortKey, true ), a_debug, args );
            }
            catch ( ATResourceException )
            {
                return ATResourceServices.GetString( a_identifier, a_shortKey, false );
            }
            catch
            {}
            return "";
        }

        /// <summary>
        /// Identifier akaws a_fullKey
        /// </summary>
        /// <param name="a_fullKey"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static String Format( string a_fullKey, params object[] args )
        {
            return Format( a_fullKey, false, args );
        }
        /// <summary>
        /// Identifier akaws a_fullKey
        /// </summary>
        /// <param name="a_fullKey"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static String Format( string a_fullKey, bool a_throwException, params object[] args )
        {
            string identifier;
            string shortKey;
            ParseFullKey( a_fullKey, out identifier, out shortKey );
            return Format( identifier, shortKey, a_throwException, args );
        }
        /// <summary>
        /// Identifier akaws a_fullKey
        /// </summary>
        /// <param name="a_fullKey"></param>
        /// <param name="a_cultureInfo"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static String Format( string a_fullKey, CultureInfo a_cultureInfo, params object[] args )
        {
            string identifier;
            string shortKey;
            ParseFullKey( a_fullKey, out identifier, out shortKey );
            return Format( identifier, shortKey, a_cultureInfo, args );
        }

        /// <summary>
        /// Parses the full key and delegates. A key without a colon is looked up under an empty
        /// identifier.
        /// </summary>
        public static String FormatForLogging( string a_fullKey, bool a_debug, params object[] args )
        {
            string identifier;
            string shortKey;
            ParseFullKey( a_fullKey, out identifier, out shortKey );
            return FormatForLogging( identifier, shortKey, a_debug, args );
        }

        #endregion
        #region ResourceLoader handling

        // ResourceInspector-------------------------------------------------------------
        static ATResourceServices()
        {
            // The loader cache maps identifier strings to ResourceLoader instances. Every access
            // to it goes through its SyncRoot lock.
            m_resourceLoaderLookup = new Hashtable();
            // The pattern matches any input. Its lazy text groups take whatever lies between
            // tokens. Each key group requires $$, a prefix, an underscore, a tag and $$, with no
            // underscores or spaces inside prefix or tag. Text that does not fit this shape stays
            // in the text captures.
            m_regProductKeys =
                new Regex(
                    @"^(?:(?<text>[\w\W]*?)(?<key>\$\$(?<prefix>[^_ ]*?)_(?<tag>[^_ ]*?)\$\$))*(?<text>[\w\W]*?)$",
                        RegexOptions.Compiled );
            m_resourceInspector = new ATClientResourceLanguage();
            m_productInfo = new ATProductInfoFromRegistry();
        }

        private ATResourceServices()
        {
        }

        private static ResourceLoader GetResourceLoader( string a_identifier )
        {
            // Fast path: a cached loader is returned without enumerating assemblies.
            lock ( m_resourceLoaderLookup.SyncRoot )
            {
                ResourceLoader rl = m_resourceLoaderLookup[a_identifier] as ResourceLoader;
                if ( rl != null )
                    return rl;
            }

            // The assembly list is a snapshot taken outside the lock. Assemblies loaded later are
            // covered only by the explicit Load below.
            Assembly[] asss = AppDomain.CurrentDomain.GetAssemblies();
            try
            {
                // Resourcen in geladenen Assemblys suchen
                lock ( m_resourceLoaderLookup.SyncRoot )
                {
                    // Checked again under the lock because another thread may have cached the
                    // loader between the two locks.
                    ResourceLoader rl = m_resourceLoaderLookup[a_identifier] as ResourceLoader;
                    if ( rl != null )
                        return rl;

                    foreach ( Assembly ass in asss )
                    {
                        string fullName = ass.FullName;
                        // The two-argument overload stores any loader it finds in the cache
                        // itself. The lock held here guards that write.
                        rl = GetResourceLoader( a_identifier, ass );
                        if ( rl != null )
                            return rl;
                    }
                }
            }
            catch { }

            try
            {
                // Last resort: the identifier is treated as an assembly name, and that assembly is
                // loaded and scanned for a matching attribute.
                Assembly ass = AppDomain.CurrentDomain.Load( a_identifier );
                if ( ass != null )
                {
                    lock ( m_resourceLoaderLookup.SyncRoot )
                    {
                        ResourceLoader rl = m_resourceLoaderLookup[a_identifier] as ResourceLoader;
                        if ( rl != null )
                            return rl;
                        rl = GetResourceLoader( a_identifier, ass );
                        if ( rl != null )
                            return rl;
                    }
                }
            }
            catch ( Exception )
            {
            }

            // Reached when neither scan produced a loader. The exception carries only the
            // identifier.
            ATResourceException resourceNotFoundException = new ATResourceException( a_identifier );
            throw resourceNotFoundException;
        }

        /// <summary>
        /// Returns the loader built from the first ATResourceAttribute whose identifier matches,
        /// and caches it. Callers must hold the cache lock. Reflection errors yield null, not an
        /// exception.
        /// </summary>
        private static ResourceLoader GetResourceLoader( string a_identifier, Assembly a_assembly )
        {
            ResourceLoader resourceLoader = null;
            try
            {
                object[] attributes = a_assembly.GetCustomAttributes( typeof( ATResourceAttribute ), true );
                foreach ( object o in attributes )
                {
                    ATResourceAttribute ratt = o as ATResourceAttribute;
                    if ( ratt != null && ratt.ResourceIdentifier == a_identifier )
                    {
                        // The loader is given the directory of the assembly file, so satellite
                        // assemblies are looked for beside it.
                        resourceLoader = new ResourceLoader( GetAssemblyPath( a_assembly ), ratt.SatelliteAssemblyBaseName, ratt.ResourceBaseName );
						m_resourceLoaderLookup[a_identifier] = resourceLoader;
                        return resourceLoader;
                    }
                }
            }
            catch
            { }
            return resourceLoader;
        }

        private static string GetAssemblyPath( Assembly a_ass )
        {
            // CodeBase is a URI, so it is converted to a local file path before taking the
            // directory.
            Uri u = new Uri( a_ass.CodeBase );
            return System.IO.Path.GetDirectoryName( u.LocalPath );
        }

        /// <summary>
        /// Returns the input unchanged when it is null or has no "$$". Otherwise each
        /// $$prefix_tag$$ token becomes the entry "prefix-PRODUCT-tag" from the embedded resource
        /// set. Example: "Start $$Name_Long$$ now" with product P looks up "Name-P-Long". If the
        /// lookup gives null, the token is simply removed.
        /// </summary>
        public static string ReplaceProductCode( string a_value )
        {
            if ( a_value == null || !a_value.Contains( "$$" ) )
                return a_value;

            ATProductCALBEREL product;
            try
            {
                if ( m_productInfo == null )
                    m_productInfo = new ATProductInfoFromRegistry();

                // If the product cannot be determined, a fixed default product value is used, so
                // replacement still happens.
                product = m_productInfo.GetInstalledProduct();
            }
            catch
            {
                product = ATProductCALBEREL.UC;
            }

            try
            {
                Match m = m_regProductKeys.Match( a_value );
                Group gText = m.Groups["text"];
                Group gKey = m.Groups["key"];
                Group gPrefix = m.Groups["prefix"];
                Group gTag = m.Groups["tag"];

                StringBuilder sbKey = new StringBuilder( 20 );
                StringBuilder sbValue = new StringBuilder( 100 );
                // The text group always has one more capture than the key group: leading text,
                // then the text after each token. Captures[i + 1] below is the text following key
                // i.
                sbValue.Append( gText.Captures[0] );
                for ( int i = 0; i < gKey.Captures.Count; ++i )
                {
                    sbKey.Append( gPrefix.Captures[i] );
                    sbKey.Append( '-' );
                    // Append(object) writes the enum's name, which becomes the middle part of the
                    // lookup key.
                    sbKey.Append( product );
                    sbKey.Append( '-' );
                    sbKey.Append( gTag.Captures[i] );
                    sbValue.Append( GetProductString( sbKey.ToString() ) );
                    sbValue.Append( gText.Captures[i + 1] );
                    // Clears the builder for reuse on the next token.
                    sbKey.Length = 0;
                }
                a_value = sbValue.ToString();
            }
            catch { }

            return a_value;
        }

        /// <summary>
        /// Reads a product-specific entry from the resource embedded in this assembly. Returns ""
        /// when that resource does not exist, and the ResourceSet result (null for an unknown key)
        /// otherwise.
        /// </summary>
        private static string GetProductString( string a_idsProduct )
        {

            lock ( typeof( ATResourceServices ) )
            {
                // The set is loaded once and kept for the process lifetime. Later calls reuse it.
                if ( m_resourceSetCltExport == null )
                {
                    Stream stream =
                        Assembly.GetExecutingAssembly().GetManifestResourceStream(
                            SystemRecourceBaseNameClt + ".resources" );
                    if ( stream != null )
                    {
                        m_resourceSetCltExport = new ResourceSet( stream );
                    }
                    else
                        return "";
                }
            }
            return m_resourceSetCltExport.GetString( a_idsProduct );
        }

        /// <summary>
        /// InjectProjectReplacement2ResXFileCodeGeneratorCode modifies the ResourceManager in the 
        /// "Resources" class already created by the embedded ResXFileCodeGenerator. The method uses a Hack 
        /// since the ResourceManager in this class is instantiated by the ResXFileCodeGenerator. 
        /// This method is called from the static constructor of "Resources" at runtime 
        /// when "InjectProjectReplacement2ResXFileCodeGeneratorCode" has been defined in the project settings.
        /// </summary>
        /// <param name="a_resXFileCodeGeneratorClass">a_resXFileCodeGeneratorClass is the class containing the Resources</param>
        public static void InjectProjectReplacement2ResXFileCodeGeneratorCode( Type a_resXFileCodeGeneratorClass )
        {
            try
            {
                MethodInfo mi = a_resXFileCodeGeneratorClass.GetMember( "get_ResourceManager",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static )[0] as MethodInfo;
                FieldInfo fi = a_resXFileCodeGeneratorClass
                    .GetMember( "resourceMan", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static )[0]
                    as FieldInfo;
                ResourceManager rm = mi.Invoke( null, null ) as ResourceManager;
                if ( rm is Injector )
                    return;

                fi.SetValue( null, new Injector( rm ) );
            }
            catch ( Exception x )
            {
                throw new ArgumentException( "Der übergebene Typ ist nicht vom ResXFileCodeGenerator erstellt worden.",
                    "a_resourceTypeWrapper", x );
            }
        }

        /// <summary>
        /// Delegating ResourceManager. String reads and resource sets get placeholder replacement.
        /// Objects, settings and release calls pass straight to the wrapped manager.
        /// </summary>
        private class Injector : ResourceManager
        {
            private ResourceManager m_resMan;
            public Injector( ResourceManager a_resMan )
            {
                m_resMan = a_resMan;
            }
            public override string GetString( string name )
            {
                return ATResourceServices.ReplaceProductCode( m_resMan.GetString( name ) );
            }

            public override string GetString( string name, CultureInfo culture )
            {
                return ATResourceServices.ReplaceProductCode( m_resMan.GetString( name, culture ) );
            }

            public override ResourceSet GetResourceSet( CultureInfo culture, bool createIfNotExists, bool tryParents )
            {
                ResourceSet rs = m_resMan.GetResourceSet( culture, createIfNotExists, tryParents );
                if ( rs == null ) return null;
                // Avoids wrapping a set twice when the inner manager already returns a wrapped
                // one.
                if ( rs is ResourceSetInjector ) return rs;
                return new ResourceSetInjector( rs );
            }

            /// <summary>
            /// Non-string objects are returned untouched, since placeholders only apply to text.
            /// </summary>
            public override object GetObject( string name )
            {
                return m_resMan.GetObject( name );
            }

            public override object GetObject( string name, CultureInfo culture )
            {
                return m_resMan.GetObject( name, culture );
            }

            public override string BaseName
            {
                get { return m_resMan.BaseName; }
            }

            public override void ReleaseAllResources()
            {
                m_resMan.ReleaseAllResources();
            }

            public override bool IgnoreCase
            {
                get { return m_resMan.IgnoreCase; }
                set { m_resMan.IgnoreCase = value; }
            }

            public override Type ResourceSetType
            {
                get { return m_resMan.ResourceSetType; }
            }
        }

        /// <summary>
        /// Delegating ResourceSet that runs string lookups and enumerated string values through
        /// ReplaceProductCode. Objects are returned unchanged.
        /// </summary>
        private class ResourceSetInjector : ResourceSet
        {
            private ResourceSet m_rs;
            public ResourceSetInjector( ResourceSet a_rs )
            {
                m_rs = a_rs;
            }

            public override string GetString( string name )
            {
                return ATResourceServices.ReplaceProductCode( m_rs.GetString( name ) );
            }

            public override string GetString( string name, bool ignoreCase )
            {
                return ATResourceServices.ReplaceProductCode( m_rs.GetString( name, ignoreCase ) );
            }

            public override void Close()
            {
                m_rs.Close();
            }
            protected override void Dispose( bool a_disposing )
            {
                // Disposes the wrapped set as well as this one, because this wrapper owns it.
                ATCSServices.SafeDispose( m_rs, a_disposing );
                base.Dispose( a_disposing );
            }

            public override Type GetDefaultReader()
            {
                return m_rs.GetDefaultReader();
            }

            public override Type GetDefaultWriter()
            {
                return m_rs.GetDefaultWriter();
            }

            public override IDictionaryEnumerator GetEnumerator()
            {
                IDictionaryEnumerator ide = m_rs.GetEnumerator();
                // Enumeration is wrapped too, so code that walks all entries, not only code
                // calling GetString, sees replaced text.
                return new ResEnumInjector( ide );
            }

            public override object GetObject( string name )
            {
                return m_rs.GetObject( name );
            }

            public override object GetObject( string name, bool ignoreCase )
            {
                return m_rs.GetObject( name, ignoreCase );
            }

            /// <summary>
            /// Enumerator wrapper. Key, MoveNext and Reset pass through. Value and Current replace
            /// placeholders when the value is a string.
            /// </summary>
            private class ResEnumInjector : IDictionaryEnumerator
            {
                private IDictionaryEnumerator m_enum;
                public ResEnumInjector( IDictionaryEnumerator a_enum )
                {
                    m_enum = a_enum;
                }

                public DictionaryEntry Entry
                {
                    // Derived from Current, so Entry and Current both carry the replaced value.
                    get { return (DictionaryEntry)Current; }
                }

                public object Key
                {
                    get { return m_enum.Key; }
                }

                public object Value
                {
                    get
                    {
                        if ( !( m_enum.Value is string ) )
                            return m_enum.Value;

                        return ATResourceServices.ReplaceProductCode( (string)m_enum.Value );
                    }
                }

                public object Current
                {
                    get
                    {
                        object cur = m_enum.Current;
                        if ( !( cur is DictionaryEntry ) )
                            return cur;

                        DictionaryEntry dict = (DictionaryEntry)cur;
                        if ( !( dict.Value is string ) )
                            return cur;

                        // A new DictionaryEntry is built because the entry is a struct copy. The
                        // original set's content is never changed.
                        DictionaryEntry d = new DictionaryEntry( dict.Key,
                            ATResourceServices.ReplaceProductCode( (string)dict.Value ) );

                        return d;
                    }
                }

                public bool MoveNext()
                {
                    return m_enum.MoveNext();
                }

                public void Reset()
                {
                    m_enum.Reset();
                }
            }
        }

        /// <summary>
        /// ProjectReplacementComponentResourceManager can be used in the file "file_name.Designer.cs" 
        /// when used to replace the standard ComponentResourceManager
        /// </summary>
        public class ProjectReplacementComponentResourceManager : ComponentResourceManager
        {
            public ProjectReplacementComponentResourceManager( Type a_type )
                : base( a_type )
            { }

            public override ResourceSet GetResourceSet( CultureInfo culture, bool createIfNotExists, bool tryParents )
            {
                // Both the public and internal set accessors are overridden, because a set may be
                // obtained through either path. The type check prevents wrapping a set that the
                // other override already wrapped.
                ResourceSet rs = base.GetResourceSet( culture, createIfNotExists, tryParents );
                if ( rs == null ) return null;
                if ( rs is ResourceSetInjector ) return rs;
                return new ResourceSetInjector( rs );
            }
            protected override ResourceSet InternalGetResourceSet( CultureInfo culture, bool createIfNotExists, bool tryParents )
            {
                ResourceSet rs = base.InternalGetResourceSet( culture, createIfNotExists, tryParents );
                if ( rs == null ) return null;
                if ( rs is ResourceSetInjector ) return rs;
                return new ResourceSetInjector( rs );
            }
        }


        /// <summary>
        /// ProjectReplacementResourceManager can be used in the file "file_name.Designer.cs" 
        /// when used to replace the standard ResourceManager
        /// </summary>
        public class ProjectReplacementResourceManager : ResourceManager
        {
            public ProjectReplacementResourceManager( Type a_type )
                : base( a_type )
            { }


            public override string GetString( string name )
            {
                return ATResourceServices.ReplaceProductCode( base.GetString( name ) );
            }

            public override string GetString( string name, CultureInfo culture )
            {
                return ATResourceServices.ReplaceProductCode( base.GetString( name, culture ) );
            }

            public override ResourceSet GetResourceSet( CultureInfo culture, bool createIfNotExists, bool tryParents )
            {
                ResourceSet rs = base.GetResourceSet( culture, createIfNotExists, tryParents );
                if ( rs == null ) return null;
                if ( rs is ResourceSetInjector ) return rs;
                return new ResourceSetInjector( rs );
            }
        }

        /// <summary>
        /// Null restores the default ATClientResourceLanguage, so m_resourceInspector is not null
        /// after this call.
        /// </summary>
        public static void SetResourceLanguageInspector(IATResourceLanguage a_inspector )
        {
            if ( a_inspector == null )
                a_inspector = new ATClientResourceLanguage();
            m_resourceInspector = a_inspector;
        }

        /// <summary>
        /// Liefert den ResourceInspector
        /// </summary>
        /// <returns></returns>
        public static IATResourceLanguage GetResourceLanguageInspector()
        {
            return m_resourceInspector;
        }

        /// <summary>
        /// Liefert die momentane CultureInfo
        /// </summary>
        public static CultureInfo CurrentResourceCultureInfo
        {
            get
            {
                try
                {
                    // A null inspector or one that throws falls back to the thread's UI culture,
                    // so this property never throws.
                    CultureInfo ci = m_resourceInspector == null ? CultureInfo.CurrentUICulture : m_resourceInspector.GetResourceLanguage();
                    return ci;
                }
                catch ( Exception )
                {
                    return CultureInfo.CurrentUICulture;
                }
            }
        }

        /// <summary>
        /// Null restores the default product info source, matching the static constructor.
        /// </summary>
        public static void SetProductInfo( IATProductInfoCALBEREL a_productInfo )
        {
            if ( a_productInfo == null )
                a_productInfo = new ATProductInfoFromRegistry();
            m_productInfo = a_productInfo;
        }

        /// <summary>
        /// Liefert die ProductInfo
        /// </summary>
        /// <returns></returns>
        public static IATProductInfoCALBEREL GetProductInfo()
        {
            return m_productInfo;
        }

        #endregion
        #region MAKELANGID etc.

        /// <summary>
        /// Derives a culture from the language ID
        /// </summary>
        /// <param name="a_langID"></param>
        /// <returns></returns>
        public static CultureInfo Win32LangID_to_Culture( int a_langID )
        {
            try
            {
                if ( a_langID != 0 )
                {
                    CultureInfo ci = CultureInfo.GetCultureInfo( a_langID );
                    if ( ci != null )
                        return ci;
                }
            }
            catch
            { }
            return CultureInfo.GetCultureInfo( "en" );
        }

        /// <summary>
        /// Language Name im Format "DE" liefern
        /// </summary>
        /// <param name="a_langID"></param>
        /// <returns></returns>
        public static string Win32LangID_to_CultureName( int a_langID )
        {
            // Example: 0x0407 resolves to de-DE, whose two-letter name is "de". An unknown ID
            // gives "en".
            return Win32LangID_to_Culture( a_langID ).TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Converts a Culture to the corresponding Win32 Language ID
        /// </summary>
        /// <param name="a_culture"></param>
        /// <returns></returns>
        public static Int32 Culture_to_Win32LangID( CultureInfo a_culture )
        {
            if ( a_culture != null )
                return MAKELANGID( PRIMARYLANGID( LANGIDFROMLCID( a_culture.LCID ) ), SUBLANG_DEFAULT );
            else
                return 1033;
        }

        /// <summary>
        /// Macro converting language id and sublanguage id to lang id according to the WIN32API
        /// </summary>
        /// <param name="primary"></param>
        /// <param name="sub"></param>
        /// <returns></returns>
        public static int MAKELANGID( int primary, int sub )
        {
            // Sublanguage goes in bits 10 and up, primary language in bits 0 to 9. Example:
            // primary 0x07, sub 1 gives (1 << 10) | 7 = 0x0407.
            return unchecked( (ushort)sub << (ushort)( 10 ) ) | (ushort)primary;
        }

        /// <summary>
        /// Macro retrieving language ID
        /// </summary>
        /// <param name="lcid"></param>
        /// <returns></returns>
        public static int PRIMARYLANGID( int lcid )
        {
            // Keeps the low 10 bits. Example: 0x0807 & 0x3FF = 0x07.
            return (ushort)lcid & (ushort)0x3ff;
        }

        /// <summary>
        /// Macro retrieving sublanguage ID
        /// </summary>
        /// <param name="lcid"></param>
        /// <returns></returns>
        public static int SUBLANGID( int lcid )
        {
            // Casting to ushort drops the sort bits of a full LCID before shifting. Example:
            // 0x0807 >> 10 = 2.
            return (ushort)lcid >> (ushort)10;
        }

        /// <summary>
        /// Macro retrieving the language id
        /// </summary>
        /// <param name="lcid"></param>
        /// <returns></returns>
        public static int LANGIDFROMLCID( int lcid )
        {
            // Keeps the low 16 bits, removing the sort ID portion of an LCID.
            return 0xFFFF & (int)lcid;
        }

        /// <summary>
        /// For system language value see   http://msdn.microsoft.com/en-us/library/windows/desktop/dd318693(v=vs.85).aspx
        /// </summary>
        public const int SUBLANG_NEUTRAL = 0x00;    // language neutral
        /// <summary>
        /// For system language value see   http://msdn.microsoft.com/en-us/library/windows/desktop/dd318693(v=vs.85).aspx
        /// </summary>
        public const int SUBLANG_DEFAULT = 0x01;    // user default

        #endregion
	}
}
