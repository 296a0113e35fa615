/*
 * Simple message window with the application name and version as title: Message sets the label
 * text, and OK closes the window.
 */
using System;
using System.Windows;
using Galbenix.BusinessLogic;

namespace Galbenix.UI
{
    /// <summary>
    /// Modal message dialog without user interaction.
    /// </summary>
    public partial class GalbenixMsgDialog : Window
    {
        /// <summary>
        /// Constructor for the modal message dialog.
        /// </summary>
        public GalbenixMsgDialog()
        {
            InitializeComponent();
            Title = AppConstants.GetApplicationNameVersion();
        }

        /// <summary>
        /// Fallback text for the label when Message is read while the label is empty.
        /// </summary>
        private string DefaultMessage = "This is the default message.";

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowErrorMessage(ex);
            }
        }

        public string Message
        {
            get
            {
                // Reading Message fills an empty label with the default text, so it never returns
                // an empty string.
                if (string.IsNullOrEmpty(infoLabel.Text))
                {
                    infoLabel.Text = DefaultMessage;
                }
                return infoLabel.Text;
            }

            set
            {
                infoLabel.Text = value;
            }
        }
    }
}
