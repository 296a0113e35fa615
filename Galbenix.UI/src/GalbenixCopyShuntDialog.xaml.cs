/*
 * Lets the user make one or more copies of a shunt that is connected to a primary circuit, each
 * with its own user code and secondary heating system. The constructor binds the system list,
 * loads the original shunt through ShuntManager, rejects it when it is missing or has no primary
 * system, seeds two blacklists with its user code and shunt ID, then clones it and fills the
 * fields from the clone. OK validates the fields, writes them into the clone, hides the dialog
 * while ShuntManager adds the clone to the project, and on success starts a fresh clone and shows
 * the dialog again. Each new clone first pushes the previous clone's user code and ID onto the
 * blacklists, so later copies cannot reuse them.
 */
using System;
using Galbenix.BusinessLogic;
using Welvidor.ACADUtils;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;

namespace Galbenix.UI
{
    /// <summary>
    /// Interaction logic for GalbenixCopyShuntDialog.xaml
    /// </summary>
    public partial class GalbenixCopyShuntDialog : Window
    {

        /// <summary>
        /// Exception safe constructor for the Shunt copy dialog.
        /// Dialog is constructed on the basis of a given shunt.
        /// </summary>
        /// <param name="data"></param>
        /// 
        public GalbenixCopyShuntDialog(GalbenixSystemModel data)
        {
            // Any failure during setup, including the two explicit throws below, is reported here
            // and leaves HasValidShuntData false, so the caller should check that flag before
            // showing the dialog.
            try
            {
                InitializeComponent();
                // Setting the data context to the dialog itself lets bindings in the window's
                // markup resolve against its own properties, such as Message.
                this.DataContext = this;

                // Title still holds the value set from markup by InitializeComponent, so the
                // application name and version are put in front of it.
                Title = AppConstants.GetApplicationNameVersion() + " - " + Title;
                Message = FirstCopyMessage;

                // The secondary system names are updated before MCSystems is bound, so the combo
                // box lists them as they are after this update.
                data.UpdateSecondarySystemNames("Heating");
                MCHeatingSystems.ItemsSource = data.MCSystems;
                // Items are shown by their Title, while SelectedValue yields the system's ID.
                MCHeatingSystems.DisplayMemberPath = "Title";
                MCHeatingSystems.SelectedValuePath = "ID";

                this.data = data;
                // The manager is built from the same model, and GetShuntUnitData returns the shunt
                // to copy or null.
                shuntMgr = new ShuntManager(data);
                shuntOrig = shuntMgr.GetShuntUnitData();
                if (shuntOrig == null)
                {
                    throw new ApplicationException("No valid shunt data available.");
                }
                // A copy is only allowed from a shunt that has a primary system ID.
                if (string.IsNullOrEmpty(shuntOrig.MCPrimarySystemID))
                {
                    throw new ApplicationException("The selected shunt for the copy operation must be connected to primary circuit.");
                }

                SecondaryCircuit sc = new SecondaryCircuit(data);

                // Both blacklists start with the original's values, so even the first copy must
                // get a user code and shunt ID different from the original.
                blacklistUserCodes = new HashSet<string>() { shuntOrig.UserCode }; ;
                blacklistShuntIDs = new HashSet<string>() { shuntOrig.ShuntID }; ;

                // Order matters: CreateNewClone needs shuntOrig and the blacklists, and
                // SetCloneShuntUIValues needs the clone and a bound ItemsSource.
                CreateNewClone();
                SetCloneShuntUIValues();

                HasValidShuntData = true;
            }
            catch (Exception ex)
            {
                HasValidShuntData = false;
                ErrorHandler.ShowErrorMessage(ex);
                return;
            }

        }

        /// <summary>
        /// Initializes more copies if needed.
        /// </summary>
        public void AnotherCopyInitialize()
        {
            // Called after a copy has been added: the system list is refreshed and rebound, then
            // CreateNewClone blacklists the just-added copy's user code and ID before cloning the
            // original again.
            Message = AnotherCopyMessage;

            data.UpdateSecondarySystemNames("Heating");
            MCHeatingSystems.ItemsSource = data.MCSystems;

            CreateNewClone();
            SetCloneShuntUIValues();
        }

