/*
 * A dialog that searches for cover pictures by text, lets the user pick one and assigns it to an
 * input-list item. A search runs FreedbHelper on a BackgroundWorker that fills coverList, and the
 * completion handler, back on the UI thread, turns up to 12 links into 120x120 images whose Tag
 * holds the link. Apply, from the button or a left double-click on an image, downloads the
 * selected link into the main window's cover folder and rescales that file in place to a 220x320
 * JPEG. It then writes the local path into the item given to the constructor, and into the
 * chapters after a DVD title, refreshing the player's cover when a changed item is selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Net;
using System.IO;
using System.ComponentModel;
using Freedb2;
using System.Collections;

namespace MobileVideo4
{
    public partial class wndCoverSearch : Window
    {
        private MainWindow mainWindow;
        /// <summary>
        /// Created fresh on the UI thread by SearchCover before each run, filled on the worker
        /// thread and read by the completion handler; the IsBusy check keeps a new list from
        /// replacing it mid-search.
        /// </summary>
        private ArrayList coverList;
        private string sCurSearchString;
        /// <summary>
        /// Holds the selected web link first, then the local downloaded file path once the download
        /// succeeds; ResizeCover works on it in that second form.
        /// </summary>
        private string sCurCoverPath;
        private BackgroundWorker bgCoversearch;
        private string stdFileFilter = "*.jpg, *.jpeg|*.jpg;*.jpeg";
        /// <summary>
        /// The item whose cover is changed; Apply compares its exact runtime type with ucInputItem,
        /// ucInputDVDTitle and ucInputDVDChapter, so an instance of a derived type matches none of
        /// them.
        /// </summary>
        private object listItem;

        public wndCoverSearch(string searchtext, Object inputitem)
        {
            InitializeComponent();

            txtHeaderProduct.Text = Ralbevel.ApplicationUtils.AppHelper.Instance.ProductTitle;
            mainWindow = Application.Current.MainWindow as MainWindow;
            Owner = mainWindow;
            txtSearchString.Text = searchtext;

            listItem = inputitem;

            bgCoversearch = new BackgroundWorker();
            bgCoversearch.DoWork += new DoWorkEventHandler(bgCoversearch_DoWork);
            bgCoversearch.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgCoversearch_RunWorkerCompleted);

            // Stays disabled until the selection handler sees a selected image.
            BtnApply.IsEnabled = false;
        }

        private void gridHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing through the header button reports false, the same as Cancel.
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Opening the dialog with a non-empty search text starts the search at once.
            if (!String.IsNullOrEmpty(txtSearchString.Text))
            {
                SearchCover();
            }
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchCover();
        }

        private void txtSearchString_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchCover();
            }
        }

        private void SearchCover()
        {
            // A second search while one is running is ignored, not queued.
            if (bgCoversearch.IsBusy)
            {
                return;
            }

            coverList = new ArrayList();

            try
            {
                listboxCover.Items.Clear();
            }
            catch(Exception )
            {

            }

            // start async web search for cover
            sCurSearchString = this.txtSearchString.Text;
            // An empty search field clears the results without starting the worker, and the
            // searching overlay stays hidden.
            if (sCurSearchString != null && sCurSearchString.Length > 0)
            {
                gridSearching.Visibility = Visibility.Visible;
                bgCoversearch.RunWorkerAsync();
            }
        }

        private void bgCoversearch_DoWork(object sender, DoWorkEventArgs e)
        {
            // do the search
            FreedbHelper freedbHelper = new FreedbHelper();
            // A null result leaves coverList empty, so the completion handler adds no images.
            string[] resultlist = freedbHelper.findCoverPicture(sCurSearchString, 0.7);

            if (resultlist == null)
            {
                return;
            }

            foreach (string item in resultlist)
            {
                coverList.Add(item);
            }
        }

        private void bgCoversearch_RunWorkerCompleted(Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The overlay is hidden in every case; e.Error is not read, so the list shows whatever
            // links the worker added before it stopped.
            gridSearching.Visibility = Visibility.Hidden;

            int i = 0;

            // Fill the list box with items 
            foreach (string coverlink in coverList)
            {
                // Only the first 12 links are shown; for example, 20 results give 12 images, from
                // indices 0 to 11.
                if (i >= 12)
                    break;

                Image imgCover = new Image();
                RenderOptions.SetBitmapScalingMode(imgCover, BitmapScalingMode.HighQuality);
                imgCover.Width = 120;
                imgCover.Height = 120;
                imgCover.Margin = new Thickness(4, 6, 6, 6);
                // The BitmapImage loads straight from the web link, and Tag keeps the link so
                // Apply can download the file later.
                imgCover.Source = new BitmapImage(new Uri(coverlink));
                imgCover.Tag = coverlink;
                imgCover.MouseDown += new MouseButtonEventHandler(imgCover_MouseDown);

                listboxCover.Items.Add(imgCover);
                i++;
            }
         }

        private void imgCover_MouseDown(object sender, RoutedEventArgs e)
        {
            // Apply reads listboxCover.SelectedItem, not the clicked image, so a double-click
            // relies on the first click having selected that image.
            if (((MouseButtonEventArgs)e).ChangedButton == MouseButton.Left && ((MouseButtonEventArgs)e).ClickCount == 2)
                this.BtnApply_Click(null, null);
        }

        private void listboxCover_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Apply is enabled only while an item is selected, because it casts SelectedItem.
            BtnApply.IsEnabled = listboxCover.SelectedItem != null;
        }

        // scale cover to fixed size
        private void ResizeCover()
        {
            // Image.FromFile keeps the file locked until disposed, which is why newImage is
            // disposed before Save writes to the same path.
            System.Drawing.Image newImage = System.Drawing.Image.FromFile(sCurCoverPath);
            System.Drawing.Bitmap bmodifiedBmp = new System.Drawing.Bitmap(220, 320);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmodifiedBmp))
            {
              // Stretches to exactly 220x320 without keeping the aspect ratio; a 500x500 source
              // also becomes 220x320.
              g.DrawImage(newImage, 0, 0, 220, 320);
            }

            newImage.Dispose();
            newImage = null;

            // Overwrites the downloaded file in place as JPEG, so the path stored on the item
            // afterwards points to this resized file.
            bmodifiedBmp.Save(sCurCoverPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            bmodifiedBmp.Dispose();
            bmodifiedBmp = null;
        }

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // take the link on the click cover for the search
            this.sCurCoverPath = (string)((System.Windows.Controls.Image)listboxCover.SelectedItem).Tag;

            // download cover-file
            if (this.sCurCoverPath != null)
            {
                WebClient webClient = new WebClient();

                try
                {
                    // A random name with a .jpg extension keeps earlier covers in g_sCoverPath
                    // from being overwritten.
                    String sTempFile = System.IO.Path.Combine(mainWindow.g_sCoverPath, System.IO.Path.GetRandomFileName() + ".jpg");

                    // download file
                    webClient.DownloadFile(this.sCurCoverPath, sTempFile);

                    // From here on sCurCoverPath is a local file path, which ResizeCover and the
                    // CoverLink assignments below depend on.
                    this.sCurCoverPath = sTempFile;
                }
                catch (Exception ex)
                {
                    // Nothing is applied and the dialog stays open, so another cover can be chosen.
                    mainWindow.appAssembly.ShowMessageDialog(ex.Message, Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageDialogButtons.ButtonOk, Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageBoxImage.Error);
                    // Returning here skips ResizeCover and leaves DialogResult unset.
                    return;
                }
                finally
                {
                    webClient.Dispose();
                }
            }

            // scale cover to fixed size
            ResizeCover();

            if (this.listItem.GetType() == typeof(ucInputItem))
            {
                ((ucInputItem)this.listItem).CoverLink = this.sCurCoverPath;

                // update cover at the player
                if (mainWindow.ctrlInputList.inputList.SelectedItem == this.listItem)
                {
                    mainWindow.ctrlInputList.ctrlMediaPlayer.imgCover.Source = new BitmapImage(new Uri(((ucInputItem)this.listItem).CoverLink));
                }
            }

            if (this.listItem.GetType() == typeof(ucInputDVDTitle))
            {
                ((ucInputDVDTitle)this.listItem).CoverLink = this.sCurCoverPath;

                // get number of remaining chapters
                try
                {
                    int selectedIndex = 0;

                    // Finds the title's position in the input list; its chapters are taken to be
                    // the iNumberOfChapters items directly after it.
                    for (int i = 0; i < this.mainWindow.ctrlInputList.inputList.Items.Count; i++)
                    {
                        if (mainWindow.ctrlInputList.inputList.Items[i] == this.listItem)
                        {
                            selectedIndex = i;
                            break;
                        }
                    }

                    // For example, a title at index 3 with 2 chapters updates items 4 and 5. Any
                    // exception in this block, such as an item that is not a chapter, is
                    // swallowed; the title's own cover is already set, and the player check below
                    // still runs.
                    for (int i = 0; i < ((ucInputDVDTitle)this.listItem).iNumberOfChapters; i++)
                    {
                        // update cover for every chapter
                        ((ucInputDVDChapter)this.mainWindow.ctrlInputList.inputList.Items[selectedIndex + i + 1]).CoverLink = this.sCurCoverPath;

                        // if the item is actually playing, update cover in player
                        if (mainWindow.ctrlInputList.inputList.SelectedItem == ((ucInputDVDChapter)this.mainWindow.ctrlInputList.inputList.Items[selectedIndex + i + 1]))
                        {
                            // The player shows the title's CoverLink, which equals the
                            // sCurCoverPath just assigned to the chapter.
                            mainWindow.ctrlInputList.ctrlMediaPlayer.imgCover.Source = new BitmapImage(new Uri(((ucInputDVDTitle)this.listItem).CoverLink));
                        }
                    }
                }
                catch(Exception )
                {

                }


                // update cover in player
                if (mainWindow.ctrlInputList.inputList.SelectedItem == this.listItem)
                {
                    mainWindow.ctrlInputList.ctrlMediaPlayer.imgCover.Source = new BitmapImage(new Uri(((ucInputDVDTitle)this.listItem).CoverLink));
                }
            }

            if (this.listItem.GetType() == typeof(ucInputDVDChapter))
            {
                ((ucInputDVDChapter)this.listItem).CoverLink = this.sCurCoverPath;

                // update cover in player
                if (mainWindow.ctrlInputList.inputList.SelectedItem == this.listItem)
                {
                    mainWindow.ctrlInputList.ctrlMediaPlayer.imgCover.Source = new BitmapImage(new Uri(((ucInputDVDChapter)this.listItem).CoverLink));
                }
            }

            // Reached only after a successful download; setting it closes the dialog and reports
            // true to the ShowDialog caller.
            this.DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the path and returning false leaves every item's cover unchanged.
            this.sCurCoverPath = null;
            this.DialogResult = false;
        }
    }
}
