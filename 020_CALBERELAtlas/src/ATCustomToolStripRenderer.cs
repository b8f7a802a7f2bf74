#pragma warning disable CS1591, CA1304, CA1305, CA1307, CA1309, CA1310, CA1312, CA1705, CA5394

using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Context menu renderer for the dark style, drawing white arrows and check marks as lines over
    /// the dark colour table. The constructor is private, so only GetRenderer creates it.
    /// </summary>
    public class ATCustomToolStripRenderer : ToolStripProfessionalRenderer
    {
        private readonly Color m_foreColor = Color.FromArgb(255, 255, 255);
        private readonly Pen m_foreColorPen;


        /// <summary>
        /// Windows below major version 10 gets the stock renderer, and the menu's ForeColor stays
        /// unchanged. On .NET Framework, Environment.OSVersion reports Windows 10 as major 6 unless
        /// the application manifest declares Windows 10 support.
        /// </summary>
        public static ToolStripProfessionalRenderer GetRenderer(ContextMenuStrip a_contextMenu)
        {
            // Offenbar gibt es Probleme mit COndig.net auf Windows 7 und 10
            // Der Aufruf von OnRenderItemCheck ist auf Windows 10 sauber, auf Windows 7 werden die Menüeinträge
            // einfach unterdrückt
            if (Environment.OSVersion.Version.Major < 10)
            {
                return new ToolStripProfessionalRenderer();
            }

            return new ATCustomToolStripRenderer(a_contextMenu);
        }


        private ATCustomToolStripRenderer(ContextMenuStrip a_contextMenu)
            : base (new CustomToolStripRendererColorTable())
        {
            // This changes the passed menu: its text turns white so it contrasts with the dark
            // background.
            a_contextMenu.ForeColor = m_foreColor;

            m_foreColorPen = new Pen(m_foreColor);
        }


        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs a_e)
        {
            if (Environment.OSVersion.Version.Major < 10)
            {
                // Offenbar gibt es Probleme mit COndig.net auf Windows 7 und 10
                // Der Aufruf von base ist auf Windows 10 sauber, auf Windows 7 werden die Menüeinträge
                // einfach unterdrückt
                base.OnRenderArrow(a_e);
                return;
            }

            a_e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            Rectangle rect = new Rectangle(a_e.ArrowRectangle.Location, a_e.ArrowRectangle.Size);

            // Shrinks the arrow box by 2 pixels on each side and by 6 at top and bottom, so a 16 x
            // 20 box becomes 12 x 8.
            rect.Inflate(-2, -6);

            // Draws an open chevron pointing right, from top left to middle right to bottom left.
            a_e.Graphics.DrawLines(m_foreColorPen, new Point[] {new Point(rect.Left, rect.Top), 
            new Point(rect.Right, rect.Top + rect.Height / 2), 
            new Point(rect.Left, rect.Top + rect.Height) });
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs a_e)
        {
            if (Environment.OSVersion.Version.Major < 10)
            {
                base.OnRenderItemCheck(a_e);
                return;
            }

            a_e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            Rectangle rect = new Rectangle(a_e.ImageRectangle.Location, a_e.ImageRectangle.Size);

            // A 16 x 16 image box becomes 8 x 4 for the tick.
            rect.Inflate(-4, -6);

            // Draws the tick from the left middle down to one third across the bottom, then up to
            // the top right.
            a_e.Graphics.DrawLines(m_foreColorPen, new Point[] { 
            new Point(rect.Left, rect.Bottom - rect.Height / 2), 
            new Point(rect.Left + rect.Width / 3, rect.Bottom), 
            new Point(rect.Right,rect.Top) });
        }
    }


    /// <remarks> This class is very much like a tables schema (the ColorScheme for a ProfessionalColorTable).
    /// It offers different colors for each UI element within the ProfessionalRenderer. </remarks>
    /// <seealso cref="ToolStripProfessionalRenderer"></seealso>
    /// <seealso cref="ProfessionalColorTable"></seealso>
    public class CustomToolStripRendererColorTable : ProfessionalColorTable
    {
        /// <summary>
        /// Greys for the dark menu. Colours not overridden here come from ProfessionalColorTable.
        /// </summary>
        private readonly Color m_backGroundColor = Color.FromArgb(43, 43, 43);
        private readonly Color m_selectedColor = Color.FromArgb(65, 65, 65);

        // Die Menüränder sollen andere sein, wenn man direkt auf den MenüItem zugreifüt
        public override Color MenuItemBorder
        {
            // The border equals the background, so a selected item shows only the lighter fill.
            get { return m_backGroundColor; }
        }

        public override Color MenuItemSelected
        { 
            get { return m_selectedColor; }
        }


        public override Color ToolStripDropDownBackground
        { 
            get { return m_backGroundColor; }
        }
        /// <summary>
        /// All three gradient stops use the background, so the check margin blends into the menu.
        /// </summary>
        public override Color ImageMarginGradientBegin
        { 
            get { return m_backGroundColor; }
        }
        public override Color ImageMarginGradientMiddle
        {
            get { return m_backGroundColor; }
        }
        public override Color ImageMarginGradientEnd
        {
            get { return m_backGroundColor; }
        }
    }
}
