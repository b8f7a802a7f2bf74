using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Provides a string key for an instance of <see cref="XPConversation"/> for serialization and deserialization purposes.
    /// </summary>
    public class XPObjectKey
    {
        /// <summary>
        /// A null conversation leaves Key null, so the instance reports IsEmpty.
        /// </summary>
        public XPObjectKey( XPConversation a_object )
        {
            if ( a_object != null )
            {
                this.Key = CreateKey( a_object );
            }
        }

        public string Key { get; private set; }

        /// <summary>
        /// Checks if the wrapped string is null or empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty( this.Key );

        /// <summary>
        /// Checks if the key is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty( XPObjectKey a_key )
        {
            return a_key == null || a_key.IsEmpty;
        }

        /// <summary>
        /// Creates a key for the given instance.
        /// </summary>
        public static string CreateKey( XPConversation a_object )
        {
            if ( a_object == null )
            {
                throw new ArgumentNullException( nameof( a_object ) );
            }

            StringBuilder key = new StringBuilder();
            BuildKey( key, a_object );

            return key.ToString();
        }

        /// <summary>
        /// Tries to resolve the object with the given <paramref name="a_key"/>.
        /// </summary>
        /// <typeparam name="TObject">The type of the object to resolve. Needs to be the same as in the original key.</typeparam>
        /// <param name="a_client">The <see cref="XPhoneClient"/> that is the root of the <see cref="XPObjectKey"/>.</param>
        /// <param name="a_key">The key to resolve.</param>
        /// <returns>The object instance for the given key.</returns>
        public static TObject Resolve<TObject>( XPhoneClient a_client, XPObjectKey a_key ) where TObject : class
        {
            if ( a_client == null || IsNullOrEmpty( a_key ) )
            {
                return null;
            }

            return Resolve<TObject>( a_client, a_key.Key );
        }

        /// <summary>
        /// Tries to resolve the object with the given <paramref name="a_key"/>.
        /// </summary>
        /// <typeparam name="TObject">The type of the object to resolve. Needs to be the same as in the original key.</typeparam>
        /// <param name="a_client">The <see cref="XPhoneClient"/> that is the root of the <see cref="XPObjectKey"/>.</param>
        /// <param name="a_key">The key to resolve</param>
        /// <returns>The resolved object instance or <see langword="null"/> if it is not available.</returns>
        public static TObject Resolve<TObject>( XPhoneClient a_client, string a_key ) where TObject : class
        {
            if ( a_client == null || string.IsNullOrEmpty( a_key ) )
            {
                return null;
            }

            // The key has the form "clientGuid/TypeName:id/", so splitting yields the client guid
            // at index 0, the object part at index 1 and an empty trailing part.
            string[] keyParts = a_key.Split( '/' );
            if ( !TryParseClient( keyParts, out Guid clientKey ) )
            {
                return null;
            }

            // A key from another client never resolves against this one, even if the conversation
            // id exists there.
            if ( a_client.Key != clientKey )
            {
                return null;
            }

            return ResolveClientObject<TObject>( a_client, keyParts );
        }

        /// <summary>
        /// Tries to resolve the object with the given <paramref name="a_key"/>.
        /// </summary>
        /// <typeparam name="TObject">The type of the object to resolve. Needs to be the same as in the original key.</typeparam>
        /// <param name="a_clientLookup">The <see cref="XPhoneClient"/> instances that can be target of the <see cref="XPObjectKey"/>.</param>
        /// <param name="a_key">The key to resolve.</param>
        /// <returns>The object instance for the given key.</returns>
        public static TObject Resolve<TObject>( IReadOnlyDictionary<Guid, XPhoneClient> a_clientLookup, XPObjectKey a_key ) where TObject : class
        {
            if ( a_clientLookup == null || IsNullOrEmpty( a_key ) )
            {
                return null;
            }

            return Resolve<TObject>( a_clientLookup, a_key.Key );
        }

        /// <summary>
        /// Tries to resolve the object with the given <paramref name="a_key"/>.
        /// </summary>
        /// <typeparam name="TObject">The type of the object to resolve. Needs to be the same as in the original key.</typeparam>
        /// <param name="a_clientLookup">The <see cref="XPhoneClient"/> instances that can be target of the <see cref="XPObjectKey"/>.</param>
        /// <param name="a_key">The key to resolve</param>
        /// <returns>The resolved object instance or <see langword="null"/> if it is not available.</returns>
        public static TObject Resolve<TObject>( IReadOnlyDictionary<Guid, XPhoneClient> a_clientLookup, string a_key ) where TObject : class
        {
            if ( a_clientLookup == null || string.IsNullOrEmpty( a_key ) )
            {
                return null;
            }

            string[] keyParts = a_key.Split( '/' );
            // A missing or null client for the guid yields null rather than throwing.
            if ( !TryParseClient( keyParts, out Guid clientKey ) || !a_clientLookup.TryGetValue( clientKey, out XPhoneClient client ) ||
                 client == null )
            {
                return null;
            }

            return ResolveClientObject<TObject>( client, keyParts );
        }

        private static TObject ResolveClientObject<TObject>( XPhoneClient a_client, string[] a_subkeys ) where TObject : class
        {
            // Only XPConversation is supported; any other TObject returns null.
            if ( typeof( TObject ) == typeof( XPConversation ) )
            {
                // The type name in the key must be exactly "XPConversation"; a key built from a
                // subclass stores that subclass's runtime name and will not match here.
                if ( TryParseSubKey( a_subkeys, 1, out var subkey, nameof( XPConversation ) ) )
                {
                    return a_client.Main.ConversationManager.Conversations.FirstOrDefault( c => c.Id == subkey.Item2 ) as TObject;
                }
            }

            return null;
        }

        private static void BuildKey( StringBuilder a_key, XPhoneClient a_object )
        {
            // Clearing makes the client segment always the start of the key.
            a_key.Clear();
            a_key.Append( a_object.Key );
            a_key.Append( '/' );
        }

        private static void BuildKey( StringBuilder a_key, XPConversation a_object )
        {
            BuildKey( a_key, a_object.Manager.Root );
            BuildSubKey( a_key, a_object );
        }

        private static void BuildSubKey( StringBuilder a_key, XPConversation a_object )
        {
            // The runtime type name is used, so it may differ from the declared XPConversation
            // type.
            a_key.Append( a_object.GetType().Name );
            a_key.Append( ':' );
            a_key.Append( a_object.Id );
            a_key.Append( '/' );
        }

        private static bool TryParseClient( string[] a_subkeys, out Guid a_clientKey )
        {
            a_clientKey = Guid.Empty;
            return a_subkeys.Length > 0 &&
                   Guid.TryParse( a_subkeys[ 0 ], out a_clientKey );
        }

        /// <summary>
        /// Expects "name:id" with exactly one colon and a long id; a_verifyKey, when given, must
        /// equal the name by ordinal comparison.
        /// </summary>
        private static bool TryParseSubKey( string[] a_subkeys, int a_index, out Tuple<string, long> a_subkey, string a_verifyKey = null )
        {
            a_subkey = null;

            if ( a_subkeys.Length <= a_index )
            {
                return false;
            }

            string[] split = a_subkeys[ a_index ].Split( ':' );
            if ( split.Length != 2 )
            {
                return false;
            }

            if ( a_verifyKey != null && !string.Equals( a_verifyKey, split[ 0 ] ) )
            {
                return false;
            }

            if ( !long.TryParse( split[ 1 ], out long id ) )
            {
                return false;
            }

            a_subkey = Tuple.Create( split[ 0 ], id );
            return true;
        }
    }
}
