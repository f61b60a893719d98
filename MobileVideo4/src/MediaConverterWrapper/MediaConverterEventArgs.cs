/*
 * Event argument types for a media converter's lifecycle: start carries nothing, stop carries an
 * integer result code, progress carries a snapshot of job, pass and output-size values, and error
 * carries a code with text.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace MediaConverterWrapper
{
//******************************************************************************
public class MediaConverterStartEventArgs : EventArgs
{
  public MediaConverterStartEventArgs()
  {
  }
}

//******************************************************************************
public class MediaConverterStopEventArgs : EventArgs
{
  int result_code;

  /// <summary>
  /// The code is stored unchanged; this class does not decide which values mean success.
  /// </summary>
  public MediaConverterStopEventArgs(int resultcode)
  {
    result_code = resultcode;
  }

  public int ResultCode
  {
    get { return result_code; }
  }
}

//******************************************************************************
public class MediaConverterProgressEventArgs : EventArgs
{
    /// <summary>
    /// Every argument is stored as given with no range checks, and the two flag arguments stay as
    /// int values rather than being turned into bool.
    /// </summary>
    public MediaConverterProgressEventArgs(int lJobsProgress, int lJobProgress, int lSegmentProgress, 
      int lJobNumber, int lJobsCount, long llDestFileSize, long llFullDestSize, string bstrcDestFileName, string bstrSourceFileName, 
      int bIsMediaFile, int bIsDVD, int lPassIndex, int lTotalPassNumber)
    {
        this.mlJobsProgress = lJobsProgress;
        this.mlJobProgress = lJobProgress;
        this.mlSegmentProgress = lSegmentProgress;
        this.mlJobNumber = lJobNumber;
        this.mlJobsCount = lJobsCount;
        this.mllDestFileSize = llDestFileSize;
        this.mllFullDestSize = llFullDestSize;
        this.mbstrcDestFileName = bstrcDestFileName;
        this.mbstrSourceFileName = bstrSourceFileName;
        this.mbIsMediaFile = bIsMediaFile;
        this.mbIsDVD = bIsDVD;
        this.mlPassIndex = lPassIndex;
        this.mlTotalPassNumber = lTotalPassNumber;
    }

    /// <summary>
    /// Of these thirteen fields only mlJobsProgress and mbstrcDestFileName can be read from
    /// outside, through Progress and OutputFile; the rest are stored but not exposed.
    /// </summary>
    private int mlJobsProgress;
    private int mlJobProgress;
    private int mlSegmentProgress;
    private int mlJobNumber;
    private int mlJobsCount;
    private long mllDestFileSize;
    private long mllFullDestSize;
    private string mbstrcDestFileName;
    private string mbstrSourceFileName;
    private int mbIsMediaFile;
    private int mbIsDVD;
    private int mlPassIndex;
    private int mlTotalPassNumber;

    /// <summary>
    /// Returns the first constructor argument, lJobsProgress, not lJobProgress or lSegmentProgress.
    /// </summary>
    public int Progress
    {
        get { return this.mlJobsProgress;  }
    }

    public string OutputFile
    {
        get { return this.mbstrcDestFileName; }
    }
}

//******************************************************************************
public class MediaConverterErrorEventArgs : EventArgs
{
    public MediaConverterErrorEventArgs(int errorcode, string errortext)
    {
        error_code = errorcode;
        error_text = errortext;
    }

    int error_code;
    string error_text;

    public int ErrorCode
    {
        get { return error_code; }
    }

    /// <summary>
    /// The only settable member among these argument types, so a handler can replace the text after
    /// construction.
    /// </summary>
    public string ErrorText
    {
        get { return error_text; }
        set { error_text = value; }
    }
}
}
