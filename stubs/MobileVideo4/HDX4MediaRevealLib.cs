// STAND-IN for the interop declarations of the HDX4 media analysis COM component, which can't be
// had here. MediaReveal activates the real component through COM by CMediaRevealImplClass's GUID,
// so these declarations can't run in its place: the GUIDs here are placeholders, and on Windows
// the interop assembly generated from the registered component (tlbimp) replaces this file.
using System;
using System.Runtime.InteropServices;

namespace HDX4MediaRevealLib
{
    public enum EMR_OPEN_MODE
    {
        EMR_OM_FILE = 0,
        EMR_OM_FOLDER = 1
    }

    public enum EMR_OPEN_SPEED
    {
        EMR_OS_FAST = 0
    }

    public enum EMR_DRM_STATUS
    {
        EMR_DRMS_NONE = 0,
        EMR_DRMS_ITUNESPROTECTED,
        EMR_DRMS_ITUNESFREE,
        EMR_DRMS_WMFDRM1PROTECTED,
        EMR_DRMS_WMFDRM1FREE,
        EMR_DRMS_WMFDRM10PROTECTED,
        EMR_DRMS_WMFDRM10FREE,
        EMR_DRMS_DIVXDRMV6PROTECTED,
        EMR_DRMS_DIVXDRMV6FREE,
        EMR_DRMS_CSSPROTECTED,
        EMR_DRMS_CSSFREE,
        EMR_DRMS_CSSREGION
    }

    public enum EMR_DVD_AUDIO_FORMAT
    {
        EMR_DAF_AC3 = 0,
        EMR_DAF_MPEG1,
        EMR_DAF_MPEG1_DRC,
        EMR_DAF_MPEG2,
        EMR_DAF_MPEG2_DRC,
        EMR_DAF_LPCM,
        EMR_DAF_DTS,
        EMR_DAF_SDDS
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MR_CHAPTER_DESCRIPTION
    {
        public long llStartTime;
        public long llDuration;
    }

    [ComImport, Guid("6E0D2F3A-5B71-4C1E-9A3D-2F1B0C7A4E01"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaReveal
    {
        void Open([MarshalAs(UnmanagedType.BStr)] string path, EMR_OPEN_MODE mode, EMR_OPEN_SPEED speed);
        void GetDRMStatus(out EMR_DRM_STATUS status);
        void GetDuration(out long duration);
        void GetAverageBitrate(out uint bitrate);
        void GetNumberOfTitles(out uint count);
        void GetTitleStreamsInfo(uint title, out IMediaRevealStreamsInfo streamsInfo);
    }

    [ComImport, Guid("6E0D2F3A-5B71-4C1E-9A3D-2F1B0C7A4E02"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaRevealStreamsInfo
    {
        void GetVideoStreamInfo(uint index, out IMediaRevealVideoStreamDescription stream);
        void GetNumberOfAudioStreams(out uint count);
        void GetAudioStreamsInfo(uint index, out IMediaRevealAudioStreamDescription stream);
        void GetNumberOfSubpictureStreams(out uint count);
        void GetSubpictureStreamInfo(uint index, out IMediaRevealSubpictureStreamDescription stream);
        void GetNumberOfChapters(out uint count);
        void GetChaptersInfo(uint index, out MR_CHAPTER_DESCRIPTION chapter);
    }

    [ComImport, Guid("6E0D2F3A-5B71-4C1E-9A3D-2F1B0C7A4E03"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaRevealVideoStreamDescription
    {
        void GetLength(out long length);
        void GetFramerate(out double framerate);
        void GetFarmeSize(out int width, out int height);
    }

    [ComImport, Guid("6E0D2F3A-5B71-4C1E-9A3D-2F1B0C7A4E04"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaRevealAudioStreamDescription
    {
        void GetNumberOfChannels(out uint channels);
        void GetSamplesPerSec(out uint samplesPerSec);
        void GetBitsPerSample(out uint bitsPerSample);
        void GetMSLocateID(out uint localeId);
        void GetAudioFormat(out EMR_DVD_AUDIO_FORMAT format);
        void GetStreamID(out uint streamId);
    }

    [ComImport, Guid("6E0D2F3A-5B71-4C1E-9A3D-2F1B0C7A4E05"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaRevealSubpictureStreamDescription
    {
        void GetMSLocateID(out uint localeId);
        void GetStreamID(out uint streamId);
    }

    /// <summary>
    /// Creating this class makes the runtime ask COM for the class registered under its GUID.
    /// Unlike the class that tlbimp generates, this one declares none of the interfaces. A caller
    /// therefore gets IMediaReveal only by casting, which queries the COM object at runtime.
    /// </summary>
    [ComImport, Guid("6E0D2F3A-5B71-4C1E-9A3D-2F1B0C7A4E10"), ClassInterface(ClassInterfaceType.None)]
    public class CMediaRevealImplClass
    {
    }
}
