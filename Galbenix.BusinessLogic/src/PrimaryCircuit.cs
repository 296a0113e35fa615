/*
 * Reads the primary circuit's supply and return pipes that the user picks in the drawing, and
 * keeps the figures needed to check balance and to work out the available pressure. SetPipeValues
 * prompts for the supply pipe first and then the return pipe. Each step reports its outcome as a
 * status value instead of throwing. The supply step stores the supply total pressure and writes
 * the primary system ID onto the shared model. The return step stores the flow, the pressure
 * difference and the return temperature. Callers then use IsBalanced and read PressureDrop.
 */
using System;
using Welvidor.ACADUtils;

namespace Galbenix.BusinessLogic
{
    public class PrimaryCircuit
    {
        /// <summary>
        /// Only OK means both pipes were read; the other values tell the caller which selection
        /// step failed.
        /// </summary>
        public enum PrimaryCircuitSelectionStatus { INVALID_SUPPLY_SELECTION, INVALID_RETURN_SELECTION, FAILED, NOT_IN_BALANCE, OK };
        /// <summary>
        /// Holds the supply pipe's total pressure in Pa, read from ptot_sizingflow; it stays 0
        /// until a supply pick succeeds.
        /// </summary>
        private double TotalPressureDrop;
        /// <summary>
        /// Public so that callers can read the supply-minus-return difference after SetPipeValues
        /// returns OK.
        /// </summary>
        public double PressureDrop;
        /// <summary>
        /// Flow in l/s, taken from the return pipe's qv_sizingflow attribute.
        /// </summary>
        private double Flow;
        private double PrimaryTempReturn;


        /// <summary>
        /// Shared model, so the system ID written here is seen by other code that uses the same
        /// instance.
        /// </summary>
        private GalbenixSystemModel data;

        public PrimaryCircuit(GalbenixSystemModel _data)
        {
            data = _data;
            if (data == null)
            {
                throw new Exception("MagiCAD heating system cannot be empty.");
            }
        }

        /// <summary>
        /// The supply pipe must be read first because the return step subtracts its pressure from
        /// the supply total.
        /// </summary>
        public PrimaryCircuitSelectionStatus SetPipeValues()
        {
            PrimaryCircuitSelectionStatus retval = GetSupplyPipeValues();
            // Returning early here means the return prompt is never shown after a bad supply pick.
            if (retval != PrimaryCircuitSelectionStatus.OK)
                return retval;
            retval = GetReturnPipeValues();
            return retval;
        }

        private PrimaryCircuitSelectionStatus GetSupplyPipeValues()
        {
            SelectObjectsRetVal btnResult;

            string msg = "Select the supply pipe at the open end in primary circuit:";
            AcadHandlesList selected_handles = ACADUtils.SelectObjects
                ("Galbenix MagiCAD plugin " + msg, out btnResult, true); 
            if (btnResult == SelectObjectsRetVal.OK)
            {
                // Only the first selected handle is examined, since every path through the loop
                // body returns.
                foreach (string handle in selected_handles.GetHandlesList())
                {
                    try
                    {
                        string parttypename = data.magiComUtils.GetPartAttribute<string>(handle, "/part/type/name");
                        // The ID is written to the shared model before the type check, so a
                        // refused pick still overwrites MCPrimarySystemID.
                        data.MCPrimarySystemID = data.magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
                        // FindIndex returns -1 when the system is not listed, and the check below
                        // then refuses the pipe.
                        string syscount = data.MCSystems.FindIndex(m => m.ID == data.MCPrimarySystemID).ToString();

                        // Open-end parts are accepted for either role, so the same open end could
                        // be picked as supply and return.
                        if (parttypename == "Pipe/supply" || parttypename.Contains("Open end"))
                        {
                            if (syscount != "-1")
                            {
                                try
                                {
                                    // The attribute is read as decimal and cast to double to match
                                    // the field.
                                    TotalPressureDrop = (double)data.magiComUtils.GetPartAttribute<decimal>
                                                                   (handle, "/part/ptot_sizingflow/pa");
                                    return PrimaryCircuitSelectionStatus.OK;
                                }
                                catch (Exception e)
                                {
                                    // The part matched, but its pressure could not be read.
                                    return PrimaryCircuitSelectionStatus.FAILED;
                                }
                            }

                        }
                        // Reached when the part is neither a supply pipe nor an open end, or when
                        // its system is not listed.
                        return PrimaryCircuitSelectionStatus.INVALID_SUPPLY_SELECTION;
                    }
                    catch (Exception e)
                    {
                        // Any failure while reading the type or system attributes is reported as a
                        // wrong pick.
                        return PrimaryCircuitSelectionStatus.INVALID_SUPPLY_SELECTION;
                    }
                }
          }

            // Reached when the selection is cancelled or returns no handles.
            return PrimaryCircuitSelectionStatus.INVALID_SUPPLY_SELECTION;
        }

