/*
 * A WPF user control for one entry in a burn list. It holds file details as properties, and most
 * of them raise PropertyChanged so that bindings refresh when they change. Its buttons move the
 * control up or down inside its parent ListBox or remove it from that ListBox. Removal then asks
 * the main window's burn control to update its capacity. The handlers cast Parent to ListBox, so
 * the control must sit directly in a ListBox's Items collection.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

namespace MobileVideo4
{
    /// <summary>
    /// ucBurnItem.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucBurnItem : UserControl, INotifyPropertyChanged
    {
        MainWindow mainWindow;
        private string filename;
        private string filelink;
        private string filepath;
        private string fileformat;
        private BitmapSource fileicon;
        private string fileduration;
        private long lduration;
        private bool iswave;
        private bool isconverted;
        private string temppath;
        private bool isfolder;
        private string sfilesize;
        private long lsize;
        private bool isselected;

        public ucBurnItem()
        {
            this.InitializeComponent();

            // The as cast yields null when the application's main window is of another type, and
            // BtnDelete_Click later dereferences this field.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        public override string ToString()
        {
            // FileName must be set before ToString is called, because calling ToString on a null
            // filename throws.
            return filename.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FileName
        {
            get { return filename; }
            set
            {
                filename = value;
                OnPropertyChanged("FileName");   // 프로터피 변경을 알린다.
            }
        }

        public string FileLink
        {
            get { return filelink; }
            set
            {
                filelink = value;
                OnPropertyChanged("FileLink");   // 프로터피 변경을 알린다.
            }
        }

        public string FilePath
        {
            get { return filepath; }
            set
            {
                filepath = value;
                OnPropertyChanged("FilePath");   // 프로터피 변경을 알린다.
            }
        }

        public string FileFormat
        {
            get { return fileformat; }
            set
            {
                fileformat = value;
                OnPropertyChanged("FileFormat");   // 프로터피 변경을 알린다.
            }
        }

        public BitmapSource FileIcon
        {
            get { return fileicon; }
            set
            {
                fileicon = value;
                OnPropertyChanged("FileIcon");   // 프로터피 변경을 알린다.
            }
        }

        public string FileDuration
        {
            get { return fileduration; }
            set
            {
                fileduration = value;
                OnPropertyChanged("FileDuration");   // 프로터피 변경을 알린다.
            }
        }

        /// <summary>
        /// Like lSize, IsWave and IsConverted, this setter raises no PropertyChanged, so bindings
        /// to it do not refresh after a change.
        /// </summary>
        public long lDuration
        {
            get { return lduration; }
            set { lduration = value; }
        }

        public bool IsItemSelected
        {
            get { return isselected; }
            set
            {
                isselected = value;
                OnPropertyChanged("IsItemSelected");
            }
        }

        public bool IsWave
        {
            get { return iswave; }
            set { iswave = value; }
        }

        public bool IsConverted
        {
            get { return isconverted; }
            set { isconverted = value; }
        }

        public string TempPath
        {
            get { return temppath; }
            set
            {
                temppath = value;
                OnPropertyChanged("TempPath");   // 프로터피 변경을 알린다.
            }
        }

        public bool IsFolder
        {
            get { return isfolder; }
            set {
                isfolder = value;
                OnPropertyChanged("IsFolder");   // 프로터피 변경을 알린다.
            }
        }

        public string FileSize
        {
            get { return sfilesize; }
            set
            {
                sfilesize = value;
                OnPropertyChanged("FileSize");   // 프로터피 변경을 알린다.
            }
        }

        public long lSize
        {
            get { return lsize; }
            set { lsize = value; }
        }

        /// <summary>
        /// Raises the event only when a handler is subscribed. Each setter passes its own property
        /// name so that only bindings to that property refresh.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info)); // PropertyChanged 이벤트 발생시킨다.
            }
        }

        private void BtnMoveUp_Click(object sender, RoutedEventArgs e)
        {
            // get ListBox
            System.Windows.Controls.ListBox listbox = (System.Windows.Controls.ListBox)this.Parent;
            // Select Item
            listbox.SelectedItem = this;
            // get index item of list
            int idx = listbox.SelectedIndex;
            // Selecting this control first makes SelectedIndex its position. At index 0 it is
            // already first and cannot move up.
            if (idx <= 0) return;

            // remove selected item
            listbox.Items.Remove(this);
            // Removal shifts later items down by one, so inserting at idx - 1 places the control
            // before its former predecessor. For A,B,C with this control as C (idx 2), removal
            // leaves A,B and the insert gives A,C,B.
            listbox.Items.Insert(idx - 1, this);
        }

        private void BtnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            // get ListBox
            System.Windows.Controls.ListBox listbox = (System.Windows.Controls.ListBox)this.Parent;
            // Select Item
            listbox.SelectedItem = this;
            // get index item of list
            int idx = listbox.SelectedIndex;
            // The control is already last when idx + 1 reaches Count. For example, idx 2 in a list
            // of 3 returns.
            if ((idx+1) >= listbox.Items.Count) return;

            // remove selected item
            listbox.Items.Remove(this);
            // After removal the next item slides into idx, so inserting at idx + 1 puts the
            // control after it. For A,B,C with this control as A, removal leaves B,C and the
            // insert gives B,A,C.
            listbox.Items.Insert(idx + 1, this);
        }

        /// <summary>
        /// The capacity update runs after the removal, once the ListBox no longer holds this
        /// control.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // remove selected item
            ((System.Windows.Controls.ListBox)this.Parent).Items.Remove(this);
            // update used capacity
            mainWindow.ctrlBurn.UpdateCapacity();
        }
    }
}
