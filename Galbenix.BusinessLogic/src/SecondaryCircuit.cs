/*
 * Collects secondary-circuit inputs from pipes the user picks in the drawing and packages them as
 * a calculation request, and also collects existing shunt units for an update.
 * GetSecondaryCircuitData asks for the supply pipe, then the return pipe, storing temperatures,
 * flow and pressure in one CalcParameters object. The return step uses the supply pipe's total
 * pressure, so that order is required. It then reads the primary supply temperature, validates,
 * checks balance and encodes a form-style request body. UpdateShuntGroupsData deserializes the
 * selected shunt units and refreshes them, and for PR2 shunts without a main pump it divides the
 * available primary pressure drop among them. The GalbenixSystemModel passed in is read and
 * written throughout.
 */
using Welvidor.ACADUtils;
using Welvidor.Utils;
using Galbenix.Utils;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Text;
using System.Windows;

namespace Galbenix.BusinessLogic
{
    public class SecondaryCircuit
    {
        /// <summary>
        /// Created once, so values from earlier selections stay in place unless a later call
        /// overwrites them.
        /// </summary>
        private CalcParameters calcparams;
        /// <summary>
        /// Set from the supply pipe and subtracted in GetReturnPipeValues.
        /// </summary>
        private decimal TotalPressureDrop;
        
        private GalbenixSystemModel data;
        
        public SecondaryCircuit(GalbenixSystemModel _data)
        {
            data = _data;
            // A null model throws before calcparams is created.
            if (data == null)
            {
                throw new Exception("MagiCAD heating system cannot be empty.");
            }
            calcparams = new CalcParameters();
            calcparams.PluginVersion = AppConstants.GetPluginVersionID();
            calcparams.SessionID = data.sessionID;
        }

        /// <summary>
        /// Runs supply selection, return selection, primary temperature lookup and validation in
        /// that order, stopping at the first false, for example a cancelled selection.
        /// </summary>
        private bool GetSecondaryCircuitValues()
        {
            bool retVal = false;

            retVal = GetSupplyPipeValues();
            if (!retVal)
                return retVal;

            retVal = GetReturnPipeValues();
            if (!retVal)
                return retVal;
  
            // The primary system's position in MCSystems becomes the index in the heating
            // attribute path, so the third listed system gives system[2].
            string syscount = data.MCSystems.FindIndex(m => m.ID == data.MCPrimarySystemID).ToString();
            calcparams.PrimaryTempSupply = data.magiComUtils.GetPartAttribute<string>
                                      ("", "/project/heating/system[" + syscount + "]/temp/supply");
            retVal = calcparams.ValidateValues();
            return retVal;
        }

        public CalcParameters GetCalcParameters()
        {
           return calcparams;
        }

      

