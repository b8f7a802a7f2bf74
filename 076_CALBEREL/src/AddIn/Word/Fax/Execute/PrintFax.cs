/*
 * Every method here works on the Word application's ActivePrinter. Send and IsFaxPrinterAvailable
 * save the current printer, switch to the fax printer name read from the registry, and in a
 * finally block switch back to the saved one. Send prints in between through SendToActualPrinter.
 * IsFaxPrinterAvailable only checks whether the switch succeeds and can show an error box.
 */
using System;

using WordApp = Microsoft.Office.Interop.Word._Application;
using CALBEREL.XPFaxPrinterControl;
using CALBEREL.AddIn.Word.Fax.GetSettings;
using Microsoft.Office.Interop.Word;
using System.Windows.Forms;

namespace CALBEREL.AddIn.Word.Fax.Execute
{
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// Hilfsklasse zur Ausgabe des aktuellen Word-Dokumentes auf den Faxdrucker.
    /// </summary>
    internal static class PrintFax
    {
        /// <summary>
        /// Sendet das aktuelle Dokument.
        /// </summary>
        internal static void Send(WordApp a_app, Word.Document a_document)
        {
            // Starts empty, so if reading ActivePrinter throws, the finally block restores
            // nothing.
            string actualPrinter = string.Empty;
            try
            {
                // FaxDruckerwechseln
                actualPrinter = a_app.ActivePrinter;
                a_app.ActivePrinter = FaxRegistryHelper.GetFaxPrinterName();

                // absenden
                PrintFax.SendToActualPrinter(a_app, a_document, false);
            }
            finally
            {
                // Errors while restoring the printer are swallowed, so they cannot replace an
                // exception thrown by printing.
                try
                {
                    if (!String.IsNullOrEmpty(actualPrinter))
                    {
                        a_app.ActivePrinter = actualPrinter;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Druckt das aktuelle Dokument
        /// </summary>
        internal static void SendToActualPrinter(WordApp a_app, Word.Document a_document, Boolean a_Background)
        {
            // Only the first PrintOut argument, Background, is set. Every other optional parameter
            // gets Missing.Value, so Word uses its defaults. Send passes false; with true, Word
            // can return before printing has finished.
            Object background = a_Background;
            Object missing = System.Reflection.Missing.Value;
            a_document.PrintOut(ref background, ref missing
                , ref missing, ref missing, ref missing, ref missing, ref missing
                , ref missing, ref missing, ref missing, ref missing, ref missing
                , ref missing, ref missing, ref missing, ref missing, ref missing
                , ref missing);
        }

        /// <summary>
        /// Stellt fest, ob der Faxdrucker verfügbar ist.
        /// </summary>
        /// <returns></returns>
        internal static Boolean IsFaxPrinterAvailable(WordApp a_app, Boolean a_showErrorMessage)
        {
            // Availability is judged only by whether assigning the fax printer name to
            // ActivePrinter throws. No page is printed.
            Boolean result = false;
            string actualPcxDriver = string.Empty;
            try
            {
                // FaxDruckerwechseln
                actualPcxDriver = a_app.ActivePrinter;
                String xPFaxDrvSn = FaxRegistryHelper.GetFaxPrinterName();
                a_app.ActivePrinter = xPFaxDrvSn;
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                try
                {
                    // Skipped if the original printer could not be read, for example when the
                    // first line of the try block throws.
                    if (!String.IsNullOrEmpty(actualPcxDriver))
                    {
                        a_app.ActivePrinter = actualPcxDriver;
                    }
                }
                catch
                {
                }
            }

            // Moeglicherweise eine Nutzerinformation hinsichtlich Drucker ausgeben
            if (!result & a_showErrorMessage)
            {
                // Reached only when the switch failed and the caller asked for a message.
                string caption = AddInWordFax.ids_MsgError_Title;
                MessageBox.Show(AddInWordFax.ids_CouldNotSetFaxPrinter, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return result;
        }

    }
}
