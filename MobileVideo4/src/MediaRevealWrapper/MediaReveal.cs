/*
 * Wraps a licensed in-process COM media-analysis component and turns what it reports about media
 * files, audio CDs and video DVD folders into display strings, numbers and list items. The
 * constructor gets the component's class factory through CoGetClassObject, builds a runtime
 * license string from the factory's license key and creates one analyzer instance, which all later
 * calls share. Each public method first calls Open on that instance, so every call replaces the
 * source the previous call opened. AnalyzeFile and AnalyzeCD write their results into the public
 * fields. AnalyzeVideoDVD adds one item per title, followed by that title's chapter items, to a
 * WPF ListBox.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;



namespace MediaRevealWrapper
{
    /// <summary>
    /// Holds one analyzer instance and the results of the latest AnalyzeFile or AnalyzeCD call in
    /// public fields, which callers read after the call returns.
    /// </summary>
    public class MediaReveal 
    {
        /// <summary>
        /// Created once in the constructor and reused by every method; each method reopens it on
        /// its own input, so it never holds two sources at once.
        /// </summary>
        private HDX4MediaRevealLib.IMediaReveal oMediaReveal = null;

        /// <summary>
        /// Results come in pairs of display text and numeric value, e.g. sFileDuration "01:00:12"
        /// with lFileDuration 3612 (seconds) or sFileBitrate "1411 kbit/s" with iFileBitrate 1411.
        /// After AnalyzeFile, a null text means Open failed; an empty text means the file opened
        /// but reported no usable value. Framerate is the exception: sFramerate stays null whenever
        /// no positive rate is found.
        /// </summary>
        public string sFileDuration;
        public long lFileDuration;
        public string sFileBitrate;
        public int iFileBitrate;
        public string sChannels;
        public int iChannels;
        public string sSampleRate;
        public int iSampleRate;
        public string sBitsPerSample;
        public int iBitsPerSample;
        public string sScreenSize;
        public int iWidth;
        public int iHeight;
        public string sFramerate;
        public double dFramerate;
        public string sMetaArtist;
        public string sMetaTitle;
        public string sMetaAlbum;
        public string sMetaComment;
        public string sMetaTrackNo;
        public string sMetaYear;
        public string sDRM;

        /// <summary>
        /// COM activation-context bit flags, combinable with '|'; only CLSCTX_INPROC_SERVER is
        /// passed below, so the component must load as a DLL in this process.
        /// </summary>
        [Flags]
        private enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL =  CLSCTX_SERVER | CLSCTX_INPROC_HANDLER,
        }


        /// <summary>
        /// With PreserveSig=false, a failing HRESULT comes back as a .NET exception, and the out
        /// interface becomes the return value. The LPStruct Guids are passed to COM as pointers to
        /// GUIDs.
        /// </summary>
        [DllImport("ole32.dll", CharSet = CharSet.Unicode, PreserveSig=false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetClassObject(
            [In, MarshalAs(UnmanagedType.LPStruct)]Guid rclsid,
            CLSCTX dwClsContext,
            IntPtr pServerInfo,
            [In, MarshalAs(UnmanagedType.LPStruct)]Guid riid);

        /// <summary>
        /// Managed view of the COM licensing class factory. Because it is IUnknown-based, the
        /// methods are bound by position, so they must stay in this order and none may be added or
        /// removed in between.
        /// </summary>
        [ComImport]
        [Guid("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IClassFactory2
        {
            [return : MarshalAs(UnmanagedType.Interface)]
            object CreateInstance(
                    [In, MarshalAs(UnmanagedType.Interface)]object unused,
                    [In, MarshalAs(UnmanagedType.LPStruct)]Guid iid);
                  
            void LockServer(
                    int fLock);
                  
            IntPtr GetLicInfo();
                    
            /// <summary>
            /// Returns the factory's license key as a BSTR; the constructor mixes it into the
            /// string passed to CreateInstanceLic.
            /// </summary>
            [return : MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey(
                        [In, MarshalAs(UnmanagedType.U4)]int reserved);
                  
            /// <summary>
            /// Creates an instance only when bstrKey is accepted; the constructor passes null for
            /// both outer and reserved objects, so the instance is not aggregated.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic(
                    [In, MarshalAs(UnmanagedType.Interface)]object pUnkOuter,
                    [In, MarshalAs(UnmanagedType.Interface)]object pUnkReserved,
                    [In, MarshalAs(UnmanagedType.LPStruct)]Guid iid,
                    [In, MarshalAs(UnmanagedType.BStr)]string bstrKey);
        }


        /// <summary>
        /// All COM setup happens here and nothing is caught, so a missing component or a rejected
        /// license makes construction throw.
        /// </summary>
        public MediaReveal()
        {
            InitializeMediaReveal();
        }

        /// <summary>
        /// Runs in three steps: get the class factory, ask it for its license key, then create the
        /// analyzer with a key string that interleaves a fixed ID string with that license key.
        /// </summary>
        private void InitializeMediaReveal()
        {
            string str1 = null;
            string str2 = null;
            string str3 = null;

            int ID_len = 0;
            int license_len = 0;

            MediaReveal.IClassFactory2 ccf1 = null;

            int license_index = 0;


            // Asks for the factory by the CLSID and IID Guids taken from the interop and local
            // interface types; the cast succeeds because the requested riid is IClassFactory2.
            ccf1 = (MediaReveal.IClassFactory2)MediaReveal.CoGetClassObject(typeof(HDX4MediaRevealLib.CMediaRevealImplClass).GUID,
                    MediaReveal.CLSCTX.CLSCTX_INPROC_SERVER, (IntPtr)(0),
                    typeof(MediaReveal.IClassFactory2).GUID);

            // The returned key must not be empty: the interleaving loop reads at least one
            // character from it and Substring would throw.
            str1 = ccf1.RequestLicKey(0);


            // Insert ID
            str2 = "{00000000-0000-0000-0000-000000000000}_LICENSEE_PLACEHOLDER_";

            // The result is always twice as long as the ID string, because each ID character is
            // followed by exactly one key character.
            ID_len = str2.Length;
            license_len = str1.Length;
            str3 = "";
            license_index = 0;

            // Alternates one ID character and one key character, wrapping to the key's start when
            // it runs out. Example: ID "ABC" with key "xy" gives "AxByCx", because at i=2 the
            // index 2 reaches the key length and resets to 0.
            for (int i = 0; i < ID_len; i++)
            {
                str3 += str2.Substring(i, 1);

                if (license_index >= license_len)
                    license_index = 0;

                str3 += str1.Substring(license_index, 1);
                license_index++;
            }


            // The interleaved string is the license key for this call; if the factory rejects it,
            // the exception leaves the constructor.
            oMediaReveal = (HDX4MediaRevealLib.IMediaReveal)ccf1.CreateInstanceLic(
                null,
                null,
                typeof(HDX4MediaRevealLib.IMediaReveal).GUID,
                str3);
        }


        /// <summary>
        /// Returns true for any DRM status other than NONE, so "free" statuses such as iTunes free
        /// also return true. A failed Open is ignored, and the status then comes from whatever the
        /// instance reports.
        /// </summary>
        public bool IsDRM(string inputfile)
        {
            HDX4MediaRevealLib.EMR_DRM_STATUS DrmStatus;
                        
            HDX4MediaRevealLib.IMediaReveal mmr = oMediaReveal;

            // Open

            try
            {
                // Fast file mode; any exception is swallowed, so the status query still runs
                // afterwards.
                mmr.Open(inputfile, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OM_FILE, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OS_FAST);
            }
            catch
            {
            }


            // DRM

            DrmStatus = HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_NONE;
            // DrmStatus is preset to NONE, so if this call throws, the method returns false.
            try
            {
                mmr.GetDRMStatus(out DrmStatus);
            }
            catch
            {
            }

            if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_NONE)
                return false;

            return true;
        }


        /// <summary>
        /// Same test as IsDRM, but it opens a folder, and failing to open the folder counts as
        /// protected.
        /// </summary>
        public bool IsCSS(string folder)
        {
            HDX4MediaRevealLib.EMR_DRM_STATUS DrmStatus;

            HDX4MediaRevealLib.IMediaReveal mmr = oMediaReveal;


            // Open

            try
            {
                mmr.Open(folder, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OM_FOLDER, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OS_FAST);
            }
            catch
            {
                // An unopenable folder returns true, so callers treat it as CSS-protected rather
                // than as plain.
                return true;
            }


            // CSS

            DrmStatus = HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_NONE;
            try
            {
                mmr.GetDRMStatus(out DrmStatus);
            }
            catch
            {
            }

            if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_NONE)
                return false;

            return true;
        }


        /// <summary>
        /// Reads the file's DRM status, duration, average bitrate, the first video stream of title
        /// 0 and the first audio stream of title 0. Each query is wrapped on its own, so one that
        /// fails, or one that hits a null stream, only leaves its own fields at their empty values.
        /// </summary>
        public void AnalyzeFile(string inputfile)
        {
            // init
            sFileDuration = null;
            // The fields are cleared before Open, so an early return on a failed Open leaves them
            // empty rather than holding the previous file's values; the framerate pair is cleared
            // only later, after Open succeeds.
            lFileDuration = 0;
            sFileBitrate = null;
            iFileBitrate = 0;


            sChannels = null;
            iChannels = 0;
            sSampleRate = null;
            iSampleRate = 0;
            sBitsPerSample = null;
            iBitsPerSample = 0;


            sScreenSize = null;
            this.iWidth = 0;
            this.iHeight = 0;
            sDRM = "-";

            sMetaArtist = null;
            sMetaTitle = null;
            sMetaAlbum = null;
            sMetaComment = null;
            sMetaTrackNo = null;
            sMetaYear = null;

            // The declared stream handles start unset; titleStream starts null, so if
            // GetTitleStreamsInfo fails, the later stream calls throw into their catches.
            HDX4MediaRevealLib.IMediaReveal mmr = oMediaReveal;
            HDX4MediaRevealLib.IMediaRevealAudioStreamDescription AudStream;
            HDX4MediaRevealLib.IMediaRevealVideoStreamDescription VidStream;
            HDX4MediaRevealLib.IMediaRevealStreamsInfo titleStream = null;


            // Open

            try
            {
                mmr.Open(inputfile, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OM_FILE, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OS_FAST);
            }
            catch
            {
                // A failed Open returns with the fields as just reset: null texts, zeros and sDRM
                // "-".
                return;
            }


            // DRM

            HDX4MediaRevealLib.EMR_DRM_STATUS DrmStatus;
            DrmStatus = HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_NONE;
            try
            {
                mmr.GetDRMStatus(out DrmStatus);
            }
            catch
            {
            }

            // Maps each known status to a fixed label; NONE and any unlisted status both give "-".
            if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_NONE)
                sDRM = "-";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_ITUNESPROTECTED)
                sDRM = "iTunes protected";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_ITUNESFREE)
                sDRM = "iTunes free";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_WMFDRM1PROTECTED)
                sDRM = "WMF 9 protected";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_WMFDRM1FREE)
                sDRM = "WMF 9 free";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_WMFDRM10PROTECTED)
                sDRM = "WMF 10 protected";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_WMFDRM10FREE)
                sDRM = "WMF 10 free";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_DIVXDRMV6PROTECTED)
                sDRM = "DivX6 protected";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_DIVXDRMV6FREE)
                sDRM = "DivX6 free";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_CSSPROTECTED)
                sDRM = "css protected";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_CSSFREE)
                sDRM = "css free";
            else if (DrmStatus == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRMS_CSSREGION)
                sDRM = "css region";
            else
                sDRM = "-";


            // Duration

            long DURATION = 0;
            // DURATION keeps 0 if the call throws, which takes the else branch and gives an empty
            // text.
            try
            {
                mmr.GetDuration(out DURATION);
            }
            catch
            {
            }
            if (DURATION > 0)
            {
                // The duration is read as 100-nanosecond units and truncated to whole seconds, so
                // lFileDuration is stored in seconds, not in the component's raw units.
                DURATION /= 10000000;

                int iHOURS, iMINUTES, iSECONDS;
                string str00, str01, str02;
                string strDuration;

                // Example: 36,125,000,000 units → 3612 s → 60 min 12 s → 1 h 0 min, giving
                // "01:00:12".
                iSECONDS = (int)(DURATION);
                iMINUTES = iSECONDS / 60;
                iSECONDS = iSECONDS % 60;
                iHOURS = iMINUTES / 60;
                iMINUTES = iMINUTES % 60;
                // D2 pads to at least two digits but does not cap them, so 100 hours or more
                // prints in full, e.g. "123:04:05".
                str00 = System.String.Format("{0:D2}", iHOURS);
                str01 = System.String.Format("{0:D2}", iMINUTES);
                str02 = System.String.Format("{0:D2}", iSECONDS);
                strDuration = str00 + ":" + str01 + ":" + str02;

                sFileDuration = strDuration;
                lFileDuration = DURATION;
            }
            else
            {
                sFileDuration = "";
                lFileDuration = 0;
            }


            // Bitrate

            uint uiBitrate = 0;
            try
            {
                mmr.GetAverageBitrate(out uiBitrate);
            }
            catch
            {
            }
            // Integer division to kbit/s truncates, e.g. 1,411,200 bit/s → 1411; anything below
            // 1000 bit/s becomes 0 and is shown as empty.
            uiBitrate /= 1000;

            if (uiBitrate > 0)
            {
                sFileBitrate = uiBitrate.ToString() + " kbit/s";
                iFileBitrate = (int)uiBitrate;
            }
            else
            {
                sFileBitrate = "";
                iFileBitrate = 0;
            }


            // Stream

            // Title

            uint numberOfTitle=0;
            try
            {
                mmr.GetNumberOfTitles(out numberOfTitle);
            }
            catch
            {
            }

            try
            {
                // Only title 0 is examined; files are expected to expose their streams as the
                // first title.
                mmr.GetTitleStreamsInfo(0, out titleStream);
            }
            catch
            {
            }

            VidStream = null;
            try
            {
                // If titleStream is still null, this throws into the catch and VidStream stays
                // null, so all video fields end up empty.
                titleStream.GetVideoStreamInfo(0, out VidStream);
            }
            catch
            {
            }


            // Video

            int iWidth, iHeight;
            iWidth = 0;
            iHeight = 0;
            try
            {
                // The out parameters fill the local iWidth and iHeight, which shadow the fields of
                // the same names; the fields are assigned only below, with 'this.'.
                VidStream.GetFarmeSize(out iWidth, out iHeight);
            }
            catch
            {
            }

            // Both sides must be positive, so a stream that reports only one dimension is shown as
            // having no size.
            if (iWidth > 0 && iHeight > 0)
            {
                sScreenSize = iWidth.ToString() + " x " + iHeight.ToString();
                this.iWidth = iWidth;
                this.iHeight = iHeight;
            }
            else
            {
                sScreenSize = "";
                this.iWidth = 0;
                this.iHeight = 0;
            }

            // dFramerate is written directly by the out call; it is preset to 0 so that a failed
            // call reads as no framerate.
            dFramerate = 0.0;
            try
            {
                VidStream.GetFramerate(out dFramerate);
            }
            catch
            {
            }
            sFramerate = null;
            if (dFramerate > 0.0)
            {
                // F3 always gives three decimals in the current culture's format, e.g. 29.97 →
                // "29.970 fps" (or "29,970 fps" under a comma-decimal culture).
                sFramerate = System.String.Format("{0:F3}", dFramerate);
                sFramerate += " fps";
            }


            // Audio

            AudStream = null;
            // Only the first audio stream is read; AudStream stays null if this fails, and the
            // three queries below then leave their fields empty.
            try
            {
                titleStream.GetAudioStreamsInfo(0, out AudStream);
            }
            catch
            {
            }

            uint uiNumberOfChannels = 0;
            try
            {
                AudStream.GetNumberOfChannels(out uiNumberOfChannels);
            }
            catch
            {
            }

            if (uiNumberOfChannels > 0)
            {
                // Counts 1 to 6 get labels, with 3 shown as "2.1" and 6 as "5.1". Larger counts
                // get an empty label, but iChannels still holds the raw count.
                if (uiNumberOfChannels == 1)
                    sChannels = "1 (Mono)";
                else if (uiNumberOfChannels == 2)
                    sChannels = "2 (Stereo)";
                else if (uiNumberOfChannels == 3)
                    sChannels = "2.1 (Stereo)";
                else if (uiNumberOfChannels == 4)
                    sChannels = "4 (Quadro)";
                else if (uiNumberOfChannels == 5)
                    sChannels = "5 (Surround)";
                else if (uiNumberOfChannels == 6)
                    sChannels = "5.1 (Surround)";
                else
                    sChannels = "";

                this.iChannels = (int)uiNumberOfChannels;
            }
            else
            {
                sChannels = "";
                this.iChannels = 0;
            }



            uint uiSampleRate = 0;
            try
            {
                AudStream.GetSamplesPerSec(out uiSampleRate);
            }
            catch
            {
            }

            // Sample rate is kept in Hz as reported, e.g. 48000 → "48000 Hz".
            if (uiSampleRate > 0)
            {
                sSampleRate = uiSampleRate.ToString() + " Hz";
                this.iSampleRate = (int)uiSampleRate;
            }
            else
            {
                sSampleRate = "";
                this.iSampleRate = 0;
            }



            uint uiBitsPerSample = 0;
            try
            {
                AudStream.GetBitsPerSample(out uiBitsPerSample);
            }
            catch
            {
            }

            // Unlike the other texts, bits per sample gets no unit suffix, e.g. "16".
            if (uiBitsPerSample > 0)
            {
                sBitsPerSample = uiBitsPerSample.ToString();
                this.iBitsPerSample = (int)uiBitsPerSample;
            }
            else
            {
                sBitsPerSample = "";
                this.iBitsPerSample = 0;
            }


            // Metadata

            sMetaArtist = null;
            sMetaTitle = null;
            sMetaAlbum = null;
            sMetaComment = null;
            sMetaTrackNo = null;
            sMetaYear = null;
        }


        /// <summary>
        /// Reads one audio CD track. The track index is passed unchanged as a chapter index of
        /// title 0. Fields are not reset first, so fields this method does not write (screen size,
        /// framerate, DRM, metadata) keep their values from earlier calls.
        /// </summary>
        public void AnalyzeCD(string inputpath, int track)
        {
            HDX4MediaRevealLib.IMediaReveal mmr = oMediaReveal;
            HDX4MediaRevealLib.IMediaRevealStreamsInfo TitleStreamsInfo;
            HDX4MediaRevealLib.IMediaRevealAudioStreamDescription AudStream;
            HDX4MediaRevealLib.MR_CHAPTER_DESCRIPTION chapter;

            
            // Open

            try
            {
                // Open failures are ignored here; the unwrapped calls that follow then throw to
                // the caller if nothing usable is open.
                mmr.Open(inputpath, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OM_FOLDER, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OS_FAST);
            }
            catch
            {
            }


            // Stream

            // Title

            mmr.GetTitleStreamsInfo(0, out TitleStreamsInfo);

            chapter = new HDX4MediaRevealLib.MR_CHAPTER_DESCRIPTION();
            // Unlike most queries here, these two are not wrapped, so an invalid track index
            // propagates as an exception to the caller.
            TitleStreamsInfo.GetChaptersInfo((uint)track, out chapter);


            // Duration

            long DURATION = chapter.llDuration;
            // Same conversion as in AnalyzeFile: the chapter's llDuration is cut to whole seconds
            // and formatted as hh:mm:ss.
            if (DURATION > 0)
            {
                DURATION /= 10000000;

                int iHOURS, iMINUTES, iSECONDS;
                string str00, str01, str02;
                string strDuration;

                iSECONDS = (int)(DURATION);
                iMINUTES = iSECONDS / 60;
                iSECONDS = iSECONDS % 60;
                iHOURS = iMINUTES / 60;
                iMINUTES = iMINUTES % 60;
                str00 = System.String.Format("{0:D2}", iHOURS);
                str01 = System.String.Format("{0:D2}", iMINUTES);
                str02 = System.String.Format("{0:D2}", iSECONDS);
                strDuration = str00 + ":" + str01 + ":" + str02;

                sFileDuration = strDuration;
                lFileDuration = DURATION;
            }
            else
            {
                sFileDuration = "";
                lFileDuration = 0;
            }


            // Audio

            AudStream = null;
            // The audio details come from the first audio stream of title 0, not from the selected
            // track; only the duration is per track.
            try
            {
                TitleStreamsInfo.GetAudioStreamsInfo(0, out AudStream);
            }
            catch
            {
            }

            uint uiNumberOfChannels = 0;
            try
            {
                AudStream.GetNumberOfChannels(out uiNumberOfChannels);
            }
            catch
            {
            }

            if (uiNumberOfChannels > 0)
            {
                // Only mono and stereo get labels here; any other positive count leaves an empty
                // label but is still stored in iChannels.
                if (uiNumberOfChannels == 1)
                    sChannels = "1 (Mono)";
                else if (uiNumberOfChannels == 2)
                    sChannels = "2 (Stereo)";
                else
                    sChannels = "";

                this.iChannels = (int)uiNumberOfChannels;
            }
            else
            {
                sChannels = "";
                this.iChannels = 0;
            }



            // Bitrate

            uint uiBitrate = 0;
            // The bitrate is the opened source's overall average, not a value for the selected
            // track.
            try
            {
                mmr.GetAverageBitrate(out uiBitrate);
            }
            catch
            {
            }
            uiBitrate /= 1000;

            if (uiBitrate > 0)
            {
                sFileBitrate = uiBitrate.ToString() + " kbit/s";
                iFileBitrate = (int)uiBitrate;
            }
            else
            {
                sFileBitrate = "";
                iFileBitrate = 0;
            }


            uint uiSampleRate = 0;
            try
            {
                AudStream.GetSamplesPerSec(out uiSampleRate);
            }
            catch
            {
            }

            if (uiSampleRate > 0)
            {
                sSampleRate = uiSampleRate.ToString() + " Hz";
                this.iSampleRate = (int)uiSampleRate;
            }
            else
            {
                sSampleRate = "";
                this.iSampleRate = 0;
            }



            uint uiBitsPerSample = 0;
            try
            {
                AudStream.GetBitsPerSample(out uiBitsPerSample);
            }
            catch
            {
            }

            if (uiBitsPerSample > 0)
            {
                sBitsPerSample = uiBitsPerSample.ToString();
                this.iBitsPerSample = (int)uiBitsPerSample;
            }
            else
            {
                sBitsPerSample = "";
                this.iBitsPerSample = 0;
            }
        }


        /// <summary>
        /// Adds to listBox one title item per DVD title, each followed by hidden chapter items, and
        /// preselects the longest title. Only a failed Open returns quietly; every later component
        /// call is unwrapped, so its failures reach the caller.
        /// </summary>
        public void AnalyzeVideoDVD(ListBox listBox, string folder)
        {
            // Open

            HDX4MediaRevealLib.IMediaReveal mmr = oMediaReveal;
            
            try
            {
                mmr.Open(folder, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OM_FOLDER, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OS_FAST);
            }
            catch
            {
                return;
            }


            // Länge
            uint titlecount;
            // First pass: finds the title with the longest first video stream, so that title can
            // be preselected in the second pass.
            mmr.GetNumberOfTitles(out titlecount);
            long lLengthMax = 0;
            int iFirstTitle = 0;

            for (int title = 0; title < titlecount; title++)
            {
                HDX4MediaRevealLib.IMediaRevealStreamsInfo titlestreaminfo = null;
                mmr.GetTitleStreamsInfo((uint)title, out titlestreaminfo);
                HDX4MediaRevealLib.IMediaRevealVideoStreamDescription streamVideo = null;
                titlestreaminfo.GetVideoStreamInfo(0, out streamVideo);
                
                long lLength = 0;
                streamVideo.GetLength(out lLength);
                // The comparison is strict, so on equal lengths the earlier title wins; if every
                // length is 0, title 0 stays selected.
                if (lLength > lLengthMax)
                {
                    lLengthMax = lLength;
                    iFirstTitle = title;
                }
            }


            // Namen suchen
            for (int title = 0; title < titlecount; title++)
            {
                // Second pass: builds the display items; stream and length are read again rather
                // than kept from the first pass.
                HDX4MediaRevealLib.IMediaRevealStreamsInfo titlestreaminfo = null;
                mmr.GetTitleStreamsInfo((uint)title, out titlestreaminfo);
                HDX4MediaRevealLib.IMediaRevealVideoStreamDescription streamVideo = null;
                titlestreaminfo.GetVideoStreamInfo(0, out streamVideo);

                // Length
                long lLength = 0;
                streamVideo.GetLength(out lLength);

                // Framerate
                double dFramerate = 0.0;
                streamVideo.GetFramerate(out dFramerate);
                // Plain ToString without a format, e.g. 25 → "25 fps", and culture-dependent for
                // fractional rates.
                string strFramerate = dFramerate.ToString() + " fps";

                // Screensize
                int iHeight = 0, iWidth = 0;
                // No positive-size check here, unlike AnalyzeFile, so a failed size reads "0 x 0".
                streamVideo.GetFarmeSize(out iWidth, out iHeight);
                string strScreensize = iWidth.ToString() + " x " + iHeight.ToString();

                // Index into colLanguages, where 0 is the "-" entry; audio stream n is at index
                // n+1. It is reset for each title.
                int iSelectedLanguageItem = 0;


                // audio streams
                System.Collections.ArrayList colLanguages = new System.Collections.ArrayList();
                // colLanguages and colStreamsIDs are parallel lists: index 0 holds "-" and -1, and
                // each audio stream then adds its label and stream ID at the same index.
                colLanguages.Add("-");
                System.Collections.ArrayList colStreamsIDs = new System.Collections.ArrayList();
                colStreamsIDs.Add(-1);
                uint uiAudioCount;
                titlestreaminfo.GetNumberOfAudioStreams(out uiAudioCount);

                System.Globalization.CultureInfo culture;
                for (uint ulI = 0; ulI < uiAudioCount; ulI++)
                {
                    HDX4MediaRevealLib.IMediaRevealAudioStreamDescription streamAudio = null;
                    titlestreaminfo.GetAudioStreamsInfo(ulI, out streamAudio);

                    uint locateid;
                    streamAudio.GetMSLocateID(out locateid);
                    string strLang = "";
                    culture = null;

                    try
                    {
                        // An LCID the framework cannot map throws, which leaves strLang empty, so
                        // the label starts with a space, e.g. " AC3 (6)".
                        culture = new System.Globalization.CultureInfo((int)locateid);
                        strLang = culture.DisplayName;
                        // A stream whose culture matches the current thread culture becomes the
                        // default; if several match, the last one wins.
                        if (culture.KeyboardLayoutId == System.Threading.Thread.CurrentThread.CurrentCulture.LCID)
                            iSelectedLanguageItem = (int)ulI + 1;
                    }
                    catch (Exception)
                    {
                        culture = null;
                    }
                    // Without a match, the first stream is chosen. Example with three streams
                    // where only the second matches: 0 → 1 after the first, → 2 at the match, and
                    // it stays 2.
                    if (iSelectedLanguageItem == 0)
                        iSelectedLanguageItem = (int)ulI + 1;



                    HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT audioformat;
                    streamAudio.GetAudioFormat(out audioformat);

                    string strFormat = "";
                    // Audio formats not listed below get an empty format text.
                    switch (audioformat)
                    {
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_AC3:
                            strFormat = "AC3";
                            break;
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_DTS:
                            strFormat = "DTS";
                            break;
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_LPCM:
                            strFormat = "LPCM";
                            break;
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_MPEG1:
                            strFormat = "MPEG1";
                            break;
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_MPEG1_DRC:
                            strFormat = "MPEG1 DRC";
                            break;
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_MPEG2:
                            strFormat = "MPEG2";
                            break;
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_MPEG2_DRC:
                            strFormat = "MPEG2 DRC";
                            break;
                        case HDX4MediaRevealLib.EMR_DVD_AUDIO_FORMAT.EMR_DAF_SDDS:
                            strFormat = "SDDS";
                            break;
                        default:
                            strFormat = "";
                            break;
                    }


                    uint uiNumberOfChannels;
                    streamAudio.GetNumberOfChannels(out uiNumberOfChannels);
                    // The label is language, format and channel count, e.g. "English AC3 (6)",
                    // where DisplayName follows the current UI culture.
                    strLang = strLang + " " + strFormat + " (" + uiNumberOfChannels + ")";
                    colLanguages.Add(strLang);
                    



                    uint streamID = 0;
                    streamAudio.GetStreamID(out streamID);
                    // The stream ID is stored as int at the same index as its label, so selecting
                    // label n gives stream ID n.
                    colStreamsIDs.Add((int)streamID);
                }



                // subpictures
                System.Collections.ArrayList colSubpictures = new System.Collections.ArrayList();
                // Subpicture lists follow the same layout as the audio lists: "-" and -1 at index
                // 0, then one label and one ID per stream.
                colSubpictures.Add("-");
                System.Collections.ArrayList colStreamsIDs_Sp = new System.Collections.ArrayList();
                colStreamsIDs_Sp.Add(-1);
                uint uiSubpictureCount;
                titlestreaminfo.GetNumberOfSubpictureStreams(out uiSubpictureCount);

                for (uint ulI = 0; ulI < uiSubpictureCount; ulI++)
                {
                    HDX4MediaRevealLib.IMediaRevealSubpictureStreamDescription streamSubpic = null;
                    titlestreaminfo.GetSubpictureStreamInfo(ulI, out streamSubpic);

                    uint locateid;
                    streamSubpic.GetMSLocateID(out locateid);
                    string strLang = "";
                    try
                    {
                        // An unmappable LCID leaves strLang empty, but an entry is still added so
                        // that the labels and IDs stay aligned.
                        culture = new System.Globalization.CultureInfo((int)locateid);
                        strLang = culture.DisplayName;
                    }
                    catch (Exception) { }
                    colSubpictures.Add(strLang);


                    uint streamID = 0;
                    streamSubpic.GetStreamID(out streamID);
                    colStreamsIDs_Sp.Add((int)streamID);
                }





                // DVD Name der Folder
                string strFolder = folder;
                string strDVD = null;

                // DriveInfo accepts only drive-letter paths, so UNC paths are handled before it.
                // Both directory branches name the DVD after the folder two levels above the given
                // path, or after the root where the IFO file lies directly in it.
                if (strFolder.StartsWith("\\"))
                {
                    // Parent is used without a null check, so this assumes the path has at least
                    // one parent; a second step up happens only when one exists.
                    System.IO.DirectoryInfo dirinfo = new System.IO.DirectoryInfo(strFolder);
                    dirinfo = dirinfo.Parent;
                    if (dirinfo.Parent != null)
                        dirinfo = dirinfo.Parent;
                    strDVD = dirinfo.Name;
                }
                else
                {
                    System.IO.DriveInfo driveinfo = new System.IO.DriveInfo(strFolder);
                    // On an optical drive, the volume label names the DVD.
                    if (driveinfo.DriveType == System.IO.DriveType.CDRom)
                        strDVD = driveinfo.VolumeLabel;
                    else
                    {
                        System.IO.DirectoryInfo dirinfo = new System.IO.DirectoryInfo(strFolder);
                        dirinfo = dirinfo.Parent;
                        if (dirinfo.Parent != null)
                            dirinfo = dirinfo.Parent;
                        strDVD = dirinfo.Name;
                    }
                }


                // Item Title
                MobileVideo4.ucInputDVDTitle titleItem = new MobileVideo4.ucInputDVDTitle() { FileName = strDVD + " " + Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_META_TITLE") + " " + (title + 1) };
                
                // Same hh:mm:ss conversion as the other methods; a zero length leaves the duration
                // text empty.
                string strDurationItem = "";
                if (lLength > 0)
                {
                    long lSeconds = lLength / 10000000;

                    int iHOURS, iMINUTES, iSECONDS;
                    iSECONDS = (int)(lSeconds);
                    iMINUTES = iSECONDS / 60;
                    iSECONDS = iSECONDS % 60;
                    iHOURS = iMINUTES / 60;
                    iMINUTES = iMINUTES % 60;
                    string str00, str01, str02;
                    str00 = String.Format("{0:D2}", iHOURS);
                    str01 = String.Format("{0:D2}", iMINUTES);
                    str02 = String.Format("{0:D2}", iSECONDS);
                    strDurationItem = str00 + ":" + str01 + ":" + str02;
                }
                titleItem.lDuration = lLength;
                titleItem.FileDuration = strDurationItem;
                
                            
                // Every item links back to the same opened folder, and iTitle and iChapter locate
                // it within the disc.
                titleItem.FileLink = folder;
                
                titleItem.iTitle = title;
                uint uiNumberOfChapters;
                titlestreaminfo.GetNumberOfChapters(out uiNumberOfChapters);
                titleItem.iNumberOfChapters = (int)uiNumberOfChapters;

                // -1 marks a whole-title item; chapter items carry their 0-based chapter index
                // instead.
                titleItem.iChapter = -1;
                



                // These lists are shared by reference with all of this title's chapter items, so a
                // change made through one item is seen by the others.
                titleItem.ColLanguages = colLanguages;
                titleItem.ColSubpictures = colSubpictures;
                titleItem.iSelectedLanguage = iSelectedLanguageItem;

                titleItem.ColLanguageIDs = colStreamsIDs;
                titleItem.ColSubpictureIDs = colStreamsIDs_Sp;
                

                titleItem.FileScreensize = strScreensize;
                titleItem.FileFramerate = strFramerate;

                titleItem.lStartTime = 0;
                titleItem.lDuration = lLength;
                titleItem.TitleNode = "+";
                titleItem.IsItemSelected = false;
                // Only the title found by the first pass starts selected.
                if (title == iFirstTitle)
                    titleItem.IsItemSelected = true;

                // Each title item is added right before its chapters, so the list reads title, its
                // chapters, next title.
                listBox.Items.Add(titleItem);



                // Kapitel

                uint uiNumberOfChapters1;
                titlestreaminfo.GetNumberOfChapters(out uiNumberOfChapters1);

                // Chapters are numbered from 0 internally and from 1 in the display names (ulc +
                // 1), like titles.
                for (uint ulc = 0; ulc < uiNumberOfChapters1; ulc++)
                {
                    HDX4MediaRevealLib.MR_CHAPTER_DESCRIPTION stDescriptor = new HDX4MediaRevealLib.MR_CHAPTER_DESCRIPTION();
                    titlestreaminfo.GetChaptersInfo(ulc, out stDescriptor);

                    // Item
                    MobileVideo4.ucInputDVDChapter item = new MobileVideo4.ucInputDVDChapter() { FileName = strDVD + " " + Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_META_TITLE") + " " + (title + 1) + " - " + Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_CHAPTER") + " " + (ulc + 1) };
                    item.FileLink = folder;


                    string strDuration = "";
                    // The chapter's raw llDuration is kept in lDuration; only FileDuration is
                    // converted to hh:mm:ss.
                    if (stDescriptor.llDuration > 0)
                    {
                        long lDur = stDescriptor.llDuration / 10000000;

                        int iHOURS, iMINUTES, iSECONDS;
                        iSECONDS = (int)(lDur);
                        iMINUTES = iSECONDS / 60;
                        iSECONDS = iSECONDS % 60;
                        iHOURS = iMINUTES / 60;
                        iMINUTES = iMINUTES % 60;
                        string str00, str01, str02;
                        str00 = String.Format("{0:D2}", iHOURS);
                        str01 = String.Format("{0:D2}", iMINUTES);
                        str02 = String.Format("{0:D2}", iSECONDS);
                        strDuration = str00 + ":" + str01 + ":" + str02;
                    }
                    item.FileDuration = strDuration;
                    

                    item.iTitle = title;
                    item.iNumberOfChapters = 0;
                    // iNumberOfChapters is 0 for chapter items; the count lives on the title item.
                    item.iChapter = (int)ulc;
                    item.IsItemSelected = true;

                    item.ColLanguages = colLanguages;
                    item.ColSubpictures = colSubpictures;
                    item.iSelectedLanguage = iSelectedLanguageItem;

                    item.ColLanguageIDs = colStreamsIDs;
                    item.ColSubpictureIDs = colStreamsIDs_Sp;
                    
                    item.FileScreensize = strScreensize;
                    item.FileFramerate = strFramerate;

                    // The start time and duration keep the component's raw units, unconverted, for
                    // callers that address the chapter inside its title.
                    item.lStartTime = stDescriptor.llStartTime;
                    item.lDuration = stDescriptor.llDuration;


                    // Chapters end up unselected and collapsed, since this later assignment
                    // overrides the earlier true; they stay hidden under their title item.
                    item.IsItemSelected = false;
                    item.VisibilityState = System.Windows.Visibility.Collapsed;

                    listBox.Items.Add(item);
                }
            }
        }
    }
}
