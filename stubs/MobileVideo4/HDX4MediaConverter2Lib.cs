// STAND-IN for the HDX4 video encoder COM component (an engine), which can't be had here. It does
// not encode: for each queued job it writes <outputDir><name>.<extension> from the source's bytes
// on a worker thread, raising progress (0 to 1000, over the job and over all jobs) and then stop;
// an abort ends the run early. On Windows, the component's interop assembly takes its place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace HDX4MediaConverter2Lib
{
    public delegate void _IMediaConverter2Events_OnProgressEventHandler(int lJobsProgress, int lJobProgress, int lSegmentProgress,
        int lJobNumber, int lJobsCount, long llDestFileSize, long llFullDestSize, string bstrDestFileName, string bstrSourceFileName,
        int bIsMediaFile, int bIsDVD, int lPassIndex, int lTotalPassNumber);

    public delegate void _IMediaConverter2Events_OnStopEventHandler(int lResultCode);

    public class CMediaConverter2Class
    {
        public const int RESULT_DONE = 0;
        public const int RESULT_ABORTED = 1;
        public const int RESULT_ERROR = 2;

        private class Job
        {
            public string Source;
            public string Destination;
            public bool IsDVD;
        }

        private readonly List<Job> jobs = new List<Job>();
        private readonly object jobsLock = new object();
        private Thread worker = null;
        private volatile bool abort = false;

        public event _IMediaConverter2Events_OnProgressEventHandler OnProgress;
        public event _IMediaConverter2Events_OnStopEventHandler OnStop;

        public void AddFileJob(string bstrSource, string bstrOutputDir, string bstrName, string bstrExtension, string bstrProfile,
            double dCutStart, double dCutStop)
        {
            AddJob(bstrSource, bstrOutputDir, bstrName, bstrExtension, false);
        }

        public void AddDVDJob(string bstrDVD, int lTitle, string bstrOutputDir, double dStartTime, double dStopTime,
            int lAudioStreamID, int lSubpictureStreamID, string bstrName, string bstrExtension, string bstrProfile,
            double dCutStart, double dCutStop)
        {
            AddJob(bstrDVD, bstrOutputDir, bstrName, bstrExtension, true);
        }

        private void AddJob(string source, string outputDir, string name, string extension, bool isDVD)
        {
            lock (jobsLock)
            {
                jobs.Add(new Job() { Source = source, Destination = outputDir + name + "." + extension, IsDVD = isDVD });
            }
        }

        /// <summary>
        /// Starts the queued jobs on a worker thread and returns at once.
        /// </summary>
        public void Run()
        {
            List<Job> run;
            lock (jobsLock)
            {
                if (worker != null || jobs.Count == 0)
                    return;
                run = new List<Job>(jobs);
                jobs.Clear();
                abort = false;
                worker = new Thread(delegate () { Work(run); });
                worker.IsBackground = true;
            }
            worker.Start();
        }

        public void Abort()
        {
            lock (jobsLock)
            {
                jobs.Clear();
                if (worker != null)
                    abort = true;
            }
        }

        private void Work(List<Job> run)
        {
            int result = RESULT_DONE;
            for (int i = 0; i < run.Count && result == RESULT_DONE; i++)
            {
                try
                {
                    result = Convert(run[i], i, run.Count);
                }
                catch (Exception)
                {
                    result = RESULT_ERROR;
                }
            }
            lock (jobsLock)
            {
                worker = null;
            }
            if (OnStop != null)
                OnStop(result);
        }

        private int Convert(Job job, int jobNumber, int jobsCount)
        {
            byte[] buffer = new byte[64 * 1024];
            using (FileStream source = new FileStream(job.Source, FileMode.Open, FileAccess.Read))
            using (FileStream destination = new FileStream(job.Destination, FileMode.Create, FileAccess.Write))
            {
                long total = source.Length;
                long written = 0;
                int read;
                do
                {
                    if (abort)
                        return RESULT_ABORTED;
                    read = source.Read(buffer, 0, buffer.Length);
                    destination.Write(buffer, 0, read);
                    written += read;
                    int jobProgress = total > 0 ? (int)(written * 1000 / total) : 1000;
                    int jobsProgress = (jobNumber * 1000 + jobProgress) / jobsCount;
                    if (OnProgress != null)
                        OnProgress(jobsProgress, jobProgress, jobProgress, jobNumber, jobsCount, written, total, job.Destination, job.Source,
                            job.IsDVD ? 0 : 1, job.IsDVD ? 1 : 0, 0, 1);
                }
                while (read > 0);
            }
            return RESULT_DONE;
        }
    }
}
