namespace CALBEREL.XpGUI
{
    using System;

    /// <summary>
    /// Klasse die einen Empfängers für ein XpTinyChat (Tiny Message, E-Mail usw.) beschreibt
    /// </summary>
    [Serializable]
    public class RecipientInfo : EventArgs, ICloneable
    {
        /// <summary>
        /// Initialisiert eine neue Instanz von RecipientInfo
        /// </summary>
        public RecipientInfo()
        {
            // A new recipient has no data and no texts. It counts as valid until told otherwise.
            this.Data = null;
            this.DisplayText = null;
            this.ToolTipText = null;
            this.Valid = true;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von RecipientInfo
        /// </summary>
        /// <param name="data">Daten des Empfängers (z.B. Phone)</param>
        public RecipientInfo(ICloneable data)
            : this()
        {
            // The chained default constructor runs first, so Valid is already true and the texts
            // are null here. Only Data differs.
            this.Data = data;
        }

        /// <summary>
        /// Gibt die Daten des Empfängers (z.B. Phone)
        /// </summary>
        public ICloneable Data
        {
            get;
            set;
        }

        /// <summary>
        /// Text, der als Empfänger im XpTinyChat angezeigt wird
        /// </summary>
        public string DisplayText
        {
            get;
            set;
        }

        /// <summary>
        /// Text, der als ToolTip für den Empfänger im XpTinyChat angezeigt wird
        /// </summary>
        public string ToolTipText
        {
            get;
            set;
        }

        /// <summary>
        /// Gültigkeit des Empfängers
        /// </summary>
        public bool Valid 
        {
            get;
            set;
        }

        /// <summary>
        /// Erstellt eine Kopie des aktuellen Objekts. 
        /// </summary>
        /// <returns>Kopie des Empfängers</returns>
        public object Clone()
        {
            // Data gets a copy through its own Clone, while the strings are shared. Sharing
            // strings is enough because they are immutable.
            RecipientInfo recInfo = new RecipientInfo();
            // Null Data stays null in the copy. Without this check, Clone would throw on a
            // recipient built with the default constructor.
            if (this.Data != null)
            {
                // The cast throws InvalidCastException if Data.Clone returns something that is not
                // ICloneable.
                recInfo.Data = (ICloneable)this.Data.Clone();
            }

            recInfo.DisplayText = this.DisplayText;
            recInfo.ToolTipText = this.ToolTipText;
            // Valid is copied as it is. The copy of an invalid recipient stays invalid.
            recInfo.Valid = this.Valid;

            return recInfo;
        }
    }
}
