/*
 * Defines the user exception family: ATUserException derives from ATException and forwards
 * message, resource-string, inner-exception and serialization constructors to it, and each
 * subclass adds a distinct type so callers can catch one case without matching message text. Every
 * type is marked Serializable and has a SerializationInfo constructor, protected in the
 * subclasses. Only the password-complexity exception carries extra state, the required complexity
 * level, and builds its own message from it.
 */
namespace CALBEREL.Atlas.User
{
    using CALBEREL.Atlas.Resource;
    using System;
    using System.Runtime.Serialization;

    #region ATUserException

    [Serializable]
    public class ATUserException : ATException
    {
        /// <summary>
        /// Parameterless and string constructors exist only here and, for strings, on
        /// ATUserExceptionInterlock; every other subclass except the password-complexity one
        /// requires an ATResourceString.
        /// </summary>
        public ATUserException() { }
        public ATUserException(string a_message) : base(a_message) { }
        public ATUserException(ATResourceString a_message) : base(a_message) { }
        public ATUserException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) { }
        /// <summary>
        /// Public here, so a base exception can be rebuilt from serialized data directly, while
        /// subclasses keep their matching constructor protected.
        /// </summary>
        public ATUserException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionAnnounce

    /// <summary>
    /// Like the sibling classes below, adds no members: the type itself is what a catch block tests
    /// for.
    /// </summary>
    [Serializable]
    public class ATUserExceptionAnnounce : ATUserException
    {
        public ATUserExceptionAnnounce(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionAnnounce(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionDeleteDenied

    [Serializable]
    public class ATUserExceptionDeleteDenied : ATUserException
    {
        public ATUserExceptionDeleteDenied(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionDeleteDenied(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionDeletePredefinedGroup

    [Serializable]
    public class ATUserExceptionDeletePredefinedGroup : ATUserException
    {
        public ATUserExceptionDeletePredefinedGroup(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionDeletePredefinedGroup(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionDirObjectModified

    [Serializable]
    public class ATUserExceptionDirObjectModified : ATUserException
    {
        public ATUserExceptionDirObjectModified(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionDirObjectModified(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionGroupExists

    [Serializable]
    public class ATUserExceptionGroupExists : ATUserException
    {
        public ATUserExceptionGroupExists(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionGroupExists(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionGroupNotFound

    [Serializable]
    public class ATUserExceptionGroupNotFound : ATUserException
    {
        public ATUserExceptionGroupNotFound(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionGroupNotFound(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionInterlock

    /// <summary>
    /// The only subclass that also accepts a plain string message, passed on through the base
    /// string constructor.
    /// </summary>
    [Serializable]
    public class ATUserExceptionInterlock : ATUserException
    {
        public ATUserExceptionInterlock(string a_message) : base(a_message) { }
        public ATUserExceptionInterlock(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionInterlock(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionPassword

    [Serializable]
    public class ATUserExceptionPassword : ATUserException
    {
        public ATUserExceptionPassword(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionPassword(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionPasswordComplexity

    [Serializable]
    public class ATUserExceptionPasswordComplexity : ATUserException
    {
        /// <summary>
        /// Private setter, so only constructors assign it; it stays at its default when the
        /// exception is rebuilt through the two-parameter serialization constructor.
        /// </summary>
        public ATUserPasswordComplexity RequiredComplexity { get; private set; }

        /// <summary>
        /// Static so it can run inside the base-constructor call; High, Middle and Low pick their
        /// description, while None or any other value leaves compInfo empty and the message is
        /// formatted with an empty description.
        /// </summary>
        private static ATResourceString GetComplexityString(ATUserPasswordComplexity a_requiredComplexity)
        {
            string compInfo = "";
            switch (a_requiredComplexity)
            {
                case ATUserPasswordComplexity.High:
                    compInfo = ResX.Ids_PasswordComplexityLevelHighDescription;
                    break;
                case ATUserPasswordComplexity.Middle:
                    compInfo = ResX.Ids_PasswordComplexityLevelMiddleDescription;
                    break;
                case ATUserPasswordComplexity.Low:
                    compInfo = ResX.Ids_PasswordComplexityLevelLowDescription;
                    break;
            }
            return ResX.Ids_ExceptionWrongPasswordComplexityObj(compInfo);
        }

        public ATUserExceptionPasswordComplexity(ATUserPasswordComplexity a_requiredComplexity)
            : base(GetComplexityString(a_requiredComplexity))
        {
            RequiredComplexity = a_requiredComplexity;
        }
        /// <summary>
        /// Lets a derived type supply the level alongside serialized data, since no constructor
        /// here reads it from a_info.
        /// </summary>
        protected ATUserExceptionPasswordComplexity(SerializationInfo a_info, StreamingContext a_context, ATUserPasswordComplexity a_requiredComplexity)
            : base(a_info, a_context)
        {
            RequiredComplexity = a_requiredComplexity;
        }
        protected ATUserExceptionPasswordComplexity(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionUserExists

    [Serializable]
    public class ATUserExceptionUserExists : ATUserException
    {
        public ATUserExceptionUserExists(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionUserExists(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
    #region ATUserExceptionUserNotFound

    [Serializable]
    public class ATUserExceptionUserNotFound : ATUserException
    {
        public ATUserExceptionUserNotFound(ATResourceString a_descr) : base(a_descr) { }
        protected ATUserExceptionUserNotFound(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    #endregion
}
