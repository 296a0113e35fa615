/*
 * Holds state shared by the plugin's operations: the session and system IDs, the list of MagiCAD
 * systems, the selected handles and an update flag. The constructor loads the heating systems
 * through the shared MagiComUtils instance. UpdateSecondarySystemNames replaces that list with the
 * systems of another category.
 */
using System.Collections.Generic;
using System.Windows;

using Magiqpd;
using Qbase;
using Welvidor.ACADUtils;


namespace Galbenix.BusinessLogic
{
    public class GalbenixSystemModel
    {
        public string sessionID { get; set; }
        public string MCPrimarySystemID { get; set; }
        public string MCSecondarySystemID { get; set; }
        /// <summary>
        /// The initializer's empty list is replaced in the constructor.
        /// </summary>
        public List<MagiCADSystem> MCSystems = new List<MagiCADSystem>();
        public MagiComUtils magiComUtils;
        public AcadHandlesList selected_handles;
        public bool bUpdateCommand = false;

        public GalbenixSystemModel()
        {
            magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
            MCSystems = magiComUtils.GetSystems("Heating");
        }

        public void UpdateSecondarySystemNames(string category = "Heating")
        {
            MCSystems = magiComUtils.GetSystems(category);
        }
    }
}
