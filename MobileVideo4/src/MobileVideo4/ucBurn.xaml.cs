/*
 * Builds the burn list from dialogs and drag-and-drop and sizes each entry: a file by its length,
 * a folder by summing every file beneath it. A WAV file also gets a duration from its header.
 * UpdateCapacity keeps the capacity bar and the Burn button in step with the list and the selected
 * drive, and is called after every change. A burn fills and shows MainWindow's burn progress panel
 * and then starts the drive. The drive's events are queued on the dispatcher before they touch
 * that panel. The chosen burner is saved on each selection and restored by Init.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BurnAudio;
using DiscBurner;
using Ralbevel.ApplicationUtils;

namespace MobileVideo4
{
    /// <summary>
    /// The burn panel: the burner drives, the files and folders to burn with their capacity, and
    /// the burn itself, reported into the burn progress panel.
    /// </summary>
    public partial class ucBurn : UserControl
    {
        /// <summary>
        /// Shell call used only by GetFileIcon to fetch the icon the shell shows for a path.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// Frees the icon handle returned by SHGetFileInfo once a bitmap has been made from it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// SHGFI_ICON asks for an icon handle; the large-icon flag is zero, so ORing it in leaves
        /// the default large size.
        /// </summary>
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;

        /// <summary>
        /// Taken from the application in the constructor; the burn and back buttons reach
        /// MainWindow's panels and buttons through it.
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// Set when a burn starts; drive_BurnProgress measures elapsed time from it to estimate the
        /// time remaining.
        /// </summary>
        DateTime dtBurnStart;

        public ucBurn()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            // Handlers are attached to every drive found, not only the selected one, so events
            // from any drive update the progress panel.
            foreach (BurnerDrive drive in BurnerDrive.GetDrives())
            {
                drive.BurnProgress += new BurnProgressEventHandler(drive_BurnProgress);
                drive.BurnCompleted += new BurnCompletedEventHandler(drive_BurnCompleted);
                devicesComboBox.Items.Add(drive);
            }
            txtVolumeLabel.Text = "MOBILEVIDEO";
            // No drive is selected yet, so capacity shows as zero and Burn stays disabled until
            // Init or a selection picks a drive.
            UpdateCapacity();
        }

        /// <summary>
        /// Selects the burner used last.
        /// </summary>
        public void Init()
        {
            // Null when no burner was saved; then nothing matches and index 0, the first drive, is
            // used.
            string lastBurner = AppHelper.Instance.GetRegistryString("Burn", "Burner", null);
            int index = 0;
            for (int i = 0; i < devicesComboBox.Items.Count; i++)
            {
                // Drives are matched by their ToString text, the same text the selection handler
                // saves; with duplicate names the last match wins.
                if (devicesComboBox.Items[i].ToString() == lastBurner)
                {
                    index = i;
                }
            }
            if (devicesComboBox.HasItems)
            {
                // Changing the index raises SelectionChanged, which saves the burner again and
                // refreshes the capacity.
                devicesComboBox.SelectedIndex = index;
            }
        }

        private void devicesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (devicesComboBox.SelectedItem != null)
            {
                // Saved under the Burn settings key so Init can select the same drive next time.
                AppHelper.Instance.SetRegistryString("Burn", "Burner", devicesComboBox.SelectedItem.ToString());
            }
            // Runs even when the selection is cleared, so capacity then falls back to zero and
            // Burn is disabled.
            UpdateCapacity();
        }

        private void BtnAddFiles_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (string file in fileDialog.FileNames)
                {
                    // AddItem skips any path that no longer exists when it runs.
                    AddItem(file);
                }
            }
        }

        private void BtnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlgFolder = new System.Windows.Forms.FolderBrowserDialog();
            dlgFolder.ShowNewFolderButton = false;
            if (dlgFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The folder becomes a single item whose size is the sum of its contents.
                AddItem(dlgFolder.SelectedPath);
            }
        }

        private void burnList_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                foreach (string path in (string[])e.Data.GetData(DataFormats.FileDrop))
                {
                    // Dropped paths may be files or folders; AddItem tells them apart.
                    AddItem(path);
                }
            }
        }

        /// <summary>
        /// Adds an item only for an existing folder or file; any other path, or a folder that
        /// cannot be fully enumerated, adds nothing. FilePath and FileLink both hold the full path.
        /// </summary>
        private void AddItem(string path)
        {
            ucBurnItem item = new ucBurnItem();
            item.FilePath = path;
            item.FileLink = path;
            // Trailing separators are trimmed first because GetFileName returns an empty string
            // for C:\Videos\; after trimming it returns Videos.
            item.FileName = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

            if (Directory.Exists(path))
            {
                item.IsFolder = true;
                long size = 0;
                try
                {
                    // Walks all subfolders; if any part cannot be read the exception skips the
                    // whole folder rather than adding it with a partial size.
                    foreach (FileInfo fi in new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories))
                    {
                        size += fi.Length;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucBurn");
                    return;
                }
                item.lSize = size;
            }
            else if (File.Exists(path))
            {
                item.lSize = new FileInfo(path).Length;
                // Example: movie.mp4 gives MP4; a file without an extension gives an empty format.
                item.FileFormat = Path.GetExtension(path).TrimStart('.').ToUpper();
                item.FileIcon = GetFileIcon(path);
                // Only WAV files get a duration here; other files keep none.
                if (item.FileFormat == "WAV")
                {
                    ReadWaveDuration(item);
                }
            }
            else
            {
                return;
            }
            // Formatted only after lSize is known, so folders and files share this display step.
            item.FileSize = FormatSize(item.lSize);

            burnList.Items.Add(item);
            UpdateCapacity();
        }

        /// <summary>
        /// Returns the shell's icon for the path as a WPF bitmap, or null when the shell gives no
        /// icon or the call throws.
        /// </summary>
        private BitmapSource GetFileIcon(string path)
        {
            try
            {
                SHFILEINFO info = new SHFILEINFO();
                SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_LARGEICON);
                if (info.hIcon != IntPtr.Zero)
                {
                    BitmapSource icon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // The handle is destroyed right after the bitmap is made from it, so each call
                    // frees the icon it received.
                    DestroyIcon(info.hIcon);
                    return icon;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ucBurn");
            }
            return null;
        }

        /// <summary>
        /// Reads the WAV header from the start of the file: the duration is the data size over the
        /// byte rate.
        /// </summary>
        private void ReadWaveDuration(ucBurnItem item)
        {
            try
            {
                // The buffer is exactly as long as the marshalled header structure, so one read
                // fills every field PtrToStructure maps.
                byte[] bytes = new byte[Marshal.SizeOf(typeof(WAV_HEADER))];
                using (FileStream fs = new FileStream(item.FilePath, FileMode.Open, FileAccess.Read))
                {
                    // A short read leaves the item without a duration.
                    if (fs.Read(bytes, 0, bytes.Length) < bytes.Length)
                    {
                        return;
                    }
                }
                // The array is pinned so its address stays fixed while PtrToStructure copies the
                // bytes into the structure, then released at once.
                GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                WAV_HEADER header = (WAV_HEADER)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(WAV_HEADER));
                handle.Free();

                // "RIFF" and "WAVE", read as little-endian Int32
                if (header.chunkID != 0x46464952 || header.format != 0x45564157 || header.byteRate <= 0)
                {
                    return;
                }
                // Set only after the header checks pass, so IsWave marks items that have a valid
                // duration.
                item.IsWave = true;
                // Whole seconds, truncated by integer division: 10,000,000 data bytes at a byte
                // rate of 176,400 give 56 seconds.
                item.lDuration = (long)header.dataChunkSize / header.byteRate;
                // 56 seconds is shown as 00:00:56.
                item.FileDuration = TimeSpan.FromSeconds(item.lDuration).ToString(@"hh\:mm\:ss");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ucBurn");
            }
        }

        private static string FormatSize(long size)
        {
            // Binary megabytes with one decimal: 1,572,864 bytes show as 1.5 MB.
            return (size / (1024.0 * 1024.0)).ToString("F1") + " MB";
        }

        /// <summary>
        /// Shows the items' total size against the disc's capacity; burning is possible only with
        /// items that fit.
        /// </summary>
        public void UpdateCapacity()
        {
            long used = 0;
            foreach (object o in burnList.Items)
            {
                used += ((ucBurnItem)o).lSize;
            }

            BurnerDrive drive = devicesComboBox.SelectedItem as BurnerDrive;
            // With no selected drive the capacity counts as zero, so any items show as over
            // capacity and Burn stays disabled.
            long capacity = drive != null ? drive.Capacity : 0;

            txtCapacity.Text = FormatSize(used) + " / " + FormatSize(capacity);
            // The bar is capped at 100: 900 MB on a 700 MB disc gives 128.6, shown as 100.
            progressCapacity.Value = capacity > 0 ? Math.Min(100.0, used * 100.0 / capacity) : 0;
            // Red marks more data than the disc holds; otherwise the application's main colour
            // resource is used.
            progressCapacity.Foreground = used > capacity ? Brushes.Red : (Brush)FindResource("Brush_GuiMainColor");

            // Burn needs a drive that is not already burning and a non-empty list that fits; an
            // exactly full disc is allowed.
            BtnBurn.IsEnabled = drive != null && !drive.IsBurning && used > 0 && used <= capacity;
        }

        private void BtnBurn_Click(object sender, RoutedEventArgs e)
        {
            BurnerDrive drive = devicesComboBox.SelectedItem as BurnerDrive;
            if (drive == null)
            {
                return;
            }

            List<string> paths = new List<string>();
            foreach (object o in burnList.Items)
            {
                // Paths are passed in list order.
                paths.Add(((ucBurnItem)o).FilePath);
            }

            // The panel is reset before the drive starts, so the first progress event lands on a
            // cleared panel.
            ucBurnProgress progress = mainWindow.ctrlBurnProgress;
            dtBurnStart = DateTime.Now;
            progress.txtStatus.Text = "Burning " + txtVolumeLabel.Text + " on " + drive.Name;
            progress.progressAll.Value = 0;
            progress.txtProgressAll.Text = "0%";
            progress.txtTimeStart.Text = dtBurnStart.ToString("HH:mm:ss");
            progress.txtTimeRemaining.Text = "00:00:00";
            progress.gridBtnDone.Visibility = Visibility.Collapsed;
            progress.gridBtnCancel.Visibility = Visibility.Visible;

            mainWindow.btnSettings.IsEnabled = false;
            mainWindow.btnBurn.IsEnabled = false;
            mainWindow.SlideTo(progress);

            drive.Burn(txtVolumeLabel.Text, paths.ToArray());
            // Called after Burn so the Burn button reflects the drive's IsBurning state.
            UpdateCapacity();
        }

        /// <summary>
        /// Cancels through whichever drive is selected at the time of the call; with no drive
        /// selected it does nothing.
        /// </summary>
        public void CancelBurn()
        {
            BurnerDrive drive = devicesComboBox.SelectedItem as BurnerDrive;
            if (drive != null)
            {
                drive.Cancel();
            }
        }

        private void drive_BurnProgress(long bytesWritten, long bytesTotal)
        {
            // The update is queued on this control's dispatcher so it runs on the UI thread,
            // whichever thread raised the event.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                ucBurnProgress progress = mainWindow.ctrlBurnProgress;
                // A zero total counts as 100% instead of dividing by zero.
                double percent = bytesTotal > 0 ? bytesWritten * 100.0 / bytesTotal : 100.0;
                progress.progressAll.Value = percent;
                progress.txtProgressAll.Text = (int)percent + "%";
                // At 0% there is no rate yet, so the previous estimate stays.
                if (percent > 0)
                {
                    TimeSpan elapsed = DateTime.Now - dtBurnStart;
                    // Linear estimate: after 120 seconds at 25%, remaining is 120 / 25 * 75 = 360
                    // seconds, shown as 00:06:00.
                    TimeSpan remaining = TimeSpan.FromSeconds(elapsed.TotalSeconds / percent * (100.0 - percent));
                    progress.txtTimeRemaining.Text = remaining.ToString(@"hh\:mm\:ss");
                }
            }));
        }

        private void drive_BurnCompleted(bool cancelled, string error)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                ucBurnProgress progress = mainWindow.ctrlBurnProgress;
                // Cancellation takes precedence over an error message; success is reported only
                // when neither is set.
                if (cancelled)
                {
                    progress.txtStatus.Text = "The burn was cancelled.";
                }
                else if (error != null)
                {
                    progress.txtStatus.Text = "The burn failed: " + error;
                }
                else
                {
                    progress.txtStatus.Text = "The disc is done.";
                    progress.progressAll.Value = 100;
                    progress.txtProgressAll.Text = "100%";
                }
                // Every outcome clears the remaining time and swaps Cancel for Done.
                progress.txtTimeRemaining.Text = "00:00:00";
                progress.gridBtnDone.Visibility = Visibility.Visible;
                progress.gridBtnCancel.Visibility = Visibility.Collapsed;
                // Refreshes Burn so it can be used again once the drive no longer reports that it
                // is burning.
                UpdateCapacity();
            }));
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SlideTo(mainWindow.ctrlInputList);
        }
    }
}
