using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Collections.Generic;

using System.IO;
using System.Diagnostics;

using System.Drawing;

using System.Windows.Interop;
using System.Windows.Input;


using Ralbevel.ApplicationUtils;

using MobileVideo4;
using Interop.HDX4MediaPlayer2;

using System.Windows.Forms;

using MediaRevealWrapper;


using static Ralbevel.ApplicationAssembly.EMApplicationAssembly;
using Ralbevel.Localization;




namespace MobileVideo4
{
    public partial class ucInputList
    {

        #region UserControl Constructor
        public string stdFileFilter;
        public string stdFileFilterPlusDvr;

        public MediaRevealWrapper.MediaReveal cMedia = new MediaRevealWrapper.MediaReveal();

        MainWindow mainWindow;

        public ucInputList()
        {
            // Each filter is a description|pattern pair, as the Windows Forms dialog expects. The
            // drop and folder handlers also take a file only if "*" and its extension is one of
            // the patterns in this string.
            stdFileFilter = "*.avi, *.asf, *.flv, *.divx, *.wmv, *.mkv, *.mov, *.mpg, *.mpeg, *.ts, *.mts, *.m2ts, *.mp4, *.3gp, *.3g2" + "|" +
                        "*.avi;*.asf;*.flv;*.divx;*.wmv;*.mkv;*.mov;*.mpg;*.mpeg;*.ts;*.mts;*.m2ts;*.mp4;*.3gp;*.3g2" + "|" +
                        "*.*" + "|" +
                        "*.*"
                        ;

            stdFileFilterPlusDvr = "*.avi, *.asf, *.flv, *.divx, *.wmv, *.mkv, *.mov, *.mpg, *.mpeg, *.ts, *.mts, *.m2ts, *.mp4, *.3gp, *.3g2, *.dvr, *.dat, *.pvr, *.tp0, *.trp, *.tod, *.vro, *.ts4, *.mod" + "|" +
                        "*.avi;*.asf;*.flv;*.divx;*.wmv;*.mkv;*.mov;*.mpg;*.mpeg;*.ts;*.mts;*.m2ts;*.mp4;*.3gp;*.3g2;*.dvr;*.dat;*.pvr;*.tp0;*.trp;*.tod;*.vro;*.ts4;*.mod" + "|" +
                        "*.*" + "|" +
                        "*.*"
                        ;


            this.InitializeComponent();


            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            // For option menu "MyVideos"
            string strOutputPath = null;
            // If the MyVideos lookup throws, the Personal folder is used as a fallback. Any
            // registry value read below takes priority over both.
            try
            {
                // Opionenmne "MyVideos" liefert undefiniertes ergebnis bei manchen PC!!
                // Daher nur bis System.Environment.SpecialFolder.Personal geht klappt es!
                // Achtung! Ist damit leider unabhängig von der Windows Spache.

                // This way works on nearly every PC:
                strOutputPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);
            }
            catch
            {
                strOutputPath = null;
            }

            if (strOutputPath == null)
            {
                // Do not forget the directory for "My Videos":
                try
                {
                    strOutputPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
                catch
                {
                }
            }

            txtOutputPath.Text = strOutputPath;

            // For user defined output directory:
            string sTestOutputPath = AppHelper.Instance.GetRegistryString("Output", "OutputPath", null);
            // A stored user output path replaces the default without checking that it still
            // exists. That check happens only when conversion starts.
            if (sTestOutputPath != null)
            {
                txtOutputPath.Text = sTestOutputPath;
            }
            // Get last paths for dir choose:
            sLastFilesDir = AppHelper.Instance.GetRegistryString("Input", "LastFilesPath", null);
            sLastFolderDir = AppHelper.Instance.GetRegistryString("Input", "LastFolderPath", null);
            sLastCDDir = AppHelper.Instance.GetRegistryString("Input", "LastCDPath", null);
            sLastDVDDir = AppHelper.Instance.GetRegistryString("Input", "LastDVDPath", null);

            // Set highlight colors of listboxen:
            SolidColorBrush myBrush = (SolidColorBrush)this.FindResource("Brush_Gui2ndColor");
            // Overriding HighlightBrushKey in this control's resources recolors the selection
            // highlight of the list boxes inside it.
            this.Resources.Add(System.Windows.SystemColors.HighlightBrushKey, myBrush);
        }
        #endregion
        #region UserControl Initialized
        // wird aufgerufen wenn die Form neu geöffnet wird!!, wird nur einmal aufgerufen!!! Braucht man auch nicht!
        private void UserControl_Initialized(object sender, EventArgs e)
        {
        }


