/*
 * Asks the user to pick the primary heating system, stores its ID in the shared model, and opens
 * the dimensioning browser modally only if the browser's setup succeeded and its calculation
 * parameters validate.
 */
using System;
using System.Windows;
using Welvidor.ACADUtils;
using Galbenix.BusinessLogic;

namespace Galbenix.UI
{
    /// <summary>
    /// Interaction logic for GalbenixMagiCADSystem.xaml
    /// </summary>
    public partial class GalbenixMagiCADSystem : Window
    {

        private GalbenixSystemModel data;
        
        /// <summary>
        /// Constructor for GalbenixMagiCADSystem
        /// </summary>
        /// <param name="_data"></param>
        public GalbenixMagiCADSystem(GalbenixSystemModel _data)
        {            
            InitializeComponent();

            Title = AppConstants.GetApplicationNameVersion();
            data = _data;
            // Systems are shown by Title, and SelectedValue yields the ID.
            MCHeatingSystems.ItemsSource = data.MCSystems;
            MCHeatingSystems.DisplayMemberPath = "Title";
            MCHeatingSystems.SelectedValuePath = "ID";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {            
            Close();            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected, which leads to the error message
                // below.
                if (MCHeatingSystems.SelectedIndex >= 0)
                {
                    MagiCADSystem selectedSystem = MCHeatingSystems.SelectedItem as MagiCADSystem;
                    // The ID must be in the model before the browser's constructor reads the
                    // model.
                    data.MCPrimarySystemID = selectedSystem.ID;
                    // This window closes first; the browser's constructor may show its own error
                    // messages.
                    Close();
                    GalbenixDimensioningBrowser dimBrowser = new GalbenixDimensioningBrowser(data);

                    // The || stops early, so calcparams is only validated when the browser's setup
                    // succeeded.
                    if(!dimBrowser.InputParametersOK || !dimBrowser.calcparams.ValidateValues())
                    {                
                        Close();
                    }
                    else
                    {
                        dimBrowser.ShowDialog();
                    }
                }
                else
                {
                    ErrorHandler.ShowErrorMessage(new Exception("Please, select MagiCAD system first."));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowErrorMessage(ex);
            }
            
        }
    }
}
