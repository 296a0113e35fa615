using System;
using Galbenix.BusinessLogic;
using System.Windows;
using System.Windows.Controls;

namespace Galbenix.UI
{
    /// <summary>
    /// Window for BOM (Bill of material) export.
    /// </summary>
    public partial class GalbenixBOM : Window
    {
        private ExportBOM bomdata = null;

        /// <summary>
        /// Constructor for the BOM export window.
        /// </summary>
        public GalbenixBOM()
        {
            InitializeComponent();
            try
            {
                // Prefixes the XAML title, giving e.g. "<app name/version> - Bill of material".
                this.Title = AppConstants.GetApplicationNameVersion() + " - " + Title;
                // Set true before the data is loaded so that any exception below leaves it false;
                // callers check it after construction to decide whether to show the window.
                BOMDataOK = true;
                bomdata = new ExportBOM();
                var data = bomdata.GetBomData();
                // A null result leaves the list empty instead of failing.
                if (data != null)
                {
                    BOMDataList.ItemsSource = data;
                }
                this.UpdateLayout();

            }
            catch (Exception ex)
            {
                ErrorHandler.ShowErrorMessage(ex);
                BOMDataOK = false;
            }
        }

        /// <summary>
        /// Holds the state of BOM exporting process.
        /// </summary>
        public bool BOMDataOK;

        /// <summary>
        /// If exception in this method occurs, its thrown to the caller.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This method delegates logic to the another layer class.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopytToClipboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // bomdata is null here if the constructor failed before creating it, and the
                // resulting exception is reported by the catch below.
                bomdata.ExportBOMtoClipboard();
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowErrorMessage(ex);
            }
        }
    }
}
