/*
 * Runs MediaConverter end to end on a 1 MB file of seeded random bytes, in a temporary folder
 * created anew for each test and deleted in Dispose. Each test waits on a ManualResetEvent that
 * the stop handler sets. One test checks a finished file job: last progress 1000, result code 0
 * and an output byte-identical to the input. The other checks that Abort called from the progress
 * handler ends a DVD job early, with a nonzero code and a single stop event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MediaConverterWrapper;
using Xunit;

namespace MobileVideo4.Tests
{
    public class MediaConverterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mv4-" + Guid.NewGuid().ToString("N"));
        private readonly string outputDir;
        private readonly string source;

        public MediaConverterTests()
        {
            Directory.CreateDirectory(folder);
            // The folder is passed with a trailing separator. The expected output is that folder
            // plus the name and extension given to AddVideoFile, here clip.mp4.
            outputDir = folder + Path.DirectorySeparatorChar;
            source = Path.Combine(folder, "clip.avi");
            byte[] data = new byte[1024 * 1024];
            // The fixed seed 4 gives the same input bytes on every run.
            new Random(4).NextBytes(data);
            File.WriteAllBytes(source, data);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RunRaisesProgressAndThenStopWithTheOutputWritten()
        {
            MediaConverter converter = new MediaConverter();
            List<int> progress = new List<int>();
            string outputFile = null;
            ManualResetEvent stopped = new ManualResetEvent(false);
            int resultCode = -1;
            converter.OnMediaConverterProgress += (s, e) => { progress.Add(e.Progress); outputFile = e.OutputFile; };
            converter.OnMediaConverterStop += (s, e) => { resultCode = e.ResultCode; stopped.Set(); };

            converter.AddVideoFile(source, "clip", outputDir, "mp4", "<Profile/>", 0, 0);
            converter.Run();

            // The ten-second limit makes a missing stop event fail the test instead of hanging it.
            Assert.True(stopped.WaitOne(10000));
            Assert.Equal(0, resultCode);
            Assert.Equal(1000, progress[progress.Count - 1]);
            Assert.Equal(Path.Combine(folder, "clip.mp4"), outputFile);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(outputFile));
        }

        [Fact]
        public void AbortStopsARunningJobAndIsHarmlessWhenIdle()
        {
            MediaConverter converter = new MediaConverter();
            ManualResetEvent stopped = new ManualResetEvent(false);
            int stops = 0;
            int resultCode = -1;
            converter.OnMediaConverterProgress += (s, e) => converter.Abort();
            converter.OnMediaConverterStop += (s, e) => { stops++; resultCode = e.ResultCode; stopped.Set(); };

            // Abort with nothing running must neither raise a stop event nor keep the later job
            // from running.
            converter.Abort();
            converter.AddVideoDVD(source, 0, outputDir, 0, -1, 128, -1, "title", "mp4", "<Profile/>", 0, 0);
            converter.Run();

            Assert.True(stopped.WaitOne(10000));
            Assert.NotEqual(0, resultCode);
            // An output shorter than the 1 MB input shows the job stopped partway.
            Assert.True(new FileInfo(Path.Combine(folder, "title.mp4")).Length < new FileInfo(source).Length);
            // The pause gives a second, late stop event time to arrive before the count is
            // checked.
            Thread.Sleep(100);
            Assert.Equal(1, stops);
        }
    }
}
