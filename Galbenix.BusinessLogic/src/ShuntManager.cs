using Galbenix.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.EditorInput;
using Welvidor.ACADUtils;

namespace Galbenix.BusinessLogic
{
    /// <summary>
    /// Puts shunt units into the drawing through the add-in: the units of the service's result
    /// (insert or update) and copies of a unit already placed. Each placed unit keeps its Shunt in
    /// the xrecord Galbenix/data.
    /// </summary>
    public class ShuntManager
    {
        private const string ShuntClassName = "hShuntStationType";
        private GalbenixSystemModel data;

        public ShuntManager(GalbenixSystemModel _data)
        {
            data = _data;
        }

        /// <summary>
        /// Saves the service's result for the session in the local data folder as sessionID.xml.
        /// </summary>
        public void DownloadXMLFile()
        {
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("Cache-Control", "no-cache");
                byte[] result = client.UploadValues(AppConstants.DimensioningServiceUrl, new NameValueCollection { { "method", "download" }, { "session_id", data.sessionID } });
                File.WriteAllBytes(AppConstants.GetApplicationLocalDataFilePath(data.sessionID + ".xml"), result);
            }
        }

        /// <summary>
        /// Without preUpdateProject each shunt is placed at a point the user picks; with it each
        /// shunt replaces, at its place, the selected unit of the shunt with its position number, and
        /// updated gets (old, new). state is true when every shunt was placed.
        /// </summary>
        public void AddShuntGroupToMagiCADproject(ref Dictionary<Shunt, Shunt> updated, ref bool? state, ShuntProject preUpdateProject)
        {
            ShuntProject project = ObjectSerializer.DeserializeObject<ShuntProject>(File.ReadAllText(AppConstants.GetApplicationLocalDataFilePath(data.sessionID + ".xml")));
            AddProductsToProject(data.sessionID, project.Shunts);

            bool allPlaced = true;
            if (preUpdateProject == null)
            {
                foreach (Shunt shunt in project.Shunts)
                {
                    shunt.MCPrimarySystemID = data.MCPrimarySystemID;
                    shunt.MCSecondarySystemID = data.MCSecondarySystemID;
                    // A cancelled pick stops the insert of the remaining shunts.
                    if (!PlaceAtPickedPoint(shunt))
                    {
                        allPlaced = false;
                        break;
                    }
                }
            }
            else
            {
                updated = new Dictionary<Shunt, Shunt>();
                // Each selected unit's stored data is read once, not once for every downloaded shunt.
                Dictionary<string, string> storedShuntIDs = data.selected_handles.GetHandlesList().Distinct().ToDictionary(h => h, GetStoredShuntID);
                foreach (Shunt shunt in project.Shunts)
                {
                    Shunt oldShunt = preUpdateProject.Shunts.Find(s => s.DimAppPosition == shunt.DimAppPosition);
                    string handle = oldShunt == null ? null : data.selected_handles.GetHandlesList().Find(h => storedShuntIDs[h] == oldShunt.ShuntID);
                    if (handle == null)
                    {
                        allPlaced = false;
                        continue;
                    }

                    shunt.MCPrimarySystemID = oldShunt.MCPrimarySystemID;
                    shunt.MCSecondarySystemID = oldShunt.MCSecondarySystemID;
                    Point3D position = data.magiComUtils.GetPartAttribute<Point3D>(handle, "/Part/Position/WCS");
                    Vector3D direction = data.magiComUtils.GetPartAttribute<Vector3D>(handle, "/Part/Direction/WCS");
                    Vector3D normal = data.magiComUtils.GetPartAttribute<Vector3D>(handle, "/Part/Normal/WCS");
                    data.magiComUtils.ErasePart(data.magiComUtils.GetPackagePartList(handle));

                    if (PlaceShunt(shunt, position, direction, normal))
                        updated.Add(oldShunt, shunt);
                    else
                        allPlaced = false;
                }
            }
            state = allPlaced;
        }

        /// <summary>
        /// The unit the user picks for a copy, with its primary system from the part and its
        /// secondary system from the second package part; null when the pick is cancelled.
        /// </summary>
        public Shunt GetShuntUnitData()
        {
            SelectObjectsRetVal retVal;
            AcadHandlesList selected = ACADUtils.SelectObjects("Galbenix MagiCAD plugin Select Galbenix shunt unit to be copied:", out retVal, true);
            if (retVal != SelectObjectsRetVal.OK)
            {
                return null;
            }

            string handle = selected.GetHandlesList()[0];
            string safeType = "";
            try
            {
                safeType = data.magiComUtils.GetPartAttribute<string>(handle, "/part/qpdclass/name");
            }
            catch (Exception)
            {
            }
            string ser_part_data = XDataUtils.GetXrecord(handle, "Galbenix", "data");
            if (safeType != ShuntClassName || string.IsNullOrEmpty(ser_part_data))
            {
                throw new Welvidor.Utils.ApplicationException("Selected object is not a shunt unit.");
            }

            Shunt shunt = ObjectSerializer.DeserializeObject<Shunt>(ser_part_data);
            shunt.MCPrimarySystemID = data.magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
            AcadHandlesList shuntGroupParts = data.magiComUtils.GetPackagePartList(handle);
            if (shuntGroupParts.Count <= 1)
                throw new System.ApplicationException("Shunt unit's secondary connections could not be identified.");
            shunt.MCSecondarySystemID = data.magiComUtils.GetPartAttribute<string>(shuntGroupParts.GetHandlesList()[1], "/part/system/id");
            return shunt;
        }

