/*
 * A WPF user control that stands for one input media item in the main window's input list. It
 * keeps file details, metadata tags, cut positions and CD fields as properties, and most setters
 * raise PropertyChanged so XAML bindings refresh. The constructor captures the application's main
 * window, and the delete button later uses it to take this control out of the list. The cover and
 * info buttons open modal dialogs and hand them this instance.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace MobileVideo4
{
    /// <summary>
    /// Interaction logic for ucInputItem.xaml
    /// </summary>
    public partial class ucInputItem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the constructor from Application.Current.MainWindow through an "as" cast. It
        /// is null if the main window is not a MainWindow, and BtnDelete_Click relies on it being
        /// set.
        /// </summary>
        MainWindow mainWindow;
        private string filename;
        private string filelink;
        private string fileformat;
        private string fileduration;
        private string filedrm;
        private string filechannels;
        private string filebitrate;
        private string filesamplerate;
        private string screensize;
        private string framerate;
        private bool isselected;
        private bool isconverted;
        private string title;
        private string artist;
        private string album;
        private string comment;
        private string track;
        private string year;
        private string coverlink;
        private bool isdrm;
        private double cutStartPosition;
        private double cutStopPosition;
        /// <summary>
        /// Starts as "-" while every other string field starts as null, so a CutString binding
        /// shows a dash before any cut text is assigned.
        /// </summary>
        private string cutstring = "-";
        private string cdnr;
        private string cddrive;
      

        /// <summary>
        /// InitializeComponent builds the XAML elements and wires their handlers, so it runs before
        /// anything else touches the visual tree.
        /// </summary>
        public ucInputItem()
        {
            this.InitializeComponent();

            // Get the mainWindow
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Returns the file name as the item's text, for example wherever the list falls back to
        /// ToString. It throws NullReferenceException while FileName is still null.
        /// </summary>
        public override string ToString()
        {
            return filename.ToString();
        }

        /// <summary>
        /// The setters here store the value and then raise PropertyChanged with the property's own
        /// name. That string must match the property name exactly, or bound elements will not
        /// refresh.
        /// </summary>
        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
                OnPropertyChanged("FileName");
            }
        }

        public string FileLink
        {
            get
            {
                return filelink;
            }
            set
            {
                filelink = value;
                OnPropertyChanged("FileLink");
            }
        }

        public string FileFormat
        {
            get
            {
                return fileformat;
            }
            set
            {
                fileformat = value;
                OnPropertyChanged("FileFormat");
            }
        }

        public string FileDuration
        {
            get
            {
                return fileduration;
            }
            set
            {
                fileduration = value;
                OnPropertyChanged("FileDuration");
            }
        }

        public string FileDRM
        {
            get
            {
                return filedrm;
            }
            set
            {
                filedrm = value;
                OnPropertyChanged("FileDRM");
            }
        }

        public string FileChannels
        {
            get
            {
                return filechannels;
            }
            set
            {
                filechannels = value;
                OnPropertyChanged("FileChannels");
            }
        }

        public string FileBitrate
        {
            get
            {
                return filebitrate;
            }
            set
            {
                filebitrate = value;
                OnPropertyChanged("FileBitrate");
            }
        }

        public string FileSamplerate
        {
            get
            {
                return filesamplerate;
            }
            set
            {
                filesamplerate = value;
                OnPropertyChanged("FileSamplerate");
            }
        }

        /// <summary>
        /// The backing field is named screensize, but the notification uses the public name
        /// "FileScreensize", which is what bindings listen for.
        /// </summary>
        public string FileScreensize
        {
            get
            {
                return screensize;
            }
            set
            {
                screensize = value;
                OnPropertyChanged("FileScreensize");
            }
        }

        /// <summary>
        /// This setter raises no PropertyChanged, so a binding keeps showing whatever value it read
        /// when it was last evaluated.
        /// </summary>
        public string FileFramerate
        {
            get
            {
                return framerate;
            }
            set
            {
                framerate = value;
            }
        }

        public bool IsItemSelected
        {
            get
            {
                return isselected;
            }
            set
            {
                isselected = value;
                OnPropertyChanged("IsItemSelected");
            }
        }

        /// <summary>
        /// Like FileFramerate and IsDRM, this setter stores the flag without notifying bindings.
        /// </summary>
        public bool IsConverted
        {
            get
            {
                return isconverted;
            }
            set
            {
                isconverted = value;
            }
        }

        public bool IsDRM
        {
            get
            {
                return isdrm;
            }

            set
            {
                isdrm = value;
            }
        }

        /// <summary>
        /// The cut start and stop are plain doubles with no notification. Setting them does not
        /// update CutString, so callers must set that text separately.
        /// </summary>
        public double dCutStartPosition
        {
            get { return cutStartPosition; }
            set
            {
                cutStartPosition = value;
            }
        }

        public double dCutStopPosition
        {
            get { return cutStopPosition; }
            set
            {
               cutStopPosition = value;
               
            }
        }

        /// <summary>
        /// Display text for the cut. It notifies bindings on change, unlike the two numeric
        /// positions.
        /// </summary>
        public string CutString
        {
            get { return cutstring; }
            set
            {
                cutstring = value;
                OnPropertyChanged("CutString");
            }
        }

        public string MetaTitle
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged("MetaTitle");
            }
        }

        public string MetaArtist
        {
            get
            {
                return artist;
            }
            set
            {
                artist = value;
                OnPropertyChanged("MetaArtist");
            }
        }

        public string MetaAlbum
        {
            get
            {
                return album;
            }
            set
            {
                album = value;
                OnPropertyChanged("MetaAlbum");
            }
        }

        public string MetaComment
        {
            get
            {
                return comment;
            }
            set
            {
                comment = value;
                OnPropertyChanged("MetaComment");
            }
        }

        public string MetaTrack
        {
            get
            {
                return track;
            }
            set
            {
                track = value;
                OnPropertyChanged("MetaTrack");
            }
        }

        public string MetaYear
        {
            get
            {
                return year;
            }
            set
            {
                year = value;
                OnPropertyChanged("MetaYear");
            }
        }

        public string CoverLink
        {
            get { return coverlink; }
            set
            {
                coverlink = value;
                OnPropertyChanged("CoverLink");
            }
        }

        public string CDNr
        {
            get { return cdnr; }
            set
            {
                cdnr = value;
                OnPropertyChanged("CDNr");
            }
        }

        public string CDDrive
        {
            get { return cddrive; }
            set
            {
                cddrive = value;
                OnPropertyChanged("CDDrive");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// PropertyChanged is null while nothing is subscribed, so the check avoids a
        /// NullReferenceException before any binding attaches.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

       private void LayoutRoot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                int clicks = e.ClickCount;
            }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Removes this control from the main window's input list. This works because the control
        /// itself is the object stored in Items. It throws if mainWindow is null.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ctrlInputList.inputList.Items.Remove(this);
        }

        private void BtnCover_Click(object sender, RoutedEventArgs e)
        {
            // The cover search text defaults to the file name.
            string search =  this.FileName;

            // Both tags must be non-null to build an artist/album query, and empty strings still
            // pass the test. For example, artist "A" and album "B" give "A B", while a null album
            // keeps the file name.
            if (this.MetaArtist != null && this.MetaAlbum != null)
            {
                 search =  this.MetaArtist + " " + this.MetaAlbum;
            }

            // ShowDialog blocks until the cover window closes. The window gets this item so it can
            // work with the item's properties.
            wndCoverSearch w = new wndCoverSearch(search, this);
            w.ShowDialog();
        }

        private void BtnInfo_Click(object sender, RoutedEventArgs e)
        {
            // Opens the metadata window modally on this item. Control returns here only after that
            // window closes.
            wndMetaTags w = new wndMetaTags(this);
            w.ShowDialog();
        }
    }
}
