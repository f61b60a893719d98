/*
 * Starts the WPF application from a hand-written STA entry point. It hooks the domain-wide
 * unhandled-exception event before the App exists, then builds and runs the App. Any exception,
 * whether caught or unhandled, goes to EMExceptionReporter.
 */
namespace MobileVideo4
{
	using System;
	using System.Windows;
	using System.Windows.Markup;

	using Ralbevel.Exceptions;

	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		[STAThread()]
		public static void Main()
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			try
			{
				App app = new App();
				app.InitializeComponent();
				app.Run();
			}
			catch (Exception e)
			{
				new EMExceptionReporter(e);
			}
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject need not be an Exception; in that case the as-cast hands null to the
			// reporter.
			new EMExceptionReporter(e.ExceptionObject as Exception);
		}
	}
}