        #endregion


        #region inputList Dropevent
        private void inputList_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop)) // Check if data object can return file list
            {

                string[] filenames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop); // Get file list
                foreach (string filename in filenames)
                {
                    string ex = filename;
                    // With no dot in the path, LastIndexOf gives -1 and Remove(0, 0) keeps the
                    // full path, which matches no pattern of the filter string.
                    int i = ex.LastIndexOf(".");
                    ex = ex.Remove(0, i + 1);
                    // add video files only to playlist:
                    if (Array.IndexOf(stdFileFilter.Replace(" ", "").Split('|', ';', ','), "*." + ex.ToLower()) >= 0)
                    {
                        AddFile(filename);
                    }
                }
            }
        }
        #endregion

        // for opening dir last time:
        string sLastFilesDir;
        string sLastFolderDir;
        string sLastCDDir;
        string sLastDVDDir;

        #region Open Click
        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Filter = stdFileFilter;

            // The stored last directory is used only if it still exists; otherwise the dialog
            // picks its own start folder.
            if (System.IO.Directory.Exists(sLastFilesDir))
            {
                fileDialog.InitialDirectory = sLastFilesDir;
            }

            DialogResult result = fileDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                FileInfo fi = new FileInfo(fileDialog.FileName);
                // The last-used directory is taken from the first selected file. All files in a
                // multi-selection share one folder.
                sLastFilesDir = fi.DirectoryName;
                AppHelper.Instance.SetRegistryString("Input", "LastFilesPath", sLastFilesDir);

                for (int i = 0; i < fileDialog.FileNames.Length; i++)
                {
                    string file = fileDialog.FileNames[i];
                    AddFile(file);
                }
            }
        }
        #endregion

        #region Open Folder Click
        private void BtnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlgFolder = new FolderBrowserDialog();
            dlgFolder.ShowNewFolderButton = false;

            if (System.IO.Directory.Exists(sLastFolderDir))
            {
                dlgFolder.SelectedPath = sLastFolderDir;
            }

            DialogResult result = dlgFolder.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            DirectoryInfo di = new DirectoryInfo(dlgFolder.SelectedPath);
            if (di.Exists == false)
            {
                return;
            }
            sLastFolderDir = dlgFolder.SelectedPath;
            AppHelper.Instance.SetRegistryString("Input", "LastFolderPath", sLastFolderDir);

            // Allow recursive dirs or not.
            FileInfo[] fi = null;

            // This is always true, so folders are always scanned recursively. A subfolder that
            // can't be read, such as a system folder of a drive root, is passed over.
            bool bRecursive = true;

            if (bRecursive == true)
            {
                try
                {
                    fi = GetFilesRecursive(di).ToArray();
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    fi = di.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                }
                catch
                {
                }
            }
            if (fi == null)
            {
                // Dir could not be opened!
                return;
            }

            foreach (FileInfo f in fi)
            {
                // nur Fileendungen die auch abgespielt werden können!
                if (f.Extension.Length > 0 && Array.IndexOf(stdFileFilter.Replace(" ", "").Split('|', ';', ','), "*" + f.Extension.ToLower()) >= 0)
                {
                    string file = f.FullName;
                    AddFile(file);
                }                    
            }
        }

        // The files of a folder and of its subfolders that can be read.
        private static List<FileInfo> GetFilesRecursive(DirectoryInfo di)
        {
            List<FileInfo> files = new List<FileInfo>();
            try
            {
                files.AddRange(di.GetFiles("*.*"));
                foreach (DirectoryInfo sub in di.GetDirectories())
                    files.AddRange(GetFilesRecursive(sub));
            }
            catch
            {
            }
            return files;
        }
        #endregion

        #region inputList Functions

        #region AddFile Function
        private void AddFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            // Check if file exists:
            if (System.IO.File.Exists(filename) == false)
            {
                return;
            }

            //File
            FileInfo fi = new FileInfo(filename);

            // Get tag infos for artist, album and title
            // Tag info is called first so a cover file has enought time to extracted from the file if it is one
            TagRead(filename);

            //Create Item
            ucInputItem di = new ucInputItem();
            di.FileLink = filename;

            //Filename
            string sFilename = filename.Remove(0, filename.LastIndexOf("\\") + 1);
            if (sFilename.LastIndexOf(".") >= 0)
                sFilename = sFilename.Remove(sFilename.LastIndexOf("."));
            di.FileName = sFilename;

            //Extension
            string strExt = filename.Remove(0, filename.LastIndexOf(".") + 1);
            di.FileFormat = strExt.ToUpper();

            //isActive
            di.IsItemSelected = true;


            // Get the video metadata and create thumbnail
            cMedia.AnalyzeFile(filename);
            di.FileDuration = cMedia.sFileDuration;
            di.FileDRM = cMedia.sDRM;

            di.FileChannels = cMedia.sChannels;
            di.FileBitrate = cMedia.sFileBitrate;
            di.FileSamplerate = cMedia.sSampleRate;

            di.FileScreensize = cMedia.sScreenSize;
            di.FileFramerate = cMedia.sFramerate;

            // Check for audible files
            if (di.FileFormat == "AA" || di.FileFormat == "AAX")
            {
                di.FileDRM = "audible";
            }

            // Get cover from metadata
            di.MetaArtist = tagMetaArtist;
            di.MetaTitle = tagMetaTitle;
            di.MetaAlbum = tagMetaAlbum;
            di.MetaTrack = tagMetaTrack;
            di.MetaYear = tagMetaYear;

            di.CoverLink = tagTempCoverPath;
            di.MetaComment = tagMetaComment;

            //Add to List
            inputList.Items.Add(di);
        }
        #endregion

        #region Open DVD Click
        private void BtnOpenDVD_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlgFolder = new FolderBrowserDialog();
            dlgFolder.ShowNewFolderButton = false;

            if (System.IO.Directory.Exists(sLastDVDDir))
            {
                dlgFolder.SelectedPath = sLastDVDDir;
            }

            DialogResult result = dlgFolder.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Check if this is a root directory for a V1D, V2D or DVD structure
            DirectoryInfo di = new DirectoryInfo(dlgFolder.SelectedPath);
            if (di.Exists == false)
            {
                return;
            }

            // User has selected a directory
            sLastDVDDir = dlgFolder.SelectedPath;
            AppHelper.Instance.SetRegistryString("Input", "LastDVDPath", sLastDVDDir);

            bool bFoundIFO = false;

            FileInfo[] fi = null;
            try
            {
                // VIDEO_TS.IFO is searched for anywhere below the chosen folder only to decide
                // whether to continue. AddDVD then works out the exact IFO path itself.
                fi = di.GetFiles("VIDEO_TS.IFO", SearchOption.AllDirectories);
                if (fi.Length <= 0)
                {
                    bFoundIFO = false;
                }
                else
                {
                    bFoundIFO = true;
                }
            }
            catch
            {
                bFoundIFO = false;
            }
            if (bFoundIFO == true)
            {
                AddDVD(dlgFolder.SelectedPath);
            }
            else
            {
                // No VIDEO_TS.IFO found!
                string text = TranslationManager.Instance.GetString("IDS_MSG_T0_NO_DVD");
                mainWindow.appAssembly.ShowMessageDialog(text, EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
            }
        }
        #endregion
        #region AddDVD Function
        private void AddDVD(string path)
        {
            // Path may either end with VIDEO_TS or VIDEO_TS\\ or VIDEO_TS\\VIDEO_TS.IFO
            // First check if the selected directory is the root directory
            // Merge Path with filename "VIDEO_TS.IFO"

            string pathDVDIFO = null;

            // This accepts a path to the VIDEO_TS folder, a path that already names VIDEO_TS.IFO,
            // or a parent folder. The parent form tries the file directly in that folder first,
            // then in a VIDEO_TS subfolder.
            if (path.Contains("VIDEO_TS"))
            {
                if (path.Contains("VIDEO_TS.IFO"))
                {
                    pathDVDIFO = path;
                }
                else
                {
                    pathDVDIFO = Path.Combine(path, "VIDEO_TS.IFO");
                }
            }
            else
            {
                // Nutzer hat vielleicht nur den Root zu den [V1D|V2D|DVD|H2D]VIDEO_TS Dir gewählt
                // Dann noch auf Vorhandensein der [V1D|V2D|DVD|H2D]VIDEO_TS.IFO prüfen:

                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] fi = di.GetFiles("VIDEO_TS.IFO");
                if (fi.Length > 0)
                {
                    pathDVDIFO = Path.Combine(path, "VIDEO_TS.IFO");                    
                }
                else
                {
                    pathDVDIFO = Path.Combine(path, "VIDEO_TS", "VIDEO_TS.IFO");
                }
            }


            // The combined path is checked again, because a match found deeper in the tree may not
            // be at either place AddDVD tries.
            if (pathDVDIFO == null || System.IO.File.Exists(pathDVDIFO) == false)
            {
                // No VIDEO_TS.IFO found!
                string text = TranslationManager.Instance.GetString("IDS_MSG_T0_NO_DVD");
                mainWindow.appAssembly.ShowMessageDialog(text, EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                return;
            }

            // Has the DVD a CSS protection?
            bool isCSS = cMedia.IsCSS(pathDVDIFO);
            if (isCSS == true)
            {
                // DVD is CSS!
                // show messagebox and return!
                string text = TranslationManager.Instance.GetString("IDS_MSG_T0_CSS_DVD");
                mainWindow.appAssembly.ShowMessageDialog(text, EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                return;
            }

            // maybe there are other IFO files in the video_ts dir
            cMedia.AnalyzeVideoDVD(inputList, pathDVDIFO);

        }
        #endregion
        #region Clear List Click
        private void BtnClearList_Click(object sender, RoutedEventArgs e)
        {
            inputList.Items.Clear();
        }
        #endregion
        #region DoubleClick on Input List Item
        private void inputList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // if we are in control list view and one item is selected
            // if no one is selected then set it back to film list
            if (inputList.SelectedItem == null)
            {
                ctrlMediaPlayer.ClosePlayer();
                return;
            }
            else if (inputList.SelectedItem.GetType() != typeof(ucInputDVDChapter))
            {
                // remove chapter items and make them invisible!
                // !!!!! Collapse only if chosen item is no ucInputDVDChapter!!! 
                for (int i = 0; i < mainWindow.ctrlInputList.inputList.Items.Count; i++)
                {
                    if (mainWindow.ctrlInputList.inputList.Items[i].GetType() == typeof(ucInputDVDChapter))
                    {
                        // Chapter items stay in the list but are hidden, so clicking any
                        // non-chapter item folds every expanded DVD title.
                        ucInputDVDChapter c = (ucInputDVDChapter)inputList.Items[i];
                        c.VisibilityState = Visibility.Collapsed;
                    }
                }
            }



            // Is selection a DVD title item?
            if (inputList.SelectedItem.GetType() == typeof(ucInputDVDTitle))
            {
                // will show or hide chapter items:
                try
                {
                    // get index of " inputList.SelectedItem" that we can jump above all chapter items
                    int indexDVDTitle = 0;
                    // Chapters are expected to sit directly after their title, one per chapter.
                    // The title's index plus j + 1 addresses chapter j.
                    for (int i = 0; i < mainWindow.ctrlInputList.inputList.Items.Count; i++)
                    {
                        if (mainWindow.ctrlInputList.inputList.Items[i] == inputList.SelectedItem)
                        {
                            indexDVDTitle = i;
                            break;
                        }
                    }
                    // Each selection of a title flips its chapters between visible and collapsed.
                    // If fewer items follow than iNumberOfChapters, or one is not a chapter, the
                    // cast or index throws. The empty catch then stops the toggle part-way.
                    for (int j = 0; j < ((ucInputDVDTitle)inputList.SelectedItem).iNumberOfChapters; j++)
                    {
                        ucInputDVDChapter c = (ucInputDVDChapter)mainWindow.ctrlInputList.inputList.Items[indexDVDTitle + j + 1];
                        if (c.VisibilityState == Visibility.Visible)
                        {
                            c.VisibilityState = Visibility.Collapsed;
                        }
                        else
                        {
                            c.VisibilityState = Visibility.Visible;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Show opened film/video in mediaplayer
            ctrlMediaPlayer.Open(inputList.SelectedItem);
        }
        #endregion
        #region RightClick on Input List Item
        private void listContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            bool isItemSelected = false;

            // If item is selected the context menu items are set active
            if (inputList.SelectedItem != null)
            {
                isItemSelected = true;
            }

            menuInformation.IsEnabled = isItemSelected;
            menuSearchCover.IsEnabled = isItemSelected;
            menuRemoveCover.IsEnabled = isItemSelected;

            object o = inputList.SelectedItem;
            string coverLink = null;
            if (inputList.SelectedItem != null)
            {
                if (o.GetType() == typeof(ucInputItem))
                {
                    coverLink = ((ucInputItem)o).CoverLink;
                }
                if (o.GetType() == typeof(ucInputDVDTitle))
                {
                    coverLink = ((ucInputDVDTitle)o).CoverLink;
                }
                if (o.GetType() == typeof(ucInputDVDChapter))
                {
                    coverLink = ((ucInputDVDChapter)o).CoverLink;
                }
            }
            // Remove cover is enabled only when the single selected item has a cover link. This
            // overrides the isItemSelected value set above.
            if (coverLink == null)
            {
                menuRemoveCover.IsEnabled = false;
            }
            else
            {
                menuRemoveCover.IsEnabled = true;
            }

            menuActivate.IsEnabled = isItemSelected;
            menuDeactivate.IsEnabled = isItemSelected;
            menuActivateAll.IsEnabled = isItemSelected;
            menuDeactivateAll.IsEnabled = isItemSelected;

            menuDelete.IsEnabled = isItemSelected;
            menuDeleteAll.IsEnabled = isItemSelected;


            // Bei mehreren ausgewählten sind die Information und Suchen nicht aktiv!
            if (inputList.SelectedItems.Count > 1)
            {
                menuInformation.IsEnabled = false;
                menuSearchCover.IsEnabled = false;
            }
            else if (inputList.SelectedItems.Count == 1)
            {
                menuInformation.IsEnabled = true;
                menuSearchCover.IsEnabled = true;
            }

            // Chapters belong to a DVD title and are removed with it. With one chapter selected,
            // Delete is disabled; menuDelete_Click also skips chapters.
            if (inputList.SelectedItems.Count == 1)
            {
                if (inputList.SelectedItem.GetType() == typeof(ucInputDVDChapter))
                {
                    // Prevent deletion of single chapters in list (of course these are submenu items of the DVDTitle)
                    menuDelete.IsEnabled = false;
                }
            }
        }
        #endregion
        #region Context Manu Information Klick
        private void menuInformation_Click(object sender, RoutedEventArgs e)
        {
            if (inputList.SelectedItem == null)
            {
                return;
            }

            wndMetaTags dlgMetaTag = new wndMetaTags(inputList.SelectedItem);
            dlgMetaTag.ShowDialog();
        }
        #endregion

        #region Context Manu "Open Folder" Klick
        private void menuOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            if (inputList.SelectedItem == null)
            {
                return;
            }

            object o = inputList.SelectedItem;
            string folderPath = null;

            if (o.GetType() == typeof(ucInputItem))
            {
                folderPath = ((ucInputItem)o).FileLink;
                FileInfo fi = new FileInfo(folderPath);
                folderPath = fi.DirectoryName;
            }
            if (o.GetType() == typeof(ucInputDVDTitle))
            {
                folderPath = ((ucInputDVDTitle)o).FileLink;
                FileInfo fi = new FileInfo(folderPath);
                folderPath = fi.DirectoryName;
            }
            if (o.GetType() == typeof(ucInputDVDChapter))
            {
                folderPath = ((ucInputDVDChapter)o).FileLink;
                FileInfo fi = new FileInfo(folderPath);
                folderPath = fi.DirectoryName;
            }

            if (folderPath != null)
            {
                if (System.IO.Directory.Exists(folderPath))
                {
                    Process.Start(folderPath);
                }
            }
        }
        #endregion

        #region Context Manu Search Cover Klick
        private void menuSearchCover_Click(object sender, RoutedEventArgs e)
        {
            if (inputList.SelectedItem == null)
            {
                return;
            }

            object o = inputList.SelectedItem;
            
            string searchString = null;
            if (o.GetType() == typeof(ucInputItem))
            {
                if (((ucInputItem)o).MetaArtist != null && ((ucInputItem)o).MetaAlbum != null)
                {
                    searchString = ((ucInputItem)o).MetaArtist + " " + ((ucInputItem)o).MetaAlbum;
                }
                else
                {
                    searchString = ((ucInputItem)o).FileName;
                }
            }
            if (o.GetType() == typeof(ucInputDVDTitle))
            {
                if (((ucInputDVDTitle)o).MetaArtist != null && ((ucInputDVDTitle)o).MetaAlbum != null)
                {
                    searchString = ((ucInputDVDTitle)o).MetaArtist + " " + ((ucInputDVDTitle)o).MetaAlbum;
                }
                else
                {
                    searchString = ((ucInputDVDTitle)o).FileName;
                }
            }
            if (o.GetType() == typeof(ucInputDVDChapter))
            {
                if (((ucInputDVDChapter)o).MetaArtist != null && ((ucInputDVDChapter)o).MetaAlbum != null)
                {
                    searchString = ((ucInputDVDChapter)o).MetaArtist + " " + ((ucInputDVDChapter)o).MetaAlbum;
                }
                else
                {
                    searchString = ((ucInputDVDChapter)o).FileName;
                }
            }

            wndCoverSearch dlgCoverSearch = new wndCoverSearch(searchString, o);
            dlgCoverSearch.ShowDialog();
        }
        #endregion

        #region Context Manu Remove Cover Klick
        private void menuRemoveCover_Click(object sender, RoutedEventArgs e)
        {
            if (inputList.SelectedItem == null)
            {
                return;
            }

            object o = inputList.SelectedItem;

            if (o.GetType() == typeof(ucInputItem))
            {
                ((ucInputItem)o).CoverLink = null;
            }
            if (o.GetType() == typeof(ucInputDVDTitle))
            {
                ((ucInputDVDTitle)o).CoverLink = null;
            }
            if (o.GetType() == typeof(ucInputDVDChapter))
            {
                ((ucInputDVDChapter)o).CoverLink = null;
            }

            // prevent remaning cover source in player
            mainWindow.ctrlInputList.ctrlMediaPlayer.imgCover.Source = null;
        }
        #endregion

        #region Context Manu Activate Klick
        private void menuActivate_Click(object sender, RoutedEventArgs e)
        {


            // SelectedItems holds objects of several item types. Only the three known types are
            // changed and any others are skipped; the same holds for the handlers below.
            System.Collections.IList temp = inputList.SelectedItems;

            foreach (object o in temp)
            {
                if (o.GetType() == typeof(ucInputItem))
                {
                    ((ucInputItem)o).IsItemSelected = true;
                }

                if (o.GetType() == typeof(ucInputDVDTitle))
                {
                    ((ucInputDVDTitle)o).IsItemSelected = true;
                }

                if (o.GetType() == typeof(ucInputDVDChapter))
                {
                    ((ucInputDVDChapter)o).IsItemSelected = true;
                }
            }
        }
        #endregion

        #region Context Manu Deactivate Klick
        private void menuDeactivate_Click(object sender, RoutedEventArgs e)
        {


            System.Collections.IList temp = inputList.SelectedItems;

            foreach (object o in temp)
            {
                if (o.GetType() == typeof(ucInputItem))
                {
                    ((ucInputItem)o).IsItemSelected = false;
                }
                if (o.GetType() == typeof(ucInputDVDTitle))
                {
                    ((ucInputDVDTitle)o).IsItemSelected = false;
                }
                if (o.GetType() == typeof(ucInputDVDChapter))
                {
                    ((ucInputDVDChapter)o).IsItemSelected = false;
                }
            }
        }
        #endregion

        #region Context Manu Activate All Klick
        private void menuActivateAll_Click(object sender, RoutedEventArgs e)
        {


            // The "all" variants walk every list item, including collapsed chapters.
            System.Collections.IList temp = inputList.Items;

            foreach (object o in temp)
            {
                if (o.GetType() == typeof(ucInputItem))
                {
                    ((ucInputItem)o).IsItemSelected = true;
                }
                if (o.GetType() == typeof(ucInputDVDTitle))
                {
                    ((ucInputDVDTitle)o).IsItemSelected = true;
                }
                if (o.GetType() == typeof(ucInputDVDChapter))
                {
                    ((ucInputDVDChapter)o).IsItemSelected = true;
                }
            }
        }
        #endregion

        #region Context Manu Deactivate All Klick
        private void menuDeactivateAll_Click(object sender, RoutedEventArgs e)
        {


            System.Collections.IList temp = inputList.Items;

            foreach (object o in temp)
            {
                if (o.GetType() == typeof(ucInputItem))
                {
                    ((ucInputItem)o).IsItemSelected = false;
                }
                if (o.GetType() == typeof(ucInputDVDTitle))
                {
                    ((ucInputDVDTitle)o).IsItemSelected = false;
                }
                if (o.GetType() == typeof(ucInputDVDChapter))
                {
                    ((ucInputDVDChapter)o).IsItemSelected = false;
                }
            }
        }
        #endregion

        #region Context Manu Delete Klick
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Remove selected item from input list
            // Changing the input list while using an enumerator results in an exception, thwt's the reson to use the temporaray enumerator
            System.Collections.IList temp = inputList.SelectedItems;

            // The selected items are copied to an array first, because removing items changes
            // SelectedItems while it is being enumerated.
            Array arr = new Object[temp.Count];
            temp.CopyTo(arr, 0);

            // use array here instead of the selected items temp enumerator because those cannot be changed in the foreach loop ("selected items changed" exception):
            foreach (object o in arr)
            {
                if (o.GetType() == typeof(ucInputItem))
                {
                    inputList.Items.Remove(o);
                }
                // DVD titles are removed through their own delete handler, passed null arguments,
                // rather than Items.Remove. This is so the handler can deal with the title's
                // chapter items as well.
                if (o.GetType() == typeof(ucInputDVDTitle))
                {
                    ((ucInputDVDTitle)o).BtnDelete_Click(null, null);
                }
            }
        }
        #endregion

        #region Context Manu Delete All Klick
        private void menuDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            inputList.Items.Clear();
        }
        #endregion

        #region DEL Button for context menu
        // DEL key and DEL Context Menu
        private void inputList_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // The Delete key reuses the menu handler with null arguments, which that handler
                // never reads.
                menuDelete_Click(null, null);
            }
        }
        #endregion

        #endregion

        #region SelectOutputPath Function
        private void BtnOutputPath_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlgFolder = new FolderBrowserDialog();

            // The dialog starts in the current output folder only if that folder still exists.
            if (System.IO.Directory.Exists(txtOutputPath.Text))
            {
                dlgFolder.SelectedPath = txtOutputPath.Text;
            }

            DialogResult result = dlgFolder.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The choice is saved to the registry, so it becomes the default the next time the
            // control is built.
            AppHelper.Instance.SetRegistryString("Output", "OutputPath", dlgFolder.SelectedPath);

            txtOutputPath.Text = dlgFolder.SelectedPath;
        }
        #endregion

        #region Start Convert Click
        private void BtnStartConvert_Click(object sender, RoutedEventArgs e)
        {
            // Check if a valid output directory is selected

            // Conversion starts only if the output folder exists and a file can actually be
            // created there. Existence alone does not prove write access; an empty path is missing.
            if (Directory.Exists(txtOutputPath.Text) == false || IsDirectoryWritable(txtOutputPath.Text) == false)
            {
                // Output path does not exists
                string text = TranslationManager.Instance.GetString("IDS_MSG_T0_INVALID_PATH");
                mainWindow.appAssembly.ShowMessageDialog(text, EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                return;
            }

            mainWindow.ctrlConvert.StartConvert();
        }



        private bool IsDirectoryWritable(string path)
        {
            try
            {
                // A one-byte buffer and DeleteOnClose make this a create-and-delete probe with a
                // random name, so no file is left behind. Any failure, such as missing rights or
                // an invalid path, counts as not writable.
                using (var fs = File.Create(
                    Path.Combine(path, Path.GetRandomFileName()),
                    1,
                    FileOptions.DeleteOnClose)
                )
                { }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Tag Info Read
        string tagMetaArtist;
        string tagMetaTitle;
        string tagMetaAlbum;
        string tagMetaTrack;
        string tagMetaYear;
        string tagTempCoverPath;
        string tagMetaComment;

        /// <summary>
        /// Copy all meta data to the result box and show the album cover if it is available
        /// </summary>
        /// <param name="filepath">Filename to the input file for meta data and cover</param>
        void TagRead(string filepath)
        {
            TagLib.File fileTag = null;
            tagMetaArtist = null;
            tagMetaTitle = null;
            tagMetaAlbum = null;
            tagMetaTrack = null;
            tagMetaYear = null;
            tagTempCoverPath = null;
            tagMetaComment = null;

            try
            {
                fileTag = TagLib.File.Create(filepath);
            }
            catch
            {
                return;
            }

            try
            {
                var tagArtists = fileTag.Tag.Artists;
                // An empty artist list leaves the artist null.
                if (tagArtists.Length > 0)
                    tagMetaArtist = tagArtists[0];
                tagMetaTitle = fileTag.Tag.Title;
                tagMetaAlbum = fileTag.Tag.Album;
                // A missing track or year reads as 0, so those fields become "0" rather than null.
                tagMetaTrack = fileTag.Tag.Track.ToString();
                tagMetaYear = fileTag.Tag.Year.ToString();
                tagMetaComment = fileTag.Tag.Comment;
            }
            catch
            {
                // ignore all missing "Artist" metatags
            }

            // Show Cover
            try
            {
                TagLib.IPicture[] pictures = fileTag.Tag.Pictures;

                // Only the first embedded picture is used; the break ends the loop after one save.
                // The file name is random and always ends in ".jpg", in the folder given by
                // g_sCoverPath. If decoding or saving throws, the image is still disposed and the
                // catch clears tagTempCoverPath, so the item gets no cover that was not saved.
                foreach (TagLib.IPicture pic in pictures)
                {

                    // pic.Data.Data is the raw image bytes from the tag. Image.FromStream decodes
                    // them, and Save writes the decoded image to the temporary path.
                    MemoryStream ms = new MemoryStream(pic.Data.Data);
                    System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                    // Erzeugt temporäre Datei!
                    try
                    {
                        tagTempCoverPath = Path.Combine(mainWindow.g_sCoverPath, Path.GetRandomFileName() + ".jpg");
                        img.Save(tagTempCoverPath);
                    }
                    finally
                    {
                        img.Dispose();
                    }
                    img = null;
                    break;
                }
            }
            catch
            {
                // Ignore all missing cover art files
                tagTempCoverPath = null;
            }
        }
        #endregion

        #region Click Output Format
        private void BtnOutputFormat_Click(object sender, RoutedEventArgs e)
        {
            // Deactivate Chapter Selector, as this is a setting for the selected item in the media list
            inputList.SelectedIndex = -1;

            // Show OutputFormat Control
            mainWindow.SlideTo(mainWindow.ctrlOutputFormat);
        }
        #endregion

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The player window is refreshed on every resize so that it follows the control's new
            // size.
            ctrlMediaPlayer.RefreshPlayerWindow();
        }
    }
}
