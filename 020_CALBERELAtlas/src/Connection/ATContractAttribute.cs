/*
 * Marks an interface as a service contract and records what a contract wrapper needs: the
 * operation contract type, a session prefix taken from that type's full name, an optional fixed
 * session tag, and the callback relationship. Lookup returns the first such attribute on a type,
 * or the shared Empty sentinel, and never returns null. The callback and session switches can move
 * in one direction only: IsCallback from false to true, and IsSessionEnabled from true to false.
 * Each setter checks the attribute on the operation contract, so those types must be attributed
 * consistently.
 */
namespace CALBEREL.Atlas.Connection
{
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Resource;
    using Unity;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /////////////////////////////////////////////////////////////////////////
    // ATContractAttribute //
    /////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Contains needed Information to create ATContractWrapper
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class ATContractAttribute : Attribute
    {
        /// <summary>
        /// For example, typeof(A.IFoo) with session tag "7" gives SessionPrefix "A.IFoo" and a
        /// fixed tag "A.IFoo7". A type whose FullName is null or blank is rejected.
        /// </summary>
        public ATContractAttribute(Type a_operationContract, string a_sessionTag = null)
        {
            if (a_operationContract == null)
            {
                throw new ArgumentNullException("Invalid value for OperationContract");
            }
            OperationContract = a_operationContract;
            SessionPrefix = OperationContract.FullName;
            if (string.IsNullOrWhiteSpace(SessionPrefix))
            {
                throw new ArgumentNullException("Invalid value for SessionPrefix");
            }
            VerifyTag = true;
            if (a_sessionTag != null)
            {
                m_sessionTag = string.Concat(SessionPrefix, a_sessionTag);
            }
        }

        /// <summary>
        /// Builds the Empty sentinel: OperationContract stays null, so IsEmpty is true and every
        /// setter that checks IsEmpty throws.
        /// </summary>
        private ATContractAttribute()
        {
            m_isSessionEnabled = false;
            VerifyTag = true;
        }

        public static readonly ATContractAttribute Empty = new ATContractAttribute();

        #region Static Methods

        /// <summary>
        /// Lookup ATContractAttribute given by Type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static ATContractAttribute Lookup<T>()
        {
            return Lookup(typeof(T));
        }

        /// <summary>
        /// Lookup ATContractAttribute given by Type
        /// </summary>
        /// <param name="a_type"></param>
        /// <returns></returns>
        public static ATContractAttribute Lookup(Type a_type)
        {
            // TypeDescriptor.GetAttributes reads the attributes declared on the type. Only the
            // first ATContractAttribute counts.
            AttributeCollection attributes = TypeDescriptor.GetAttributes(a_type);
            ATContractAttribute result = attributes.OfType<ATContractAttribute>().ElementAtOrDefault(0);
            if (result == null)
            {
                return Empty;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Check initialization of attribute object (e.g object != ATContractAttribute.Empty)
        /// </summary>
        public Boolean IsEmpty => OperationContract == null;

        /// <summary>
        /// If true, the tag used for the session must start with SessionPrefix
        /// </summary>
        public Boolean VerifyTag { get; set; }

        /// <summary>
        /// Get SessionTag - combined from SessionPrefix and SessionID
        /// </summary>
        public String SessionTag
        {
            get
            {
                // With sessions disabled, the tag is the bare prefix, shared by every wrapper of
                // that contract.
                if (!IsSessionEnabled)
                {
                    return SessionPrefix;
                }

                // A fixed tag given to the constructor takes precedence over the ambient
                // ATConnectionContext.Tag.
                string contextTag = m_sessionTag ?? ATConnectionContext.Tag;

                // && binds tighter than ||. With prefix "A.IFoo", the tag "A.IFoo12" is returned,
                // while "B.IBar3", or any blank tag, gives null when VerifyTag is on.
                if (string.IsNullOrWhiteSpace(contextTag) ||
                    VerifyTag && contextTag.IndexOf(SessionPrefix) != 0)
                {
                    return null;
                }

                return contextTag;
            }
        }

        /// <summary>
        /// Prefix of the SessionTag (full name of OperationContract)
        /// </summary>
        public String SessionPrefix { get; private set; }

        /// <summary>
        /// Type OperationContract
        /// </summary>
        public Type OperationContract { get; private set; }

        /// <summary>
        /// Type Callback
        /// </summary>
        public Type CallbackContract
        {
            get
            {
                // For a callback attribute, the callback type is resolved on first access from the
                // attribute on its OperationContract and then cached. The type must be set there,
                // and it must not equal the operation contract itself.
                if (m_isCallback && (m_callbackContract == null))
                {
                    var operationContact = Lookup(OperationContract);
                    if (operationContact == null ||
                        operationContact.IsEmpty)
                    {
                        throw new ApplicationException(
                            string.Format("Type {0} needs ATContractAttribute", OperationContract));
                    }

                    if (operationContact.CallbackContract == null)
                    {
                        throw new ArgumentNullException("Invalid value for CallbackContract");
                    }

                    if (operationContact.CallbackContract == OperationContract)
                    {
                        throw new ArgumentException("Invalid value for CallbackContract");
                    }

                    m_callbackContract = operationContact.CallbackContract;
                }

                return m_callbackContract;
            }
            set
            {
                // Setting the callback type by hand is only allowed on an operation-side
                // attribute. Callback-side attributes derive it in the getter instead.
                if (IsEmpty)
                {
                    throw new ApplicationException("ATContractAttribute.Empty is readonly");
                }

                if (IsCallback)
                {
                    throw new ApplicationException("CallbackContract is initialized automatically");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("Invalid value for CallbackContract");
                }

                if (value == OperationContract)
                {
                    throw new ArgumentException("Invalid value for CallbackContract");
                }

                m_callbackContract = value;
            }
        }

        private Type m_callbackContract;

        public Boolean IsCallback
        {
            get { return m_isCallback; }
            set
            {
                if (IsEmpty)
                {
                    throw new ApplicationException("ATContractAttribute.Empty is readonly");
                }

                if (m_isCallback == value)
                {
                    return;
                }

                if (m_isCallback && !value)
                {
                    throw new ArgumentException("Changing IsCallback from true to false not allowed");
                }

                // An unattributed OperationContract returns Empty, whose null prefix fails the
                // first test. The referenced contract must also declare a CallbackContract and
                // must not itself be a callback.
                var contractAtt = Lookup(OperationContract);

                if (contractAtt.SessionPrefix != SessionPrefix ||
                    contractAtt.CallbackContract == null ||
                    contractAtt.IsCallback)
                {
                    throw new ApplicationException("Invalid OperationContract for Callback-Attribute");
                }

                m_isCallback = value;
            }
        }

        private Boolean m_isCallback;
        /// <summary>
        /// Stays null unless a session tag was passed to the constructor.
        /// </summary>
        private readonly string m_sessionTag;

        public Boolean IsSessionEnabled
        {
            get { return m_isSessionEnabled; }
            set
            {
                if (IsEmpty)
                {
                    throw new ApplicationException("ATContractAttribute.Empty is readonly");
                }

                if (value == m_isSessionEnabled)
                {
                    return;
                }

                if ((!m_isSessionEnabled) &&
                    (value))
                {
                    throw new ArgumentException("Changing IsSessionEnabled from false to true not allowed");
                }

                // Reading CallbackContract here can run the lazy lookup in its getter.
                if (IsCallback || (CallbackContract != null))
                {
                    throw new ApplicationException("Disabling sessions is not possible when using callbacks");
                }

                m_isSessionEnabled = value;
            }
        }

        /// <summary>
        /// Sessions start enabled for real attributes; only the private Empty constructor clears
        /// this.
        /// </summary>
        private Boolean m_isSessionEnabled = true;
    }
}
