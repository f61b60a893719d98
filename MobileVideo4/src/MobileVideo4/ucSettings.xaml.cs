using System.Windows;
using System.Windows.Controls;
using Ralbevel.ApplicationUtils;

namespace MobileVideo4
{
    /// <summary>
    /// Auto maximize and auto update, read from the settings when the panel is made and saved
    /// when changed; MainWindow reads both when it is loaded.
    /// </summary>
    public partial class ucSettings : UserControl
    {
        MainWindow mainWindow;

        public ucSettings()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            checkAutoMaximize.IsChecked = AppHelper.Instance.GetRegistryInt("Settings", "AutoMaximize", 0) == 1;
            checkAutoUpdate.IsChecked = AppHelper.Instance.GetRegistryInt("Settings", "AutoUpdate", 0) == 1;
        }

        private void checkAutoMaximize_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.Instance.SetRegistryInt("Settings", "AutoMaximize", checkAutoMaximize.IsChecked == true ? 1 : 0);
        }

        private void checkAutoUpdate_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.Instance.SetRegistryInt("Settings", "AutoUpdate", checkAutoUpdate.IsChecked == true ? 1 : 0);
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SlideTo(mainWindow.ctrlInputList);
        }
    }
}
