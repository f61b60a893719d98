using System;
using System.Diagnostics;
using System.Windows;

namespace Ralbevel.Exceptions
{
    /// <summary>
    /// Tells the user of an unhandled exception; the exception may be null when what was thrown
    /// is not an Exception.
    /// </summary>
    public class EMExceptionReporter
    {
        public EMExceptionReporter(Exception exception)
        {
            string report = exception != null ? exception.ToString() : "An unknown error occurred.";
            Trace.WriteLine(report, "EMExceptionReporter");
            try
            {
                MessageBox.Show("The program met an unexpected error:\n\n" + report, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "EMExceptionReporter");
            }
        }
    }
}