        /// <summary>
        /// False when the user cancels the pick or the add-in does not create the unit.
        /// </summary>
        public bool AddShuntUnitCloneToMagiCADproject(Shunt clone)
        {
            AddProductsToProject(clone.SessionID, new List<Shunt> { clone });
            return PlaceAtPickedPoint(clone);
        }

        /// <summary>
        /// Takes the systems from the model and the unit's current secondary flow and pressure drop
        /// from the supply and return pipes of its package on the secondary system, read as
        /// SecondaryCircuit reads the pipes of a circuit.
        /// </summary>
        public static void UpdateValues(GalbenixSystemModel data, string handle, ref Shunt shunt)
        {
            shunt.MCPrimarySystemID = data.MCPrimarySystemID;
            shunt.MCSecondarySystemID = data.MCSecondarySystemID;

            decimal supplyPressure = 0;
            decimal returnPressure = 0;
            foreach (string part in data.magiComUtils.GetPackagePartList(handle).GetHandlesList())
            {
                if (data.magiComUtils.GetPartAttribute<string>(part, "/part/system/id") != data.MCSecondarySystemID)
                    continue;

                string parttypename = data.magiComUtils.GetPartAttribute<string>(part, "/part/type/name");
                if (parttypename == "Pipe/supply")
                {
                    supplyPressure = data.magiComUtils.GetPartAttribute<decimal>(part, "/part/ptot_sizingflow/pa");
                }
                else if (parttypename == "Pipe/return")
                {
                    shunt.SecondaryFlow = data.magiComUtils.GetPartAttribute<string>(part, "/part/qv_sizingflow/ls");
                    returnPressure = data.magiComUtils.GetPartAttribute<decimal>(part, "/part/ptot_sizingflow/pa");
                }
            }
            shunt.SecondaryDp = (supplyPressure - returnPressure).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the shunts' products into the session's database and adds each to the add-in's
        /// project; the construction is the product family.
        /// </summary>
        private void AddProductsToProject(string sessionID, List<Shunt> shunts)
        {
            if (!new QPDdatabase(sessionID).CreateQPD(shunts))
            {
                throw new Welvidor.Utils.ApplicationException("Cannot generate QPD database.");
            }
            string qpdFile = AppConstants.GetApplicationLocalDataFilePath(sessionID + ".qpd");
            foreach (Shunt shunt in shunts)
            {
                data.magiComUtils.AddDeviceToMagiCADProject(qpdFile, ShuntClassName, shunt.UserCode, shunt.ConstructionName, shunt.ProductID);
            }
        }

        private bool PlaceAtPickedPoint(Shunt shunt)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult pick = editor.GetPoint(new PromptPointOptions("Galbenix MagiCAD plugin Pick the insertion point of shunt unit " + shunt.UserCode + ":"));
            if (pick.Status != PromptStatus.OK)
            {
                return false;
            }
            return PlaceShunt(shunt, new Point3D(pick.Value.X, pick.Value.Y, pick.Value.Z), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));
        }

        /// <summary>
        /// Valve configuration "1" is a pressure-independent control valve shunt, any other a control
        /// and balancing valve shunt.
        /// </summary>
        private bool PlaceShunt(Shunt shunt, Point3D position, Vector3D direction, Vector3D normal)
        {
            string handle = shunt.ValveConfiguration == "1"
                ? data.magiComUtils.CreatePressureIndependentControlValveShunt(ShuntClassName, shunt.UserCode, shunt.ConstructionName, shunt.ProductID,
                    shunt.MCPrimarySystemID, shunt.MCSecondarySystemID, shunt.BehaviorList, shunt.SecondaryFlow, shunt.PrimaryDp,
                    shunt.ControlValveDpMin, shunt.ControlValveDpMax, shunt.DeltaTMode, shunt.DeltaT, shunt.QvTolerance, shunt.DpTolerance,
                    position, direction, normal)
                : data.magiComUtils.CreateControlAndBalancingValveShunt(ShuntClassName, shunt.UserCode, shunt.ConstructionName, shunt.ProductID,
                    shunt.MCPrimarySystemID, shunt.MCSecondarySystemID, shunt.BehaviorList, shunt.SecondaryFlow, shunt.PrimaryDp,
                    shunt.BalancingValveDpMin, shunt.BalancingValveDpMax, shunt.ControlValveKv, shunt.DeltaTMode, shunt.DeltaT, shunt.QvTolerance, shunt.DpTolerance,
                    position, direction, normal);

            if (string.IsNullOrEmpty(handle))
            {
                return false;
            }
            XDataUtils.SetXrecord(handle, "Galbenix", "data", ObjectSerializer.SerializeObject(shunt));
            return true;
        }

        private static string GetStoredShuntID(string handle)
        {
            string ser_part_data = XDataUtils.GetXrecord(handle, "Galbenix", "data");
            return string.IsNullOrEmpty(ser_part_data) ? null : ObjectSerializer.DeserializeObject<Shunt>(ser_part_data).ShuntID;
        }
    }
}
