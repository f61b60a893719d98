namespace MobileVideo4
{
    /// <summary>
    /// A chapter of a DVD title in the input list, added collapsed right after its title.
    /// </summary>
    public partial class ucInputDVDChapter : ucInputDVDItem
    {
        public ucInputDVDChapter()
        {
            this.InitializeComponent();
        }
    }
}
