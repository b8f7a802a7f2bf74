using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace CALBEREL.XpFaxShared.CoverPage
{
    /// <summary>
    /// Edits a cover page template of FilePath (a new one when FileName is null): its name and its text with the
    /// placeholders. Closing the form saves a changed cover page that has a name.
    /// </summary>
    public class FormCoverPage : Form
    {
        private readonly TextBox textBoxName = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox textBoxTemplate = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, AcceptsTab = true, ScrollBars = ScrollBars.Both };
        private CoverPageInfo coverPageInfo;
        private bool changed;

        public FormCoverPage()
        {
            FilePath = Util.CoverPagesPath;
            Width = 600;
            Height = 700;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(textBoxTemplate);
            Controls.Add(textBoxName);
        }

        /// <summary>
        /// The template file of the cover page; null for a new one.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The folder of the cover pages.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// true when the cover page has been saved.
        /// </summary>
        public bool Saved { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (FileName != null)
            {
                coverPageInfo = CoverPageInfo.ReadFromXmlFile(Path.Combine(FilePath, Path.ChangeExtension(FileName, ".xml")));
                textBoxTemplate.Text = File.ReadAllText(Path.Combine(FilePath, FileName), Encoding.Default);
                textBoxName.Text = coverPageInfo == null ? Path.GetFileNameWithoutExtension(FileName) : coverPageInfo.Name;
            }
            Text = textBoxName.Text;
            textBoxName.TextChanged += (s, a) => { changed = true; Text = textBoxName.Text; };
            textBoxTemplate.TextChanged += (s, a) => changed = true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (changed && textBoxName.Text.Trim().Length > 0)
            {
                string guid = Guid.NewGuid().ToString();
                coverPageInfo = coverPageInfo ?? new CoverPageInfo(guid, null, null, FileName ?? guid + ".cvr");
                coverPageInfo.Name = textBoxName.Text;
                Directory.CreateDirectory(FilePath);
                File.WriteAllText(Path.Combine(FilePath, coverPageInfo.FileName), textBoxTemplate.Text, Encoding.Default);
                CoverPageInfo.WriteToXmlFile(coverPageInfo, Path.Combine(FilePath, Path.ChangeExtension(coverPageInfo.FileName, ".xml")));
                Saved = true;
            }
        }
    }
}
