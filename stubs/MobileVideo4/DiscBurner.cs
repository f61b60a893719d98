// STAND-IN for the machine's disc burner drives (a device), which can't be had here. It offers one
// drive with the capacity of a DVD; "burning" copies the given files and folders, under the volume
// label, into a folder that stands for the disc (the setting Burn\DiscFolder, by default the Disc
// folder in the program's application data), on a worker thread with progress and completion
// events; a cancel stops it.
using System;
using System.IO;
using System.Threading;
using Ralbevel.ApplicationUtils;

namespace DiscBurner
{
    public delegate void BurnProgressEventHandler(long bytesWritten, long bytesTotal);

    public delegate void BurnCompletedEventHandler(bool cancelled, string error);

    public class BurnerDrive
    {
        private static BurnerDrive[] drives = null;

        private readonly string name;
        private readonly long capacity;
        private Thread worker = null;
        private volatile bool cancel = false;
        private long bytesWritten;
        private long bytesTotal;

        public event BurnProgressEventHandler BurnProgress;
        public event BurnCompletedEventHandler BurnCompleted;

        private BurnerDrive(string name, long capacity)
        {
            this.name = name;
            this.capacity = capacity;
        }

        public static BurnerDrive[] GetDrives()
        {
            if (drives == null)
                drives = new BurnerDrive[] { new BurnerDrive("DVD-RW drive", 4700372992L) };
            return drives;
        }

        public string Name
        {
            get { return name; }
        }

        public long Capacity
        {
            get { return capacity; }
        }

        public bool IsBurning
        {
            get { return worker != null; }
        }

        public string DiscFolder
        {
            get { return AppHelper.Instance.GetRegistryString("Burn", "DiscFolder", Path.Combine(AppHelper.Instance.ApplicationDataPath, "Disc")); }
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Starts writing the files and folders under the volume label and returns at once.
        /// </summary>
        public void Burn(string volumeLabel, string[] paths)
        {
            if (worker != null)
                return;
            cancel = false;
            // The disc is one folder directly inside DiscFolder, whatever the label holds.
            string folder = volumeLabel ?? "";
            foreach (char c in Path.GetInvalidFileNameChars())
                folder = folder.Replace(c, '_');
            string disc = Path.Combine(DiscFolder, folder.Trim('.', ' ').Length == 0 ? "DISC" : folder);
            worker = new Thread(delegate () { Work(disc, paths); });
            worker.IsBackground = true;
            worker.Start();
        }

        public void Cancel()
        {
            if (worker != null)
                cancel = true;
        }

        private void Work(string disc, string[] paths)
        {
            bool cancelled = false;
            string error = null;
            try
            {
                if (Directory.Exists(disc))
                    Directory.Delete(disc, true);
                Directory.CreateDirectory(disc);

                bytesWritten = 0;
                bytesTotal = 0;
                foreach (string path in paths)
                    bytesTotal += Directory.Exists(path) ? FolderSize(new DirectoryInfo(path)) : new FileInfo(path).Length;

                foreach (string path in paths)
                {
                    string target = Path.Combine(disc, Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
                    if (Directory.Exists(path))
                        CopyFolder(new DirectoryInfo(path), target);
                    else
                        CopyFile(path, target);
                }
            }
            catch (OperationCanceledException)
            {
                cancelled = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            worker = null;
            if (BurnCompleted != null)
                BurnCompleted(cancelled, error);
        }

        private static long FolderSize(DirectoryInfo folder)
        {
            long size = 0;
            foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
                size += file.Length;
            return size;
        }

        private void CopyFolder(DirectoryInfo source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (FileInfo file in source.GetFiles())
                CopyFile(file.FullName, Path.Combine(target, file.Name));
            foreach (DirectoryInfo folder in source.GetDirectories())
                CopyFolder(folder, Path.Combine(target, folder.Name));
        }

        private void CopyFile(string source, string target)
        {
            byte[] buffer = new byte[256 * 1024];
            using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read))
            using (FileStream output = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (cancel)
                        throw new OperationCanceledException();
                    output.Write(buffer, 0, read);
                    bytesWritten += read;
                    if (BurnProgress != null)
                        BurnProgress(bytesWritten, bytesTotal);
                }
            }
        }
    }
}
