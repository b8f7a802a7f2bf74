using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CALBEREL.AddIn.Word.Fax.GetSettings;
using WordApp = Microsoft.Office.Interop.Word._Application;
using CALBEREL.AddIn.Word.Fax.GetSettings.Dialog;
using CALBEREL.XPFaxPrinterControl;
using SendProgressDataEventHandler = System.EventHandler<CALBEREL.AddIn.Word.Fax.GetSettings.Execute.SendProgressDataEventArgs>;
using SendFaxEventHandler = System.EventHandler<CALBEREL.AddIn.Word.Fax.GetSettings.Execute.SendFaxEventArgs>;
using System.Threading;
using System.Text;
using System.IO;
using CALBEREL.Component.contracts.Fax;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.AddIn.Word.Fax.GetSettings.Execute;
using CALBEREL.AddIn.Common;

namespace CALBEREL.AddIn.Word.Fax.Execute
{
    using Word = Microsoft.Office.Interop.Word;

    internal partial class ExecuteMergeFax: IUseLogger, IExecuteMergeFax
    {
        #region Members

        /// <summary>
        /// Das zuletzt erstellte Druckbild
        /// </summary>
        string m_imgFileName;
        /// <summary>
        /// Der zuletzt erstellte Dateiname der Steuerdatei
        /// </summary>
        string m_grpFileName;
        /// <summary>
        /// Objekt zur Überwachung der aktuell verwendeten Druckerinstanz (Der vom aktuellen WORD verwendeten
        /// FaxDrucker).
        /// </summary>
        PrinterEventControl m_printerEvents;
        /// <summary>
        /// Das Word-Objekt der AddIn-Instanz
        /// </summary>
        WordApp m_WordApp;
        /// <summary>
        /// Die von aktuellen Word-Dokument ermittelten Faxeinstellungen.
        /// </summary>
        WordFaxSettings m_faxSettings;

        /// <summary>
        /// Sollte ein Druckbild fertiggestelt worden sein (wenn der Druckertreiber BackchannelEndDoc) aufgerufen
        /// hat, löst er das von ihm benutzte AutoReset-Ereignis aus. Dieses AutoReset-Ereignis wird in der
        /// Methode WaitForEndDoc abgewartet und in ResetCapture zurückgesetzt.
        /// </summary>
        AutoResetEvent m_printFinishedEvent = new AutoResetEvent(false);

        UserState m_userState;
        bool m_isCancel;
        Dictionary<string, int> m_dataFields;
        private string m_CancelDescription = String.Empty;

        #endregion Members

        #region Constructor

        public ExecuteMergeFax(WordApp a_WordApp, WordFaxSettings a_faxSettings, UserState a_userState)
        {
            m_WordApp = a_WordApp;
            m_faxSettings = a_faxSettings;
            m_userState = a_userState;
            m_isCancel = false;
        }

        #endregion Constructor

