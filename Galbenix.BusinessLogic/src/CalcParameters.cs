using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Galbenix.BusinessLogic
{
    /// <summary>
    /// The secondary circuit's values that an insert posts to the dimensioning service.
    /// </summary>
    [Serializable]
    [XmlRoot("mc_data")]
    public class CalcParameters
    {
        [XmlElement("plugin_ver")]
        public string PluginVersion { get; set; }

        [XmlElement("session_id")]
        public string SessionID { get; set; }

        [XmlElement("primary_temp_supply")]
        public string PrimaryTempSupply { get; set; }

        [XmlElement("secondary_temp_supply")]
        public string SecondaryTempSupply { get; set; }

        [XmlElement("secondary_temp_return")]
        public string SecondaryTempReturn { get; set; }

        [XmlElement("flow")]
        public string Flow { get; set; }

        [XmlElement("pressure_drop")]
        public string PressureDrop { get; set; }

        /// <summary>
        /// Every value must be present, and the temperatures, flow and pressure drop must be numbers
        /// with a dot as the decimal separator.
        /// </summary>
        public bool ValidateValues()
        {
            if (string.IsNullOrEmpty(PluginVersion) || string.IsNullOrEmpty(SessionID))
            {
                return false;
            }
            double value;
            foreach (string number in new[] { PrimaryTempSupply, SecondaryTempSupply, SecondaryTempReturn, Flow, PressureDrop })
            {
                if (!TryParse(number, out value))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsBalanced()
        {
            double flow, pressureDrop;
            return TryParse(Flow, out flow) && TryParse(PressureDrop, out pressureDrop) && flow > 0 && pressureDrop > 0;
        }

        internal static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
