/*
 * Handles the two buttons of the burn progress view by reaching into the main window. Cancel asks
 * the burn control to stop, and Done slides back to the burn control and re-enables the settings
 * and burn buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace MobileVideo4
{
    /// <summary>
    /// Ausbrennfortschritt-Steuerelement
    /// </summary>
    public partial class ucBurnProgress : UserControl
    {
        private MainWindow mainWindow;

        /// <summary>
        /// Initialisiert eine neue Instanz der ucBurnProgress-Klasse
        /// </summary>
        public ucBurnProgress()
        {
            InitializeComponent();

            // Stays null if the main window is not a MainWindow, and both handlers dereference it.
            mainWindow = Application.Current.MainWindow as MainWindow;
        }


        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ctrlBurn.CancelBurn();
        }


        private void BtnDone_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SlideTo(mainWindow.ctrlBurn);

            mainWindow.btnSettings.IsEnabled = true;
            mainWindow.btnBurn.IsEnabled = true;
        }
    }
}
