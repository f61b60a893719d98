/*
 * Decides whether a newer video-sites package is available by comparing the version installed in
 * the GAC with one published in a downloaded INI-style text file. VersionCheck drives the
 * sequence: it fills sCurrentVersion, then sServerVersion, which also sets sUpdateUrl as a side
 * effect. It then compares the two with the same four-field numeric ordering used elsewhere. A
 * download failure or a missing entry gives a null server version and a false result.
 */
using System;
using System.Net;
using System.IO;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    public class VideoSitesVersion
    {
        private string sUpdateIniUrl = "http://www.vendor-updates.example/software/videosites.ini";
        /// <summary>
        /// Identifies the line in the downloaded file that carries this package's entry.
        /// </summary>
        private string sUpdateIniID = "videosites_1";
        /// <summary>
        /// Only ever set to true, so once a newer version has been found, later VersionCheck calls
        /// on the same instance also return true.
        /// </summary>
        public bool bNewVersionFound = false;
        public string sServerVersion;
        public string sCurrentVersion;
        public string sUpdateUrl;
        public VideoSitesVersion()
        {
        }

        /// <summary>
        /// Returns false when either version is unknown; otherwise compares major, minor, third and
        /// fourth fields in order.
        /// </summary>
        public bool VersionCheck()
        {
            sCurrentVersion = GetCurrentVersion();
            sServerVersion = GetServerVersion();

            if (sCurrentVersion == null || sServerVersion == null)
            {
                return false;
            }

            int iCurMajorVersion = 0;
            int iCurMinorVersion = 0;
            int iCurYearVersion = 0;
            int iCurDateVersion = 0;

            ConvertVersionToInt(sCurrentVersion, out iCurMajorVersion, out iCurMinorVersion, out iCurYearVersion, out iCurDateVersion);

            int iMajorVersion = 0;
            int iMinorVersion = 0;
            int iYearVersion = 0;
            int iDateVersion = 0;

            ConvertVersionToInt(sServerVersion, out iMajorVersion, out iMinorVersion, out iYearVersion, out iDateVersion);

            if ((iCurMajorVersion < iMajorVersion) ||
                ((iCurMajorVersion == iMajorVersion) && (iCurMinorVersion < iMinorVersion)) ||
                ((iCurMajorVersion == iMajorVersion) && (iCurMinorVersion == iMinorVersion) && (iCurYearVersion < iYearVersion)) ||
                ((iCurMajorVersion == iMajorVersion) && (iCurMinorVersion == iMinorVersion) && (iCurYearVersion == iYearVersion) && (iCurDateVersion < iDateVersion)))
            {
                bNewVersionFound = true;
            }

            return bNewVersionFound;
        }

        public string GetCurrentVersion()
        {
            System.Version ver = AppHelper.GetGACVersion("HDX4VideoSites, Version=1.0.8.124, Culture=neutral, PublicKeyToken=b33f3752cf2ac3e6");
            string sVersion = ver.ToString();
            if (string.IsNullOrEmpty(sVersion))
                sVersion = "1.0.0.0";

            return sVersion;
        }

        private string GetServerVersion()
        {
            string sVersion = null;

            string sUpdateFile = DownloadUpdateIni();
            if (sUpdateFile == null)
                return null;

            using (StringReader reader = new StringReader(sUpdateFile))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Contains(sUpdateIniID))
                    {
                        string value = line.Remove(0, line.IndexOf(";") + 1);
                        sVersion = value.Remove(value.IndexOf(";"));
                        string url = value.Remove(0, value.IndexOf(";") + 1);
                        url = url.Remove(url.IndexOf(";"));
                        sUpdateUrl = url;
                    }
                }
            }
            return sVersion;
        }

        /// <summary>
        /// Returns null on any download error; the client is disposed in finally either way.
        /// </summary>
        private string DownloadUpdateIni()
        {
            WebClient client = new WebClient();
            string sVersionFile = null;
            try
            {
                sVersionFile = client.DownloadString(sUpdateIniUrl);
            }
            catch
            {
                sVersionFile = null;
            }
            finally
            {
                client.Dispose();
            }
            return sVersionFile;
        }

        /// <summary>
        /// Same parsing as in EMApplicationAssembly: ',' or '.' separate up to four numeric fields,
        /// and missing fields stay 0.
        /// </summary>
        private void ConvertVersionToInt(string sVersion, out int iMajorVersion, out int iMinorVersion, out int iYearVersion, out int iDateVersion)
        {
            iMajorVersion = 0;
            iMinorVersion = 0;
            iYearVersion = 0;
            iDateVersion = 0;

            int iFieldCount = 1;

            string strNumber = null;
            for (int i = 0; i < sVersion.Length; i++)
            {
                if (sVersion[i] != ',' && sVersion[i] != '.')
                {
                    if (iFieldCount == 1)
                    {
                        strNumber = strNumber + sVersion[i];
                        iMajorVersion = Convert.ToInt32(strNumber, 10);
                    }
                    if (iFieldCount == 2)
                    {
                        strNumber = strNumber + sVersion[i];
                        iMinorVersion = Convert.ToInt32(strNumber, 10);
                    }
                    if (iFieldCount == 3)
                    {
                        strNumber = strNumber + sVersion[i];
                        iYearVersion = Convert.ToInt32(strNumber, 10);
                    }
                    if (iFieldCount == 4)
                    {
                        strNumber = strNumber + sVersion[i];
                        iDateVersion = Convert.ToInt32(strNumber, 10);
                    }
                }
                else
                {
                    iFieldCount++;
                    strNumber = null;
                }
            }
        }
    }
}