        private PrimaryCircuitSelectionStatus GetReturnPipeValues()
        {
            SelectObjectsRetVal btnResult;

            string msg = "Select the return pipe at the open end in primary circuit:";
            AcadHandlesList selected_handles = ACADUtils.SelectObjects
                ("Galbenix MagiCAD plugin " + msg, out btnResult, true);
            if (btnResult == SelectObjectsRetVal.OK)
            {
                foreach (string handle in selected_handles.GetHandlesList())
                {
                    try
                    {
                        string parttypename = data.magiComUtils.GetPartAttribute<string>(handle, "/part/type/name");

                        // The system list is not checked on this side, so a return pipe is
                        // accepted whatever its system.
                        if (parttypename == "Pipe/return" || parttypename.Contains("Open end"))
                        {
                            try
                            {
                                // Double.Parse throws ArgumentNullException for null text and
                                // FormatException for text that is not a number; both are caught
                                // below as NOT_IN_BALANCE.
                                Flow = Double.Parse(data.magiComUtils.GetPartAttribute<string>(handle, "/part/qv_sizingflow/ls"));

                                // Circuit pressure drop equals supply total pressure minus return
                                // total pressure, for example 12000 - 4000 = 8000 Pa.
                                PressureDrop = 
                                    Double.Parse((TotalPressureDrop-(double)data.magiComUtils.GetPartAttribute<decimal>(handle, "/part/ptot_sizingflow/pa")).ToString()
                                                 );
                                string partid = data.magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
                                // The index comes from the return pipe's own system, not from the
                                // supply pipe's system, and it is put into the path as it is.
                                string syscount = data.MCSystems.FindIndex(m => m.ID == partid).ToString();
                                PrimaryTempReturn =
                                    Double.Parse(data.magiComUtils.GetPartAttribute<string>
                                                    (handle, "/project/heating/system[" + syscount + "]/temp/return"));
                                return PrimaryCircuitSelectionStatus.OK;
                            }
                            catch (ArgumentNullException e)
                            {
                                // A missing value is treated as an unsized circuit rather than as
                                // a wrong pick.
                                return PrimaryCircuitSelectionStatus.NOT_IN_BALANCE;
                            }
                            catch (FormatException e)
                            {
                                return PrimaryCircuitSelectionStatus.NOT_IN_BALANCE;
                            }
                            catch (Exception e)
                            {
                                // Any other failure, such as an attribute that could not be read,
                                // ends the return step as FAILED.
                                return PrimaryCircuitSelectionStatus.FAILED;
                            }
                        }
                        return PrimaryCircuitSelectionStatus.INVALID_RETURN_SELECTION;
                    }
                    catch (Exception e)
                    {
                        return PrimaryCircuitSelectionStatus.INVALID_RETURN_SELECTION;
                    }
                }
            }
            // Reached when the selection is cancelled or returns no handles.
            return PrimaryCircuitSelectionStatus.INVALID_RETURN_SELECTION;
        }

        /// <summary>
        /// Balanced here means the supply pressure, the pressure difference and the flow are all
        /// positive; a zero or negative drop fails.
        /// </summary>
        public bool IsBalanced()
        {
            try
            {
                // All three fields start at 0, so calling this before SetPipeValues has succeeded
                // returns false.
                return (TotalPressureDrop > 0 && PressureDrop > 0 && Flow > 0);
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
