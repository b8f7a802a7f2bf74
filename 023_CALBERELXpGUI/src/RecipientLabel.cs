namespace CALBEREL.XpGUI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Label für die Empfängerliste
    /// </summary>
    internal class RecipientLabel : Label
    {
        #region private Vars
        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn eine gültiger Empfänger nicht ausgewählt ist
        /// </summary>
        private Color backColorNotSelected;

        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn ein ungültiger Empfänger nicht ausgewählt ist
        /// </summary>
        private Color backColorNotSelectedInvalid;

        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn ein gültiger Empfänger ausgewählt ist
        /// </summary>
        private Color backColorSelected;

        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn ein ungültiger Empfänger ausgewählt ist
        /// </summary>
        private Color backColorSelectedInvalid;

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein gültiger Empfänger nicht ausgewählt ist
        /// </summary>
        private Color foreColorNotSelected;

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein ungültiger Empfänger nicht ausgewählt ist
        /// </summary>
        private Color foreColorNotSelectedInvalid;

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein gültiger Empfänger ausgewählt ist
        /// </summary>
        private Color foreColorSelected;

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein ungültiger Empfänger ausgewählt ist
        /// </summary>
        private Color foreColorSelectedInvalid;

        /// <summary>
        /// Gibt an ob der Empfänger des Labels in der Empängerliste selektiert sind
        /// </summary>
        private bool selected;

        /// <summary>
        /// Gibt an ob der Empfänger des Labels in der Empfängerliste gültig ist
        /// </summary>
        private bool valid;
        #endregion private Vars

        #region Constructor
        /// <summary>
        /// Initialisiert eine neue Instanz von RecipientLabel
        /// </summary>
        internal RecipientLabel()
            : base()
        {
            // All eight colours start as the label's current default colours, so every state looks
            // the same until a caller assigns state-specific colours.
            this.backColorNotSelected = this.CopyColor(this.BackColor);
            this.backColorNotSelectedInvalid = this.CopyColor(this.BackColor);
            this.backColorSelected = this.CopyColor(this.BackColor);
            this.backColorSelectedInvalid = this.CopyColor(this.BackColor);
            this.foreColorNotSelected = this.CopyColor(this.ForeColor);
            this.foreColorNotSelectedInvalid = this.CopyColor(this.ForeColor);
            this.foreColorSelected = this.CopyColor(this.ForeColor);
            this.foreColorSelectedInvalid = this.CopyColor(this.ForeColor);
            // Not selected and valid is the starting state, so the colours shown first are the
            // NotSelected pair.
            this.selected = false;
            this.valid = true;

            // RecipientInfo is never null after construction, and the private setter means it can
            // only be replaced from inside this class.
            this.RecipientInfo = new RecipientInfo();
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn ein gültiger Empfänger nicht ausgewählt ist
        /// </summary>
        public Color BackColorNotSelected
        {
            get
            {
                return this.backColorNotSelected;
            }

            set
            {
                this.backColorNotSelected = value;
                // Every colour setter repaints at once, even if the changed colour is not the
                // active state's pair. SetColors just reapplies the current pair, so this is
                // harmless but not free.
                this.SetColors();
            }
        }

        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn ein ungültiger Empfänger nicht ausgewählt ist
        /// </summary>
        public Color BackColorNotSelectedInvalid
        {
            get
            {
                return this.backColorNotSelectedInvalid;
            }

            set
            {
                this.backColorNotSelectedInvalid = value;
                this.SetColors();
            }
        }

        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn ein gültiger Empfänger ausgewählt ist
        /// </summary>
        public Color BackColorSelected
        {
            get
            {
                return this.backColorSelected;
            }

            set
            {
                this.backColorSelected = value;
                this.SetColors();
            }
        }

        /// <summary>
        /// Hintergrundfarbe des Labeltextes wenn ein ungültiger Empfänger ausgewählt ist
        /// </summary>
        public Color BackColorSelectedInvalid
        {
            get
            {
                return this.backColorSelectedInvalid;
            }

            set
            {
                this.backColorSelectedInvalid = value;
                this.SetColors();
            }
        }

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein gültiger Empfänger nicht ausgewählt ist
        /// </summary>
        public Color ForeColorNotSelected
        {
            get
            {
                return this.foreColorNotSelected;
            }

            set
            {
                this.foreColorNotSelected = value;
                this.SetColors();
            }
        }

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein ungültiger Empfänger nicht ausgewählt ist
        /// </summary>
        public Color ForeColorNotSelectedInvalid
        {
            get
            {
                return this.foreColorNotSelectedInvalid;
            }

            set
            {
                this.foreColorNotSelectedInvalid = value;
                this.SetColors();
            }
        }

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein gültiger Empfänger ausgewählt ist
        /// </summary>
        public Color ForeColorSelected
        {
            get
            {
                return this.foreColorSelected;
            }

            set
            {
                this.foreColorSelected = value;
                this.SetColors();
            }
        }

        /// <summary>
        /// Textfarbe des Labeltextes wenn ein ungültiger Empfänger ausgewählt ist
        /// </summary>
        public Color ForeColorSelectedInvalid
        {
            get
            {
                return this.foreColorSelectedInvalid;
            }

            set
            {
                this.foreColorSelectedInvalid = value;
                this.SetColors();
            }
        }

        /// <summary>
        /// Gibt die RecipientInfo des Labeltextes
        /// </summary>
        public RecipientInfo RecipientInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gibt an ob der Empfänger des Labels in der Empängerliste selektiert sind
        /// </summary>
        public bool Selected
        {
            get
            {
                return this.selected;
            }

            set
            {
                // This repaints only on a real change. Setting the same value again leaves
                // BackColor and ForeColor as they are, including any direct changes made by the
                // caller.
                if (!this.selected.Equals(value))
                {
                    this.selected = value;
                    this.SetColors();
                }
            }
        }

        /// <summary>
        /// Gibt an ob der Empfänger des Labels in der Empfängerliste gültig ist
        /// </summary>
        public bool Valid
        {
            get
            {
                return this.valid;
            }

            set
            {
                // This flag is separate from RecipientInfo.Valid, and nothing in this class keeps
                // the two in step. Callers must set both if both should match.
                if (!this.valid.Equals(value))
                {
                    this.valid = value;
                    this.SetColors();
                }
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Copiert die Werte einer Color Instanz in eine neue Instanz und gibt diese zurück
        /// </summary>
        /// <param name="color">Instanz der Color aus der die Werte kopiert werden</param>
        /// <returns>Kopierte Color</returns>
        private Color CopyColor(Color color)
        {
            // Color is a struct, so this builds a new value from the ARGB channels only. A named
            // colour such as Control loses its name, so Equals against the named colour returns
            // false even though the channels match.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Verarbeitet System-Tastaturmeldungen nicht vor
        /// </summary>
        /// <param name="msg">Message die an der Tastatur gesendet wurden</param>
        /// <returns>Immer FALSE</returns>
        public override bool PreProcessMessage(ref Message msg)
        {
            // Returning false skips the base preprocessing entirely. Key messages are never
            // consumed here and go on to normal dispatch.
            return false;
        }

        /// <summary>
        /// Setzt die Hintergrundfarbe und Textfarbe
        /// </summary>
        private void SetColors()
        {
            // Four states map to four colour pairs. Selected is checked first, then Valid, and
            // every combination sets both BackColor and ForeColor, so no state keeps colours from
            // the previous one.
            if (this.Selected)
            {
                if (this.Valid)
                {
                    // These properties read the stored fields, so the result depends only on the
                    // eight fields and the two flags.
                    this.BackColor = this.BackColorSelected;
                    this.ForeColor = this.ForeColorSelected;
                }
                else
                {
                    this.BackColor = this.BackColorSelectedInvalid;
                    this.ForeColor = this.ForeColorSelectedInvalid;
                }
            }
            else if (this.Valid)
            {
                this.BackColor = this.BackColorNotSelected;
                this.ForeColor = this.ForeColorNotSelected;
            }
            else
            {
                this.BackColor = this.BackColorNotSelectedInvalid;
                this.ForeColor = this.ForeColorNotSelectedInvalid;
            }
        }
        #endregion Methods
    }
}
