/*
 * An XML-serializable project with root element mc_data that holds a list of shunts. Session ID
 * and construction name are derived from the shunts: each getter returns the first shunt's value,
 * throws if any shunt differs, and gives "" for an empty list. Setting SessionID writes the value
 * into every shunt in the list at that moment. Two projects are equal when they have the same
 * shunt count and every ShuntID of one appears in the other, in any order.
 */
using Galbenix.Utils;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galbenix.BusinessLogic
{
    [Serializable]
    [XmlRoot("mc_data")]
    public class ShuntProject
    {
        [XmlElement("plugin_ver")]
        public string PluginVersion { get; set; }

        [XmlElement("session_id")]
        public string SessionID
        {
            // XmlSerializer reads this getter when serializing, so a project with mixed session
            // IDs throws at that point.
            get
            {
                string sessionID = "";
                if (Shunts.Count > 0)
                {
                    sessionID = Shunts[0].SessionID;
                    for (int i = 1; i < Shunts.Count; i++)
                    {
                        if (sessionID != Shunts[i].SessionID)
                        {
                            throw new Exception("There are multiple Session IDs in this project's shunts.");
                        }
                    }
                }
                return sessionID;
            }

            // Only the shunts present now are changed; shunts added later keep their own
            // SessionID.
            set
            {
                foreach (Shunt shunt in Shunts)
                {
                    shunt.SessionID = value;
                }
            }
        }

        [XmlElement("constructions_name")]
        public string GetConstructionName
        {
            get
            {
                string cName = "";
                if (Shunts.Count > 0)
                {
                    cName = Shunts[0].ConstructionName;
                    for (int i = 1; i < Shunts.Count; i++)
                    {
                        if (cName != Shunts[i].ConstructionName)
                        {
                            throw new Exception("There are multiple construction names in the selected shunts.");
                        }
                    }
                }
                return cName;
            }
            // The empty setter discards any assigned value, so a deserialized constructions_name
            // never changes the shunts.
            set { }
        }

        [XmlArray("project")]
        [XmlArrayItem(ElementName = "shunt", Type = typeof(Shunt), IsNullable = false)]
        public List<Shunt> Shunts
        {
            // Created on first read, so the property never returns null, even after null is
            // assigned.
            get
            {
                if (Shunts_m == null)
                {
                    Shunts_m = new List<Shunt>();
                }
                return Shunts_m;
            }
            set => Shunts_m = value;
        }
        
        private List<Shunt> Shunts_m;

        /// <summary>
        /// Duplicates are not counted separately: shunt IDs {A, A} and {A, B} compare equal because
        /// each A is found in the other list.
        /// </summary>
        public override bool Equals(object obj)
        {
            var shuntProject = obj as ShuntProject;

            if (shuntProject == null)
            {
                return false;
            }
           
            if (Shunts.Count != shuntProject.Shunts.Count)
            {
                return false;
            }

            foreach (var shunt in Shunts)
            {
                if (!shuntProject.Shunts.Exists(s => s.ShuntID == shunt.ShuntID))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Numbers shunts from "1" upward in list order.
        /// </summary>
        public void GenerateDimAppPositionNumbers()
        {
            for (int i = 0; i < Shunts.Count; i++)
            {
                Shunts[i].DimAppPosition = (i + 1).ToString() ?? "";
            }            
        }

        /// <summary>
        /// Uses the backing field so a list that was never set counts as balanced without being
        /// created; an empty list is also balanced.
        /// </summary>
        public bool ArePrimaryCircuitsBalanced()
        {
            if (Shunts_m == null)
            {
                return true;
            }
            foreach (var shunt in Shunts_m)
            {
                if (!shunt.IsPrimaryCircuitBalanced())
                {
                    return false;
                }
            }
            return true;
        }

        public bool AreSecondaryCircuitsBalanced()
        {
            if (Shunts_m == null)
            {
                return true;
            }
            foreach (var shunt in Shunts_m)
            {
                if (!shunt.IsSecondaryCircuitBalanced())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
