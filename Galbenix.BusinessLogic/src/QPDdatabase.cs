/*
 * Writes shunts into a QPD product database file in the application's local data folder, named
 * after the session ID. The Magiqpd.ddq definition file is read from the folder of the executing
 * assembly. For each shunt the database is opened and a product record is created, filled with
 * attributes, subtype codes and four pipe connections, and saved. When the shunt carries base64
 * model data, an attachment record is also written, and then the database is closed. The boolean
 * results of the library calls are combined with AND, so the return value is false if any tracked
 * call fails.
 */
using Magiqpd;
using Qbase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Galbenix.BusinessLogic
{
    class QPDdatabase
    {
        private string _sessionID;
        /// <summary>
        /// The folder of the executing assembly, where Magiqpd.ddq is expected.
        /// </summary>
        string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        public QPDdatabase(string sessionID)
        {
            _sessionID = sessionID;
        }

        public bool CreateQPD(ShuntProject proj)
        {
            return CreateQPD(proj.Shunts);
        }

        /// <summary>
        /// All shunts share one file object, and the combined result is false if any shunt's write
        /// fails.
        /// </summary>
        public bool CreateQPD(List<Shunt> shuntLogicParams)
        {
            bool retval = true;
            CQbaseFile qpdFile = new CQbaseFile();

            foreach (Shunt shunt in shuntLogicParams)
            {
                // Non-short-circuit &= always makes the call, so every shunt is still written
                // after an earlier one fails.
                retval &= CreateQPD(shunt, qpdFile);
            }

            return retval;
        }

        public bool CreateQPD(Shunt shunt, CQbaseFile qpdFile = null)
        {
            // Without a shared file object, a new one is made; either way this call opens and
            // closes the database itself.
            CQbaseFile file = qpdFile ?? new CQbaseFile();
            try
            {
                bool ret = false;

                // ret stays false once any call fails, so a failed open, record or save reaches
                // the caller.
                ret = file.openDatabase(path + @"\Magiqpd.ddq", AppConstants.GetApplicationLocalDataFilePath(_sessionID + ".qpd"), true);
                ret &= file.createRec(5591880u, shunt.ProductID);
                ret &= file.setShort(1150, shunt.SizingMode);
                ret &= file.setStr(1525, shunt.QmodelId);
                ret &= file.setStr(1507, shunt.QModelParams);
                ret &= file.setStr(1505, shunt.ProductID);
                ret &= file.setStr(1503, shunt.Manufacturer);
                ret &= file.setStr(1512, shunt.MarketArea);
                ret &= file.setStr(8529, shunt.QpdWebLink);
                ret &= file.setStr(9552, shunt.DescriptionGBR);
                ret &= file.setStr(9551, shunt.DescriptionSWE);
                SetRecordSubTypeCodes(shunt, ref file);

                var d = shunt.CreateQModelParamsDictionary();
                // A missing "D" or "DS" key, or text that float.Parse cannot read in the current
                // culture, throws, and the catch below turns that into the generic message.
                float Dvalue = float.Parse(d["D"]);
                float DSvalue = float.Parse(d["DS"]);

                // Both supply connections use the D size and both return connections use the DS
                // size.
                CqpdPipeConnectionInfo[] pci = new CqpdPipeConnectionInfo[4];
                // Supply       
                pci[0] = new CqpdPipeConnectionInfo()
                {
                    connId = 321,
                    dn = Dvalue,
                    functionId = 10,
                    subItemId = 101
                };
                pci[1] = new CqpdPipeConnectionInfo()
                {
                    connId = 351,
                    dn = Dvalue,
                    functionId = 11,
                    subItemId = 101
                };
                // Return
                pci[2] = new CqpdPipeConnectionInfo()
                {
                    connId = 322,
                    dn = DSvalue,
                    functionId = 20,
                    subItemId = 201
                };
                pci[3] = new CqpdPipeConnectionInfo()
                {
                    connId = 352,
                    dn = DSvalue,
                    functionId = 21,
                    subItemId = 201
                };
                // The connections are set before saveRec, so they are stored with the product
                // record.
                file.setStructArray(1695, pci);
                ret &= file.saveRec();

                // An empty QModelData skips the attachment record; invalid base64 throws
                // FormatException, which is handled by the catch below.
                if (!String.IsNullOrEmpty(shunt.QModelData))
                {
                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(shunt.QModelData)))
                    {
                        ret &= file.createRec(4476241u, shunt.QmodelId);
                        file.setAttachment(ms);
                        ret &= file.saveRec();
                    }
                }
                file.closeDatabase();
                return ret;
            }
            catch (Exception e)
            {
                // The database is closed on any failure, and the original exception's details are
                // replaced by a fixed message.
                file.closeDatabase();
                throw new Exception("Cannot generate QPD database.");
            }
        }

        /// <summary>
        /// Applies known combinations of L_ACT_DEV_TYPE based on the value of Control Valve System and/or Control Valve Configuration
        /// </summary>
        /// <param name="shunt_">Shunt whose <see cref="Shunt.ControlValveSystem"/> and <see cref="Shunt.ValveConfiguration"/> are used.</param>
        /// <param name="qpd_file_">QPD file the codes are written to.</param>
        private void SetRecordSubTypeCodes(Shunt shunt_, ref CQbaseFile qpd_file_)
        {
            // The first code comes from ControlValveSystem and is 0 when it is null.
            short[] subTypes1 = new short[1];
            subTypes1[0] = (shunt_.ControlValveSystem != null) ? Convert.ToInt16(shunt_.ControlValveSystem) : (short)0; // if ControlValveSystem "None" is represented -> 0L;

            // ValveConfiguration "0" adds a second code of 0 and "1" adds 2; any other value
            // leaves a single code. For example, a ControlValveSystem that converts to 3 with
            // configuration "1" gives {3, 2}.
            switch (shunt_.ValveConfiguration)
            {
                case "0":
                    Array.Resize(ref subTypes1, 2);
                    subTypes1[1] = 0;
                    break;
                case "1":
                    Array.Resize(ref subTypes1, 2);
                    subTypes1[1] = 2;
                    break;
            }

            // Written to the record currently open, before CreateQPD calls saveRec.
            qpd_file_.setShortArray(1153, subTypes1);
        }
    }
}
