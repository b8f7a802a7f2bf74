using System;
using System.Media;
using System.Windows.Forms;

namespace AddInOutlookApp.UM.MailItems.Voice
{
    /// <summary>
    /// Player of the voice form: plays the saved wave file of a voicemail. OcxState carries the property bag
    /// that the form hands to the player control.
    /// </summary>
    internal class VoiceMailPlayer : UserControl
    {
        private readonly Button m_btnPlay;
        private SoundPlayer m_soundPlayer;

        public event Action Out_Ocx_Interface_Attached;

        public VoiceMailPlayer()
        {
            Size = new System.Drawing.Size(300, 40);
            m_btnPlay = new Button { Text = "\u25B6", Width = 40, Dock = DockStyle.Left, Enabled = false };
            m_btnPlay.Click += (s, e) => m_soundPlayer?.Play();
            Controls.Add(m_btnPlay);
        }

        public AxHost.State OcxState { get; set; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Out_Ocx_Interface_Attached?.Invoke();
        }

        public void Init(string a_fileName, string a_options)
        {
            m_soundPlayer?.Dispose();
            m_soundPlayer = new SoundPlayer(a_fileName);
            m_btnPlay.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_soundPlayer?.Dispose();
            base.Dispose(disposing);
        }
    }
}
