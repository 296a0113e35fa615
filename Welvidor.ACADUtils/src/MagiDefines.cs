/*
 * Declares numeric codes for kinds of MagiCAD system, plus MagiCADSystem, a small read-only record
 * that pairs a system's identifiers with one of those kinds and builds a display title.
 */
namespace Welvidor.ACADUtils
{
    public class MagiDefines
    {
        public const int EWA_SYSTEMID_OTHERS = 11;

        public const int EWA_SYSTEM_CODELEN = 8;
        public const int EWA_SYSTEM_NAMELEN = 30;

        /// <summary>
        /// The values 0 and 1 each carry two names (supply and overpressure, extract and
        /// underpressure). A cast from int cannot tell them apart, and ToString may give either
        /// name.
        /// </summary>
        public enum EWA_SystemType
        {
            EWA_SUBSYSTEMTYPE_OUTDOOR = 3,
            EWA_SUBSYSTEMTYPE_SUPPLY = 0,
            EWA_SUBSYSTEMTYPE_EXTRACT = 1,
            EWA_SUBSYSTEMTYPE_EXHAUST = 2,
            EWA_SYSTEMTYPE_HEAT = 20,
            EWA_SYSTEMTYPE_HEAT_RETURN = 21,
            EWA_SYSTEMTYPE_WATER = 30,
            EWA_SYSTEMTYPE_WATER_WARM = 31,
            EWA_SYSTEMTYPE_WATER_RETURN = 32,
            EWA_SYSTEMTYPE_SEWER = 40,
            EWA_SYSTEMTYPE_PIPING = 50,
            EWA_SYSTEMTYPE_SPRINKLER = 60,
            EWA_SYSTEMTYPE_GAS = 80,
            EWA_SYSTEMTYPE_OTHERS = 70,
            EWA_SYSTEMTYPE_OVERPRESSURE = 0,
            EWA_SYSTEMTYPE_UNDERPRESSURE = 1
        }
    }
    public class MagiCADSystem
    {
        public readonly string ID;
        public readonly string Name;
        public readonly MagiDefines.EWA_SystemType SystemTypeID;
        public readonly string UserCode;

        public MagiCADSystem(string _ID, string _Name, MagiDefines.EWA_SystemType _SystemTypeID, string _UserCode)
        { 
            ID = _ID;
            Name = _Name;
            SystemTypeID = _SystemTypeID;
            UserCode = _UserCode;
        }
        /// <summary>
        /// Example: UserCode A1 and Name Main give A1 "Main". A null part is concatenated as empty.
        /// </summary>
        public string Title { get { return UserCode + " \"" + Name + "\"";} }
    }
}
