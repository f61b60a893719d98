/*
 * Wraps the encoder component so callers queue file and DVD jobs, start them, and receive its
 * progress and stop callbacks as .NET events. The constructor creates the encoder and subscribes
 * both handlers, so the wrapper is ready to forward events as soon as it exists. The Add methods
 * only queue jobs, Run starts them and Abort stops them. Each encoder callback is forwarded to the
 * matching event with this wrapper as sender and the encoder's arguments packed into one
 * event-args object.
 */
using System;
using HDX4MediaConverter2Lib;

namespace MediaConverterWrapper
{
    /// <summary>
    /// Queues video files and DVD titles for the encoder component and passes its events on.
    /// Run returns at once; progress (0 to 1000 over all jobs) and stop arrive on the encoder's
    /// thread.
    /// </summary>
    public class MediaConverter
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every job queued through this
        /// wrapper, and Run and Abort, go to the same encoder.
        /// </summary>
        private CMediaConverter2Class encoder;

        public event MediaConverterProgressEventHandler OnMediaConverterProgress;
        public event MediaConverterStopEventHandler OnMediaConverterStop;

        public MediaConverter()
        {
            encoder = new CMediaConverter2Class();
            encoder.OnProgress += new _IMediaConverter2Events_OnProgressEventHandler(encoder_OnProgress);
            encoder.OnStop += new _IMediaConverter2Events_OnStopEventHandler(encoder_OnStop);
        }

        public void AddVideoFile(string source, string name, string outputDir, string extension, string profile,
            double cutStart, double cutStop)
        {
            // The encoder takes the output folder before the name, the reverse of this method's
            // parameter order.
            encoder.AddFileJob(source, outputDir, name, extension, profile, cutStart, cutStop);
        }

        public void AddVideoDVD(string folder, int title, string outputDir, double startSeconds, double stopSeconds,
            int languageStreamID, int subpictureStreamID, string name, string extension, string profile,
            double cutStart, double cutStop)
        {
            // Arguments pass through in this method's own order; here, unlike AddFileJob,
            // outputDir comes before name.
            encoder.AddDVDJob(folder, title, outputDir, startSeconds, stopSeconds, languageStreamID, subpictureStreamID,
                name, extension, profile, cutStart, cutStop);
        }

        public void Run()
        {
            encoder.Run();
        }

        /// <summary>
        /// Stops a running conversion, which then raises stop; does nothing when idle.
        /// </summary>
        public void Abort()
        {
            encoder.Abort();
        }

        private void encoder_OnProgress(int lJobsProgress, int lJobProgress, int lSegmentProgress, int lJobNumber, int lJobsCount,
            long llDestFileSize, long llFullDestSize, string bstrDestFileName, string bstrSourceFileName, int bIsMediaFile, int bIsDVD,
            int lPassIndex, int lTotalPassNumber)
        {
            // Without subscribers the callback is dropped and no event-args object is built;
            // otherwise all thirteen encoder values are copied into it unchanged.
            if (OnMediaConverterProgress != null)
                OnMediaConverterProgress(this, new MediaConverterProgressEventArgs(lJobsProgress, lJobProgress, lSegmentProgress,
                    lJobNumber, lJobsCount, llDestFileSize, llFullDestSize, bstrDestFileName, bstrSourceFileName, bIsMediaFile, bIsDVD,
                    lPassIndex, lTotalPassNumber));
        }

        private void encoder_OnStop(int lResultCode)
        {
            // The encoder's result code is passed on as is; this wrapper does not interpret it.
            if (OnMediaConverterStop != null)
                OnMediaConverterStop(this, new MediaConverterStopEventArgs(lResultCode));
        }
    }
}
