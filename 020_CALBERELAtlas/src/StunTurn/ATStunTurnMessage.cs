using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// <para>Containing a result of TURN/STUN server query of 
    ///    getting either the sever IP</para>
    /// </summary>
    public class ATStunTurnMessage
    {
        /// <summary>
        ///  Creates the result; it is successful if no error message is given.
        /// </summary>
        /// <param name="a_publicEP">public endpoint</param>
        /// <param name="a_errorMessage">error message</param>
        /// <param name="a_responseTime">response time</param>
        public ATStunTurnMessage(IPEndPoint a_publicEP,
                                 string a_errorMessage,
                                 TimeSpan? a_responseTime = null)
        {
            PublicEndpoint = a_publicEP;
            // Success is derived only from the error text: null or empty means success, and an
            // empty string counts as success too.
            Success = string.IsNullOrEmpty(a_errorMessage);

            // Always false here; only derived classes can set it through the protected setter.
            ErrorsReturned = false;
            ErrorMessage = a_errorMessage;

            ResponseTime = a_responseTime;
        }

        #region Constructor
        /// <summary>
        /// wraps the input arguments in the class 
        /// </summary>
        public ATStunTurnMessage(string a_errorMessage = null)
            : this(default(IPEndPoint), a_errorMessage, default(TimeSpan?)) { }

        #endregion
        #region Public Properties
        public virtual bool IsStun { get { return false; } }
        public virtual bool IsTurn { get { return false; } }

        public virtual bool IsStats { get { return false; } }
        /// <summary>
        /// returns the IP::Port to watch the outside. If the NAT has not made itself known, the null reference returned either.
        /// </summary>
        public IPEndPoint PublicEndpoint { get; private set; }

        /// <summary>
        /// returns if the transkations to gain public endpoint have been successful.
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// returns if the result refers to errors.
        /// </summary>
        public bool ErrorsReturned { get; protected set; }

        /// <summary>
        /// returns error messages if available.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// returns the time interval between the request and the response of the STUN querry.
        /// </summary>
        public TimeSpan? ResponseTime { get; private set; }

        #endregion
        #region Public Methods

        public virtual string ToDisplayString(bool a_addClassname)
        {
            var sb = new StringBuilder();
            if (a_addClassname)
                sb.AppendLine("Class(ATStunTurnMessage)");

            // Null endpoints display as "null" rather than an empty value.
            addDisplay(sb, nameof(PublicEndpoint), PublicEndpoint == null? "null": PublicEndpoint.ToString());
            addDisplay(sb, nameof(Success), Success.ToString());
            addDisplay(sb, nameof(ErrorMessage), ErrorMessage);

            return sb.ToString();
        }

        protected static bool addDisplay(StringBuilder sb, string a_keyName, string a_val)
        {
            if (sb == null)
                return false;

            if (a_keyName == null)
                return false;

            // A null value displays as "null"; a null key writes nothing and returns false.
            sb.AppendLine($"{a_keyName}({a_val??"null"})");
            return true;
        }
        protected static bool addDisplay(StringBuilder sb, string a_keyName, bool a_asKey = false)
        {
            if (sb == null)
                return false;

            if (a_keyName == null)
                return false;

            // As a key the name gets a trailing colon and heads the lines that follow.
            if (a_asKey)
                sb.AppendLine($"{a_keyName}:");
            else sb.AppendLine($"{a_keyName}");

            return true;
        }
        protected static string createDisplay(string a_keyName, string a_val)
        {
            if (a_keyName == null)
                return "";

            return $"{a_keyName}({a_val ?? "null"})";
        }

        /// <summary>
        /// Returns null, not an empty string, for a null or empty list; null and empty entries are
        /// skipped, one line per remaining entry.
        /// </summary>
        protected string convert(List<string> a_stringList)
        {
            if (a_stringList == null)
                return null;

            if (a_stringList.Count < 1)
                return null;

            StringBuilder sb = new StringBuilder();

            foreach (var s in a_stringList)
            {
                if (!string.IsNullOrEmpty(s))
                    sb.AppendLine(s);
            }
            return sb.ToString();
        }
        #endregion
    }
}
