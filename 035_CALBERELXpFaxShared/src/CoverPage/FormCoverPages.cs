/*
 * Shows the cover pages as a borderless popup list under a clicked tool strip item. Before showing
 * it, the caller sets the clicked item's point, size and image size and the CoverPageInfos. OnLoad
 * places the form and fills the list. Activating an entry raises CoverPageSelected and closes the
 * form, and losing activation closes it without a selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.XpFaxShared.CoverPage
{
    /// <summary>
    /// Drops down below a clicked tool strip item and lists the cover pages with their pictures; a click selects
    /// one and closes the list, as does leaving it.
    /// </summary>
    public class FormCoverPages : Form
    {
        public delegate void CoverPageSelectedHandler(CoverPageInfo coverPageInfo);

        public event CoverPageSelectedHandler CoverPageSelected;

        private readonly ListView listView = new ListView { Dock = DockStyle.Fill, MultiSelect = false, View = View.LargeIcon };

        public FormCoverPages()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            // Manual placement lets the Location set in OnLoad take effect.
            StartPosition = FormStartPosition.Manual;
            Size = new Size(400, 300);
            Controls.Add(listView);
            listView.ItemActivate += (s, e) =>
            {
                // MultiSelect is off, so index 0 is the only selected item. Its Tag is the
                // CoverPageInfo set in OnLoad.
                CoverPageSelected?.Invoke((CoverPageInfo)listView.SelectedItems[0].Tag);
                Close();
            };
            Deactivate += (s, e) => Close();
        }

        public Size ClickedItemImageSize { get; set; }

        public Point ClickedItemPoint { get; set; }

        public Size ClickedItemSize { get; set; }

        public List<CoverPageInfo> CoverPageInfos { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Example: a clicked item at (100, 50) with height 25 puts the form at (100, 75), just
            // below the item.
            Location = new Point(ClickedItemPoint.X, ClickedItemPoint.Y + ClickedItemSize.Height);
            // Example: a 16×16 item image gives 64×64 list icons.
            listView.LargeImageList = new ImageList { ImageSize = new Size(ClickedItemImageSize.Width * 4, ClickedItemImageSize.Height * 4), ColorDepth = ColorDepth.Depth24Bit };
            foreach (CoverPageInfo coverPageInfo in CoverPageInfos ?? new List<CoverPageInfo>())
            {
                // Items find their picture by the Guid key, so an info without a Bitmap shows no
                // picture.
                if (coverPageInfo.Bitmap != null)
                    listView.LargeImageList.Images.Add(coverPageInfo.Guid, coverPageInfo.Bitmap);
                listView.Items.Add(new ListViewItem(coverPageInfo.Name, coverPageInfo.Guid) { Tag = coverPageInfo, ToolTipText = coverPageInfo.Description });
            }
        }
    }
}
