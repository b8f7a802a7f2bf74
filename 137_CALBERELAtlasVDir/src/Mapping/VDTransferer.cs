using CALBEREL.Atlas.Serialisation;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Abstrakte Klasse/Methodenrahmen für die Bildung eines Ergebnissets
    /// anhand eines IVDRecord als Quelle einer bereits vorhandenen Mapping-Definition.
    /// Wird VDMapping.Transfer(...) angewandt, wird jeder enthaltener VDMappingEntry
    /// gemäss einer dem Entry zugeordneten VDTransferStrategy umgesetzt.
    /// </summary>
    [Serializable]
    abstract public class VDTransferer
    {
        /// <summary>
        /// Eine Eigenschaft, die von VDMapping und der ihr zugeordneten 
        /// VDTransferStrategy angesteuert wird. Diese Eigenschaft sollte
        /// von VDTransferStrategy gesetzt werden, 
        /// </summary>
        [NonSerialized]
        private bool m_moreValuesAvailable = false;

        /// <summary>
        /// Sporadische Anforderungen (VDDocRef-Attribut) erfordern ggf. nach 
        /// der Verarbeitung des aktuellen Records eine weitere Transferierung.
        /// Diese Liste ist eine Methodenliste und kann von der angesteuerten 
        /// VDTransferStrategy bestückt werden um die (i.d.R. Wiederholung der
        /// aktuellen oder nächsten Record-Transferierung) zu veranlassen.
        /// </summary>
        [NonSerialized]
        private List<PostRecordProzessingEntry> m_postProzessingList = null;

        /// <summary>
        /// Set by BeginTransfer and read back through Mapping, which is what each post-processing
        /// callback receives in FinishRecord.
        /// </summary>
        [NonSerialized]
        private VDMapping m_mapping = null;

        [NonSerialized]
        private object m_paramter = null;

        [NonSerialized]
        private IVDRecord m_sourceVals = null;

        /// <summary>
        /// One queued callback plus the parameter it was registered with; the list is emptied at
        /// the start of every record.
        /// </summary>
        private class PostRecordProzessingEntry
        {
            public PostRecordProzessing PostRecordProzessingFunc { get; set; }
            public object PostRecordProzessingParameter { get; set; } 
        }

        #region Transfer methods

        /// <summary>
        /// Event, das nach der Transferierung des Attributes welchem das VDMapping-Entry
        /// zugeordnet ist aufgerufen wird.
        /// 
        /// Sollen am bereits erfolgreich transferierten Attribut noch Anpassungen vorgenommen
        /// werden bzw. die Transferierung gänzlich verworfen werden können, sollte das Event
        /// aufgenommen werden.
        /// </summary>
        public event OnValueTransferedHandler OnValueTransfered;

        /// <summary>
        /// Instanz eine VDTransferstrategyFactory. Eine solche Factory ist notwendig,
        /// da der VDTransferer / der Client ggf. Transferstrategien unterstützt die im
        /// VDMapping zugeordnet worden ist aber nicht "hart" integriert worden ist.
        /// </summary>
        public IVDTransferStrategyFactory TransferStrategyFactory { get; private set; }

        /// <summary>
        /// Instanziert den Transferer
        /// </summary>
        /// <param name="a_tsf"></param>
        public VDTransferer(IVDTransferStrategyFactory a_tsf)
        {
            TransferStrategyFactory = a_tsf;
        }

        /// <summary>
        /// Einzelnes Mapping-Entry wird durchgeführt.
        /// 
        /// Convenience-Funktion für den API-Verkehr. Bestimmt entsprechend der TrasferStrategySettings
        /// des MappingEntry-a_mappingEntry die entsprechende Strategie und nach dessen Abschluss
        /// ruft OnValueTransfered (sofern nicht null).
        /// </summary>
        /// <param name="a_destinationVals"></param>
        /// <param name="a_mappingEntry"></param>
        /// <param name="a_recordNo"></param>
        /// <param name="a_skipOnMissingSource"></param>
        /// <returns></returns>
        internal bool Transfer(IVDRecord a_destinationVals,
                                VDMappingEntry a_mappingEntry, 
                                int a_recordNo,
                                bool a_skipOnMissingSource)
        {


            // Starts true so that a strategy result of true adds the value unless the
            // OnValueTransfered handler clears the flag.
            bool toBeAdded = true;

            // The empty value comes from the derived class, so a strategy only fills it and never
            // decides its concrete type.
            IVDValue destVal = CreateEmptyValue(a_mappingEntry.Destination);

            // The strategy's boolean becomes toBeAdded rather than the method result, so a
            // strategy returning false drops this value but never stops the record loop in
            // VDMapping.Transfer.
            toBeAdded = TransferSourceValues(a_mappingEntry,
                                            a_recordNo,
                                            a_skipOnMissingSource,
                                            destVal,
                                            ref m_moreValuesAvailable,
                                            (addPostRecordProzessing, parameter) => m_postProzessingList.Add(
                                                new PostRecordProzessingEntry()
                                                {
                                                    PostRecordProzessingFunc = addPostRecordProzessing,
                                                    PostRecordProzessingParameter = parameter
                                                }));

            // Handlers see the already filled value and can still veto it by setting toBeAdded to
            // false.
            if (OnValueTransfered != null)
            {
                OnValueTransfered(SourceValues, a_mappingEntry, a_skipOnMissingSource, Parameter, destVal, ref toBeAdded);
            }

            if (toBeAdded)
            {
                AddValue(a_destinationVals, destVal);
            }

            // Always true, so VDMapping.Transfer never breaks out of its entry loop because of a
            // single entry.
            return true;
        }

        public virtual VDMapping Mapping
        {
            get 
            {
                return m_mapping;
            }
            private set
            {
                m_mapping = value;
            }
        }

        /// <summary>
        /// Für gezieltere Transferierungsmethoden wird an dieser
        /// Stelle ggf. ein Ansatz für die Übergabe von Parameter möglich.
        /// Beispiel: Sollen die einzelnen VDRecords keine direkten Verknüpfungen
        /// enthalten aber für eine Voransicht kompilierte Einzelwerte benötigt
        /// werden. Damit können diese während der Anfrageerstellung und Ergebnis-Mapping
        /// erfolgen.
        /// </summary>
        public virtual object Parameter
        {
            get
            {
                return m_paramter;
            }
            private set
            {
                m_paramter = value;
            }
        }

        /// <summary>
        /// IVDRecord, bestehend aus IVDColumn/IVVDValues-Paaren, welche den
        /// Bedürfnissen des VDMapping-Source vollständig entsprechen, also
        /// alle benötigten Spalten enthält.
        /// </summary>
        public virtual IVDRecord SourceValues {
            get
            {
                return m_sourceVals;
            }
            private set
            {
                m_sourceVals = value;
            }
        }

        /// <summary>
        /// Abgeleitete Klassen sollten hier ggf. Vorbereitungsarbeiten durchführen.
        /// Die Basisklasse merkt sich Mapping, Parameter und Quellwerte und liefert true zurück.
        /// </summary>
        /// <param name="a_mapping"></param>
        /// <param name="a_sourceVals"></param>
        /// <returns></returns>
        public virtual bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            // Mapping, Parameter and SourceValues stay fixed for the whole transfer; every record
            // of one Transfer call reads the same source record.
            this.Mapping = a_mapping;
            this.Parameter = a_param;
            this.SourceValues = a_sourceVals;
            return true;
        }

        /// <summary>
        /// Abgeleitete Klassen sollten hier ggf. Vorbereitungsarbeiten durchführen.
        /// Die Basisklasse setzt hier m_moreValuesAvailable zurück und leert
        /// die Liste der Nachbearbeitungen.
        /// </summary>
        /// <param name="a_record"></param>
        /// <param name="a_recordNo"></param>
        /// <returns></returns>
        public virtual bool BeginRecord(IVDRecord a_record, int a_recordNo)
        {
            // Reset per record so NeedOneMoreRecord reflects only what strategies reported for the
            // current record.
            m_moreValuesAvailable = false;

            // The list is non-serialized, so it is created lazily here instead of in the
            // constructor and reused after that.
            if (m_postProzessingList == null)
            {
                m_postProzessingList = new List<PostRecordProzessingEntry>();
            }
            else
            {
                m_postProzessingList.Clear();
            }

            return true;
        }

        /// <summary>
        /// Abgeleitete Klassen sollten hier ggf. Integritätstest oder ähnliche Nachbehandlungen durchführen.
        /// Die Basisklasse führt für alle in m_postProzessingList vorhandenen Einträge die 
        /// Nachbearbeitung an der übergebenen a_record-Instanz aus. Ergibt eine davon
        /// einen false, so liefert auch FinishRecord einen false zurück.
        /// </summary>
        /// <param name="a_record"></param>
        /// <param name="a_recordNo"></param>
        /// <param name="a_result"></param>
        /// <returns></returns>
        public virtual bool FinishRecord(IVDRecord a_record, int a_recordNo, bool a_result)
        {
            bool retVal = a_result;

            // Post-processing runs only for records that succeeded so far; a failed record keeps
            // false and skips every callback.
            if (a_result == true)
            {
                foreach (PostRecordProzessingEntry postRecordProzessingEntry in m_postProzessingList)
                {
                    // Uses &= without short-circuit, so all callbacks run even after one has
                    // returned false.
                    retVal &= postRecordProzessingEntry.PostRecordProzessingFunc(a_record, this.Mapping, postRecordProzessingEntry.PostRecordProzessingParameter);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Abgeleitete Klassen sollten hier ggf. ein Finishing o. ä. Arbeiten durchführen.
        /// Die Basisklasse führt keine Arbeiten durch und muss nicht aufgerufen werden.
        /// </summary>
        /// <param name="a_result"></param>
        /// <returns></returns>
        public virtual void FinishTransfer(bool a_result)
        {
        }
        #endregion

        /// <summary>
        /// Abgeleitete Klasse! stellt für die Transferstrategiy eine leere Value
        /// zur Verfügung welche die übergebene oder von der VDTransferStrategy
        /// ermittelte VDColumn zugeordnet wird.
        /// </summary>
        /// <param name="a_column"></param>
        /// <returns></returns>
        protected abstract IVDValue CreateEmptyValue(IVDColumn a_column);

        /// <summary>
        /// Abgeleitete Klasse! stellt für den Algorithmus eine leeres Ergebnis-Record
        /// zur Verfügung welchen pro aktuell relevantem Quellrecord befüllt wird.
        /// </summary>
        /// <returns></returns>
        public abstract IVDRecord CreateEmptyResultRecord();

        /// <summary>
        /// Abgeleitete Klasse! Wird vom VDTransferer-Transferalgorithmus
        /// aufgerufen, um das während der Transferierung hier zu transferierende
        /// Ergebnis-Record zu übergeben.
        /// </summary>
        /// <param name="a_record"></param>
        public abstract void AddRecordToResult(IVDRecord a_record);

        public abstract List<IVDRecord> Result { get; }

        public virtual bool NeedOneMoreRecord
        {
            get 
            {
                // Read by VDMapping.Transfer after each record to decide whether another pass over
                // the same source is needed.
                return m_moreValuesAvailable;
            }
        }

        protected virtual void AddValue(IVDRecord a_record, IVDValue a_value)
        {
            a_record.AddValue(a_value);
        }

        /// <summary>
        /// Wird vom VDTransferer-Transferalgorithmus aus aufgerufen, um die
        /// Source-VDValues einer bestimmten VDColum des Trasfers (Mapping.Source) zuzuweisen.
        /// Ausserdem wird eine leere destination-VDValue bereitgestellt, sowie weitere
        /// Parameter, die für die intelligente Bereitstellung einer leeren destination-VDValues
        /// ggf. benötigt werden.
        /// </summary>
        /// <param name="a_mappingEntry"></param>
        /// <param name="a_recordNo"></param>
        /// <param name="a_destVal"></param>
        /// <param name="a_moreValuesAvailable"></param>
        /// <returns></returns>
        protected virtual bool TransferSourceValues(VDMappingEntry a_mappingEntry, int a_recordNo, bool a_skipOnMissingSource, IVDValue a_destVal, ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing)
        {
            // An unknown strategy type falls through to the factory's OnUnknownStrategy rather
            // than throwing, so a missing strategy shows up as an empty or skipped value.
            return TransferStrategyFactory
                    .GetStrategy(a_mappingEntry.TransferStrategySettings)
                        .Transfer(SourceValues, a_mappingEntry, 
                                    a_recordNo, 
                                    a_skipOnMissingSource,
                                    Parameter,
                                    a_destVal,
                                    ref a_moreValuesAvailable,
                                    a_addPostRecordProzessing);
        }
    }
}
