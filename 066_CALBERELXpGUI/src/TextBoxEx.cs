using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.XpGUI
{
    /// <summary>
    /// Specifies a text box that supports displaying a hint text.
    /// </summary>
    public class TextBoxEx : TextBox
    {
        #region object members

        /// <summary>
        /// Stores the original font of the text box.
        /// </summary>
        private Font font;

        /// <summary>
        /// Stores the original fore color of the text box.
        /// </summary>
        private Color foreColor;

        /// <summary>
        /// Specifies whether the text box should handle events regarding setting a new font and setting a new fore color.
        /// </summary>
        private bool handleEvents;

        /// <summary>
        /// Stores the hint to display as long as no text is entered.
        /// </summary>
        private string hint;

        /// <summary>
        /// Stores the font used to display the hint to display as long as no text is entered.
        /// </summary>
        private Font hintFont;

        /// <summary>
        /// Stores the fore color used to display the hint to display as long as no text is entered.
        /// </summary>
        private Color hintForeColor;

        #endregion

        #region object initialization

        /// <summary>
        /// Initializes a new instance of the TextBoxEx class.
        /// </summary>
        public TextBoxEx()
        {
            // This is set before the properties below so that later font and colour changes update
            // the stored values. Hint is assigned before the handle exists, so HideHint and
            // ShowHint skip their work on the IsHandleCreated check before they ever read Hint.
            this.handleEvents = true;
            this.Hint = null;
            this.HintFont = base.Font;
            this.HintForeColor = base.ForeColor;

            // The handlers are attached only if DesignMode is false at construction time. Dispose
            // removes the same four handlers.
            if (!this.DesignMode)
            {
                this.FontChanged += new EventHandler(this.TextBoxEx_FontChanged);
                this.ForeColorChanged += new EventHandler(this.TextBoxEx_ForeColorChanged);
                this.GotFocus += new EventHandler(this.TextBoxEx_GotFocus);
                this.LostFocus += new EventHandler(this.TextBoxEx_LostFocus);
            }
        }

        #endregion

        #region object properties

        /// <summary>
        /// Gets or sets the hint to display as long as no text is entered.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Description("Specifies a hint text that is displayed as long as no text is entered.")]
        [DesignOnly(false)]
        public string Hint
        {
            get
            {
                return this.hint;
            }
            set
            {
                // The old hint is removed first, because HideHint only clears text that equals the
                // current hint. If Hint were changed before this call, the old hint text would
                // stay behind as real content.
                this.HideHint();

                // Hint is never null, so the Equals calls elsewhere are safe. An empty string
                // turns the hint off, and other values are trimmed, so " Search " becomes
                // "Search".
                if (value == null)
                    this.hint = string.Empty;
                else
                    this.hint = value.Trim();

                this.ShowHint();
            }
        }

        /// <summary>
        /// Gets or sets the font used to display the hint to display as long as no text is entered.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Specifies a font that is used to display the hint text.")]
        [DesignOnly(false)]
        public Font HintFont
        {
            get
            {
                return this.hintFont;
            }
            set
            {
                // A null value falls back to the control's current font rather than being stored.
                if (value == null)
                    this.hintFont = base.Font;
                else
                    this.hintFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the fore color used to display the hint to display as long as no text is entered.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Specifies a foreground color that is used to display the hint text.")]
        [DesignOnly(false)]
        public Color HintForeColor
        {
            get
            {
                return this.hintForeColor;
            }
            set
            {
                this.hintForeColor = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the textual content of the control. Returns string.Empty if a hint text is entered but 
        /// the control's Text property is not changed.
        /// </summary>
        [Browsable(false)]
        public string TextFormatted
        {
            get
            {
                // This returns an empty string only when a non-empty hint is shown. Otherwise the
                // raw base text is returned unchanged.
                if (!this.Hint.Equals(string.Empty) && this.Hint.Equals(base.Text))
                    return string.Empty;
                else
                    return base.Text;
            }
            set
            {
                // CheckHint runs after assignment so that an empty or hint-equal value is shown as
                // the hint again.
                base.Text = value;
                this.CheckHint();
            }
        }

        #endregion

        #region event handler

        /// <summary>
        /// Releases the unmanaged resources used by the TextBoxEx and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to 
        /// releases only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Any exception while detaching handlers is ignored, so base.Dispose always runs.
            try
            {
                if (disposing)
                {
                    //  deinitialize this object
                    this.FontChanged -= new EventHandler(this.TextBoxEx_FontChanged);
                    this.ForeColorChanged -= new EventHandler(this.TextBoxEx_ForeColorChanged);
                    this.GotFocus -= new EventHandler(this.TextBoxEx_GotFocus);
                    this.LostFocus -= new EventHandler(this.TextBoxEx_LostFocus);
                }
            }
            catch
            {
            }

            // perform a callback to release the unmanaged resources
            base.Dispose(disposing);
        }

        /// <summary>
        /// Checks whether hide or show the hint text if this control is recreated.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // These copies are taken after base.OnCreateControl and are the font and colour
            // restored whenever the hint is hidden. Cloning keeps the stored font a separate
            // object from the one later replaced by HintFont.
            this.font = this.CopyFont(base.Font); // the base.Font does not work because of manipulating object references
            this.foreColor = this.CopyColor(base.ForeColor);
            this.CheckHint();
        }

        /// <summary>
        /// Handles the case that the font property of this control was changed.
        /// </summary>
        private void TextBoxEx_FontChanged(object sender, EventArgs e)
        {
            // While handleEvents is false, hint styling is being applied and must not replace the
            // stored normal font.
            if (this.handleEvents)
                this.font = this.CopyFont(base.Font);
        }

        /// <summary>
        /// Handles the case that the fore color property of this control was changed.
        /// </summary>
        private void TextBoxEx_ForeColorChanged(object sender, EventArgs e)
        {
            if (this.handleEvents)
                this.foreColor = this.CopyColor(base.ForeColor);
        }

        /// <summary>
        /// Handles the event that this control receives the input focus.
        /// </summary>
        private void TextBoxEx_GotFocus(object sender, EventArgs e)
        {
            this.HideHint();
        }

        /// <summary>
        /// Handles the event that this control loses the input focus.
        /// </summary>
        private void TextBoxEx_LostFocus(object sender, EventArgs e)
        {
            this.ShowHint();
        }

        #endregion

        #region object methods

        /// <summary>
        /// Checks whether show or hide the hint text.
        /// </summary>
        private void CheckHint()
        {
            if (!this.DesignMode && this.IsHandleCreated && !this.Hint.Equals(string.Empty))
            {
                // Events are suppressed so that putting HintFont and HintForeColor on the base
                // does not overwrite the stored normal font and colour through the change
                // handlers.
                this.handleEvents = false;
                // Leading and trailing whitespace in the real text is always dropped here.
                base.Text = base.Text.Trim();

                // Text equal to the hint is treated like empty text. If the user types "Name"
                // while Hint is "Name", it is shown in hint style and TextFormatted returns an
                // empty string.
                if (base.Text.Equals(string.Empty) || base.Text.Equals(this.Hint))
                {
                    base.Font = this.HintFont;
                    base.ForeColor = this.HintForeColor;
                    base.Text = this.Hint;
                }
                else
                {
                    base.Font = this.font;
                    base.ForeColor = this.foreColor;
                }
                this.handleEvents = true;
            }
        }

        /// <summary>
        /// Creates a hard copy of the specified color to prevent memory leaks in the future.
        /// </summary>
        /// <param name="color">The source color that should be copied.</param>
        /// <returns>The hardly copied color.</returns>
        private Color CopyColor(Color color)
        {
            // The colour is rebuilt from its ARGB components, so the stored value carries no name
            // and compares only by component values.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Creates a hard copy of the specified font to prevent memory leaks in the future.
        /// </summary>
        /// <param name="font">The source font that should be copied.</param>
        /// <returns>The hardly copied font.</returns>
        private Font CopyFont(Font font)
        {
            return font.Clone() as Font;
        }

        /// <summary>
        /// Hides the hint text.
        /// </summary>
        private void HideHint()
        {
            // The text is cleared only while the displayed text equals a non-empty hint, so real
            // user input is never erased on focus.
            if (!this.DesignMode && this.IsHandleCreated && !this.Hint.Equals(string.Empty) && this.Hint.Equals(base.Text))
            {
                this.handleEvents = false;
                base.Font = this.font;
                base.ForeColor = this.foreColor;
                base.Text = string.Empty;
                this.handleEvents = true;
            }
        }

        /// <summary>
        /// Shows the hint text if this control does not contain any displayed text.
        /// </summary>
        private void ShowHint()
        {
            // The text is trimmed here even when no hint is set.
            if (!this.DesignMode && this.IsHandleCreated)
            {
                base.Text = base.Text.Trim();

                // show the hint text if specified and this control does not contain any displayed text
                if (!this.Hint.Equals(string.Empty))
                {
                    // Hint styling is applied only when the field is empty or already shows the
                    // hint. Otherwise the current font and colour are left as they are.
                    if (base.Text.Equals(string.Empty) || base.Text.Equals(this.Hint))
                    {
                        this.handleEvents = false;
                        base.Font = this.HintFont;
                        base.ForeColor = this.HintForeColor;
                        base.Text = this.Hint;
                        this.handleEvents = true;
                    }
                }
            }
        }

        #endregion
    }
}
