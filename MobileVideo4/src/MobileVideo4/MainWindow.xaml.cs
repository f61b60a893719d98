/*
 * Runs the main window. The constructor sets the theme brushes and reads the title, company and
 * product id from assembly attributes. It then creates the registration helper, a temporary cover
 * folder and every page control, shows a splash and checks for /help. Pages sit in two border
 * hosts inside one horizontal scroll viewer: SlideTo puts a control into whichever host is empty,
 * and a timer scrolls it into view and then empties the host that left the screen. Window size,
 * position and maximized state go to the registry on closing and are restored on initialization
 * only when the monitor resolution still matches.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace MobileVideo4
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>

	public partial class MainWindow : Window
	{
		// Sub-Controls
		public ucInputList ctrlInputList;
		public ucOutputFormat ctrlOutputFormat;
		public ucConvert ctrlConvert;
		public ucSettings ctrlSettings;
		public ucBurn ctrlBurn;
		public ucBurnProgress ctrlBurnProgress;

		// Metro Slide Window
		private System.Windows.Threading.DispatcherTimer slideTimer;
		/// <summary>
		/// Slide animation state. SlideTo fills these in and slideTimer_Tick adds dSlideStep to
		/// dSlideCurrent on each tick, counting ticks in iSlideTimerTick; dSlideFrom and dSlideTo
		/// serve only to compute the step.
		/// </summary>
		private double dSlideFrom;
		private double dSlideTo;
		private double dSlideCurrent;
		private double dSlideStep;
		private int iSlideTimerTick;

		// Demo
		public Ralbevel.ApplicationAssembly.EMApplicationAssembly appAssembly;
		/// <summary>
		/// Passed to EMApplicationAssembly in the constructor together with g_iMaxTrialDays.
		/// </summary>
		public int g_iMaxDemoDays;

		// Trial
		public int g_iMaxTrialDays = 5;

		// AppTitle etc
		public string g_sAppTitle;
		public string g_sAppCompany;
		public string g_sAppPid;

		// CoverPath
		public string g_sCoverPath;

		/// <summary>
		/// InitializeComponent must come first, because the steps below use named XAML elements
		/// such as appLogo, btnBurn, the slide borders and scrollMainMetro.
		/// </summary>
		public MainWindow()
		{
			this.InitializeComponent();

			// Set Accent-Color
			Application.Current.Resources["Brush_GuiMainColor"] = this.FindResource("RetroBrush_Green") as SolidColorBrush;
			appLogo.Source = new BitmapImage(new Uri("pack://application:,,,/Images/logo_chd4.png"));

			// Set GUI-Colors
			Application.Current.Resources["Brush_GuiButtonColor"] = this.FindResource("Brush_GreenButtonColor") as SolidColorBrush; 
			Application.Current.Resources["Brush_Gui2ndColor"] = this.FindResource("Brush_Green2ndColor") as SolidColorBrush;

			// Get Apptitle
			System.Reflection.AssemblyTitleAttribute aTitle = (System.Reflection.AssemblyTitleAttribute)System.Reflection.AssemblyTitleAttribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyTitleAttribute));
			// The cast result is used without a null check, so the executing assembly must carry
			// an AssemblyTitle attribute; the same holds for the company and description
			// attributes below.
			g_sAppTitle = aTitle.Title;
			this.Title = aTitle.Title;

			// Get Appcompany
			System.Reflection.AssemblyCompanyAttribute aCompany = (System.Reflection.AssemblyCompanyAttribute)System.Reflection.AssemblyCompanyAttribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyCompanyAttribute));
			g_sAppCompany = aCompany.Company;

			// Get Appdescription (Pid)
			System.Reflection.AssemblyDescriptionAttribute aDescription = (System.Reflection.AssemblyDescriptionAttribute)System.Reflection.AssemblyDescriptionAttribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyDescriptionAttribute));
			// The assembly description is used as the product id string.
			g_sAppPid = aDescription.Description;

			// App-Assembly
			appAssembly = new Ralbevel.ApplicationAssembly.EMApplicationAssembly(this, g_iMaxDemoDays, g_iMaxTrialDays); 

			// Create User-Profiles in UserFolder, if not exists 
			Ralbevel.ApplicationUtils.AppHelper.UpdateUserProfilesFolder("Profiles");

			// Create Cover-Folder
			g_sCoverPath = System.IO.Path.Combine(Ralbevel.ApplicationUtils.AppHelper.Instance.ApplicationDataPath, "Cover");
			// If the folder can't be checked or created, g_sCoverPath becomes null;
			// Directory.Exists then returns false for it in Window_Closing, so nothing is deleted
			// there.
			try
			{
				if (Directory.Exists(g_sCoverPath) == false)
				{
					Directory.CreateDirectory(g_sCoverPath);
				}
			}
			catch
			{
				g_sCoverPath = null;
			}

			// Slide Timer
			slideTimer = new System.Windows.Threading.DispatcherTimer();
			// A slide lasts until the eleventh tick, about 0.44 s at 40 ms per tick.
			slideTimer.Interval = TimeSpan.FromSeconds(0.04);
			slideTimer.Tick += new System.EventHandler(slideTimer_Tick);

			// Create Controls
			ctrlInputList = new ucInputList();
			ctrlOutputFormat = new ucOutputFormat();
			ctrlConvert = new ucConvert();
			ctrlSettings = new ucSettings();
			ctrlBurn = new ucBurn();
			// Checked right after ucBurn is constructed, before its Init call in Window_Loaded;
			// with no devices listed at this point the Burn button stays hidden.
			if (!ctrlBurn.devicesComboBox.HasItems)
			{
				btnBurn.Visibility = Visibility.Collapsed;
			}
			ctrlBurnProgress = new ucBurnProgress();

			// Init MetroScrollWindow
			borderSlideLeft.Child = ctrlInputList;
			borderSlideRight.Child = null;
			scrollMainMetro.ScrollToHorizontalOffset(0.0f);

			// Show Splash
			ShowSplash();

			// Parse Commandlineargs
			GetCmdArgs();
		}

		private void GetCmdArgs()
		{
			int iArgCount = Environment.GetCommandLineArgs().Length;
			// Index 0 is the program path, so with no extra arguments the length is 1 and reading
			// index 1 throws; the empty catch swallows that. The match ignores case and only
			// checks the start, so "/HELP" and "/helpfoo" both open help.
			if (iArgCount >= 1)
			{
				try
				{
					string s1 = Environment.GetCommandLineArgs()[1];
					if (s1.ToLower().StartsWith("/help"))
					{
						Ralbevel.ApplicationUtils.AppHelper.Instance.CallHelp(null, "Help");
					}
				}
				catch
				{ }
			}
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// The maximize and normalize buttons are swapped so that only the one matching the next
		/// possible state is visible.
		/// </summary>
		private void btnNormalize_Click(object sender, RoutedEventArgs e)
		{
			btnNormalize.Visibility = Visibility.Collapsed;
			btnMaximize.Visibility = Visibility.Visible;
			this.WindowState = WindowState.Normal;
		}

		private void btnMaximize_Click(object sender, RoutedEventArgs e)
		{
			btnMaximize.Visibility = Visibility.Collapsed;
			btnNormalize.Visibility = Visibility.Visible;
			this.WindowState = WindowState.Maximized;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void TopGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Double-clicking the top grid toggles maximized and normal and keeps the two buttons
			// in sync; a single click drags the window.
			if (e.ClickCount == 2)
			{
				if (this.WindowState == WindowState.Maximized)
				{
					this.WindowState = WindowState.Normal;
					btnMaximize.Visibility = Visibility.Visible;
					btnNormalize.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.WindowState = WindowState.Maximized;
					btnMaximize.Visibility = Visibility.Collapsed;
					btnNormalize.Visibility = Visibility.Visible;
				}
			}
			else
			{
				try
				{
					// DragMove throws InvalidOperationException when the left button is no longer
					// pressed, so the exception is swallowed.
					DragMove();
				}
				catch (Exception el)
				{ }
			}
		}

		/// <summary>
		/// Runs before Loaded and before the window is shown, so a restored size and position apply
		/// from the first display.
		/// </summary>
		private void Window_Initialized(object sender, EventArgs e)
		{
			LoadSizePosition();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Check demo/trial
			if (appAssembly.GetRegistrationState() != Ralbevel.Registration.RegSys.RegSys.RegStates.Registered)
			{
				// When the registration check fails, the window closes and the method returns at
				// once, so burning, the media player, update checks and the profile warning are
				// never set up.
				bool bResult = appAssembly.CheckRegistration();
				if (bResult == false)
				{
					this.Close();
					return;
				}
			}
			else
			{
				// FullVersion
				btnRegister.Visibility = Visibility.Collapsed;
			}

			ctrlBurn.Init();
			ctrlInputList.ctrlMediaPlayer.Init();

			// UpdateCheck
			appAssembly.CheckUpgradeNotifier();

			// Maximize if configured
			if (this.WindowState != System.Windows.WindowState.Maximized)
			{
				// IsChecked is a nullable bool, so only an explicit true triggers auto-maximize;
				// calling the click handler also updates the caption buttons.
				if (ctrlSettings.checkAutoMaximize.IsChecked == true)
				{
					btnMaximize_Click(null, null);
				}
			}

			// Autoupdate if configured
			if (ctrlSettings.checkAutoUpdate.IsChecked == true)
			{
				appAssembly.CheckUpdateAsync();
			}

			// No Profiles show warning
			if (ctrlOutputFormat.hasProfiles == false)
			{
				appAssembly.ShowMessageDialog(Ralbevel.Localization.TranslationManager.Instance.Translate("IDS_DLG_T0_NO_PROFILES").ToString(), Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageDialogButtons.ButtonOk, Ralbevel.ApplicationAssembly.EMApplicationAssembly.EMMessageBoxImage.Warning);
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Delete Cover-Folder
			try
			{
				// Removes the cover folder and everything in it, then stops any running encoding,
				// then stores the window geometry.
				if (Directory.Exists(g_sCoverPath) == true)
				{
					Directory.Delete(g_sCoverPath, true);
				}
			}
			catch
			{ }

			// Abort Conversions
			ctrlConvert.cEncoder.Abort();
			// Save Resolution
			this.SaveSizePosition();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				Ralbevel.ApplicationUtils.AppHelper.Instance.CallHelp(null, "Help");
			}
		}

		private void ShowSplash()
		{
			wndSplash wSplash = new wndSplash();
			// In front of the main window, which is shown while the splash is up
			wSplash.Topmost = true;
			wSplash.Show();
			// A timer closes it after two seconds, so the window thread is free to draw meanwhile.
			System.Windows.Threading.DispatcherTimer splashTimer = new System.Windows.Threading.DispatcherTimer();
			splashTimer.Interval = TimeSpan.FromSeconds(2);
			splashTimer.Tick += delegate { splashTimer.Stop(); wSplash.Close(); };
			splashTimer.Start();
		}

		private void LoadSizePosition()
		{
			IntPtr ipMonitor = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			System.Windows.Forms.Screen sMonitor = System.Windows.Forms.Screen.FromHandle(ipMonitor);

			// Goes through btnMaximize_Click so that the caption buttons match the restored state.
			int iIsMaximized = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "IsMaximized", 0);
			if (iIsMaximized == 1)
			{
				btnMaximize_Click(null, null);
			}

			bool bLoadResolution = false;
			double iMonitorWidth;
			double iMonitorHeight;
			// Is different Resolution ?
			try
			{
				iMonitorWidth = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastMonitorWidth", 0);
				iMonitorHeight = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastMonitorHeight", 0);

				// Geometry is restored only on a monitor of the same size. For example, a saved
				// 1920x1080 with a current 1920x1080 screen restores; after a change to 1280x1024
				// the default startup location stays.
				if (iMonitorWidth == sMonitor.Bounds.Width)
				{
					if (iMonitorHeight == sMonitor.Bounds.Height)
					{
						bLoadResolution = true;
					}
				}

				// A width or height of 0 is the default for a missing key, meaning no geometry has
				// been saved yet.
				if (iMonitorHeight == 0 || iMonitorWidth == 0)
				{
					return;
				}
			}
			catch
			{
				return;
			}

			if (bLoadResolution == false)
			{
				return;
			}

			// Position manuell setzen
			WindowStartupLocation = WindowStartupLocation.Manual;

			// Windowgroesse holen
			double iWidth;
			double iHeight;
			try
			{
				iWidth = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastWidth", 0);
				iHeight = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastHeight", 0);

				this.Width = iWidth;
				this.Height = iHeight;
			}
			catch
			{ }

			// Windowposition holen
			double iX;
			double iY;
			double iScreenWidth;
			double iScreenHeight;
			try
			{
				iX = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastX", 0);
				iY = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastY", 0);

				this.Left = iX;
				this.Top = iY + 22;

				iScreenWidth = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastMonitorWidth", 0);
				iScreenHeight = Ralbevel.ApplicationUtils.AppHelper.Instance.GetRegistryInt("", "LastMonitorHeight", 0);
				// Only positions at or past the right or bottom edge of the saved monitor are
				// caught; they are reset to the top-left corner.
				if (iX >= iScreenWidth || iY >= iScreenHeight)
				{
					this.Left = 0;
					this.Top = 0;
					return;
				}
			}
			catch
			{ }
		}

		private void SaveSizePosition()
		{
			// A window with zero size, or a minimized one, saves nothing, so earlier values stay
			// in the registry.
			if (this.ActualWidth > 0 && this.ActualHeight > 0)
			{
				IntPtr ipMonitor = new System.Windows.Interop.WindowInteropHelper(this).Handle;
				System.Windows.Forms.Screen sMonitor = System.Windows.Forms.Screen.FromHandle(ipMonitor);

				// Window-Status
				try
				{
					if (this.WindowState == System.Windows.WindowState.Minimized)
					{
						return;
					}
					if (this.WindowState == System.Windows.WindowState.Maximized)
					{
						Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "IsMaximized", 1);
						// The maximized flag is stored first, and then the window is switched to
						// Normal before the size and position below are read.
						this.WindowState = System.Windows.WindowState.Normal;
					}
					else
					{
						Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "IsMaximized", 0);
					}
					// Monitor Resolution
					Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "LastMonitorWidth", sMonitor.Bounds.Width);
					Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "LastMonitorHeight", sMonitor.Bounds.Height);

					// Windowsize
					Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "LastWidth", (int)this.ActualWidth);
					Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "LastHeight", (int)this.ActualHeight);
					// Windowpos
					System.Windows.Point ptWindowPosX = this.PointToScreen(new System.Windows.Point(0.0D, 0.0D));
					// The screen point of the client origin is shifted left by the resize border
					// and up by the caption and border heights to estimate the outer corner; the
					// cast to int truncates the fractions.
					double iX = ptWindowPosX.X - System.Windows.SystemParameters.ResizeFrameVerticalBorderWidth;
					double iY = ptWindowPosX.Y - System.Windows.SystemParameters.WindowCaptionHeight - System.Windows.SystemParameters.ResizeFrameHorizontalBorderHeight;
					Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "LastX", (int)iX);
					Ralbevel.ApplicationUtils.AppHelper.Instance.SetRegistryInt("", "LastY", (int)iY);
				}
				catch
				{ }
			}
		}

		private void btnRegister_Click(object sender, RoutedEventArgs e)
		{
			appAssembly.ShowRegistrationDialog();
		}

		/// <summary>
		/// SlideTo returns without effect when ctrlBurn is already hosted, so clicking again on a
		/// visible page does nothing.
		/// </summary>
		private void btnBurn_Click(object sender, RoutedEventArgs e)
		{
			ctrlInputList.inputList.SelectedIndex = -1;
			SlideTo(ctrlBurn);
		}

		private void btnSettings_Click(object sender, RoutedEventArgs e)
		{
			ctrlInputList.inputList.SelectedIndex = -1;
			SlideTo(ctrlSettings);
		}

		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			Ralbevel.ApplicationUtils.AppHelper.Instance.CallHelp(null, "Help");
		}

		private void btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			appAssembly.ShowUpdateDialog();
		}

		private void btnAbout_Click(object sender, RoutedEventArgs e)
		{
			appAssembly.ShowAboutDialogEx(false, true, false);
		}

		private void slideTimer_Tick(object sender, EventArgs e)
		{
			dSlideCurrent = dSlideCurrent + (dSlideStep);
			scrollMainMetro.ScrollToHorizontalOffset(dSlideCurrent);

			iSlideTimerTick++;
			// On the eleventh tick the slide ends. If the view rests at the left, the right host
			// is emptied; if it rests at the right end, the left host is emptied. This frees the
			// hidden control's Parent so it can be slid in again later.
			if (iSlideTimerTick > 10)
			{
				// Enlarge WindowPanel, if on
				if (scrollMainMetro.HorizontalOffset <= 1)
				{
					borderSlideRight.Child = null;
				}
				else if (scrollMainMetro.HorizontalOffset >= scrollMainMetro.ScrollableWidth - 1)
				{
					borderSlideLeft.Child = null;
				}
				slideTimer.Stop();
			}
		}

		/// <summary>
		/// Brings a control into view by placing it in the empty host and scrolling toward it. If
		/// the control already has a parent, or both hosts are filled during an animation, nothing
		/// happens.
		/// </summary>
		public void SlideTo(UserControl uc)
		{
			// Check if exclusive
			if (uc.Parent != null)
			{
				return;
			}

			if (borderSlideLeft.Child == null)
			{
				try
				{
					// Left set, slide to right
					borderSlideLeft.Child = uc;
					dSlideFrom = scrollMainMetro.ScrollableWidth;
					dSlideTo = 0;
					dSlideCurrent = scrollMainMetro.HorizontalOffset;
					// The step is negative here and scrolls toward 0. For example, a
					// ScrollableWidth of 1000 gives a step of -100 per tick, starting from the
					// current offset; ScrollToHorizontalOffset keeps the offset within range.
					dSlideStep = (dSlideTo - dSlideFrom) / 10;
					iSlideTimerTick = 0;
					slideTimer.Start();
				}
				catch
				{ }
			}
			else if (borderSlideRight.Child == null)
			{
				try
				{
					// Right set, slide to left
					borderSlideRight.Child = uc;
					dSlideFrom = 0;
					dSlideTo = scrollMainMetro.ScrollableWidth;
					dSlideCurrent = scrollMainMetro.HorizontalOffset;
					// The step is positive here and scrolls toward the right end; it uses the same
					// 1/10 step as the left-side case.
					dSlideStep = (dSlideTo - dSlideFrom) / 10;
					iSlideTimerTick = 0;
					slideTimer.Start();
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Keeps the occupied host aligned after a resize. An empty left host means the right one
		/// is showing, so the view scrolls to the right end; an empty right host means the view
		/// scrolls to 0.
		/// </summary>
		private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// resize side by side
			if (borderSlideLeft.Child == null)
			{
				scrollMainMetro.ScrollToHorizontalOffset(MainGrid.ActualWidth);
			}
			else if (borderSlideRight.Child == null)
			{
				scrollMainMetro.ScrollToHorizontalOffset(0);
			}
		}
	}
}
