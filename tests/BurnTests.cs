/*
 * Checks, through Marshal.OffsetOf, that SHFILEINFO marshals each field at the native offset for
 * either pointer size, since every expected offset is built from IntPtr.Size.
 */
using System;
using System.Runtime.InteropServices;
using BurnAudio;
using Xunit;

namespace MobileVideo4.Tests
{
    public class BurnTests
    {
        [Fact]
        public void SHFILEINFO_HasTheFieldOffsetsThatSHGetFileInfoWritesTo()
        {
            // native: HICON hIcon; int iIcon; DWORD dwAttributes; CHAR szDisplayName[260]; CHAR szTypeName[80];
            Assert.Equal(IntPtr.Size + 4, (int)Marshal.OffsetOf(typeof(SHFILEINFO), "dwAttributes"));
            Assert.Equal(IntPtr.Size + 8, (int)Marshal.OffsetOf(typeof(SHFILEINFO), "szDisplayName"));
            // IntPtr.Size + 8 plus 260 one-byte characters gives IntPtr.Size + 268, so this passes
            // only when the display name marshals as ANSI text.
            Assert.Equal(IntPtr.Size + 268, (int)Marshal.OffsetOf(typeof(SHFILEINFO), "szTypeName"));
        }
    }
}
