/*
 * Holds the video mute and deaf flags for a video panel and mirrors them onto the panel manager:
 * muting disables the local stream, and deafening disables the remote stream. Each setter raises
 * change notification and touches the manager only when the value actually changes.
 */
namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    #region Using Directives

    using VALMEBEX.IceLink.Wpf;
    using Extensions;

    #endregion

    public sealed class VideoPanelViewModel : ViewModel
    {
        #region Fields

        private LayoutManager m_layoutManager;

        private bool m_videoMute;
        private bool m_videoDeaf;

        #endregion

        /******** Construction ********/

        #region VideoPanelViewModel()

        public VideoPanelViewModel()
        {
            Logger.TRACE("VideoPanelViewModel constructed");
        }

        #endregion

        /******** Properties ********/

        #region LayoutManager

        public LayoutManager LayoutManager
        {
            get { return m_layoutManager; }

            set { m_layoutManager = value; }
        }

        #endregion


        #region Manager

        /// <summary>
        /// May be null. While it is, flag changes are stored and announced but reach no stream, and
        /// assigning a manager later does not replay them.
        /// </summary>
        internal Classes.VideoPanelManager Manager { get; set; }

        #endregion

        #region VideoMute

        /// <summary>
        /// Setting true switches the manager's IsLocalStreamEnabled off, and setting false switches
        /// it back on.
        /// </summary>
        public bool VideoMute
        {
            get { return m_videoMute; }
            set
            {
                if (value != m_videoMute)
                {
                    m_videoMute = value;

                    RaisePropertyChanged(() => this.VideoMute);

                    if (this.Manager != null)
                    {
                        Manager.IsLocalStreamEnabled = !value;
                    }
                }
            }
        }

        #endregion

        #region VideoDeaf

        /// <summary>
        /// Setting true switches the manager's IsRemoteStreamEnabled off; setting the current value
        /// again does nothing.
        /// </summary>
        public bool VideoDeaf
        {
            get { return m_videoDeaf; }
            set
            {
                if (value != m_videoDeaf)
                {
                    m_videoDeaf = value;

                    RaisePropertyChanged(() => this.VideoDeaf);

                    if (this.Manager != null)
                    {
                        Manager.IsRemoteStreamEnabled = !value;
                    }
                }
            }
        }

        #endregion
    }
}
