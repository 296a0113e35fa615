using System;
using System.Windows;
using Galbenix.BusinessLogic;

namespace Galbenix.UI
{
    /// <summary>
    /// Centralized class for the user error reporting.
    /// </summary>
    public class ErrorHandler
    {
        public ErrorHandler()
        {
        }

        /// <summary>
        /// Shows an error message by the given exception.
        /// </summary>
        /// <param name="ex"></param>
        public static void ShowErrorMessage(Exception ex)
        {
            // Only the exception's Message is shown; inner exceptions and the stack trace are not
            // displayed.
            ShowErrorMessage(ex.Message);
        }

        /// <summary>
        /// Shows an error message by the given message string.
        /// </summary>
        /// <param name="msg"></param>
        public static void ShowErrorMessage(string msg)
        {
            // Every message box is captioned with the application name and version, so error and
            // info boxes look the same apart from their text.
            MessageBox.Show(msg, AppConstants.GetApplicationNameVersion());
        }

        /// <summary>
        /// Shows an info message by the given message string.
        /// </summary>
        /// <param name="msg"></param>
        public static void ShowInfoMessage(string msg)
        {
            // Same box as the error message; the two differ only in intent at the call site.
            MessageBox.Show(msg, AppConstants.GetApplicationNameVersion());
        }
    }
}
