using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MobileVideo4
{
	/// <summary>
	/// Interaction logic for wndSplash.xaml
	/// </summary>
	public partial class wndSplash : Window
	{
		/// <summary>
		/// The pack URI resolves only if the image is built into the assembly as a resource.
		/// </summary>
		public wndSplash()
		{
			this.InitializeComponent();

			// Set Splash Logo
			imgSplash.Source = new BitmapImage(new Uri("pack://application:,,,/Images/splash_chd4.png"));
		}
	}
}
