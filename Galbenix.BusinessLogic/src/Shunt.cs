/*
 * Holds one shunt unit in the form XmlSerializer attributes map to elements, with most values kept
 * as the service's text and parsed only when needed. The balance checks parse through
 * CalcParameters.TryParse, so they accept the same invariant-culture numbers that CalcParameters
 * validates. Clone and the xrecord storage both go through the same serialization, so only
 * serializable public properties travel with a unit. The static generator and lock make shunt IDs
 * from a shared Random instance.
 */
using Galbenix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Galbenix.BusinessLogic
{
    /// <summary>
    /// One shunt unit as the dimensioning service sends it; the values are kept as the service's
    /// text. A placed unit keeps it serialized in its xrecord Galbenix/data.
    /// </summary>
    [Serializable]
    public class Shunt
    {
        [XmlElement("session_id")]
        public string SessionID { get; set; }

        [XmlElement("construction_name")]
        public string ConstructionName { get; set; }

        [XmlElement("shunt_id")]
        public string ShuntID { get; set; }

        [XmlElement("dim_app_position")]
        public string DimAppPosition { get; set; }

        [XmlElement("user_code")]
        public string UserCode { get; set; }

        [XmlElement("product_id")]
        public string ProductID { get; set; }

        /// <summary>
        /// The element must parse as a short, or deserializing the whole shunt fails.
        /// </summary>
        [XmlElement("sizing_mode")]
        public short SizingMode { get; set; }

        [XmlElement("qmodel_id")]
        public string QmodelId { get; set; }

        /// <summary>
        /// name=value pairs separated by ';', for example "D=32;DS=40".
        /// </summary>
        [XmlElement("qmodel_params")]
        public string QModelParams { get; set; }

        /// <summary>
        /// The QModel geometry, base64.
        /// </summary>
        [XmlElement("qmodel_data")]
        public string QModelData { get; set; }

        [XmlElement("manufacturer")]
        public string Manufacturer { get; set; }

        [XmlElement("market_area")]
        public string MarketArea { get; set; }

        [XmlElement("qpd_web_link")]
        public string QpdWebLink { get; set; }

        [XmlElement("description_gbr")]
        public string DescriptionGBR { get; set; }

        [XmlElement("description_swe")]
        public string DescriptionSWE { get; set; }

        [XmlElement("control_valve_system")]
        public string ControlValveSystem { get; set; }

        /// <summary>
        /// "1" is a pressure-independent control valve; any other value a control and balancing valve.
        /// </summary>
        [XmlElement("valve_configuration")]
        public string ValveConfiguration { get; set; }

        /// <summary>
        /// The element reads as an XML boolean: true, false, 1 or 0.
        /// </summary>
        [XmlElement("main_pump")]
        public bool MainPump { get; set; }

        [XmlElement("mc_primary_system_id")]
        public string MCPrimarySystemID { get; set; }

        [XmlElement("mc_secondary_system_id")]
        public string MCSecondarySystemID { get; set; }

        [XmlElement("primary_dp")]
        public string PrimaryDp { get; set; }

        [XmlElement("secondary_flow")]
        public string SecondaryFlow { get; set; }

        [XmlElement("secondary_dp")]
        public string SecondaryDp { get; set; }

        [XmlElement("behavior_list")]
        public string BehaviorList { get; set; }

        [XmlElement("balancing_valve_dp_min")]
        public string BalancingValveDpMin { get; set; }

        [XmlElement("balancing_valve_dp_max")]
        public string BalancingValveDpMax { get; set; }

        [XmlElement("control_valve_kv")]
        public string ControlValveKv { get; set; }

        [XmlElement("control_valve_dp_min")]
        public string ControlValveDpMin { get; set; }

        [XmlElement("control_valve_dp_max")]
        public string ControlValveDpMax { get; set; }

        [XmlElement("delta_t_mode")]
        public string DeltaTMode { get; set; }

        [XmlElement("delta_t")]
        public string DeltaT { get; set; }

        [XmlElement("qv_tolerance")]
        public string QvTolerance { get; set; }

        [XmlElement("dp_tolerance")]
        public string DpTolerance { get; set; }

        /// <summary>
        /// Null when the service sends no bom_data element.
        /// </summary>
        [XmlElement("bom_data")]
        public BomData BomDatas { get; set; }

        /// <summary>
        /// System.Random is not thread-safe, so GenerateShuntID locks this shared instance.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// This set has 62 characters, so an 8-character ID has 62^8 ≈ 2.18e14 possible values.
        /// </summary>
        private const string IdCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public Dictionary<string, string> CreateQModelParamsDictionary()
        {
            // Tracing "D=32;DS=40" gives {D:32, DS:40}, while "A" gives A mapped to "" and "x=a=b"
            // gives x mapped to "a=b". Null gives an empty dictionary. A name that appears twice
            // makes ToDictionary throw ArgumentException.
            return (QModelParams ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0].Trim(), pair => pair.Length > 1 ? pair[1].Trim() : "");
        }

        /// <summary>
        /// A deep copy, through the same XML the shunt is stored as.
        /// </summary>
        public Shunt Clone()
        {
            return ObjectSerializer.DeserializeObject<Shunt>(ObjectSerializer.SerializeObject(this));
        }

        /// <summary>
        /// A length of 0 returns "", and a negative length throws ArgumentOutOfRangeException from
        /// the StringBuilder.
        /// </summary>
        public static string GenerateShuntID(int length)
        {
            StringBuilder id = new StringBuilder(length);
            lock (random)
            {
                for (int i = 0; i < length; i++)
                {
                    // Next(62) returns an index from 0 to 61.
                    id.Append(IdCharacters[random.Next(IdCharacters.Length)]);
                }
            }
            return id.ToString();
        }

        public bool IsPrimaryCircuitBalanced()
        {
            double dp;
            // "1.5" passes; "0", "abc", null and "1,5" fail, because Float style allows no
            // thousands separator.
            return CalcParameters.TryParse(PrimaryDp, out dp) && dp > 0;
        }

        public bool IsSecondaryCircuitBalanced()
        {
            double flow, dp;
            // Both values must parse and be strictly positive: flow "2" with dp "0" gives false.
            return CalcParameters.TryParse(SecondaryFlow, out flow) && CalcParameters.TryParse(SecondaryDp, out dp) && flow > 0 && dp > 0;
        }

        public bool IsPR2ShuntWithoutMainPump()
        {
            // The comparison is ordinal and case-sensitive, so "pr2" does not match.
            return ConstructionName == "PR2" && !MainPump;
        }
    }

    /// <summary>
    /// The shunt's bill of materials: its rows, then its technical data.
    /// </summary>
    public class BomData
    {
        /// <summary>
        /// XmlElement on a list writes each BomRow as its own rows element directly under bom_data,
        /// with no wrapper element.
        /// </summary>
        [XmlElement("rows")]
        public List<BomRow> rows { get; set; }

        [XmlElement("tech_data")]
        public TechnicalData TechDatas { get; set; }
    }

    public class BomRow
    {
        /// <summary>
        /// With no attributes, the element names are the property names row and count.
        /// </summary>
        public string row { get; set; }
        public string count { get; set; }
    }
}
