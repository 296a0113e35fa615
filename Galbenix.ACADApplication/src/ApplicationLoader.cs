/*
 * Runs as an AutoCAD extension: on load it hooks drawing-activation and command events, calls
 * AppConstants.RemoveOldFiles and loads a partial menu, and it registers the commands that open
 * the shunt-group insert, copy, update, bill-of-materials and help windows. The shunt commands
 * share one GalbenixSystemModel, created on first use and kept in the data field of this instance.
 * Each of them first checks that MagiCAD is loaded and that its reported version is new enough,
 * then builds its window and shows it unless a cancel was flagged or the window reports unusable
 * data. The static AppConstants.canceled flag links CANCELCMD to the insert and update commands.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;
using Galbenix.BusinessLogic;
using Welvidor.ACADUtils;
using Welvidor.Utils;
using Autodesk.AutoCAD.DatabaseServices;
using Galbenix.UI;
using System.IO;
using Galbenix.ACADUtils;

namespace Galbenix.ACADApplication
{
    public class ApplicationLoader : IExtensionApplication
    {
        #region Private Members
        /// <summary>
        /// Created lazily by whichever shunt command runs first and reused afterwards; insert sets
        /// bUpdateCommand false and update sets it true, so this one model carries which of the two
        /// flows is running.
        /// </summary>
        private GalbenixSystemModel data;
        /// <summary>
        /// The drawing whose command events are currently subscribed, kept so its handlers can be
        /// removed before another drawing is hooked; it is not cleared after removal, and removing
        /// handlers that are already gone has no effect on a C# event.
        /// </summary>
        private Document previousDocument;
        /// <summary>
        /// Static, so one copy dialog is tracked across instances; each PRMPCOPY run closes the
        /// previous dialog before making a new one.
        /// </summary>
        static private GalbenixCopyShuntDialog copyShuntDialog = null;
        #endregion

        #region IExtensionApplication Members

        public void Initialize()
        {
            MonitorCommandEvents_Method();

            LoadWebClient();
            AppConstants.RemoveOldFiles();

            string cuixFile = AppConstants.GetCUIXFilePath();

            // A missing menu file only produces an error message; loading goes on and the commands
            // stay registered without a menu.
            if (File.Exists(cuixFile))
            {
                LoadCui(cuixFile);
            }
            else
            {              
                ErrorHandler.ShowErrorMessage(new Welvidor.Utils.ApplicationException("Could not find GalbenixMagi cuix file.")); 
            }                 
        }

        /// <summary>
        /// Unloading first replaces a menu group already loaded from the same file; on any failure
        /// the unload and load pair is tried once more, and if that also throws the exception is
        /// swallowed.
        /// </summary>
        private void LoadCui(string cuiFile) {
            try {
                try {
                    Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(cuiFile);
                    Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(cuiFile);
                }
                catch (System.Exception) {
                    Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(cuiFile);
                    Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(cuiFile);
                }
            }
            catch (System.Exception) { /* just fail silently with no menu loaded if we can't load the cuix */ }
        }        

        public void Terminate()
        {
        }

        #endregion

        //---------------------------------------------------

        #region AutoCAD Command Methods

        //Monitor Command Events
        [CommandMethod("MonitorCommandEvents")]
        public void MonitorCommandEvents_Method()
        {
            // Each time a drawing becomes current, the handlers move from the previously tracked
            // drawing to the new one, so only one drawing is subscribed at a time.
            // A later run removes the handlers of an earlier one first, so each event fires once.
            DocumentCollectionEventHandler dcevh = new DocumentCollectionEventHandler(DocActivated);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent -= dcevh;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += dcevh;

            if (previousDocument != null)
            {
                DesubscribeToDoc(previousDocument);
            }
            // MdiActiveDocument is null when no drawing is open; a drawing opened later is hooked
            // when it becomes current.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                SubscribeToDoc(doc);
            }
        }

        /// <summary>
        /// Removing the previous drawing's handlers before adding the new ones means command events
        /// from a drawing that is no longer current stop reaching InterceptCommand.
        /// </summary>
        public void DocActivated(object sender, DocumentCollectionEventArgs args)
        {
            if (previousDocument != null)
            {
                DesubscribeToDoc(previousDocument);
            }
            if (args != null && args.Document != null)
            {
                SubscribeToDoc(args.Document);
            }
        }

        public void DocDeactivated(object sender, DocumentCollectionEventArgs args)
        {

        }

        /// <summary>
        /// The start, end, cancel and fail events all use the same handler, which filters only by
        /// command name, so a PASTECLIP reaches PasteClipIntercept at each of those moments.
        /// </summary>
        public void SubscribeToDoc(Document doc)
        {
            this.previousDocument = doc;
            CommandEventHandler cmdStart = InterceptCommand;
            doc.CommandWillStart += cmdStart;
            doc.CommandEnded += cmdStart;
            doc.CommandCancelled += cmdStart;
            doc.CommandFailed += cmdStart;
        }

        /// <summary>
        /// A fresh delegate built from the same method is equal to the one added in SubscribeToDoc,
        /// because delegate equality compares target and method, so these removals detach the
        /// earlier handlers.
        /// </summary>
        public void DesubscribeToDoc(Document doc)
        {
            CommandEventHandler cmdStart = InterceptCommand;
            doc.CommandWillStart -= cmdStart;
            doc.CommandEnded -= cmdStart;
            doc.CommandCancelled -= cmdStart;
            doc.CommandFailed -= cmdStart;
        }

        public void InterceptCommand(object sender, CommandEventArgs args)
        {
            // GlobalCommandName is the untranslated command name, so the comparison does not
            // depend on the AutoCAD language.
            if (args.GlobalCommandName == "PASTECLIP")
            {
                ApplicationLoader.PasteClipIntercept();
            }
        }

        [CommandMethod("PCINT", CommandFlags.Modal)]
        public static void PasteClipIntercept()
        {
        }

        [CommandMethod("PRMPHELP", CommandFlags.Modal)]
        public static void OpenHelp()
        {
            try
            {
                HelpManager.OpenHelp();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        // Compulsory command with name of "CANCELCMD"
        [CommandMethod("CANCELCMD")]
        public void Cancel()
        {
            // Only sets the flag; InsertShuntGroup and UpdateShuntGroup read it right after
            // building their window, clear it, and return without showing the window.
            AppConstants.canceled = true;
        }

        [CommandMethod("PRMPINS")]
        public void InsertShuntGroup()
        {
            if (data == null)
            {
                data = new GalbenixSystemModel();
            }

            if (IsMagiCADLoaded() == false)
            {
                return;
            }

            // The version is compared as a single integer, and the message ties 20151100 to
            // release 2015.11; for example 20150900 is below the limit and the command stops here.
            if (MagiComUtils.GetMagiComUtilsInstance().GetVersion() < 20151100)
            {
                System.Windows.MessageBox.Show("For this operation a MagiCAD version 2015.11 or newer is required.", AppConstants.GetApplicationNameVersion(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Marks the insert flow and loads the heating secondary system names into the model
            // before the window is built from it.
            data.bUpdateCommand = false;
            data.UpdateSecondarySystemNames("Heating");

            GalbenixMagiCADSystem ui = new GalbenixMagiCADSystem(data);

            if (AppConstants.canceled)
            {
                AppConstants.canceled = false;
                return;
            }

            ui.Show();
        }
        
        [CommandMethod("PRMPCOPY", CommandFlags.Modal)]
        public void DublicateShunt()
        {
            try
            {
                // Closing and dropping an earlier dialog keeps at most one copy dialog open.
                if (copyShuntDialog != null)
                {
                    copyShuntDialog.Close();
                    copyShuntDialog = null;
                }

                if (data == null)
                {
                    data = new GalbenixSystemModel();
                }

                if (IsMagiCADLoaded() == false)
                {
                    return;
                }

                if (MagiComUtils.GetMagiComUtilsInstance().GetVersion() < 20151100)
                {
                    System.Windows.MessageBox.Show("For this operation a MagiCAD version 2015.11 or newer is required.", AppConstants.GetApplicationNameVersion(), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                copyShuntDialog = new GalbenixCopyShuntDialog(data);

                // The constructor decides whether shunt data is valid; if it is not, the dialog is
                // closed without ever being shown.
                if (copyShuntDialog.HasValidShuntData)
                {
                    copyShuntDialog.Show();
                }
                else
                {
                    copyShuntDialog.Close();
                }
            }
            catch (System.Exception e)
            {
                // Any failure in the copy flow, including the version query, is shown with its
                // full exception text rather than ending the command.
                System.Windows.MessageBox.Show(e.ToString());
            }
        }

        [CommandMethod("PRMPUPDT")]
        public void UpdateShuntGroup()
        {
            if (data == null)
            {
                data = new GalbenixSystemModel();
            }

            if (IsMagiCADLoaded() == false)
            {
                return;
            }

            if (MagiComUtils.GetMagiComUtilsInstance().GetVersion() < 20151100)
            {
                System.Windows.MessageBox.Show("For this operation a MagiCAD version 2015.11 or newer is required.", AppConstants.GetApplicationNameVersion(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            data.bUpdateCommand = true;

            GalbenixDimensioningBrowser ui = new GalbenixDimensioningBrowser(data);

            if (AppConstants.canceled)
            {
                AppConstants.canceled = false;
                return;
            }

            // Unlike insert, update shows its browser only when the model produced acceptable
            // input parameters, and otherwise closes it.
            if (ui.InputParametersOK)
            {
                ui.Show();
            }
            else
            {
                ui.Close();
            }
        }

        [CommandMethod("PRMPBOM")]
        public void GetBOMDataForShuntGroup()
        {
            try
            {
                if (data == null)
                {
                    data = new GalbenixSystemModel();
                }

                if (IsMagiCADLoaded() == false)
                {
                    return;
                }

                if (MagiComUtils.GetMagiComUtilsInstance().GetVersion() < 20151100)
                {
                    System.Windows.MessageBox.Show("For this operation a MagiCAD version 2015.11 or newer is required.", AppConstants.GetApplicationNameVersion(), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // The bill-of-materials window does not receive the shared model; it is shown only
                // when it reports usable data and is otherwise left unshown.
                GalbenixBOM ui = new GalbenixBOM();

                if (ui.BOMDataOK)
                {
                    ui.Show();
                }
            }
            catch (System.Exception e)
            {
                System.Windows.MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// The result of AppConstants.IsMagiCADLoaded is ignored: only whether it throws decides
        /// the outcome, and any exception gives the load-MagiCAD message and false.
        /// </summary>
        private bool IsMagiCADLoaded()
        {
            bool bLoaded = false;

            try
            {
                AppConstants.IsMagiCADLoaded();
                bLoaded = true;
            }
            catch (System.Exception)
            {
                ErrorHandler.ShowErrorMessage(new System.Exception("Please, load the MagiCAD and open the MagiCAD project."));
            }

            return bLoaded;
        }

        private void LoadWebClient() 
        {
        }
        
        #endregion
    }

    internal class ACADCommands
    {
        public ACADCommands() { }
    }
}
