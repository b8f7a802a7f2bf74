/*
 * Holds up to three string identifiers for a connection target: an XMPP address, a DN and an email
 * address. Each has a plain get/set property, and Clear sets all three back to null. IsValid
 * reports whether any one of them is non-empty. ToDisplayString writes all three as labeled lines
 * for display, printing nullptr for any field that is null.
 */
using System;
using System.Text;

namespace XpMessenger
{
    /// <summary>
    /// WCF接続先
    /// </summary>
    class WCFAddressData
    {
        /*! XmppAddress */
        private string xmppAddress = null;
        /*! DN */
        private string dn = null;
        /*! Email Address */
        private string email = null;

        /// <summary>
        /// XmppAddress
        /// </summary>
        public string XmppAddress
        {
            get { return xmppAddress; }
            set { xmppAddress = value; }
        }

        /// <summary>
        /// Dn
        /// </summary>
        public string DN
        {
            get { return dn; }
            set { dn = value; }
        }

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// C++クラスを移植
        /// </summary>
        public WCFAddressData()
        {
        }

        /*!
            @brief クリア
        */
        public void Clear()
        {
            /*! XmppAddress */
            xmppAddress = null;
            /*! DN */
            dn = null;
            /*! Email Address */
            email = null;
        }

        /*! @brief I'm Valid
            @retval true  Valid Data.
            @retval false Isn't Valid.
        */
        public bool IsValid()
        {
            // Checks run in the order xmppAddress, dn, email and return true at the first
            // non-empty one; an empty string counts as unset, so three empty or null fields give
            // false.
            if (!(string.IsNullOrEmpty(xmppAddress)))
            {
                // GC.KeepAlive keeps this instance reachable until this point and does not affect
                // the result.
                GC.KeepAlive(this);
                return true;
            }

            if (!(string.IsNullOrEmpty(dn)))
            {
                GC.KeepAlive(this);
                return true;
            }

            if (!(string.IsNullOrEmpty(email)))
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// ContentString 表示用の文字列生成
        /// </summary>
        public String ToDisplayString()
        {
            StringBuilder text = new StringBuilder();
            String line;

            // The output begins with a blank line. For example, xmppAddress "a", dn null and email
            // "" give a newline, then "XmppAddress(a)", "DN(nullptr)" and "Email()".
            text.AppendLine();

            // Only null becomes nullptr here, so an empty string prints as empty parentheses even
            // though IsValid treats it as unset.
            string xmppAddressText = (null != xmppAddress) ? xmppAddress : "nullptr";
            line = String.Format("XmppAddress({0})", xmppAddressText);
            text.AppendLine(line);

            string dnText = (null != dn) ? dn : "nullptr";
            line = String.Format("DN({0})", dnText);
            text.AppendLine(line);

            string emailText = (null != email) ? email : "nullptr";
            line = String.Format("Email({0})", emailText);
            text.AppendLine(line);

            string displayString = text.ToString();
            GC.KeepAlive(this);
            return displayString;
        }
    }
}
