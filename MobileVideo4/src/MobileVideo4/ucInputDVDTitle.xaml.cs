using System.Windows;
using System.Windows.Controls;

namespace MobileVideo4
{
    /// <summary>
    /// A DVD title in the input list; its iNumberOfChapters chapter items follow it in the list.
    /// </summary>
    public partial class ucInputDVDTitle : ucInputDVDItem
    {
        private string titlenode;

        public ucInputDVDTitle()
        {
            this.InitializeComponent();
        }

        public string TitleNode
        {
            get
            {
                return titlenode;
            }
            set
            {
                titlenode = value;
                OnPropertyChanged("TitleNode");
            }
        }

        /// <summary>
        /// Removes the title and the chapter items that follow it from the input list.
        /// </summary>
        public void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            ItemCollection items = mainWindow.ctrlInputList.inputList.Items;
            int index = items.IndexOf(this);
            if (index < 0)
            {
                return;
            }
            for (int i = 0; i < iNumberOfChapters && index + 1 < items.Count && items[index + 1].GetType() == typeof(ucInputDVDChapter); i++)
            {
                items.RemoveAt(index + 1);
            }
            items.RemoveAt(index);
        }
    }
}
