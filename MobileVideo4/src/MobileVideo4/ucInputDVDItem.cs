/*
 * Holds what the input list shows and the conversion needs for a DVD title or chapter: names,
 * metadata, DVD position, audio and subpicture lists, and cut points. Every property setter stores
 * the value and then raises PropertyChanged with the property's own name. Bindings therefore
 * refresh on each assignment, even when the value is unchanged. The constructor captures the
 * application's main window for subclasses; ucInputDVDTitle uses it to reach the input list when
 * deleting itself.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MobileVideo4
{
    /// <summary>
    /// What a DVD title and a DVD chapter item of the input list hold.
    /// </summary>
    public class ucInputDVDItem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Protected so the title and chapter subclasses can reach MainWindow's panels; null if the
        /// main window is not a MainWindow, because of the as-cast.
        /// </summary>
        protected MainWindow mainWindow;
        private string filename;
        private string filelink;
        private string fileduration;
        private string framerate;
        private string screensize;
        private string artist;
        private string title;
        private string album;
        private string comment;
        private string track;
        private string year;
        private string coverlink;
        private bool isselected;
        /// <summary>
        /// DVD title number handed to the player's OpenDVD together with FileLink when the item is
        /// previewed.
        /// </summary>
        private int ititle;
        private int ichapter;
        /// <summary>
        /// For a title, how many chapter items follow it in the list; deleting the title removes at
        /// most this many.
        /// </summary>
        private int inumberofchapters;
        /// <summary>
        /// lstarttime and lduration are handed unchanged to the player's OpenDVD as the part of the
        /// title to play.
        /// </summary>
        private long lstarttime;
        private long lduration;
        /// <summary>
        /// Untyped ArrayLists: elements are object, so readers must cast them.
        /// </summary>
        private ArrayList collanguages;
        private ArrayList collanguageids;
        private ArrayList colsubpictures;
        private ArrayList colsubpictureids;
        private int iselectedlanguage;
        private int iselectedsubpicture;
        /// <summary>
        /// Doubles, like the cutStart and cutStop parameters of the converter's job methods.
        /// </summary>
        private double cutStartPosition;
        private double cutStopPosition;
        /// <summary>
        /// Starts Visible; VisibilityState keeps this copy alongside the control's own Visibility.
        /// </summary>
        private Visibility visibilitystate = Visibility.Visible;

        /// <summary>
        /// Base constructors run before a subclass's constructor body, so mainWindow is already set
        /// when the title or chapter calls InitializeComponent.
        /// </summary>
        public ucInputDVDItem()
        {
            // Get the mainWindow
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Returns the file name, so anything that displays the item as text shows its FileName.
        /// </summary>
        public override string ToString()
        {
            return filename.ToString();
        }

        /// <summary>
        /// FileName and every property after it follow the same pattern: store, then notify under
        /// the exact property name. A property renamed without its string no longer refreshes its
        /// bindings.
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

        /// <summary>
        /// For a DVD title or chapter this is the DVD folder the player receives in OpenDVD; for
        /// other items it is the file to open.
        /// </summary>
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

        public string FileFramerate
        {
            get
            {
                return framerate;
            }
            set
            {
                framerate = value;
                OnPropertyChanged("FileFramerate");
            }
        }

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
        /// The Meta properties hold plain text with no format checks; MetaTrack and MetaYear are
        /// strings too.
        /// </summary>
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

        /// <summary>
        /// The media player turns this into a Uri to show the cover, so it must be an absolute path
        /// or URI.
        /// </summary>
        public string CoverLink
        {
            get
            {
                return coverlink;
            }
            set
            {
                coverlink = value;
                OnPropertyChanged("CoverLink");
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

        public int iTitle
        {
            get
            {
                return ititle;
            }
            set
            {
                ititle = value;
                OnPropertyChanged("iTitle");
            }
        }

        public int iChapter
        {
            get
            {
                return ichapter;
            }
            set
            {
                ichapter = value;
                OnPropertyChanged("iChapter");
            }
        }

        /// <summary>
        /// Read by the title's delete button to bound how many following chapter items it removes.
        /// </summary>
        public int iNumberOfChapters
        {
            get
            {
                return inumberofchapters;
            }
            set
            {
                inumberofchapters = value;
                OnPropertyChanged("iNumberOfChapters");
            }
        }

        /// <summary>
        /// lStartTime and lDuration are passed to OpenDVD unchanged.
        /// </summary>
        public long lStartTime
        {
            get
            {
                return lstarttime;
            }
            set
            {
                lstarttime = value;
                OnPropertyChanged("lStartTime");
            }
        }

        public long lDuration
        {
            get
            {
                return lduration;
            }
            set
            {
                lduration = value;
                OnPropertyChanged("lDuration");
            }
        }

        /// <summary>
        /// Assigning a new list notifies; adding to the existing ArrayList does not, since
        /// ArrayList raises no change events.
        /// </summary>
        public ArrayList ColLanguages
        {
            get
            {
                return collanguages;
            }
            set
            {
                collanguages = value;
                OnPropertyChanged("ColLanguages");
            }
        }

        public ArrayList ColLanguageIDs
        {
            get
            {
                return collanguageids;
            }
            set
            {
                collanguageids = value;
                OnPropertyChanged("ColLanguageIDs");
            }
        }

        public ArrayList ColSubpictures
        {
            get
            {
                return colsubpictures;
            }
            set
            {
                colsubpictures = value;
                OnPropertyChanged("ColSubpictures");
            }
        }

        public ArrayList ColSubpictureIDs
        {
            get
            {
                return colsubpictureids;
            }
            set
            {
                colsubpictureids = value;
                OnPropertyChanged("ColSubpictureIDs");
            }
        }

        /// <summary>
        /// Assigning notifies even when the same index is set again.
        /// </summary>
        public int iSelectedLanguage
        {
            get
            {
                return iselectedlanguage;
            }
            set
            {
                iselectedlanguage = value;
                OnPropertyChanged("iSelectedLanguage");
            }
        }

        public int iSelectedSubpicture
        {
            get
            {
                return iselectedsubpicture;
            }
            set
            {
                iselectedsubpicture = value;
                OnPropertyChanged("iSelectedSubpicture");
            }
        }

        /// <summary>
        /// The cut positions are stored as given; notification follows the same store-then-notify
        /// pattern.
        /// </summary>
        public double dCutStartPosition
        {
            get
            {
                return cutStartPosition;
            }
            set
            {
                cutStartPosition = value;
                OnPropertyChanged("dCutStartPosition");
            }
        }

        public double dCutStopPosition
        {
            get
            {
                return cutStopPosition;
            }
            set
            {
                cutStopPosition = value;
                OnPropertyChanged("dCutStopPosition");
            }
        }

        /// <summary>
        /// The item's visibility in the input list; the list's item container follows it.
        /// </summary>
        public Visibility VisibilityState
        {
            get
            {
                return visibilitystate;
            }
            set
            {
                visibilitystate = value;
                // Also sets the control's own Visibility, so the item hides itself even where no
                // binding reads VisibilityState.
                Visibility = value;
                OnPropertyChanged("VisibilityState");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected so subclasses such as ucInputDVDTitle can notify for their own properties;
        /// without subscribers it does nothing.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
