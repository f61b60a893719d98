/*
 * Dialog that shows file properties and editable meta tags for one input list item, which can be a
 * ucInputItem, a ucInputDVDTitle or a ucInputDVDChapter. The constructor copies the item's values
 * into text boxes, and DVD items get some fixed strings. A key press in a meta field enables
 * Apply, and the track and year boxes strip everything but digits. Apply writes the five tags back
 * to the item. For a DVD title it also writes them to the chapter items that follow the title in
 * the main window's input list, then closes with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace MobileVideo4
{
    public partial class wndMetaTags : Window
    {
	    private MainWindow mainWindow;

	    private BackgroundWorker bgCoversearch;

	    object listItem = null;
        string stdFileFilter = "*.jpg, *.jpeg|*.jpg;*.jpeg";


    public wndMetaTags(object inputitem)
    {
                InitializeComponent();

                // The header shows the product title taken from the AppHelper singleton.
                txtHeaderProduct.Text = Ralbevel.ApplicationUtils.AppHelper.Instance.ProductTitle;

                mainWindow = Application.Current.MainWindow as MainWindow;
                // As owner, the main window keeps this dialog above it.
                this.Owner = mainWindow;

                listItem = inputitem;

                // Apply starts disabled, and txtMeta_KeyDown is what enables it.
                BtnApply.IsEnabled = false;

                // The exact type comparison means a subclass matches none of the three branches,
                // and the fields then stay empty. A null inputitem throws here.
                if ( listItem.GetType() == typeof(ucInputItem) )
                {
                    txtFileDuration.Text =  ((ucInputItem)listItem).FileDuration;
                    txtFileFormat.Text = ((ucInputItem)listItem).FileFormat;
                    txtFileBitrate.Text = ((ucInputItem)listItem).FileBitrate;
                    txtFileChannels.Text = ((ucInputItem)listItem).FileChannels;
                    txtFileSamplerate.Text = ((ucInputItem)listItem).FileSamplerate;
                    txtFileResolution.Text = ((ucInputItem)listItem).FileScreensize;
                    txtFileFramerate.Text = ((ucInputItem)listItem).FileFramerate;

                    txtMetaArtist.Text = ((ucInputItem)listItem).MetaArtist;
                    txtMetaTitle.Text = ((ucInputItem)listItem).MetaTitle;
                    txtMetaAlbum.Text = ((ucInputItem)listItem).MetaAlbum;
                    txtMetaTrack.Text =((ucInputItem)listItem).MetaTrack;
                    txtMetaYear.Text = ((ucInputItem)listItem).MetaYear;
                }


                if ( listItem.GetType() == typeof(ucInputDVDTitle) )
                {
                    txtFileDuration.Text = ((ucInputDVDTitle)listItem).FileDuration;
                    // DVD items show fixed format, bitrate and sample rate strings rather than
                    // values read from the item.
                    txtFileFormat.Text = "DVD";
                    txtFileBitrate.Text = "3884 kbit/s";
                    // For a DVD title, the channels field shows the text of the title's language
                    // combo box.
                    txtFileChannels.Text = ((ucInputDVDTitle)listItem).cbLanguage.Text;
                    txtFileSamplerate.Text = "48000 Hz";
                    txtFileResolution.Text = ((ucInputDVDTitle)listItem).FileScreensize;
                    txtFileFramerate.Text = ((ucInputDVDTitle)listItem).FileFramerate;

                    txtMetaArtist.Text = ((ucInputDVDTitle)listItem).MetaArtist;
                    txtMetaTitle.Text = ((ucInputDVDTitle)listItem).MetaTitle;
                    txtMetaAlbum.Text = ((ucInputDVDTitle)listItem).MetaAlbum;
                    txtMetaTrack.Text = ((ucInputDVDTitle)listItem).MetaTrack;
                    txtMetaYear.Text = ((ucInputDVDTitle)listItem).MetaYear;
                }


                if ( listItem.GetType() == typeof(ucInputDVDChapter) )
                {
                    txtFileDuration.Text = ((ucInputDVDChapter)listItem).FileDuration;
                    txtFileFormat.Text = "DVD";
                    txtFileBitrate.Text = "3884 kbit/s";
                    txtFileChannels.Text = "5.1";
                    txtFileSamplerate.Text = "48000 Hz";
                    txtFileResolution.Text = ((ucInputDVDChapter)listItem).FileScreensize;
                    txtFileFramerate.Text = ((ucInputDVDChapter)listItem).FileFramerate;

                    txtMetaArtist.Text = ((ucInputDVDChapter)listItem).MetaArtist;
                    txtMetaTitle.Text = ((ucInputDVDChapter)listItem).MetaTitle;
                    txtMetaAlbum.Text = ((ucInputDVDChapter)listItem).MetaAlbum;
                    txtMetaTrack.Text = ((ucInputDVDChapter)listItem).MetaTrack;
                    txtMetaYear.Text = ((ucInputDVDChapter)listItem).MetaYear;
                }
    }

    
        /// <summary>
        /// The handler only runs on a left press, and DragMove needs that button held, so the user
        /// can drag the window by its header.
        /// </summary>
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
            // Setting DialogResult closes the dialog and returns false to the ShowDialog caller.
            DialogResult = false;
        }

        private void txtMeta_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Any key, including navigation keys, counts as an edit.
            BtnApply.IsEnabled = true;
        }

        private void txtMetaTrack_TextChanged(object sender, TextChangedEventArgs e)
        {
            var obj = (TextBox)sender;
            string strTrack = string.Empty;

            // Keeps only the characters that match an ASCII digit, so "20a1" becomes "201".
            for(int z = 0; z < obj.Text.Length; z++)
            {
                if(Regex.IsMatch(obj.Text[z].ToString(), "^[0-9]+$"))
                {
                    strTrack = strTrack + obj.Text[z];
                }
            }
            // Assigning Text can raise this handler again. The text is then all digits, so the
            // nested pass leaves it unchanged.
            obj.Text = strTrack;
            // Replacing the text would move the caret, so it is put back after the last character
            // and typing continues at the end.
            obj.SelectionStart = obj.Text.Length;
        }

        private void txtMetaYear_TextChanged(object sender, TextChangedEventArgs e)
        {
            var obj = (TextBox)sender;
            string strYear = string.Empty;

            // Same digit-only filter as the track box, so "'98" becomes "98".
            for(int z = 0; z < obj.Text.Length; z++)
            {
                if(Regex.IsMatch(obj.Text[z].ToString(), "^[0-9]+$"))
                {
                    strYear = strYear + obj.Text[z];
                }
            }
            obj.Text = strYear;
            obj.SelectionStart = obj.Text.Length;
        }

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // Only one of the three exact-type branches can match, and each copies the same five
            // tags.
            if ( listItem.GetType() == typeof(ucInputItem) )
            {
                ((ucInputItem)listItem).MetaArtist = txtMetaArtist.Text;
                ((ucInputItem)listItem).MetaTitle = txtMetaTitle.Text;
                ((ucInputItem)listItem).MetaAlbum = txtMetaAlbum.Text;
                ((ucInputItem)listItem).MetaTrack = txtMetaTrack.Text;
                ((ucInputItem)listItem).MetaYear = txtMetaYear.Text;
            }


            if ( listItem.GetType() == typeof(ucInputDVDTitle) )
            {
                ((ucInputDVDTitle)listItem).MetaArtist = txtMetaArtist.Text;
                ((ucInputDVDTitle)listItem).MetaTitle = txtMetaTitle.Text;
                ((ucInputDVDTitle)listItem).MetaAlbum = txtMetaAlbum.Text;
                ((ucInputDVDTitle)listItem).MetaTrack = txtMetaTrack.Text;
                ((ucInputDVDTitle)listItem).MetaYear = txtMetaYear.Text;

                // Any exception while updating chapters, such as an index past the list end or a
                // non-chapter item, is swallowed. Chapters already written keep the new values,
                // and the dialog still closes with true.
                try
                {
                    // Stays 0 if the title is not found in the list.
                    int itemPos = 0;
                    //Search the list item position
                    for(int i = 0; i < mainWindow.ctrlInputList.inputList.Items.Count; i++)
                    {
                        // Compares references, so only this exact item object matches.
                        if(mainWindow.ctrlInputList.inputList.Items[i] == listItem)
                        {
                            itemPos = i;
                            break;
                        }
                    }

                    //Set the meta data to the DVD chapters
                    for(int i = 0; i < ((ucInputDVDTitle)listItem).iNumberOfChapters; i++)
                    {
                        // Chapters are taken to sit right after their title. For example, a title
                        // at index 3 with 2 chapters updates the items at indices 4 and 5.
                        ucInputDVDChapter chapterItem = (ucInputDVDChapter)mainWindow.ctrlInputList.inputList.Items[itemPos+i+1];
                        chapterItem.MetaArtist = txtMetaArtist.Text;
                        chapterItem.MetaTitle = txtMetaTitle.Text;
                        chapterItem.MetaAlbum = txtMetaAlbum.Text;
                        chapterItem.MetaTrack = txtMetaTrack.Text;
                        chapterItem.MetaYear = txtMetaYear.Text;
                    }
                }
                catch(Exception)
                {
                }
            }


            if ( listItem.GetType() == typeof(ucInputDVDChapter) )
            {
                ((ucInputDVDChapter)listItem).MetaArtist = txtMetaArtist.Text;
                ((ucInputDVDChapter)listItem).MetaTitle = txtMetaTitle.Text;
                ((ucInputDVDChapter)listItem).MetaAlbum = txtMetaAlbum.Text;
                ((ucInputDVDChapter)listItem).MetaTrack = txtMetaTrack.Text;
                ((ucInputDVDChapter)listItem).MetaYear = txtMetaYear.Text;
            }

            // Reached after whichever branch ran, or after none if the type matched nothing.
            DialogResult = true;
        }


        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing anything back to the item.
            DialogResult = false;
        }
    }
}
