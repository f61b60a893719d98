// STAND-IN for the HDX4 video player COM component (a renderer), which can't be had here. It keeps
// the open file or DVD, the video window and its size, and the play state; it draws nothing. On
// Windows, the component's interop assembly takes its place.
using System;
using System.IO;

namespace Interop.HDX4MediaPlayer2
{
    public enum PlayerState
    {
        Closed,
        Stopped,
        Playing,
        Paused
    }

    public class HDX4MediaPlayer2Class
    {
        private IntPtr videoWindow = IntPtr.Zero;
        private int videoWidth;
        private int videoHeight;
        private string source = null;
        private int title = -1;
        private long startTime;
        private long duration;
        private PlayerState state = PlayerState.Closed;

        public PlayerState State
        {
            get { return state; }
        }

        public void SetVideoWindow(IntPtr hwnd)
        {
            videoWindow = hwnd;
        }

        public void SetVideoPosition(int left, int top, int width, int height)
        {
            videoWidth = width;
            videoHeight = height;
        }

        public void Open(string file)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("The media file was not found.", file);
            source = file;
            title = -1;
            startTime = 0;
            duration = 0;
            state = PlayerState.Stopped;
        }

        /// <summary>
        /// Opens a DVD (its VIDEO_TS.IFO or folder) at a title, from startTime for duration (100-ns ticks).
        /// </summary>
        public void OpenDVD(string dvd, int title, long startTime, long duration)
        {
            if (!File.Exists(dvd) && !Directory.Exists(dvd))
                throw new FileNotFoundException("The DVD was not found.", dvd);
            source = dvd;
            this.title = title;
            this.startTime = startTime;
            this.duration = duration;
            state = PlayerState.Stopped;
        }

        public void Play()
        {
            if (state != PlayerState.Closed)
                state = PlayerState.Playing;
        }

        public void Pause()
        {
            if (state == PlayerState.Playing)
                state = PlayerState.Paused;
        }

        public void Stop()
        {
            if (state != PlayerState.Closed)
                state = PlayerState.Stopped;
        }

        public void Close()
        {
            source = null;
            state = PlayerState.Closed;
        }
    }
}
