/*
 * Runs a batch conversion of the selected entries in the main window's input list, one entry at a
 * time, and shows its progress. StartConvert counts the selected entries, loads the chosen output
 * profile into g_sProfile and g_sExtension, switches the buttons and panel, then calls
 * ConvertInputList. ConvertInputList finds the next selected entry from iCurConvertIndex on,
 * copies its metadata into the sCurMeta fields and hands the entry to the encoder. The encoder's
 * progress and stop events are moved onto the UI thread. Progress updates the bars, the remaining
 * time and sCurConvertPath; a stop writes the metadata tags into that output file, advances the
 * index and calls ConvertInputList again. When no selected entry is left, or after a cancel,
 * ConvertInputList resets the display and can shut the computer down.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Resources;
using System.Windows.Markup;
using MediaConverterWrapper;

namespace MobileVideo4
{
    /// <summary>
    /// Interaction logic for ucConvert.xaml
    /// </summary>
    public partial class ucConvert : UserControl
    {
        /// <summary>
        /// Wires up the single encoder instance used for every item in a batch. Its stop handler is
        /// what drives the batch forward, since StartConvert only starts the first item.
        /// </summary>
        public ucConvert()
        {
            InitializeComponent();
            // Every access to the input list, output path, profile and main-window buttons below
            // goes through this reference, so the control relies on the application's main window
            // being a MainWindow.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            cEncoder = new MediaConverter();
            // The handlers check thread access before touching controls, so these events may be
            // raised on a thread other than the UI thread.
            cEncoder.OnMediaConverterProgress += new MediaConverterWrapper.MediaConverterProgressEventHandler(cEncoder_OnMediaConverterProgress);
            cEncoder.OnMediaConverterStop += new MediaConverterWrapper.MediaConverterStopEventHandler(cEncoder_OnMediaConverterStop);
        }
        MainWindow mainWindow;
        public MediaConverter cEncoder;

        //Class-internal

        bool bConverting = false;
        /// <summary>
        /// Set by BtnCancel_Click before aborting. Once true, OnConvertStop skips tagging and
        /// ConvertInputList finishes the batch instead of starting another item.
        /// </summary>
        bool bConvertCanceled = false;
        /// <summary>
        /// Number of selected entries counted in StartConvert; the overall progress bar spans
        /// iSelectedAll * 100.
        /// </summary>
        int iSelectedAll = 0;
        /// <summary>
        /// One-based position of the running entry among the selected ones, raised in
        /// ConvertInputList before each item starts.
        /// </summary>
        int iSelectedCur = 0;
        /// <summary>
        /// Index into the input list's Items, counting unselected entries too; OnConvertStop moves
        /// it past the finished item before the next scan.
        /// </summary>
        int iCurConvertIndex = 0;
        /// <summary>
        /// Output file path reported by the encoder's progress events; OnConvertStop tags this file
        /// and the cancel branch of ConvertInputList deletes it.
        /// </summary>
        string sCurConvertPath = null;

        /// <summary>
        /// Profile XML as text, with the stereo choice forced to 0, passed to the encoder for every
        /// item of the batch.
        /// </summary>
        string g_sProfile = "";
        string g_sExtension = "";
        string g_sFormat = "";

        /// <summary>
        /// Metadata of the running entry, copied in ConvertInputList and read by TagWrite when that
        /// entry stops; all seven are cleared after each stop.
        /// </summary>
        string sCurMetaArtist = null;
        string sCurMetaTitle = null;
        string sCurMetaAlbum = null;
        string sCurMetaComment = null;
        string sCurMetaTrack = null;
        string sCurMetaYear = null;
        string sCurMetaCover = null;

        /// <summary>
        /// Taken once per batch, so the remaining time is estimated from the elapsed time of the
        /// whole batch, not of the current item.
        /// </summary>
        DateTime dtConStartTime;
        DateTime dtConCurTime;

        /// <summary>
        /// Does nothing while a batch runs. It checks the list, sets the counters and UI, then
        /// starts only the first item; the rest follow from the encoder's stop events.
        /// </summary>
        public void StartConvert()
        {
            if (bConverting)
                return;
            
            // ERROR: InputList is empty
            if (mainWindow.ctrlInputList.inputList.Items.Count <= 0)
            {
                string sMessage = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_NO_ENTRIES_FOUND");
                mainWindow.appAssembly.ShowMessageDialog(sMessage, 
                                                        Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageDialogButtons.ButtonOk, 
                                                        Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageBoxImage.Warning);
                return;
            }

            // Reset the progress controls
            txtConvertFile.Text = "";
            txtConvertFormat.Text = "";
            progressCurrent.Value = 0;
            progressAll.Value = 0;
            txtProgressAll.Text = "0%";
            txtTimeStart.Text = "00:00:00";
            txtTimeRemaining.Text = "00:00:00";

            // How much items are selected?
            iSelectedAll = 0;
            iSelectedCur = 0;
            sCurConvertPath = null;
            iCurConvertIndex = 0;
            // Uses the same three exact-type tests as the scan in ConvertInputList, so
            // iSelectedAll matches the number of items converted if the selection does not change
            // meanwhile. Entries of any other type, derived types included, are neither counted
            // nor converted.
            for (int i = 0; i < mainWindow.ctrlInputList.inputList.Items.Count; i++)
            {
                if (mainWindow.ctrlInputList.inputList.Items[i].GetType() == typeof(ucInputItem))
                    if (((ucInputItem)mainWindow.ctrlInputList.inputList.Items[i]).IsItemSelected)
                        iSelectedAll++;
                if (mainWindow.ctrlInputList.inputList.Items[i].GetType() == typeof(ucInputDVDTitle))
                    if (((ucInputDVDTitle)mainWindow.ctrlInputList.inputList.Items[i]).IsItemSelected)
                        iSelectedAll++;
                if (mainWindow.ctrlInputList.inputList.Items[i].GetType() == typeof(ucInputDVDChapter))
                    if (((ucInputDVDChapter)mainWindow.ctrlInputList.inputList.Items[i]).IsItemSelected)
                        iSelectedAll++;
            }

            // ERROR: There are no items selected
            if (iSelectedAll <= 0)
            {
                string sMessage = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_MSG_T0_NO_ENTRIES_SELECTED");
                mainWindow.appAssembly.ShowMessageDialog(sMessage, 
                                                        Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageDialogButtons.ButtonOk, 
                                                        Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageBoxImage.Warning);
                return;
            }

            // Get profile data
            GetProfileString();
            // Shows the profile's sName attribute, or the previous batch's value if that attribute
            // could not be read.
            txtConvertFormat.Text = g_sFormat;

            // Show cancel button, hide done button
            bConverting = true;
            bConvertCanceled = false;
            gridBtnDone.Visibility = Visibility.Collapsed;
            gridBtnCancel.Visibility = Visibility.Visible;
            mainWindow.btnSettings.IsEnabled = false;
            mainWindow.btnBurn.IsEnabled = false;

            // start convert
            dtConStartTime = DateTime.Now;
            // D2 pads each part to two digits, so 9:05:03 shows as 09:05:03.
            string seconds = String.Format("{0:D2}", dtConStartTime.Second);
            string minutes = String.Format("{0:D2}", dtConStartTime.Minute);
            string hours = String.Format("{0:D2}", dtConStartTime.Hour);
            txtTimeStart.Text = hours + ":" + minutes + ":" + seconds;


            // Eliminate pre selection
            mainWindow.ctrlInputList.inputList.SelectedIndex = -1;

            // From here the batch continues through ConvertInputList and OnConvertStop calling
            // each other, one selected item per round.
            mainWindow.SlideTo(mainWindow.ctrlConvert);
            ConvertInputList();
        }

        public void CancelConvert()
        {
            // Done by Convert Button Event
        }

        /// <summary>
        /// Reads the profile file chosen in the output format control into g_sFormat, g_sProfile
        /// and g_sExtension. The stereo change is made only in the loaded XmlDocument. The file on
        /// disk stays as it is, and the edited text reaches the encoder through InnerXml.
        /// </summary>
        void GetProfileString()
        {
            string fileName = mainWindow.ctrlOutputFormat.currentProfile;
            g_sProfile = "";

            XmlDocument xmlProfileDoc = new XmlDocument();
            xmlProfileDoc.Load(fileName);

            XmlElement elemProfile = xmlProfileDoc.DocumentElement;

            try
            {
                // When sName is absent, SelectSingleNode returns null and .Value throws. The catch
                // only traces this, so g_sFormat keeps its former value.
                g_sFormat = elemProfile.SelectSingleNode("@sName").Value;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
            }

            XmlNode eStereoMode = elemProfile.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            // Only the first child under vEncoders is examined; its eStereoMode/@dwUserChoice
            // attribute may be absent, hence the null check below.
            eStereoMode = eStereoMode.FirstChild;
            XmlNode eStereoModeUC = eStereoMode.SelectSingleNode("eStereoMode/@dwUserChoice");

            // Change stereoModeUserChoice to 0 to ensure batch processing
            try
            {
                if (eStereoModeUC != null)
                    eStereoModeUC.Value = "0";
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
            }

            // Extension is pre selected
            XmlNode fileExt = elemProfile.SelectSingleNode("m_CmFile/sFileExt/@defValue");
            string strExt = fileExt.Value;
            // Serialized after the attribute edit above, so the text sent to the encoder carries
            // dwUserChoice set to 0.
            g_sProfile = xmlProfileDoc.InnerXml;
            g_sExtension = strExt;
        }

        /// <summary>
        /// Called once from StartConvert and again after each item stops. It either starts the next
        /// selected item at or after iCurConvertIndex or, when none is left or the batch was
        /// canceled, resets the counters and display and ends the batch.
        /// </summary>
        void ConvertInputList()
        {
            bool bItemFound = false;

            // bItemFound is never changed inside the loop, so the loop ends only through its two
            // breaks.
            while (bItemFound == false)
            {
                // Stop at the end of the list or at the next selected item
                if (mainWindow.ctrlInputList.inputList.Items.Count <= iCurConvertIndex)
                    break;
                if ((mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex].GetType() == typeof(ucInputItem) && ((ucInputItem)mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex]).IsItemSelected) ||
                    (mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex].GetType() == typeof(ucInputDVDTitle) && ((ucInputDVDTitle)mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex]).IsItemSelected) ||
                    (mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex].GetType() == typeof(ucInputDVDChapter) && ((ucInputDVDChapter)mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex]).IsItemSelected))
                    break;

                iCurConvertIndex++;
            }

            // After a cancel, even a remaining selected item falls through to the finishing
            // branch.
            if (mainWindow.ctrlInputList.inputList.Items.Count > iCurConvertIndex && bConvertCanceled == false)
            {
                bConvertCanceled = false;
                // Set again by this item's progress, so its tags go to no earlier item's file
                sCurConvertPath = null;
                // With three selected items, the second one found makes this 2, which
                // OnConvertProgress shows as "2 / 3".
                iSelectedCur++;
                if (mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex].GetType() == typeof(ucInputItem))
                {
                    ucInputItem currentItem = (ucInputItem)mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex];
                    
                    // Copied before the run starts because TagWrite reads these fields, not the
                    // item, when the stop event arrives.
                    sCurMetaArtist = currentItem.MetaArtist;
                    sCurMetaTitle = currentItem.MetaTitle;
                    sCurMetaAlbum = currentItem.MetaAlbum;
                    sCurMetaComment = currentItem.MetaComment;
                    sCurMetaTrack = currentItem.MetaTrack;
                    sCurMetaYear = currentItem.MetaYear;
                    sCurMetaCover = currentItem.CoverLink;

                    ConvertCurFile(currentItem);
                }
                if (mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex].GetType() == typeof(ucInputDVDTitle))
                {
                    ucInputDVDTitle currentTitle = (ucInputDVDTitle)mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex];
                    
                    sCurMetaArtist = currentTitle.MetaArtist;
                    sCurMetaTitle = currentTitle.MetaTitle;
                    sCurMetaAlbum = currentTitle.MetaAlbum;
                    sCurMetaComment = currentTitle.MetaComment;
                    sCurMetaTrack = currentTitle.MetaTrack;
                    sCurMetaYear = currentTitle.MetaYear;
                    sCurMetaCover = currentTitle.CoverLink;

                    ConvertDVDTitle(currentTitle);
                }
                if (mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex].GetType() == typeof(ucInputDVDChapter))
                {
                    ucInputDVDChapter currentChapter = (ucInputDVDChapter)mainWindow.ctrlInputList.inputList.Items[iCurConvertIndex];

                    sCurMetaArtist = currentChapter.MetaArtist;
                    sCurMetaTitle = currentChapter.MetaTitle;
                    sCurMetaAlbum = currentChapter.MetaAlbum;
                    sCurMetaComment = currentChapter.MetaComment;
                    sCurMetaTrack = currentChapter.MetaTrack;
                    sCurMetaYear = currentChapter.MetaYear;
                    sCurMetaCover = currentChapter.CoverLink;

                    ConvertDVDChapter(currentChapter);
                }
            }
            else
            {
                // bConvertCanceled
                if (bConvertCanceled)
                {
                    // Delete output file
                    try
                    {
                        // Holds the file of the aborted item as reported by its last progress
                        // event. If no progress event came, the path is null, File.Delete throws,
                        // and the exception is only traced.
                        System.IO.File.Delete(sCurConvertPath);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
                    }
                }

                // When there is nothing to do
                iCurConvertIndex = 0;
                // The counters are cleared so the next StartConvert begins fresh; the overall text
                // reads 100% even after a cancel.
                iSelectedAll = 0;
                iSelectedCur = 0;
                progressCurrent.Value = 0;
                progressAll.Value = 0;
                txtProgressAll.Text = "100%";
                txtTimeRemaining.Text = "00:00:00";
                sCurConvertPath = null;
                bConverting = false;
                gridBtnDone.Visibility = Visibility.Visible;
                gridBtnCancel.Visibility = Visibility.Collapsed;

                // Clears the taskbar progress set in OnConvertProgress.
                mainWindow.TaskbarItemInfo.ProgressValue = 0;
                mainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;

                // Shutdown
                if (checkBoxShutdown.IsChecked == true)
                    System.Diagnostics.Process.Start("Shutdown", "-s -f -t 0");
                
            }
        }

        /// <summary>
        /// Queues one plain file with the batch profile and extension plus the item's cut range,
        /// then runs the encoder.
        /// </summary>
        void ConvertCurFile(ucInputItem curItem)
        {
            string outputDir = mainWindow.ctrlInputList.txtOutputPath.Text;
            // Appends a backslash so the encoder gets a directory ending in a separator; for
            // example, "Videos" becomes "Videos\".
            if (!outputDir.EndsWith("\\"))
                outputDir = outputDir + "\\";

            cEncoder.AddVideoFile(
                curItem.FileLink, curItem.FileName,
                outputDir, g_sExtension,
                g_sProfile,
                curItem.dCutStartPosition, curItem.dCutStopPosition);

            try
            {
                cEncoder.Run();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
                // No stop event follows, so the batch goes on from here.
                OnConvertStop();
            }

        }

        /// <summary>
        /// Queues one DVD title with the chosen audio language and subpicture track, then runs the
        /// encoder. ConvertDVDChapter repeats these steps for chapter entries.
        /// </summary>
        void ConvertDVDTitle(ucInputDVDTitle curTitle)
        {
            double dStartTime = 0;
            double dStopTime = 0;

            // With no chapters, the range comes from the entry's own start and duration divided by
            // 10,000,000: a start of 300,000,000 and a duration of 600,000,000 give 30.0 to 90.0.
            // Otherwise the fixed pair 0 and -1 is passed.
            if (curTitle.iNumberOfChapters == 0)
            {
                dStartTime = curTitle.lStartTime / 10000000.0;
                dStopTime = (curTitle.lStartTime + curTitle.lDuration) / 10000000.0;
            }
            else
            {
                dStartTime = 0;
                dStopTime = -1;
            }

            // The selected positions index the ID collections; the stored IDs, not the positions,
            // go to the encoder.
            int iCurLanguageIndex = (int)curTitle.ColLanguageIDs[curTitle.iSelectedLanguage];
            int iCurSubpictureIndex = (int)curTitle.ColSubpictureIDs[curTitle.iSelectedSubpicture];

            // Trim output path string
            string outputDir = mainWindow.ctrlInputList.txtOutputPath.Text;
            if (!outputDir.EndsWith("\\"))
                outputDir = outputDir + "\\";

            cEncoder.AddVideoDVD(
                    curTitle.FileLink, curTitle.iTitle,
                    outputDir,
                    dStartTime, dStopTime,
                    iCurLanguageIndex, iCurSubpictureIndex,
                    curTitle.FileName, g_sExtension,
                    g_sProfile,
                    curTitle.dCutStartPosition, curTitle.dCutStopPosition);

            try
            {
                cEncoder.Run();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
                // No stop event follows, so the batch goes on from here.
                OnConvertStop();
            }

        }

        /// <summary>
        /// Same steps as ConvertDVDTitle, using the chapter entry's fields; keep the two in step
        /// when changing how ranges or tracks are passed.
        /// </summary>
        void ConvertDVDChapter(ucInputDVDChapter curChapter)
        {
            double dStartTime = 0;
            double dStopTime = 0;

            // Same range rule as in ConvertDVDTitle: the range is computed only when the entry
            // reports no chapters.
            if (curChapter.iNumberOfChapters == 0)
            {
                dStartTime = curChapter.lStartTime / 10000000.0;
                dStopTime = (curChapter.lStartTime + curChapter.lDuration) / 10000000.0;
            }
            else
            {
                dStartTime = 0;
                dStopTime = -1;
            }

            int iCurLanguageIndex = (int)curChapter.ColLanguageIDs[curChapter.iSelectedLanguage];
            int iCurSubpictureIndex = (int)curChapter.ColSubpictureIDs[curChapter.iSelectedSubpicture];

            // Trim output path string
            string outputDir = mainWindow.ctrlInputList.txtOutputPath.Text;
            if (!outputDir.EndsWith("\\"))
                outputDir = outputDir + "\\";

            cEncoder.AddVideoDVD(
                    curChapter.FileLink, curChapter.iTitle,
                    outputDir,
                    dStartTime, dStopTime,
                    iCurLanguageIndex, iCurSubpictureIndex,
                    curChapter.FileName, g_sExtension,
                    g_sProfile,
                    curChapter.dCutStartPosition, curChapter.dCutStopPosition);

            try
            {
                cEncoder.Run();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
                // No stop event follows, so the batch goes on from here.
                OnConvertStop();
            }
        }

        /// <summary>
        /// When raised off the UI thread, the handler posts itself again through the Dispatcher
        /// with the same sender and arguments. The second call passes CheckAccess and runs
        /// OnConvertStop on the UI thread. BeginInvoke returns at once, so the raising thread does
        /// not wait.
        /// </summary>
        void cEncoder_OnMediaConverterStop(object sender, MediaConverterStopEventArgs e)
        {
            if (mainWindow.ctrlConvert.CheckAccess()) // calling thread owns the control
            {
                OnConvertStop();
                return;
            }
            else
            {
                mainWindow.ctrlConvert.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new MediaConverterWrapper.MediaConverterStopEventHandler(cEncoder_OnMediaConverterStop),
                        sender, new object[] { e });
            }


        }

        void cEncoder_OnMediaConverterProgress(object sender, MediaConverterWrapper.MediaConverterProgressEventArgs e)
        {
            if (mainWindow.ctrlConvert.CheckAccess()) // calling thread owns the control
            {
                // Integer division: an event value of 537 becomes 53 for the current-item bar.
                int curProgress = e.Progress / 10;
                OnConvertProgress(curProgress, e.OutputFile);
                return;
            }
            else
            {
                mainWindow.ctrlConvert.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal, 
                        new MediaConverterWrapper.MediaConverterProgressEventHandler(cEncoder_OnMediaConverterProgress), 
                        sender, new object[] { e });
            }
            
        }

        /// <summary>
        /// Updates the current and overall bars, the file label, the remaining time and the
        /// taskbar. It also records the output path that OnConvertStop later tags.
        /// </summary>
        public void OnConvertProgress(int iProgressValue, string outputfile)
        {
            sCurConvertPath = outputfile;
            // Keeps only the file name after the last backslash. With no backslash, LastIndexOf
            // gives -1, nothing is removed and the whole string stays.
            string sFile = outputfile.Remove(0, outputfile.LastIndexOf("\\") + 1);
            txtConvertFile.Text = iSelectedCur + " / " + iSelectedAll + ", " + sFile;

            progressCurrent.Value = iProgressValue;

            progressAll.Minimum = 0;
            // With 3 selected items and the second item at 40, Maximum is 300, Value is 140 and
            // the text reads 46%, since 140 / 3 is truncated.
            progressAll.Maximum = iSelectedAll*100;
            progressAll.Value = (iSelectedCur - 1) * 100 + iProgressValue;

            txtProgressAll.Text = (int)(progressAll.Value / iSelectedAll) + "%";

            // Remaining Time
            dtConCurTime = DateTime.Now;
            // Start minus now is the elapsed time with a negative sign, which the sign flip below
            // turns positive.
            TimeSpan timediff = dtConStartTime - dtConCurTime;
            double dRemainingSec = timediff.TotalSeconds;
            double dCurProgress = progressAll.Value / iSelectedAll;
            // At zero overall progress the division is skipped and the previous remaining-time
            // text stays.
            if (dCurProgress > 0)
            {
                // Scales the elapsed time by the share still to do. For example, 60 s elapsed at
                // 46.67% gives -60 / 46.67 * 53.33 = -68.57, so 68 s, shown as 00:01:08.
                double dRemainder = (dRemainingSec / dCurProgress) * (100 - dCurProgress);
                int iRemainingSec = (int)(dRemainder * -1);
                int remainingTime_Min = iRemainingSec / 60;
                iRemainingSec = iRemainingSec % 60;
                int remainingTime_Hou = remainingTime_Min / 60;
                remainingTime_Min = remainingTime_Min % 60;


                string sHours = String.Format("{0:D2}", remainingTime_Hou);
                string sMinutes = String.Format("{0:D2}", remainingTime_Min);
                string sSeconds = String.Format("{0:D2}", iRemainingSec);

                txtTimeRemaining.Text = sHours + ":" + sMinutes + ":" + sSeconds;
            }

            try
            {
                mainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                // Taskbar progress is a fraction from 0 to 1, so 46.67% becomes 0.4667.
                mainWindow.TaskbarItemInfo.ProgressValue = (progressAll.Value / iSelectedAll) / 100;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
            }

        }

        /// <summary>
        /// Runs on the UI thread after each item ends, and is called directly when Run throws. The
        /// order matters: the index moves past the finished item, tags are written while the
        /// sCurMeta fields still hold its data, then the fields are cleared and the next scan
        /// begins.
        /// </summary>
        public void OnConvertStop()
        {
            // reset progress bar
            progressCurrent.Value = 0;
            // Next!
            iCurConvertIndex++;

            if (bConvertCanceled == false)
            {
                // Skipped after a cancel, so the partial file is left for ConvertInputList to
                // delete.
                TagWrite(sCurConvertPath);
            }
            
            sCurMetaArtist = null;
            sCurMetaTitle = null;
            sCurMetaAlbum = null;
            sCurMetaComment = null;
            sCurMetaTrack = null;
            sCurMetaYear = null;
            sCurMetaCover = null;

            ConvertInputList();
        }

        /// <summary>
        /// Writes the stored metadata into the finished file with TagLib. A file TagLib cannot open
        /// is traced and skipped; each later step fails on its own without stopping the rest.
        /// </summary>
        void TagWrite(string filepath)
        {
            TagLib.File tagfile = null;
            try
            {
                tagfile = TagLib.File.Create(filepath);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
                return;
            }

            // Artist
            if (sCurMetaArtist != null)
                tagfile.Tag.Artists = new string[] { sCurMetaArtist };
            // Title
            if (sCurMetaTitle != null)
                tagfile.Tag.Title = sCurMetaTitle;
            // Album
            if (sCurMetaAlbum != null)
                tagfile.Tag.Album = sCurMetaAlbum;
            // Track
            try
            {
                // Convert.ToInt32 returns 0 for a null string, so a missing track writes 0;
                // non-numeric text throws and leaves the tag unchanged.
                tagfile.Tag.Track = (uint)Convert.ToInt32(sCurMetaTrack);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
            }

            // Year
            try
            {
                // Same rule as the track: null writes 0, and non-numeric text keeps the existing
                // year.
                tagfile.Tag.Year = (uint)Convert.ToInt32(sCurMetaYear);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
            }

            // Comment
            if (sCurMetaComment != null)
                tagfile.Tag.Comment = sCurMetaComment;

            // Cover
            if (sCurMetaCover != null && sCurMetaCover != "")
            {
                try
                {
                    // Create an album art picture.
                    TagLib.Picture pic = TagLib.Picture.CreateFromPath(sCurMetaCover);
                    // Replaces any existing pictures with this single cover.
                    tagfile.Tag.Pictures = new TagLib.IPicture[] { pic };
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
                }
            }

            // Save
            try
            {
                // Nothing reaches the disk until Save; the setters above only change the tag in
                // memory.
                tagfile.Save();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "ucConvert");
            }
        }

        private void BtnOpenOutput_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the output folder in Explorer; any failure to start it is ignored without
                // a message.
                System.Diagnostics.Process.Start("explorer.exe", mainWindow.ctrlInputList.txtOutputPath.Text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-enables the main-window buttons disabled in StartConvert and returns to the input
        /// list.
        /// </summary>
        private void BtnDone_Click(object sender, RoutedEventArgs e)
        {
            bConverting = false;
            mainWindow.btnSettings.IsEnabled = true;
            mainWindow.btnBurn.IsEnabled = true;
            mainWindow.SlideTo(mainWindow.ctrlInputList);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The cancel flag is set before Abort, so any stop handling that follows skips tagging
            // and takes the finishing branch of ConvertInputList, which deletes the file at
            // sCurConvertPath.
            bConverting = false;
            bConvertCanceled = true;
            cEncoder.Abort();
            mainWindow.btnSettings.IsEnabled = true;
            mainWindow.btnBurn.IsEnabled = true;
            mainWindow.SlideTo(mainWindow.ctrlInputList);
        }
    }

}
