/*
 * Lists shunts replaced by an update, each row pairing the old and new user code and product code.
 * The list box is bound in the constructor to the same List instance that SetShunts clears and
 * refills, sorted by old user code. A plain List sends no change notifications, so SetShunts has
 * to run before the window is shown, as the dimensioning browser does.
 */
using System;
using Galbenix.BusinessLogic;
using System.Collections.Generic;
using System.Windows;

namespace Galbenix.UI
{
    /// <summary>
    /// Modal message dialog that informs user about update of the shunts.
    /// </summary>
    public partial class GalbenixUpdatedShuntsDialog : Window
    {
        /// <summary>
        /// Constructor for the modal message dialog.
        /// </summary>
        public GalbenixUpdatedShuntsDialog()
        {
            InitializeComponent();
            this.Title = AppConstants.GetApplicationNameVersion() + " - " + Title;
            // Reading UpdatedShunts here creates the list, so the list box keeps that same
            // instance.
            this.modifiedShuntslistBox.ItemsSource = UpdatedShunts;
        }

        private string TESTSTR_m = "TESTSTR";
        private List<PresentedShuntInfo> UpdatedShunts_m;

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

        /// <summary>
        /// One row of the list, holding the user code and product code before and after the update.
        /// </summary>
        public class PresentedShuntInfo : IComparable
        {
            public string OldUserCode { get; set; }
            public string NewUserCode { get; set; }
            public string OldProductCode { get; set; }
            public string NewProductCode { get; set; }

            public PresentedShuntInfo(string oldUserCode, string newUserCode, string oldProductCode, string newProductCode)
            {
                this.OldUserCode = oldUserCode;
                this.NewUserCode = newUserCode;
                this.OldProductCode = oldProductCode;
                this.NewProductCode = newProductCode;
            }

            /// <summary>
            /// Rows are ordered by old user code with string.CompareTo; any other object makes this
            /// row sort first.
            /// </summary>
            int IComparable.CompareTo(object obj)
            {
                PresentedShuntInfo otherInfo = obj as PresentedShuntInfo;
                if (otherInfo == null)
                {
                    return -1;
                }

                return this.OldUserCode.CompareTo(otherInfo.OldUserCode);
            }
        }

        public string TESTSTR
        {
            get
            {
                return TESTSTR_m;
            }
        }

        public List<PresentedShuntInfo> UpdatedShunts
        {
            get
            {
                // The list is created on first read, so UpdatedShunts is never null.
                if (UpdatedShunts_m == null)
                {
                    UpdatedShunts_m = new List<PresentedShuntInfo>();
                }
                return UpdatedShunts_m;
            }
            private set
            {
                UpdatedShunts_m = value;
            }
        }

        public void SetShunts(Dictionary<Shunt, Shunt> shuntsDictionary)
        {
            // Clears the previous rows first, so a second call replaces the list instead of adding
            // to it.
            UpdatedShunts.Clear();
            foreach (var oldShunt in shuntsDictionary.Keys)
            {
                var preshunt = CreatePresentedShuntInfo(oldShunt, shuntsDictionary[oldShunt]);
                UpdatedShunts.Add(preshunt);
            }
            // Uses PresentedShuntInfo's comparison, so, for example, old codes "S2" and "S10" end
            // up in the order "S10", "S2".
            UpdatedShunts.Sort();
        }

        /// <summary>
        /// The shunt's ProductID fills the product code columns.
        /// </summary>
        public PresentedShuntInfo CreatePresentedShuntInfo(Shunt pre, Shunt post)
        {
            return new PresentedShuntInfo(
                    pre.UserCode,
                    post.UserCode,
                    pre.ProductID,
                    post.ProductID
                );
        }
    }
}