        /// <summary>
        /// Returns false only when the selection is not OK or holds no handles. With several
        /// handles the last pipe's values win, and any failure throws one message.
        /// </summary>
        private bool GetSupplyPipeValues()
        {
            bool retVal = false;
            SelectObjectsRetVal btnResult;

            string msg = "Select the supply pipe in secondary circuit to be connected to shunt unit:";
            AcadHandlesList selected_handles = ACADUtils.SelectObjects
                ("Galbenix MagiCAD plugin " + msg, out btnResult, true);
            if (btnResult == SelectObjectsRetVal.OK)
            {
                foreach (string handle in selected_handles.GetHandlesList())
                {
                    try
                    {
                        // A null type name makes Contains throw, and the outer catch reports it as
                        // a wrong selection.
                        string parttypename = data.magiComUtils.GetPartAttribute<string>(handle, "/part/type/name");
                        // The shared model's secondary system ID is written even if this pipe is
                        // refused below.
                        data.MCSecondarySystemID = data.magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
                        string syscount = data.MCSystems.FindIndex(m => m.ID == data.MCSecondarySystemID).ToString();

                        // Accepts a supply pipe or any part whose type name contains "Open end".
                        if (parttypename == "Pipe/supply" || parttypename.Contains("Open end"))
                        {
                            // FindIndex gives -1 when the system is not in the list, and the
                            // pipe is then refused.
                            if (syscount != "-1")
                            {
                                try
                                {
                                    calcparams.SecondaryTempSupply =
                                        data.magiComUtils.GetPartAttribute<string>
                                                (handle, "/project/heating/system[" + syscount + "]/temp/supply");
                                }
                                catch (Exception e)
                                {
                                    // This and the other inner throws are caught by the outer
                                    // catch and rethrown with the same message.
                                    throw new Welvidor.Utils.ApplicationException("Selected object is not a supply pipe.");
                                }
                                // The supply pipe's total pressure at sizing flow, in Pa, is kept
                                // for the return step.
                                TotalPressureDrop = data.magiComUtils.GetPartAttribute<decimal>
                                                        (handle, "/part/ptot_sizingflow/pa");
                                retVal = true;
                            }
                            else
                                throw new Welvidor.Utils.ApplicationException("Selected object is not a supply pipe.");
                        }
                        else 
                            throw new Welvidor.Utils.ApplicationException("Selected object is not a supply pipe.");
                    }
                    catch (Exception e)
                    {
                        throw new Welvidor.Utils.ApplicationException("Selected object is not a supply pipe.");
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Must run after GetSupplyPipeValues, because the pressure drop it computes depends on
        /// TotalPressureDrop.
        /// </summary>
        private bool GetReturnPipeValues()
        {
            bool retVal = false;

            SelectObjectsRetVal btnResult;

            string msg = "Select the return pipe in the secondary circuit to be connected to shunt unit:";
            AcadHandlesList selected_handles = ACADUtils.SelectObjects
                ("Galbenix MagiCAD plugin " + msg, out btnResult, true);
            if (btnResult == SelectObjectsRetVal.OK)
            {
                foreach (string handle in selected_handles.GetHandlesList())
                {
                    try
                    {
                        string parttypename = data.magiComUtils.GetPartAttribute<string>(handle, "/part/type/name");
                        if (parttypename == "Pipe/return" || parttypename.Contains("Open end"))
                        {
                            // Flow is stored as text. For example, a supply total of 12000 Pa and
                            // a return total of 9500 Pa give a PressureDrop of "2500".
                            calcparams.Flow = data.magiComUtils.GetPartAttribute<string>(handle, "/part/qv_sizingflow/ls");
                            // Secondary drop equals the supply total minus the return total
                            // pressure, kept as invariant decimal text.
                            calcparams.PressureDrop = 
                                (TotalPressureDrop-data.magiComUtils.GetPartAttribute<decimal>(handle,"/part/ptot_sizingflow/pa")).ToString(CultureInfo.InvariantCulture);
                            string partid = data.magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
                            // Unlike the supply side, an unlisted system does not refuse the pipe;
                            // SecondaryTempReturn keeps any earlier value.
                            string syscount = data.MCSystems.FindIndex(m => m.ID == partid).ToString();
                            // As on the supply side, the return temperature is read only for a
                            // listed system.
                            if (syscount != "-1")
                            {
                                calcparams.SecondaryTempReturn =
                                    data.magiComUtils.GetPartAttribute<string>
                                        (handle, "/project/heating/system[" + syscount + "]/temp/return");
                            }
                            retVal = true;
                        }
                        else 
                            throw new Welvidor.Utils.ApplicationException("Selected object is not a return pipe.");
                            
                    }
                    catch (Exception e)
                    {
                        throw new Welvidor.Utils.ApplicationException("Selected object is not a return pipe.");
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns null when a selection is cancelled or validation fails, and throws when the
        /// circuit is not balanced.
        /// </summary>
        public byte[] GetSecondaryCircuitData()
        {
            byte[] bData = null;

            bool retVal = GetSecondaryCircuitValues();
            if (retVal)
            {
                if (!calcparams.IsBalanced())
                {
                    throw new Exception("Secondary circuit is not balanced. Secondary circuit must be in balance before inserting a shunt unit.");
                }

                // This local data hides the model field of the same name within this block.
                string data = "method=create&XML=" + ObjectSerializer.SerializeObject(calcparams);
                bData = System.Text.Encoding.UTF8.GetBytes(data);
            }
            return bData;
        }

        public ShuntProject UpdateShuntGroupsData()
        {
            return new ShuntProject { Shunts = GetShuntGroupData() };
        }

        /// <summary>
        /// Returns only usable shunts; objects of another type or without a Galbenix record are
        /// skipped and count only toward the error checks below.
        /// </summary>
        private List<Shunt> GetShuntGroupData()
        {
            List<Shunt> shunts = new List<Shunt>();
            bool hasNotValidShunt = false;
            SelectObjectsRetVal btnResult;

            // The selection is stored on the shared model so that other code working with that
            // model can reach it.
            data.selected_handles = ACADUtils.SelectObjects
                ("Galbenix MagiCAD plugin Select Galbenix shunt unit(s) to be updated:", out btnResult, false);

            if (btnResult == SelectObjectsRetVal.OK)
            {
                foreach (string handle in data.selected_handles.GetHandlesList())
                {
                    string safeType = "";
                    // A failed type read is ignored, leaving safeType empty so that the object is
                    // skipped.
                    try
                    {
                        safeType = data.magiComUtils.GetPartAttribute<string>(handle, "/part/qpdclass/name");
                    }
                    catch (Exception e)
                    {

                    }
                    if (safeType == "hShuntStationType")
                    {
                        // The model's primary and secondary IDs are overwritten for each shunt, so
                        // UpdateValues sees the IDs of the current one.
                        data.MCPrimarySystemID = data.magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
                        AcadHandlesList shuntGroupParts = MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(handle);
                        if (shuntGroupParts.Count <= 1)
                            throw new System.ApplicationException("Shunt unit's secondary connections could not be identified.");
                        // The second part of the package is read as the secondary connection,
                        // which is why at least two parts are required.
                        data.MCSecondarySystemID = data.magiComUtils.GetPartAttribute<string>(shuntGroupParts.GetHandlesList()[1], "/part/system/id");

                        string ser_part_data = XDataUtils.GetXrecord(handle, "Galbenix", "data");
                        if (!string.IsNullOrEmpty(ser_part_data))
                        {
                            Shunt shunt = ObjectSerializer.DeserializeObject<Shunt>(ser_part_data);
                            // With QModelData emptied, CreateQPD writes no attachment record for
                            // this shunt unless UpdateValues sets it again.
                            shunt.QModelData = string.Empty;
                            ShuntManager.UpdateValues(data, handle, ref shunt);
                            // Product IDs containing "VÅ" are reported and left out, and they
                            // change the error message chosen below.
                            if (shunt.ProductID.Contains("VÅ"))
                            {
                                hasNotValidShunt = true;
                                MessageBox.Show("Update is not currently supported for heat recovery shunt units (" + shunt.ProductID + ").", AppConstants.GetApplicationNameVersion());
                            }
                            else
                                shunts.Add(shunt);

                        }
                    }
                }
                // Counts every selected handle, including non-shunts; an error is raised only when
                // none of them gave a usable shunt.
                int selectedShuntsAmount = data.selected_handles.GetHandlesList().Count;
                if (selectedShuntsAmount > 0 && shunts.Count == 0)
                {
                    if (hasNotValidShunt)
                        throw new Welvidor.Utils.ApplicationException(selectedShuntsAmount == 1 ? "Selected shunt was not valid for the update." : "None of the selected objects are valid shunt units for the update.");
                    else
                        throw new Welvidor.Utils.ApplicationException(selectedShuntsAmount == 1 ? "Selected object is not a shunt unit." : "None of the selected objects are shunt units.");
                }


                // PR2 shunts without a main pump need the primary circuit pressure drop, which is
                // asked for once for the whole selection.
                List<Shunt> selectedPr2ShuntsWithoutMainPump = shunts.Where(s => s.IsPR2ShuntWithoutMainPump()).ToList();
                if (selectedPr2ShuntsWithoutMainPump.Count > 0)
                {
                    if (shunts.Count > 1)
                        MessageBox.Show("The current selection contains PR2 shunt" + (selectedPr2ShuntsWithoutMainPump.Count > 1 ? "s" : "") + " without main pump. Primary circuit pressure drop is required as input for PR2 shunt update calculation. Please proceed by selecting the primary system supply and return pipes at the open end.", AppConstants.GetApplicationNameVersion());
                    else
                        MessageBox.Show("The selected shunt is a PR2 shunt without main pump. Primary circuit pressure drop is required as input for PR2 shunt update calculation. Please proceed by selecting the primary system supply and return pipes at the open end.", AppConstants.GetApplicationNameVersion());

                    PrimaryCircuit primaryCircuit = new PrimaryCircuit(data);
                    PrimaryCircuit.PrimaryCircuitSelectionStatus retVal = primaryCircuit.SetPipeValues();
                    switch (retVal)
                    {
                        case PrimaryCircuit.PrimaryCircuitSelectionStatus.INVALID_SUPPLY_SELECTION:
                            throw new System.ApplicationException("Selected object is not a supply pipe!");
                        case PrimaryCircuit.PrimaryCircuitSelectionStatus.INVALID_RETURN_SELECTION:
                            throw new System.ApplicationException("Selected object is not a return pipe!");

                        case PrimaryCircuit.PrimaryCircuitSelectionStatus.FAILED:
                            throw new System.ApplicationException("Invalid primary system selection!");
                        case PrimaryCircuit.PrimaryCircuitSelectionStatus.NOT_IN_BALANCE:
                            throw new System.ApplicationException("Primary circuit is not balanced. Both primary and secondary circuit must be in balance before updating a shunt unit.");

                        case PrimaryCircuit.PrimaryCircuitSelectionStatus.OK:
                            // Even an OK selection is refused if the primary circuit is not
                            // balanced.
                            if (!primaryCircuit.IsBalanced())
                                throw new System.ApplicationException("Primary circuit is not balanced. Both primary and secondary circuit must be in balance before updating a shunt unit.");

                            // Sums PrimaryDp per primary system ID, parsed as invariant-culture
                            // text; unparsable text throws FormatException.
                            Dictionary<string, double> primarySystemsInAllSelectedShunts = new Dictionary<string, double>();
                            foreach (Shunt pr2Shunt in selectedPr2ShuntsWithoutMainPump)
                            {
                                if (primarySystemsInAllSelectedShunts.ContainsKey(pr2Shunt.MCPrimarySystemID))
                                    primarySystemsInAllSelectedShunts[pr2Shunt.MCPrimarySystemID] = primarySystemsInAllSelectedShunts[pr2Shunt.MCPrimarySystemID] + double.Parse(pr2Shunt.PrimaryDp, CultureInfo.InvariantCulture);
                                else
                                    primarySystemsInAllSelectedShunts.Add(pr2Shunt.MCPrimarySystemID, double.Parse(pr2Shunt.PrimaryDp, CultureInfo.InvariantCulture));
                            }

                            // Each PR2 shunt gets the primary circuit drop minus the sum for its
                            // system. For example, a drop of 30000 with shunts at 5000 and 7000 on
                            // one system gives both "18000".
                            foreach (Shunt shuntToUpdateWithAvailablePrimaryPressureDropInfo in selectedPr2ShuntsWithoutMainPump)
                            {
                                shuntToUpdateWithAvailablePrimaryPressureDropInfo.PrimaryDp = (primaryCircuit.PressureDrop
                                                                                              - primarySystemsInAllSelectedShunts[shuntToUpdateWithAvailablePrimaryPressureDropInfo.MCPrimarySystemID]).ToString(CultureInfo.InvariantCulture);
                            }
                            break;
                    }
                }
            }
            return shunts;
        }
    }
}
