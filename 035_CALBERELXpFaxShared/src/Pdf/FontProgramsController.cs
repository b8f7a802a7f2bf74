/*
 * Supplies TrueType font programs for PDF rendering, and substitutes a generic system family when
 * the requested font is not available. The constructor fills two lowercase name lists.
 * GetTrueTypeFontProgram first asks the base controller for the exact name. Only when that returns
 * null does it classify the name as monospace, sans-serif or serif, carry over bold and italic
 * markers, and ask the base controller again for the substitute. Every substitution attempt, found
 * or not, is reported through LogDebug when a handler is attached.
 */
using System;
using Vintasoft.Imaging.Pdf;
using System.Windows.Forms;

using System.Linq;

using System.Drawing;


namespace CALBEREL.XpFaxShared.Pdf
{
    public class FontProgramsController : SystemFontProgramsController
    {
        //
        // https://www.w3schools.com/cssref/css_websafe_fonts.asp
        //

        string[ ] fontNames_Monospace;
        /// <summary>
        /// Lowercase names matched against the lowercased requested font name. An entry written
        /// with capitals would never match. This list is checked only after the monospace list, so
        /// a name present in both is treated as monospace.
        /// </summary>
        string[ ] fontNames_SansSerif;


        /// <summary>
        /// Receives the readable substitution message that GetTrueTypeFontProgram builds.
        /// </summary>
        public delegate void LogDebugHandler(string message);

        /// <summary>
        /// Optional; with no handler attached, substitutions happen without any report.
        /// </summary>
        public event LogDebugHandler LogDebug;



        public FontProgramsController()
        {
            // Contains uses exact equality against fontName.ToLower(), so an entry matches only a
            // whole name such as "courier new". A styled name like "Courier New Bold" lowercases
            // to "courier new bold", is in neither list, and falls through to the serif family.
            this.fontNames_Monospace = new string[] { "andale mono", "anonymous", "anonymous pro", "arial monospaced", "bitstream vera", "consolas", "courier", "courierhp",
                    "courier new", "courierps", "fontcraft courier", "dejavu sans mono", "droid sans mono", "everson mono", "everson mono unicode", "fedra mono", "fixed",
                    "fixedsys", "fixedsys excelsior", "inconsolata", "hyperfont", "letter gothic", "liberation mono", "lucida console", "lucida sans typewriter",
                    "lucida typewriter", "micr", "menlo", "miriam fixed", "monaco", "monofur", "monospace", "ms gothic", "ms mincho", "nimbus mono l", "ocr-a", "ocr-b",
                    "orator", "ormaxx", "pragmatapro", "prestige elite", "prestige", "profont", "proggy programming fonts", "small fonts", "sydnie", "terminal", "terminus",
                    "tex gyre cursor", "um typewriter", "ubuntu mono", "vera sans mono", "william monospace"
                };

            this.fontNames_SansSerif = new string[] { "abadi", "agency fb", "akzidenz grotesk", "aptifer", "arial", "arial unicode ms", "avant garde gothic", "avenir",
                    "bank gothic", "barmeno", "bauhaus", "bell centennial", "bell gothic", "benguiat gothic", "berlin sans", "beteckna", "blue highway", "brandon grotesque",
                    "cabin", "cafeteria", "calibri", "century gothic", "charcoal", "chicago", "clearface gothic", "clearview", "co headline", "co text", "compacta",
                    "corbel", "dax", "dejavu sans", "dotum", "droid", "dyslexie", "ecofont", "eras", "espy sans", "nu sans", "eurocrat", "eurostile", "square 721",
                    "ff meta", "ff scala sans", "flama", "formata", "freesans", "franklin gothic", "frutiger", "frutiger next",
                    "futura", "geneva", "gill sans", "gill sans schoolbook", "gotham", "handel gothic", "denmark", "haettenschweiler", "hei", "helvetica", "helvetica neue", 
                    "swiss 721", "highway gothic", "hiroshige sans",
                    "hobo", "impact", "industria", "interstate", "johnston", "new johnston", "kabel", "lato", "legacy sans", "lexia readable", "liberation sans", "lucida sans",
                    "lucida grande", "meiryo", "microgramma", "modern", "motorway", "ms sans serif", "museo sans", "myriad", "neutraface", "neuzeit s", "news gothic", "nimbus sans l",
                    "nina", "optima", "parisine", "pricedown", "prima sans", "pt sans", "rail alphabet",
                    "revue", "rotis sans", "scala sans", "segoe ui", "skia", "souvenir gothic", "stone sans", "syntax", "tahoma", "tiresias", "trade gothic", "transport", "trebuchet",
                    "trump gothic", "tw cen", "twentieth century", "ubuntu", "univers", "zurich", "vera sans", "verdana", "virtue"
                };
        }


        /// <summary> 
        ///   Gets the font program stream of the specified TrueType font. 
        /// </summary> 
        public override System.IO.Stream GetTrueTypeFontProgram(string fontName)
        {
            // Null until a lookup succeeds, and returned as null when neither the exact font nor
            // its substitute is found.
            System.IO.Stream stream = null;
            
            // The exact name is tried first; when the base controller finds it, the method returns
            // it unchanged and no substitution or logging happens.
            if ((stream = base.GetTrueTypeFontProgram(fontName)) == null)
            {
                string font = null;
                
                // Example: "Consolas" lowercases to "consolas", which is in the monospace list, so
                // the substitute is the generic monospace family name. "Garamond" is in neither
                // list and gets the generic serif family.
                if (fontNames_Monospace.Contains(fontName.ToLower()))
                    font = FontFamily.GenericMonospace.Name; // "monospace";
                else if (fontNames_SansSerif.Contains(fontName.ToLower()))
                    font = FontFamily.GenericSansSerif.Name; // sans-serif
                else
                    font = FontFamily.GenericSerif.Name; // serif

                // The style markers need a leading space, so "Arial Bold" carries " bold" over
                // while "Arial-Bold" does not. Bold is appended before italic, so both give the
                // family name followed by " bold italic".
                if (fontName.IndexOf(" bold", StringComparison.CurrentCultureIgnoreCase) != -1)
                    font += " bold";
                if (fontName.IndexOf(" italic",  StringComparison.CurrentCultureIgnoreCase) != -1)
                    font += " italic";

                // The composed name goes through the same base lookup; if the base controller does
                // not know that styled name, the result stays null.
                stream = base.GetTrueTypeFontProgram(font);

                // Only the fallback path logs, and the message chosen depends on whether the
                // substitute was found.
                if (LogDebug != null)
                {
                    if (stream == null)
                        LogDebug(string.Format("Font name \"{0}\" is unknown and could not be replaced automatically. Affected text in PDF document will be missing. Please install the unknown font in order to get your PDF document rendered correctly."
                        , fontName));
                    else
                        LogDebug(string.Format("Font name \"{0}\" is unknown and has automatically been replaced with \"{1}\". Affected text in PDF document may appear altered. Please install the unknown font in order to get your PDF document rendered correctly."
                        , fontName, font));
                }
            }

            return stream;
        }
    }
}
