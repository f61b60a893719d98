using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Interop.HDX4MediaPlayer2;
using WindowMonitor;

namespace MobileVideo4
{
    /// <summary>
    /// The preview of the selected input item: the player renders into the video panel's window,
    /// the cover is shown below it, and a double-click on the video pauses or resumes it.
    /// </summary>
    public partial class ucMediaPlayer : UserControl
    {
        private HDX4MediaPlayer2Class player = null;
        private DeviceVolumeMonitor videoMonitor = null;

        public ucMediaPlayer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the player and gives it the video panel's window.
        /// </summary>
        public void Init()
        {
            player = new HDX4MediaPlayer2Class();
            player.SetVideoWindow(panelVideo.Handle);

            videoMonitor = new DeviceVolumeMonitor(panelVideo.Handle);
            videoMonitor.OnVolumeEvent += new DeviceVolumeAction(videoMonitor_OnVolumeEvent);

            RefreshPlayerWindow();
        }

        /// <summary>
        /// A file item plays its FileLink; a DVD title or chapter plays its DVD from lStartTime for
        /// lDuration.
        /// </summary>
        public void Open(object item)
        {
            ClosePlayer();

            string coverLink = null;
            try
            {
                if (item.GetType() == typeof(ucInputItem))
                {
                    coverLink = ((ucInputItem)item).CoverLink;
                    if (player != null)
                        player.Open(((ucInputItem)item).FileLink);
                }
                if (item.GetType() == typeof(ucInputDVDTitle))
                {
                    ucInputDVDTitle title = (ucInputDVDTitle)item;
                    coverLink = title.CoverLink;
                    if (player != null)
                        player.OpenDVD(title.FileLink, title.iTitle, title.lStartTime, title.lDuration);
                }
                if (item.GetType() == typeof(ucInputDVDChapter))
                {
                    ucInputDVDChapter chapter = (ucInputDVDChapter)item;
                    coverLink = chapter.CoverLink;
                    if (player != null)
                        player.OpenDVD(chapter.FileLink, chapter.iTitle, chapter.lStartTime, chapter.lDuration);
                }
                if (player != null && player.State == PlayerState.Stopped)
                    player.Play();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ucMediaPlayer");
            }

            if (coverLink != null)
                imgCover.Source = new BitmapImage(new Uri(coverLink));
        }

        public void ClosePlayer()
        {
            if (player != null)
            {
                player.Stop();
                player.Close();
            }
            imgCover.Source = null;
        }

        /// <summary>
        /// Fits the video to the panel after a resize.
        /// </summary>
        public void RefreshPlayerWindow()
        {
            if (player == null)
                return;
            player.SetVideoPosition(0, 0, panelVideo.ClientSize.Width, panelVideo.ClientSize.Height);
        }

        private void videoMonitor_OnVolumeEvent(bool aEvent, int aMask)
        {
            // A double-click comes with an empty drive mask, a volume's arrival or removal with its own.
            if (player == null || aMask != 0)
                return;
            if (player.State == PlayerState.Playing)
                player.Pause();
            else if (player.State == PlayerState.Paused)
                player.Play();
        }
    }
}
