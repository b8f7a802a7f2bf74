/*
 * Shows a contact-picker dialog for a commander action and turns the chosen contact and number
 * into a temporary directory contact. ShowActionDlg builds the modal ActionDlg and raises it above
 * the current foreground window through GlobalWindowActivation. After the dialog closes, it hands
 * the selected contact and number to CreateVdcContactfromActionDlg. A missing selection, a number
 * without digits or a caught exception yields null instead of a tuple.
 */
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Commander.Api;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace CALBEREL.XPhone.Commander
{
    class ActionDlgHelper
    {
        /// <summary>
        /// Returns one of three results. For dial, ringing and fax modes it returns the contact
        /// paired with the spaces-stripped number. For other modes it returns the contact paired
        /// with null. It returns null when nothing usable was chosen or when an exception was
        /// caught and logged.
        /// </summary>
        internal Tuple<VDCContact, string> ShowActionDlg( string a_displayText, CommanderActionDialogMode a_mode, IntPtr a_hWndParent )
        {
            try
            {
                // Tag and HideCallNumbers are set before the window exists; only ClickToCallFax
                // filters on fax numbers, every other mode on callable numbers.
                ActionDlg _addContactDlg = new ActionDlg( a_displayText, a_hWndParent )
                {
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Tag = false,
                    Filter = a_mode.Flags.Equals( CommanderActionDialogModeFlags.ClickToCallFax )
                        ? CtrlContactFinderViewModel.PhoneNumberType.Fax
                        : CtrlContactFinderViewModel.PhoneNumberType.Callable,
                    HideCallNumbers = false
                };

                // Runs before ShowDialog because ShowDialog blocks until the dialog closes.
                GlobalWindowActivation( _addContactDlg );

                _addContactDlg.ShowDialog();

                App.Logger.INFO( "ActionDlgHelper: ShowDialog returned" );
                if( _addContactDlg != null && _addContactDlg.Contact != null )
                {
                    XPCallNumber _selectedNumber = _addContactDlg.ActionDialogSelectedNumber;
                    // A selection whose number holds no digit 0-9, such as "-", falls through to
                    // the null result, while "0 89" passes.
                    if( _selectedNumber?.CallNumber != null && ContainsDigits( _selectedNumber.CallNumber.ToString() ) )
                    {
                        App.Logger.INFO( $"ActionDlgHelper: _addContactDlg.SelectedNumber.CallNumber = {_selectedNumber.CallNumber}" );
                        return CreateVdcContactfromActionDlg( a_mode, _addContactDlg.Contact, _selectedNumber.CallNumber.ToString() );
                    }

                    App.Logger.INFO( "ActionDlgHelper => ContainsDigits(_addContactDlg.SelectedNumber.CallNumber.ToString() enthält keine Digits" );
                }
                else
                {
                    App.Logger.INFO( "ActionDlgHelper => _addContactDlg == null || _addContactDlg.Contact == null" );
                }
            }
            catch( Exception ex )
            {
                App.Logger.ERROR( ex );
            }

            App.Logger.INFO( "ActionDlgHelper returned null" );
            return null;
        }

        /// <summary>
        /// Scans character by character and stops at the first digit; an empty string gives false.
        /// </summary>
        static bool ContainsDigits( string a_str ) { return a_str.Any( a_c => a_c >= '0' && a_c <= '9' ); }

        private void GlobalWindowActivation( Window a_window )
        {
            WindowInteropHelper _interopHelper = new WindowInteropHelper( a_window );

            // Both thread ids are needed to join the two input queues; IntPtr.Zero skips the
            // process id output.
            uint _thisWinThread = NativeMethods.GetWindowThreadProcessId( _interopHelper.Handle, System.IntPtr.Zero );
            uint _foreWinThread = NativeMethods.GetWindowThreadProcessId( NativeMethods.GetForegroundWindow(), System.IntPtr.Zero );

            // Attaching to the foreground thread's input lets the z-order change below take effect
            // while another application holds the foreground. The attachment is undone right
            // after.
            NativeMethods.AttachThreadInput( _foreWinThread, _thisWinThread, true );

            // -1 is HWND_TOPMOST, which places the window above all non-topmost windows.
            NativeMethods.SetWindowPos( _interopHelper.Handle, new System.IntPtr( -1 ), 0, 0, 0, 0, 0x0213u ); // SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE | SWP_NOOWNERZORDER

            NativeMethods.AttachThreadInput( _foreWinThread, _thisWinThread, false );
        }

        internal Tuple<VDCContact, string> CreateVdcContactfromActionDlg( CommanderActionDialogMode a_mode, XPContact a_contact, string a_preferredNumber )
        {
            // Keys are directory attribute names, for example sn for surname, l for city and co
            // for country. Each key is added only once, since Dictionary.Add throws on a
            // duplicate.
            Dictionary<string, object> _targetDict = new Dictionary<string, object>();
            _targetDict.Add( "sn", a_contact.BaseContact.Name );
            _targetDict.Add( "givenName", a_contact.BaseContact.FirstName );
            _targetDict.Add( "xmppAddress", a_contact.BaseContact.XmppAddress );
            _targetDict.Add( "sipAddress", a_contact.BaseContact.SipAddress );
            // The fax key is omitted when the contact has no default fax number.
            if( a_contact.DefaultFaxNumber?.CallNumber != null )
            {
                _targetDict.Add( "facsimileTelephoneNumber", a_contact.DefaultFaxNumber.CallNumber.ToString().Replace( " ", "" ) );
            }
            // Only the first number typed Mobile is used; with none, the mobile key is left out.
            XPCallNumber callNumber = a_contact.CallNumbers.FirstOrDefault( a_n => a_n.Type == XPCallNumberType.Mobile );
            if( callNumber != null )
            {
                _targetDict.Add( "mobile", callNumber.CallNumber.ToString().Replace( " ", "" ) );
            }

            _targetDict.Add( "mail", a_contact.BaseContact.EMail1 );
            _targetDict.Add( "salutation", a_contact.BaseContact.Salutation );
            _targetDict.Add( "title", a_contact.BaseContact.Title );
            _targetDict.Add( "department", a_contact.BaseContact.Department );
            _targetDict.Add( "company", a_contact.BaseContact.Company );
            _targetDict.Add( "streetAddress", a_contact.BaseContact.Street );
            _targetDict.Add( "postalCode", a_contact.BaseContact.PostalCode );
            _targetDict.Add( "l", a_contact.BaseContact.City );
            _targetDict.Add( "co", a_contact.BaseContact.Country );

            VDCContact _contact = new VDCContact( VDCAdapter.Temporary, _targetDict );
            // Equals compares the whole flags value, so only exactly these three modes return the
            // number. For example, "+49 89 123" becomes "+4989123". Any other mode, including a
            // combination of flags, gets null as the second item.
            if( a_mode.Flags.Equals( CommanderActionDialogModeFlags.DialNumber )
                || a_mode.Flags.Equals( CommanderActionDialogModeFlags.Ringing )
                || a_mode.Flags.Equals( CommanderActionDialogModeFlags.ClickToCallFax ) )
                return new Tuple<VDCContact, string>( _contact, a_preferredNumber.Replace( " ", "" ) );

            return new Tuple<VDCContact, string>( _contact, null );
        }
    }
}
