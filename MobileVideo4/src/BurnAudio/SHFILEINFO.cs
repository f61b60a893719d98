using System;
using System.Runtime.InteropServices;

namespace BurnAudio
{
    //This Stucture contains the information returned by the SHGetFileInfo() function call.
    public struct SHFILEINFO
    {
        /// <summary>
        /// Field order and the fixed 260 and 80 character buffers must match the native layout that
        /// SHGetFileInfo fills.
        /// </summary>
        public IntPtr hIcon;						//Handle to icon
        public int iIcon;						//Index of the icon
        public uint dwAttributes;               //SFGAO_ pass to SHGetFileInfo() function to retrive specific information
		  [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String szDisplayName;
		  [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public String szTypeName;
    }
}
