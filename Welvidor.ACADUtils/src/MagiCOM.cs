/*
 * Wraps a running MagiCAD COM automation server, found with Marshal.GetActiveObject. Each wrapper
 * method takes one shared static lock, confirms the server is attached, forwards the call and
 * passes the raw result to CheckCOMResult. While any of the three tracking flags is set, each call
 * also stores a text of its name and arguments in mCallTrackerStr. GetLastCallString returns that
 * text, and CheckCOMResult puts it into its exception message. A negative result throws
 * InvalidOperationException while LogErrors is true; otherwise most wrappers turn any non-negative
 * result into 0 and return negative ones unchanged. Construction throws if no server can be
 * attached, so a constructed instance always holds a server reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvidor.ACADUtils
{
    public class MagiCOM
    {
        public MagiCOM()
        {
            try
            {
                // The lock is static, so attaching here is serialised with calls made through
                // every other instance.
                lock (mLockObject)
                {
                    mMc = Marshal.GetActiveObject("MagiComSrv.MagiCAD") as MagiComSrv.MagiCAD;
                }
            }
            catch
            {
                // Any failure of the lookup leaves mMc null, such as no running server. A running
                // object of another COM type also becomes null through the as cast.
                mMc = null;
            }

            // Throws when mMc is null, so a caller never gets an instance without a server.
            CheckLoaded();
        }

        public bool TrackCalls
        {
            // Turning any of the three flags off clears the stored call text, even if another flag
            // is still on. Turning one on starts recording from the next wrapped call.
            get { return mTrackCalls; }
            set
            {
                if (!value)
                    mCallTrackerStr = String.Empty;

                mTrackCalls = value;
            }
        }

        public bool LogErrors
        {
            // Defaults to true. It is the only flag that makes CheckCOMResult throw on a negative
            // result; with it false, negative codes are returned to the caller instead.
            get { return mLogErrors; }
            set
            {
                if (!value)
                    mCallTrackerStr = String.Empty;

                mLogErrors = value;
            }
        }

        public bool LogEverything
        {
            // Like TrackCalls, this flag only turns on recording of the call text.
            get { return mLogEverything; }
            set
            {
                if (!value)
                    mCallTrackerStr = String.Empty;

                mLogEverything = value;
            }
        }

        public bool IsLoaded()
        {
            return (mMc != null);
        }

        /// <summary>
        /// Runs first inside every wrapper. It also stores its message in mCallTrackerStr, so
        /// GetLastCallString still reports it after the throw.
        /// </summary>
        private void CheckLoaded()
        {
            if (!IsLoaded())
            {
                mCallTrackerStr = "MagiCAD is not loaded";

                throw new Welvidor.Utils.ApplicationException(mCallTrackerStr);
            }
        }

        public String GetLastCallString()
        {
            return mCallTrackerStr;
        }

        public String GetLastError()
        {
            // CheckCOMResult calls this while it already holds the lock. That works because a C#
            // lock is reentrant on the same thread.
            lock (mLockObject)
            {
                CheckLoaded();
                return mMc.getLastError();
            }
        }

        // Core
        public int GetVersion()
        {
            lock (mLockObject)
            {
                CheckLoaded();
                // Unlike the other wrappers, this returns the raw value and does not turn it into
                // 0. A negative value still throws under LogErrors.
                int retVal = mMc.getVersion();
                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int getVersion()");
                CheckCOMResult(retVal);
                return retVal;
            }
        }

        public int GetPartAtt(String PartHandle, String AttName, out String AttrValue)
        {
            // Set before the lock, so the caller's variable holds an empty string if CheckLoaded
            // throws before the COM call writes it.
            AttrValue = "";
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.getPartAtt(PartHandle, AttName, out AttrValue);

                // The record is built after the call, so it includes the value that came back
                // through the out parameter.
                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int getPartAtt ( '{0}', '{1}', out '{2}' )",
                                                    PartHandle, AttName, AttrValue);

                CheckCOMResult(retVal);
                // Example: a server result of 5 returns 0, while -3 returns -3. That happens only
                // with LogErrors false, because CheckCOMResult would otherwise have thrown.
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int SetPartAtt(String PartHandle, String AttName, String AttrValue)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.setPartAtt(PartHandle, AttName, AttrValue);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int setPartAtt ( '{0}', '{1}', '{2}' )",
                                                    PartHandle, AttName, AttrValue);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int GetPartAttPoint(String PartHandle, String AttName, out double x, out double y, out double z)
        {
            // All three coordinates start at 0.0 for the same reason the string out parameters
            // start empty.
            x = 0.0; y = 0.0; z = 0.0;
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.getPartAttPoint(PartHandle, AttName, out x, out y, out z);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int getPartAttPoint ( '{0}', '{1}', out {2}, out {3}, out {4} )",
                                                    PartHandle, AttName, x, y, z);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int SetPartAttPoint(String PartHandle, String AttName, double x, double y, double z)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.setPartAttPoint(PartHandle, AttName, x, y, z);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int setPartAttPoint ( '{0}', '{1}', out {2}, out {3}, out {4} )",
                                                    PartHandle, AttName, x, y, z);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int GetPartAttDouble(String PartHandle, String AttName, out double AttrValue)
        {
            AttrValue = 0.0;
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.getPartAttDouble(PartHandle, AttName, out AttrValue);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int getPartAttDouble ( '{0}', '{1}', out '{2}' )",
                                                    PartHandle, AttName, AttrValue);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int SetPartAttDouble(String PartHandle, String AttName, Double AttrValue)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.setPartAttDouble(PartHandle, AttName, AttrValue);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int setPartAttDouble ( '{0}', '{1}', out '{2}' )",
                                                    PartHandle, AttName, AttrValue);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int CreatePart(String XmlParams, out String PartHandle)
        {
            PartHandle = "";
            lock (mLockObject)
            {
                CheckLoaded();
                // The server's handle for the new part comes back through PartHandle, and the
                // stored call text captures it.
                int retVal = mMc.createPart(XmlParams, out PartHandle);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int createPart ( '{0}', out '{1}' )",
                                                    XmlParams, PartHandle);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int SelectPart(String XmlParams, out String HandleList)
        {
            HandleList = "";
            lock (mLockObject)
            {
                CheckLoaded();
                // HandleList is the single string the server returns; it is not parsed or split
                // here.
                int retVal = mMc.selectPart(XmlParams, out HandleList);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int selectPart ( '{0}', out '{1}' )",
                                                    XmlParams, HandleList);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int CreateConnectionStub(String XmlParams, out String PartHandle)
        {
            PartHandle = "";
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.createConnectionStub(XmlParams, out PartHandle);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int createConnectionStub ( '{0}', out '{1}' )",
                                                    XmlParams, PartHandle);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int SetBinVariableSize(int IVar, int SizeInBytes)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                // Both numbers are passed on unchecked, so any range rule belongs to the server.
                int retVal = mMc.setBinVariableSize(IVar, SizeInBytes);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int setBinVariableSize ( {0}, {1} )",
                                                    IVar, SizeInBytes);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int SetBinVariableData(int IVar, int OffsetInBytes, String HexData)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.setBinVariableData(IVar, OffsetInBytes, HexData);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int setBinVariableData ( {0}, {1}, '{2}...' )",
                                                    IVar, OffsetInBytes,
                                                    (HexData != null && HexData.Length > 32) ? HexData.Substring(0, 32) : HexData);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int FreeBinVariable(int IVar)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.freeBinVariable(IVar);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int freeBinVariable ( {0} )",
                                                    IVar);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int ManageProductData(String XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.manageProductData(XmlParams);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int manageProductData ( '{0}' )",
                                                    XmlParams);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int ErasePart(String XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.erasePart(XmlParams);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int erasePart ( '{0}' )",
                                                    XmlParams);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int MovePart(String XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.movePart(XmlParams);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int movePart ( '{0}' )",
                                                    XmlParams);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int ManageCalculationDatabase(String XmlParams, out String XMLResults)
        {
            XMLResults = "";
            lock (mLockObject)
            {
                CheckLoaded();
                // The server's reply arrives in XMLResults, and the record includes it in full,
                // unlike the hex data.
                int retVal = mMc.manageCalculationDatabase(XmlParams, out XMLResults);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int manageCalculationDatabase ( '{0}', out '{1}' )",
                                                    XmlParams, XMLResults);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        public int SelectProduct(String XmlParams)
        {
            lock (mLockObject)            
            {
                CheckLoaded();
                int retVal = mMc.selectProduct(XmlParams);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int SelectProduct ( '{0}' )",
                                                    XmlParams);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }        
        }

        public int Calculate(String XmlParams)
        {
            lock (mLockObject)
            {
                CheckLoaded();
                int retVal = mMc.calculate(XmlParams);

                if (mTrackCalls || mLogErrors || mLogEverything)
                    mCallTrackerStr = String.Format("int calculate ( '{0}' )",
                                                    XmlParams);

                CheckCOMResult(retVal);
                return retVal >= 0 ? 0 : retVal;
            }
        }

        private void CheckCOMResult(int err)
        {
            // The message, including a fresh GetLastError request, is built on every call before
            // the sign is checked, so each successful wrapper call also makes that extra COM
            // request.
            String str = mCallTrackerStr + " return " + err.ToString() + ". " + GetLastError();
            // Only a negative code with LogErrors set throws; every other case returns silently.
            if (err < 0)
                if (mLogErrors)
                    throw new System.InvalidOperationException(str); 
        }

        /// <summary>
        /// Static, so calls from all instances are serialised against each other, not only calls on
        /// one instance.
        /// </summary>
        private static System.Object mLockObject = new System.Object();
        /// <summary>
        /// Set only by the constructor, and never null on a constructed instance.
        /// </summary>
        private MagiComSrv.MagiCAD mMc;
        private Boolean mTrackCalls = false;
        private Boolean mLogEverything = false;
        private Boolean mLogErrors = true;
        /// <summary>
        /// Per instance. It holds the last recorded call text or the not-loaded message.
        /// </summary>
        private String mCallTrackerStr = String.Empty;
    }
}