        /// <summary>
        /// Closing of the dialog and no shunt copy operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// OK button was clicked. Retrieving shunt data and trying to copy the shunt
        /// if theres a project opened in the MagiCAD.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ValidateFields may also replace the clone's shunt ID before the clone is added.
                if (ValidateFields())
                {
                    CopyUIValuesToTheCloneShunt();
                    // The dialog is hidden while the clone is added to the project and is
                    // reinitialized and shown again only when the add returns true.
                    Hide();
                    if (shuntMgr.AddShuntUnitCloneToMagiCADproject(shuntClone))
                    {
                        AnotherCopyInitialize();
                        Show();
                    }
                }

            }
            catch (Exception ex)
            {
                // After any error the message is shown and the dialog is closed through the cancel
                // handler.
                ErrorHandler.ShowErrorMessage(ex);
                btnCancel_Click(sender, e);
                return;
            }

        }

        /// <summary>
        /// Sets is the OK button enabled or not.
        /// </summary>
        public bool OkIsEnabled
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Message that explains user what to do.
        /// </summary>
        public string Message
        {
            get
            {
                // An empty label is filled with the first-copy text, so reading Message never
                // returns an empty string.
                if (string.IsNullOrEmpty(infoLabel.Text))
                {
                    infoLabel.Text = FirstCopyMessage;
                }
                return infoLabel.Text;
            }

            set
            {
                infoLabel.Text = value;
            }
        }

        /// <summary>
        /// Makes the neccessary validations on the input dialog fields.
        /// </summary>
        /// <param name="warnings"></param>
        /// <returns></returns>
        private bool ValidateFields(bool warnings = true)
        {
            // With no clone the check fails at once and no warning fields are touched.
            if (shuntClone == null)
            {
                return false;
            }

            // The clone's shunt ID is regenerated until it is absent from blacklistShuntIDs, which
            // holds the original's ID and those of earlier copies.
            while (blacklistShuntIDs.Contains(shuntClone.ShuntID))
            {
                shuntClone.ShuntID = Shunt.GenerateShuntID(10);
            }

            // Every check runs even after one has failed, so all warnings are refreshed in one
            // pass; with warnings false the fields are only checked and the UI is left alone.
            bool validData = true;

            // A null selection fails this test as well, since it is not a MagiCADSystem.
            if (!(MCHeatingSystems.SelectedItem is MagiCADSystem))
            {
                if (warnings)
                {
                    SecondarySystemWarning.Text = "Select a secondary system.";
                    SecondarySystemLabel.Foreground = Brushes.Red;
                }
                validData = false;
            }
            else
            {
                if (warnings)
                {
                    SecondarySystemWarning.Text = String.Empty;
                    SecondarySystemLabel.Foreground = Brushes.Black;
                }
            }

            // User code rules, checked in order: not empty, at most 10 characters, not
            // blacklisted. For example "ABCDEFGHIJK" (11 characters) fails the length rule, the
            // original's code asks for a new code, and an earlier copy's code reports a duplicate.
            if(string.IsNullOrEmpty(UserCodeTextBox.Text))
            {
                if (warnings)
                {
                    UserCodeWarning.Text = "User code cannot be empty.";
                    UserCodeLabel.Foreground = Brushes.Red;
                }
                validData = false;
            }
            else if(UserCodeTextBox.Text.Length > 10)
            {
                if (warnings)
                {
                    UserCodeWarning.Text = "User code can be maximum of 10 characters long.";
                    UserCodeLabel.Foreground = Brushes.Red;
                }
                validData = false;
            }
            else if (blacklistUserCodes.Contains(UserCodeTextBox.Text))
            {
                if (warnings)
                {
                    if (shuntOrig.UserCode == UserCodeTextBox.Text)
                        UserCodeWarning.Text = "You must assign a new usercode for the copy.";
                    else
                        UserCodeWarning.Text = "There already is a copy with this usercode.";

                    UserCodeLabel.Foreground = Brushes.Red;
                }
                validData = false;
            }
            else
            {
                if (warnings)
                {
                    UserCodeWarning.Text = String.Empty;
                    UserCodeLabel.Foreground = Brushes.Black;
                }
            }

            return validData;
        }

        /// <summary>
        /// Sets the UI element values based on the given shunt object.
        /// </summary>
        public void SetCloneShuntUIValues()
        {
            // The combo box selects the system whose ID equals the clone's secondary system ID; if
            // none matches, the current selection is kept, and if several match, the last one
            // wins.
            UserCodeTextBox.Text = shuntClone.UserCode;
            var systems = MCHeatingSystems.ItemsSource.OfType<MagiCADSystem>().ToList();
            for (int idx = 0; idx < systems.Count; ++idx)
            {
                if (systems[idx].ID == shuntClone.MCSecondarySystemID)
                {
                    MCHeatingSystems.SelectedIndex = idx;
                }
            }
        }

        /// <summary>
        /// Expects ValidateFields to have confirmed that a MagiCADSystem is selected, as
        /// btnOK_Click does before calling it.
        /// </summary>
        public void CopyUIValuesToTheCloneShunt()
        {
            MagiCADSystem SelectedSecondarySystem;
            SelectedSecondarySystem = MCHeatingSystems.SelectedItem as MagiCADSystem;
            shuntClone.MCSecondarySystemID = SelectedSecondarySystem.ID;
            shuntClone.UserCode = UserCodeTextBox.Text;
        }

        /// <summary>
        /// Before the clone is replaced, its user code and ID go onto the blacklists; for example,
        /// after a copy with user code "S2" is added, "S2" is rejected for the next copy. Without
        /// an original the clone becomes null, and validation then fails.
        /// </summary>
        public void CreateNewClone()
        {
            try
            {
                if (shuntOrig != null)
                {
                    if (shuntClone != null)
                    {
                        blacklistUserCodes.Add(shuntClone.UserCode);
                        blacklistShuntIDs.Add(shuntClone.ShuntID);
                    }
                    shuntClone = shuntOrig.Clone();
                }
                else
                {
                    shuntClone = null;
                }
            }
            catch (Exception clonex)
            {
                throw clonex;
            }
        }

        /// <summary>
        /// Shown for the first copy and as the fallback when the label is empty.
        /// </summary>
        private string FirstCopyMessage = "Set the values for new shunt copy.";
        /// <summary>
        /// Shown once a copy has been added and the dialog offers another.
        /// </summary>
        private string AnotherCopyMessage = "Do you want to make another copy of the selected shunt? Set the values for new shunt copy.";
        public bool HasValidShuntData;
        private GalbenixSystemModel data;
        private Shunt shuntOrig;
        private Shunt shuntClone;
        private ShuntManager shuntMgr;
        /// <summary>
        /// Values that the next copy may not use: the original's and those of every clone created
        /// so far.
        /// </summary>
        private HashSet<string> blacklistUserCodes;
        private HashSet<string> blacklistShuntIDs;
    }

}