        #region SendFax
        /// <summary>
        /// Versendet für jeden Datensatz des Serienbriefs ein Fax.
        /// </summary>
        public void Start()
        {
            string actualPrinter = null;
            StringBuilder dataSetErrors = new StringBuilder();
            Word.Document wordDoc = null;
            Word.MailMerge mergeDoc = null;
            Word.MailMergeDataSource mergeDataSource = null;
            RaiseProgressData(new ProgressData { ProgressText = string.Format(AddInWordFax.ids_ProgressForm_Init) });
            try
            {
                // Kommunikations-Objekte anlegen
                wordDoc = m_WordApp.ActiveDocument;
                mergeDoc = wordDoc.MailMerge;
                mergeDataSource = mergeDoc.DataSource;
                // Vorbereitung fuer schnellen Zugriff auf die Werte des Datensatzes und auf die Druck-Properties
                CreateFieldNameList(mergeDataSource);
                Word.WdMailMergeActiveRecord lastRecord;
                // The count feeds only the progress display, for example "2 of 5". lastRecord is
                // the stop marker for the loop.
                int records = GetRecordCountAndThrowException(out lastRecord);
                // Counting leaves the data source on the last record, so it has to be moved back
                // to the first record before sending. Otherwise only the last record would be
                // faxed.
                mergeDataSource.ActiveRecord = Word.WdMailMergeActiveRecord.wdFirstRecord;
                Word.WdMailMergeActiveRecord activeRecord = mergeDataSource.ActiveRecord;
                RaiseProgressData(new ProgressData { ActualValue = 0, MaxValue = records });

                // FaxDruckerwechseln
                actualPrinter = m_WordApp.ActivePrinter;
                // The previous printer is kept in actualPrinter so that finally can restore it. If
                // it is still null, the printer was never read and is left alone.
                m_WordApp.ActivePrinter = FaxRegistryHelper.GetFaxPrinterName();

                using (PrinterDevControl printerDevControl = new PrinterDevControl())
                {
                    printerDevControl.StartApplicationOff();
                    StartCapture();  // Das Anheften muss nun schon vor dem MailMerge erfolgen, da das MailMerge normalerweise seriel abgearbeitet wird und daher eine langen Zeitspanne überspannt. Während dieser Zeit würde man ohne dass Capturing wichtige Informationen verpassen.

                    // Für jeden Record
                    int i = 0;
                    // Runs at least once, since GetRecordCountAndThrowException throws when there
                    // are no records. It ends after the record equal to lastRecord has been
                    // handled. A cancel stops it before the next record starts.
                    do
                    {
                        if (m_isCancel)
                        {
                            break;
                        }

                        i++;
                        // sehr wichtig, da sonst bei MailMerge in das aktuelle Dokument gemergt wird!!!
                        wordDoc.Activate();

                        // Fortschritt zurücksetzen
                        RaiseProgressData(new ProgressData { ProgressText = string.Format(AddInWordFax.ids_ProgressForm_SendOneOfX, i, records, GetFieldValue(mergeDataSource, m_faxSettings.FieldFaxNumber)) });
                        // Lets the progress form repaint and lets a cancel request reach Cancel
                        // before this record is merged.
                        Application.DoEvents();

                        string faxItemError;
                        SendDocument(out faxItemError);

                        if (!string.IsNullOrEmpty(faxItemError))
                        {
                            dataSetErrors.AppendLine(faxItemError);
                        }

                        Application.DoEvents();  // Neueste Nachrichten aus dem Faxmodul-Dispatcher abholen (z.B. zur Historie hinzufügen der bereits gesendeten Faxdateien)
                        wordDoc.Activate();

                        // Read again after SendDocument, because sending merges and re-activates
                        // documents. The end test then uses the position the data source really
                        // holds.
                        activeRecord = mergeDataSource.ActiveRecord;

                        RaiseProgressData(new ProgressData { ActualValue = i });
                        // Weiter in den nächsten Datensatz, außer wenn Ende erreicht ist.
                        if (activeRecord != lastRecord)
                        {
                            mergeDataSource.ActiveRecord = Word.WdMailMergeActiveRecord.wdNextRecord;
                        }
                    } while (activeRecord != lastRecord);

                    // Reached only when no exception escaped the loop. A cancel message takes the
                    // place of the list of rejected records.
                    ShowErrorsIfRequired(dataSetErrors.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the whole run. Faxes already handed on for earlier records are
                // not taken back.
                RaiseLogError("Error occured in 'ExecuteMergeFax.Start()' " + ex.ToFullString());
                MessageBox.Show(String.Format(AddInWordFax.ids_MsgError_Info, ex.Message), AddInWordFax.ids_MsgError_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Capture is stopped before the printer is restored, so driver events from the
                // switch-back are not handled.
                StopCapture();
                ReleaseComObjectSafe.Execute(mergeDataSource, mergeDoc, wordDoc);
                try
                {
                    if (actualPrinter != null)
                    {
                        m_WordApp.ActivePrinter = actualPrinter;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Bricht die Ausführung mit der übergebenen Begründung ab.
        /// </summary>
        internal void Cancel(string a_cancelDescription)
        {
            // The description is set before the flag, so that WaitForEndDoc and
            // ShowErrorsIfRequired can use it once they see the flag.
            m_CancelDescription = a_cancelDescription;
            m_isCancel = true;
            RaiseLogError(a_cancelDescription);
        }

        private void ShowErrorsIfRequired(string a_dataSetErrors)
        {
            // When cancelled, only the cancel reason is shown, even if some records were rejected.
            if (m_isCancel)
            {
                MessageBox.Show(m_CancelDescription, AddInWordFax.ids_MsgCanceled_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            //Abgelehnte Datensätze anzeigen
            if (a_dataSetErrors.Length > 0)
            {
                String dataSetErrors = AddInWordFax.ids_SendFax_DataSetError + Environment.NewLine + a_dataSetErrors;
                this.LogDebug(this, new UseLoggerArgs(dataSetErrors));
                MessageBox.Show(dataSetErrors, AddInWordFax.ids_ProgressForm_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Counts the records by walking from the first to the last record. If a COM call fails,
        /// the count reached so far is kept and lastRecord is reset to its default value. A count
        /// of zero throws. Afterwards the active record is the last one.
        /// </summary>
        private int GetRecordCountAndThrowException(out Word.WdMailMergeActiveRecord a_lastRecord)
        {
            Int32 records = 0;
            Word.Document wordDoc = null;
            Word.MailMerge mergeDoc = null;
            Word.MailMergeDataSource mergeDataSource = null;

            try
            {
                wordDoc = m_WordApp.ActiveDocument;
                mergeDoc = wordDoc.MailMerge;
                mergeDataSource = mergeDoc.DataSource;

                // 1. Das Letzte Item bestimmen
                mergeDataSource.ActiveRecord = Word.WdMailMergeActiveRecord.wdLastRecord;
                a_lastRecord = mergeDataSource.ActiveRecord;
                // Zurueck zu Anfang
                mergeDataSource.ActiveRecord = Word.WdMailMergeActiveRecord.wdFirstRecord;

                // 2. Zählen bis zum Letzten
                Word.WdMailMergeActiveRecord currentRecord = Word.WdMailMergeActiveRecord.wdNoActiveRecord;
                do
                {
                    currentRecord = mergeDataSource.ActiveRecord;
                    // A position without an active record is not counted.
                    if (currentRecord != Word.WdMailMergeActiveRecord.wdNoActiveRecord)
                    {
                        records++;
                    }
                    // Weiter in den naechsten Datensatz, ausser wenn wir im letzten Datensatz stehen.
                    if (a_lastRecord != currentRecord)
                    {
                        mergeDataSource.ActiveRecord = Word.WdMailMergeActiveRecord.wdNextRecord;
                    }
                } while (a_lastRecord != currentRecord);
            }
            catch (Exception e)
            {
                // The out parameter must be assigned on this path too, or the method would not
                // compile.
                a_lastRecord = default(Word.WdMailMergeActiveRecord);
                this.LogDebug(this, new UseLoggerArgs(e.ToFullString()));
            }
            finally
            {
                ReleaseComObjectSafe.Execute(mergeDataSource, mergeDoc, wordDoc);
            }

            if (records == 0)
            {
                throw new AddInWordException(AddInWordFax.ids_Exception_NoDataSet);
            }
            return records;
        }

        private void CreateFieldNameList(Word.MailMergeDataSource a_dataSource)
        {
            m_dataFields = new Dictionary<string, int>();
            Word.MailMergeFieldNames dataFields = null;
            try
            {
                dataFields = a_dataSource.FieldNames;
                foreach (Word.MailMergeFieldName field in dataFields)
                {
                    // Add throws if two data fields have the same name.
                    m_dataFields.Add(field.Name, field.Index);
                    ReleaseComObjectSafe.Execute(field);
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(dataFields);
            }
        }

        private string GetFieldValueFromCoverPageSettings(Word.MailMergeDataSource a_dataSource, string a_key)
        {
            String field_value = String.Empty;
            // A key with no mapping in the cover page settings gives an empty string, not an
            // error.
            if (m_faxSettings.CoverPage.FieldNames.ContainsKey(a_key))
            {
                String dataSourceFieldValue = m_faxSettings.CoverPage.FieldNames[a_key];
                field_value = GetFieldValue(a_dataSource, dataSourceFieldValue);
            }
            return field_value;
        }

        private bool CheckRecipientAndGetErrorName(Word.MailMergeDataSource a_dataSource, out string a_name)
        {
            Boolean isRecipienteValid = true;

            a_name = string.Empty;
            // A fax number that is empty or only whitespace rejects the record.
            if (string.IsNullOrEmpty(GetFieldValue(a_dataSource, m_faxSettings.FieldFaxNumber).Trim()))
            {
                isRecipienteValid = false;
                String firstName = GetFieldValueFromCoverPageSettings(a_dataSource, WordFaxItem.FIRSTNAME);
                String lastName = GetFieldValueFromCoverPageSettings(a_dataSource, WordFaxItem.LASTNAME);
                String recipientName = String.Empty;
                // Both names give "Last, First". Only one name gives that name alone. No name
                // gives just " (" plus the empty-number text plus ")".
                if (!String.IsNullOrEmpty(firstName) && !String.IsNullOrEmpty(lastName))
                {
                    recipientName = String.Format("{0}, {1}", lastName, firstName);
                }
                else if (!String.IsNullOrEmpty(firstName))
                {
                    recipientName = firstName;
                }
                else if (!String.IsNullOrEmpty(lastName))
                {
                    recipientName = lastName;
                }
                a_name = String.Format("{0} ({1})", recipientName, AddInWordFax.ids_SendFax_EmptyFaxNumber);
            }

            return isRecipienteValid;
        }

        /// <summary>
        /// Diese Prozedur fügt die Empfänger des Faxes Diesem hinzu.
        /// </summary>
        private void AddRecipient(WordFaxItem a_faxItem, Word.MailMergeDataSource a_dataSource)
        {
            Dictionary<String, String> recipientData = new Dictionary<String, String>();
            recipientData.Add(WordFaxItem.COMPANY, GetFieldValueFromCoverPageSettings(a_dataSource, WordFaxItem.COMPANY));
            recipientData.Add(WordFaxItem.DEPARTMENT, GetFieldValueFromCoverPageSettings(a_dataSource, WordFaxItem.DEPARTMENT));
            // The fax number comes from the configured fax field, not from the cover page mapping.
            recipientData.Add(WordFaxItem.FAX, GetFieldValue(a_dataSource, m_faxSettings.FieldFaxNumber));
            recipientData.Add(WordFaxItem.FIRSTNAME, GetFieldValueFromCoverPageSettings(a_dataSource, WordFaxItem.FIRSTNAME));
            recipientData.Add(WordFaxItem.LASTNAME, GetFieldValueFromCoverPageSettings(a_dataSource, WordFaxItem.LASTNAME));
            recipientData.Add(WordFaxItem.TELEPHONE, GetFieldValueFromCoverPageSettings(a_dataSource, WordFaxItem.TELEPHONE));
            a_faxItem.RecipientData = recipientData;
        }

        /// <summary>
        /// Funktion wird auf dem eigenen Thread ausgeführt und daher immer aufgerufen, wenn der 
        /// Druckertreiber eine Seite fertiggestellt hat.
        /// </summary>
        /// <param name="ImageFileName">Der Dateiname des Druckbildes</param>
        void m_printerEvents_OnBiPrnDrvEndPage(string ImageFileName)
        {
            // Runs on the driver's thread. The value is read by WaitForEndDoc once the finished
            // event is set.
            m_imgFileName = ImageFileName;
        }

        /// <summary>
        /// Funktion wird auf dem eigenen Thread ausgeführt und daher immer aufgerufen, wenn der 
        /// Druckertreiber beginnt ein Dokument zu drucken.
        /// </summary>
        /// <param name="GroupFileName"></param>
        void m_printerEvents_OnBiPrnDrvStartDoc(string GroupFileName)
        {
            m_grpFileName = GroupFileName;
        }

        /// <summary>
        /// Funktion wird auf dem eigenen Thread ausgeführt und daher immer aufgerufen, wenn der 
        /// Druckertreiber seine Arbeit beendet hat.
        /// </summary>
        void m_printerEvents_OnBiPrnDrvEndDoc(string GroupFileName)
        {
            // The group file is deleted here, and a failed delete is ignored. The event is set
            // last, so the waiting loop sees the image name stored by the page event.
            m_grpFileName = GroupFileName;
            try
            {
                File.Delete(m_grpFileName);
            }
            catch
            {
            }
            m_printFinishedEvent.Set();
        }

        /// <summary>
        /// Funktion wird auf dem eigenen Thread ausgeführt und daher immer aufgerufen, wenn das Drucken aus irgend einem grund
        /// abgebrochen wird.
        /// </summary>
        void m_printerEvents_OnBiPrnDrvAbort()
        {
            // Leads WaitForEndDoc to throw with this description, which ends the run.
            Cancel(AddInWordFax.ids_CancelByPrinterDriver);
        }

        /// <summary>
        /// Diese Prozedur startet die Überwachung des Faxdruckertreibers.
        /// </summary>
        private void StartCapture()
        {
            // Any earlier capture object is unhooked first, so its handlers cannot fire twice.
            StopCapture(); // Nicht das noch irgendwelche Objekte herumgeistern

            // Neues Printer-Capturingobjekt erzeugen und seine Ereignisse verdrahten
            m_printerEvents = new PrinterEventControl();
            AddToLogging(m_printerEvents);

            m_printerEvents.OnBiPrnDrvEndPage += m_printerEvents_OnBiPrnDrvEndPage;
            m_printerEvents.OnBiPrnDrvEndDoc += m_printerEvents_OnBiPrnDrvEndDoc;
            m_printerEvents.OnBiPrnDrvStartDoc += m_printerEvents_OnBiPrnDrvStartDoc;
            m_printerEvents.OnBiPrnDrvAbort += m_printerEvents_OnBiPrnDrvAbort;

            // Clears any leftover signal before capture begins, so it cannot pass for the end of
            // the first print.
            ResetCapture();
            m_printerEvents.StartCapture();
        }

        /// <summary>
        /// Resettet das Finished-Ereignis.
        /// </summary>
        private void ResetCapture()
        {
            m_grpFileName = null;
            m_imgFileName = null;
            m_printFinishedEvent.Reset();
        }

        /// <summary>
        /// Diese Prozedur Hakt die Überwachung unseres virtuellen Druckertreibers und das momentan
        /// verwendete Drucker von Word aus.
        /// </summary>
        private void StopCapture()
        {
            // Every error is swallowed, because this runs from finally and must not hide the
            // original exception.
            try
            {
                if (m_printerEvents != null)
                {
                    m_printerEvents.OnBiPrnDrvEndPage -= m_printerEvents_OnBiPrnDrvEndPage;
                    m_printerEvents.OnBiPrnDrvEndDoc -= m_printerEvents_OnBiPrnDrvEndDoc;
                    m_printerEvents.OnBiPrnDrvStartDoc -= m_printerEvents_OnBiPrnDrvStartDoc;
                    m_printerEvents.OnBiPrnDrvAbort -= m_printerEvents_OnBiPrnDrvAbort;

                    m_printerEvents.StopCapture();
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (m_printerEvents != null)
                {
                    m_printerEvents.Dispose();
                }
                ReleaseComObjectSafe.Execute(m_printerEvents);
            }
            catch
            {
            }
            m_printerEvents = null;
            m_grpFileName = null;
            m_imgFileName = null;
        }

        /// <summary>
        /// Diese Prozedur teilt die Beendigung des Verdrucken der Fax-Dateien mit.
        /// </summary>
        /// <returns>Der Dateiname des Druckbildes</returns>
        string WaitForEndDoc()
        {
            // Polls every 25 ms and pumps messages in between, so the UI stays responsive and a
            // cancel is noticed. On cancel, it throws instead of returning a file name.
            while (!m_isCancel)
            {
                if (m_printFinishedEvent.WaitOne(25))
                {
                    return m_imgFileName;
                }
                Application.DoEvents();  // Neueste Nachrichten aus dem Faxmodul-Dispatcher abholen (z.B. zur Historie hinzufügen der bereits gesendeten Faxdateien)
            }

            // Abbruch wurde gewuenscht
            throw new AddInWordException(m_CancelDescription);
        }

        /// <summary>
        /// Versendet das entsprechnde Dokument via Fax
        /// </summary>
        /// <param name="a_errorName">Der Empfänger, falls der Datensatz abgelehnt wurde</param>
        private void SendDocument(out string a_errorName)
        {
            Word.Document wordDoc = null;
            Word.Document message = null;
            Word.MailMerge mergeDoc = null;
            Word.MailMergeDataSource mergeDataSource = null;
            try
            {
                wordDoc = m_WordApp.ActiveDocument;
                mergeDoc = wordDoc.MailMerge;
                mergeDataSource = mergeDoc.DataSource;

                // den gleichen MailMergeRecord setzen
                mergeDataSource.FirstRecord = (int)mergeDataSource.ActiveRecord;
                mergeDataSource.LastRecord = (int)mergeDataSource.ActiveRecord;

                mergeDoc.Destination = Word.WdMailMergeDestination.wdSendToNewDocument;

                // A rejected record is neither merged nor printed, and only its error name is
                // returned.
                if (this.CheckRecipientAndGetErrorName(mergeDataSource, out a_errorName))
                {
                    // Perform mail merge
                    Object pause = 50;
                    mergeDoc.Execute(ref pause);

                    // tDen Drucker konfigurieren und das Dokument auf diesen Drucken (Fax)
                    message = m_WordApp.ActiveDocument;

                    // Nach dem MailMerge wird auf das "MailMerged" Titeldokument gewechselt (welches hier
                    // bereits wieder geschlossen wird). Deshalb muss zurück zum benötigten Nutzer-Dokument gewechselt werden.
                    wordDoc.Activate();
                    Application.DoEvents();

                    WordFaxItem faxItem = new WordFaxItem();
                    this.AddRecipient(faxItem, mergeDataSource);

                    // Wenn zur Versendung überleitet wird, dann die bisher Ergebnisse löschen sind.
                    this.ResetCapture();

                    // Printing runs in the background; WaitForEndDoc blocks until the driver
                    // reports the end of the document.
                    PrintFax.SendToActualPrinter(m_WordApp, message, true);
                    string imageFilename = WaitForEndDoc();
                    faxItem.ImageFilename = imageFilename;

                    // A cancel that arrives after the wait has returned still keeps this fax from
                    // being handed on.
                    if (!m_isCancel)
                    {
                        //Sende das durch das Word-Dokument erstellte Fax
                        this.RaiseSendFax(faxItem);
                    }
                }
            }
            catch (Exception) //ehem. ExecuteException
            {
                throw;
            }
            finally
            {
                // The merged letter is closed on every path, including failure, so letters do not
                // pile up as open documents.
                if (message != null)
                {
                    WordDocumentHelper.CloseDocument(message);
                }
                ReleaseComObjectSafe.Execute(mergeDataSource, mergeDoc, message);
            }
        }

        #endregion SendFax

        #region Helper Methods to handle logging objects

        void AddToLogging(IUseLogger a_loggingObj)
        {
            // Removing before adding keeps repeated calls from subscribing a handler twice.
            a_loggingObj.LogDebug -= this.LogDebug;
            a_loggingObj.LogDebug += this.LogDebug;
            a_loggingObj.LogError -= this.LogError;
            a_loggingObj.LogError += this.LogError;
        }

        #endregion

        #region IUseLogger Member

        /// <summary>
        /// Stellt die Anwendungs-Log Meldungen bereit
        /// </summary>
        public event EventHandler<UseLoggerArgs> LogDebug;

        /// <summary>
        /// Stellt die Anwendungs-Fehler Meldungen bereit
        /// </summary>
        public event EventHandler<UseLoggerArgs> LogError;

        private void RaiseLogDebug(string a_message)
        {
            if (LogDebug != null)
            {
                LogDebug(this, new UseLoggerArgs(a_message));
            }
        }

        private void RaiseLogError(string a_message)
        {
            if (LogError != null)
            {
                LogError(this, new UseLoggerArgs(a_message));
            }
        }

        #endregion

        #region IExecuteMergeFax Member

        /// <summary>
        /// Stellt den Fortschritt beim der Ausführung der einzelnen Faxen
        /// zur Verfügung.
        /// </summary>
        public event SendProgressDataEventHandler SendProgressData;

        /// <summary>
        /// Stellt ein Element Zur Verfügung, an dem die Einstellungen zum Senden des Faxen entnommen werden können.
        /// </summary>
        public event SendFaxEventHandler SendFax;
        #region Events
        private void RaiseProgressData(ProgressData a_progressData)
        {
            // Pumps messages before and after raising the event, so progress changes are painted
            // at once.
            Application.DoEvents();
            if (SendProgressData != null)
            {
                SendProgressData(this, new SendProgressDataEventArgs(a_progressData));
            }
            Application.DoEvents();
        }

        private void RaiseSendFax(WordFaxItem a_faxItem)
        {
            if (SendFax != null)
            {
                SendFax(this, new SendFaxEventArgs(a_faxItem));
            }
        }
        #endregion
        #endregion
    }

    #region Helper-Class, used by ExecuteMergeFax and PrintFax
    /// <summary>
    /// Turns a WordFaxItem plus the settings into the FaxItem that is sent.
    /// </summary>
    internal static class ExecuteMergeFaxSendHelper
    {
        /// <summary>
        /// Fügt dem FaxItem den Empfänger hinzu.
        /// </summary>
        private static void AddRecipient(FaxItem a_faxItem, WordFaxItem a_wordfaxItem)
        {
            Dictionary<String, String> recipientData = a_wordfaxItem.RecipientData;

            XsDnRecipient recipient = new XsDnRecipient();
            recipient.RecipientType = XsDnRecipientType.To; //Faxempfänger
            recipient.Number = recipientData.GetValue(WordFaxItem.FAX);
            recipient.Company = recipientData.GetValue(WordFaxItem.COMPANY);
            recipient.Department = recipientData.GetValue(WordFaxItem.DEPARTMENT);
            recipient.FirstName = recipientData.GetValue(WordFaxItem.FIRSTNAME);
            recipient.LastName = recipientData.GetValue(WordFaxItem.LASTNAME);
            a_faxItem.AddRecipient(recipient);
        }

        /// <summary>
        /// erzeugt ein FaxItem anhand der aktuellen Faxeinstellungen
        /// </summary>
        internal static FaxItem CreateFaxItemFromFaxSettings(WordFaxItem a_wordFaxItem, WordFaxSettings a_faxSettings)
        {
            FaxItem faxItem = new FaxItem();
            // The only attachment is the print image file name taken from the driver.
            faxItem.AddAttachmentFile(a_wordFaxItem.ImageFilename);
            faxItem.BodyFormat = XsDnBodyFormats.Plain;
            faxItem.Body = a_faxSettings.CoverPage.Message;
            faxItem.CoverPageGuid = a_faxSettings.CoverPage.CoverPage;
            faxItem.Subject = a_faxSettings.Subject;
            faxItem.Sender = new XsDnSender
                                 {
                                     Name = RegistryHelper.SenderName,
                                     Company = RegistryHelper.SenderCompany,
                                     Department = RegistryHelper.SenderDepartment,
                                     EMail = RegistryHelper.SenderEmail,
                                     Fax = RegistryHelper.SenderFax,
                                     FirstName = RegistryHelper.SenderFirstName,
                                     Phone = RegistryHelper.SenderPhone,
                                     Position = RegistryHelper.SenderPosition,
                                     Title = RegistryHelper.SenderTitle
                                 };
            faxItem.SendTime = a_faxSettings.SendTime;
            // Any value not listed, including Aufbewahren, maps to "Retain".
            switch (a_faxSettings.SendTimeOptions)
            {
                case eSendTimeOption.AsSoonAsPossible:
                    faxItem.SendOptions = "Directly";
                    break;
                case eSendTimeOption.AtSpecificTime:
                    faxItem.SendOptions = "DateTime";
                    break;
                case eSendTimeOption.SaveMoney:
                    faxItem.SendOptions = "LowCost";
                    break;
                default://case eSendTimeOption.SendManual:
                    faxItem.SendOptions = "Retain";
                    break;
            }
            switch (a_faxSettings.Priority)
            {
                case eFaxPriority.High:
                    faxItem.Importance = XsDnImportance.High;
                    break;
                case eFaxPriority.Low:
                    faxItem.Importance = XsDnImportance.Low;
                    break;
                default://Case eFaxprorität.Normal
                    faxItem.Importance = XsDnImportance.Normal;
                    break;
            }

            AddRecipient(faxItem, a_wordFaxItem);

            return faxItem;
        }
    }
    #endregion
}
