/*
 * Starts external processes to place calls or run searches. These use either the XPhone executable
 * path read from the 32-bit HKLM registry view, or the system handler for the endpoint's URI
 * scheme.
 */
using Microsoft.Lync.Model;
using Microsoft.Win32;
using System;
using System.Diagnostics;

namespace CALBEREL.Xphone.Skype
{
    internal class XPhoneInteractionHandler
    {
        private const string XPhoneRegPath = @"SOFTWARE\WOW6432Node\CALBEREL\XPhone50";
        private readonly string m_xPhoneInstallPath = "";

        public XPhoneInteractionHandler()
        {
            // If the key is absent, OpenSubKey returns null and the GetValue call throws in the
            // constructor.
            RegistryKey xphoneRegPath = Registry.LocalMachine.OpenSubKey(XPhoneRegPath, false);
            m_xPhoneInstallPath = (string)xphoneRegPath.GetValue("InstallPath");
        }

        internal bool Call(ContactEndpoint a_endpoint, bool a_useTelHandler = false)
        {
            try
            {
                // With the tel handler, the shell opens the URI with whatever program is
                // registered for its scheme.
                if (a_useTelHandler)
                {
                    _ = Process.Start(a_endpoint.Uri);
                }
                else
                {
                    // Quotes are stripped from the URI so it stays one quoted argument; the path
                    // is quoted for spaces.
                    _ = Process.Start($"\"{m_xPhoneInstallPath}\"", $"\"{a_endpoint.Uri?.Replace("\"", "")}\"");
                }

                return true;
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        internal bool Search(string a_contactDisplayName)
        {
            try
            {
                // A name such as Sales Desk is passed as the argument tel:"Sales Desk"; true means
                // only that the process started.
                _ = Process.Start($"\"{m_xPhoneInstallPath}\"", $" tel:\"{a_contactDisplayName?.Replace("\"", "")}\"");
                return true;
            }
            catch (Exception ex)
            {
            }

            return false;
        }
    }
}
