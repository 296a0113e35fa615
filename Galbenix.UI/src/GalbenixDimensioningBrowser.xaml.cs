/*
 * Hosts a WinForms WebBrowser inside a WPF window, posts shunt data to the dimensioning web
 * service, and inserts or updates the resulting shunt group in the project when the user confirms.
 * In update mode the constructor collects the existing shunt groups into a ShuntProject, requires
 * at least one shunt and balanced primary and secondary circuits, and posts the serialized project
 * with method=update. In insert mode it posts the secondary circuit bytes from SecondaryCircuit
 * instead. Setup failures set InputParametersOK false, which the caller checks before showing the
 * window. The insert/update handler downloads the XML, closes the window, adds the group, and
 * reports any replaced shunts or the update result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Galbenix.BusinessLogic;
using Galbenix.Utils;
using WinForms = System.Windows.Forms;
using System.Windows.Forms.Integration;
using Welvidor.ACADUtils;
using System.Windows.Controls;


namespace Galbenix.UI
{
    /// <summary>
    /// Interaction logic for GalbenixDimensioningBrowser.xaml
    /// </summary>
    public partial class GalbenixDimensioningBrowser : Window
    {
        /// <summary>
        /// Exception safe constructor for the main dialog.
        /// </summary>
        /// <param name="_data">Contains all the necessary information for the selected shunt unit or secondary circuit.</param>
        public GalbenixDimensioningBrowser(GalbenixSystemModel _data)
        {
            // Every failure sets InputParametersOK false and shows a message, so callers must not
            // show the window when the flag is false.
            try
            {
                InitializeComponent();

                // The WindowsFormsHost wraps the WinForms browser so it can sit in the WPF grid.
                WindowsFormsHost host = new WindowsFormsHost();

                // Create the browser control.
                WinForms.WebBrowser webBrowser = new WinForms.WebBrowser();
                host.Child = webBrowser;
                // Suppresses script error dialogs from the loaded page.
                webBrowser.ScriptErrorsSuppressed = true;

                grid1.Children.Add(host);

                this.Title = AppConstants.GetApplicationNameVersion();
                InputParametersOK = true;
                data = _data;
                // The session ID is put on the model before SecondaryCircuit is built from it and
                // is also set on the update project, so both carry the same value.
                data.sessionID = sessionID;
                SecondaryCircuit sc = new SecondaryCircuit(data);

                // The calling window validates these parameters before showing this one.
                calcparams = sc.GetCalcParameters();

                byte[] postDataBytes = null;
                // bUpdateCommand chooses between updating existing shunts and inserting a new one,
                // and this also sets the button text.
                if (data.bUpdateCommand)
                {
                    try
                    {
                        preUpdateProject = sc.UpdateShuntGroupsData();
                        preUpdateProject.SessionID = sessionID;
                        preUpdateProject.PluginVersion = AppConstants.GetPluginVersionID();
                        // Position numbers are generated before the checks and before
                        // serialization, so they are part of the posted XML.
                        preUpdateProject.GenerateDimAppPositionNumbers();

                        if (preUpdateProject.Shunts.Count == 0)
                        {
                            throw new Exception("No shunts selected.");
                        }

                        if (!preUpdateProject.ArePrimaryCircuitsBalanced())
                        {
                            throw new Exception("Primary circuit is not balanced. Both primary and secondary circuit must be in balance before updating a shunt unit.");
                        }

                        if (!preUpdateProject.AreSecondaryCircuitsBalanced())
                        {
                            throw new Exception("Secondary circuit is not balanced. Both primary and secondary circuit must be in balance before updating a shunt unit.");
                        }

                        // The request body is form-encoded as method=update&XML= followed by the
                        // serialized project, matching the content type used in Navigate.
                        string srSerial = "method=update&XML=" + ObjectSerializer.SerializeObject<ShuntProject>(preUpdateProject);
                        postDataBytes = Encoding.UTF8.GetBytes(srSerial);

                        if(postDataBytes == null)
                        {
                            return;
                        }

                        this.InsertUpdateDevice.Content = "Update";
                    }
                    catch (Exception ex2)
                    {

                        // Errors in update mode are shown as info messages, with the inner
                        // exception's message appended in quotes when it has one; for example, "No
                        // shunts selected." is shown on its own.
                        string info = (ex2.InnerException != null && !String.IsNullOrEmpty(ex2.InnerException.Message)) ? ex2.InnerException.Message : "";
                        ErrorHandler.ShowInfoMessage(ex2.Message + (string.IsNullOrEmpty(info) ? "" : " \nAdditional information: \"" + info + "\""));
                        InputParametersOK = false;
                        return;
                    }

                }
                else
                {
                    try
                    {
                        preUpdateProject = null;
                        // A null result means the supply and return pipes of the secondary circuit
                        // were not selected.
                        postDataBytes = sc.GetSecondaryCircuitData();
                        this.InsertUpdateDevice.Content = "Insert";
                        if (postDataBytes == null)
                        {
                            ErrorHandler.ShowErrorMessage(new Exception("Please, select the supply and return pipes from the secondary circuit."));
                            InputParametersOK = false;
                            return;
                        }

                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ShowErrorMessage(ex);
                        InputParametersOK = false;
                        return;
                    }

                }


                Uri location = new Uri(AppConstants.DimensioningServiceUrl);
                // Navigation only happens when AppConstants.canceled is false; otherwise the
                // browser stays empty while InputParametersOK remains true.
                if (AppConstants.canceled == false)
                {
                    // Posts the bytes with a form content type and a no-cache header, the two
                    // headers separated by a newline.
                    webBrowser.Navigate(location, string.Empty, postDataBytes, "Content-Type: application/x-www-form-urlencoded" + System.Environment.NewLine + "Cache-Control: no-cache");
                }
            }
            catch (ArgumentException argEx)
            {
                // Argument errors are reported with their own message; any other error gets a "Web
                // browser navigate" prefix.
                InputParametersOK = false;
                ErrorHandler.ShowErrorMessage(argEx);
                return;
            }
            catch (Exception ex)
            {
                InputParametersOK = false;
                ErrorHandler.ShowErrorMessage(new Exception("Web browser navigate - The operation could not be completed. " + ex.Message));
                return;
            }
        }



        /// <summary>
        /// Handles logic for inserting or updating a shunt in the secondary circuit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsertUpdateDevice_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // The manager works on the same model, and the XML is downloaded before the window
                // closes.
                ShuntManager sman = new ShuntManager(data);
                sman.DownloadXMLFile();
                this.Close();

                Dictionary<Shunt, Shunt> updatedShuntUnits = null; // Dictionary(old shunt, new shunt) 
                bool? operationState = null;

                // preUpdateProject is null in insert mode; the replaced shunts and the operation
                // result come back through the ref parameters.
                sman.AddShuntGroupToMagiCADproject(ref updatedShuntUnits, ref operationState, preUpdateProject);
                // Replaced shunts are listed when there are any; otherwise in update mode success
                // is reported only when operationState is true, and in insert mode nothing is
                // shown.
                if (updatedShuntUnits != null && updatedShuntUnits.Count > 0)
                {
                    GalbenixUpdatedShuntsDialog psd = new GalbenixUpdatedShuntsDialog();
                    psd.SetShunts(updatedShuntUnits);
                    psd.Show();
                }
                else if(preUpdateProject != null)
                {
                    if (operationState != null && operationState.HasValue && (bool)operationState)
                    {
                        ErrorHandler.ShowInfoMessage("Update successful!");
                    }
                    else
                    {
                        ErrorHandler.ShowInfoMessage("Update failed!");
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ShowErrorMessage(ex);
            }

        }

        /// <summary>
        /// Closes the modeless dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private GalbenixSystemModel data;
        /// <summary>
        /// Read by the caller, which validates the values before showing the window.
        /// </summary>
        public CalcParameters calcparams;
        public bool InputParametersOK;
        /// <summary>
        /// Null in insert mode; in update mode it holds the project that was posted and is passed
        /// on when the shunt group is added.
        /// </summary>
        public ShuntProject preUpdateProject;
        /// <summary>
        /// Initialized before the constructor body runs, so it is already set when the constructor reads
        /// it.
        /// </summary>
        private string sessionID = AppConstants.GetRandomSessionNumber();

    }
}
