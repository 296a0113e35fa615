/*
 * Covers the shunt project model: reading and writing the service XML, the project-wide session
 * and construction checks, equality, position numbering, balance checks, calculation parameters,
 * cloning, id generation and model parameter parsing. ServiceXml is the shared sample that the
 * export and database tests also deserialize, so changing its values changes what those tests
 * expect.
 */
using System;
using System.Collections.Generic;
using Galbenix.BusinessLogic;
using Galbenix.Utils;
using Xunit;

namespace Galbenix.Tests
{
    public class ShuntProjectTests
    {
        /// <summary>
        /// The first shunt is fully filled in, including BOM rows and tech data. The second leaves
        /// out several elements, among them model data, control valve system, flow and BOM, so code
        /// reading it sees their defaults.
        /// </summary>
        internal const string ServiceXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<mc_data>
  <plugin_ver>1.0.0.0</plugin_ver>
  <session_id>123456789</session_id>
  <constructions_name>PR2</constructions_name>
  <project>
    <shunt>
      <session_id>123456789</session_id>
      <construction_name>PR2</construction_name>
      <shunt_id>AB12cd34EF</shunt_id>
      <dim_app_position>1</dim_app_position>
      <user_code>SH1</user_code>
      <product_id>PR2-25-4.0</product_id>
      <sizing_mode>2</sizing_mode>
      <qmodel_id>QM-PR2-25</qmodel_id>
      <qmodel_params>D=25;DS=32</qmodel_params>
      <qmodel_data>AQIDBA==</qmodel_data>
      <manufacturer>Galbenix</manufacturer>
      <market_area>SE</market_area>
      <qpd_web_link>http://dimensioning.example/PR2-25</qpd_web_link>
      <description_gbr>Shunt unit PR2</description_gbr>
      <description_swe>Shuntgrupp PR2</description_swe>
      <control_valve_system>3</control_valve_system>
      <valve_configuration>0</valve_configuration>
      <main_pump>false</main_pump>
      <primary_dp>12000</primary_dp>
      <secondary_flow>0.45</secondary_flow>
      <secondary_dp>8000</secondary_dp>
      <bom_data>
        <rows><row>Pump</row><count>1</count></rows>
        <rows><row>Control valve</row><count>2</count></rows>
        <tech_data><row>Flow 0.45 l/s</row><row>Kvs 4.0</row></tech_data>
      </bom_data>
    </shunt>
    <shunt>
      <session_id>123456789</session_id>
      <construction_name>PR2</construction_name>
      <shunt_id>XY98zw76UV</shunt_id>
      <dim_app_position>2</dim_app_position>
      <user_code>SH2</user_code>
      <product_id>PR2-32-6.3</product_id>
      <sizing_mode>1</sizing_mode>
      <qmodel_id>QM-PR2-32</qmodel_id>
      <qmodel_params>D=32;DS=40</qmodel_params>
      <valve_configuration>1</valve_configuration>
      <main_pump>true</main_pump>
      <primary_dp>0</primary_dp>
    </shunt>
  </project>
</mc_data>";

        /// <summary>
        /// All three hydraulic values are positive numbers, so a project of these shunts counts as
        /// balanced until a test changes one of them.
        /// </summary>
        private static Shunt NewShunt(string id, string session = "1", string construction = "PR1")
        {
            return new Shunt { ShuntID = id, SessionID = session, ConstructionName = construction, PrimaryDp = "100", SecondaryFlow = "0.5", SecondaryDp = "200" };
        }

        [Fact]
        public void ServiceXmlIsReadAndWrittenBack()
        {
            ShuntProject project = ObjectSerializer.DeserializeObject<ShuntProject>(ServiceXml);

            Assert.Equal("123456789", project.SessionID);
            // The construction name comes from the shunts, which both say PR2.
            Assert.Equal("PR2", project.GetConstructionName);
            Assert.Equal(2, project.Shunts.Count);
            Shunt first = project.Shunts[0];
            Assert.Equal("SH1", first.UserCode);
            Assert.Equal((short)2, first.SizingMode);
            Assert.Equal("Control valve", first.BomDatas.rows[1].row);
            Assert.Equal("2", first.BomDatas.rows[1].count);
            Assert.Equal(new[] { "Flow 0.45 l/s", "Kvs 4.0" }, first.BomDatas.TechDatas.row);
            Assert.True(project.Shunts[1].MainPump);

            string written = ObjectSerializer.SerializeObject(project);
            ShuntProject readBack = ObjectSerializer.DeserializeObject<ShuntProject>(written);

            Assert.StartsWith(@"<?xml version=""1.0"" encoding=""utf-8""?>", written);
            Assert.Contains("<constructions_name>PR2</constructions_name>", written);
            // Equality compares shunt IDs only, as a later test shows, so the field checks that
            // follow are what confirm the values survived the round trip.
            Assert.Equal(project, readBack);
            Assert.Equal("PR2-32-6.3", readBack.Shunts[1].ProductID);
            Assert.Equal("D=25;DS=32", readBack.Shunts[0].QModelParams);
        }

        [Fact]
        public void ShuntsMustShareSessionAndConstruction()
        {
            ShuntProject project = new ShuntProject { Shunts = new List<Shunt> { NewShunt("A", "1"), NewShunt("B", "2", "PR2") } };

            // Reading either property throws when the shunts disagree. The pair differs in
            // session, and also in construction, PR1 against PR2.
            Assert.Equal("There are multiple Session IDs in this project's shunts.", Assert.Throws<Exception>(() => project.SessionID).Message);
            Assert.Equal("There are multiple construction names in the selected shunts.", Assert.Throws<Exception>(() => project.GetConstructionName).Message);

            // Setting the session writes it into every shunt, and a project with no shunts reads
            // back an empty string.
            project.SessionID = "42";
            Assert.All(project.Shunts, s => Assert.Equal("42", s.SessionID));
            Assert.Equal("", new ShuntProject().SessionID);
        }

        [Fact]
        public void ProjectsAreEqualByShuntIDsAndNumberedInOrder()
        {
            ShuntProject project = new ShuntProject { Shunts = new List<Shunt> { NewShunt("A"), NewShunt("B"), NewShunt("C") } };

            // The order of the shunts does not matter, but a different ID or a missing shunt does.
            Assert.Equal(project, new ShuntProject { Shunts = new List<Shunt> { NewShunt("C"), NewShunt("A"), NewShunt("B") } });
            Assert.NotEqual(project, new ShuntProject { Shunts = new List<Shunt> { NewShunt("A"), NewShunt("B"), NewShunt("D") } });
            Assert.NotEqual(project, new ShuntProject { Shunts = new List<Shunt> { NewShunt("A"), NewShunt("B") } });

            // Positions are numbered from 1 in list order and stored as strings.
            project.GenerateDimAppPositionNumbers();
            Assert.Equal(new[] { "1", "2", "3" }, project.Shunts.ConvertAll(s => s.DimAppPosition));
        }

        [Fact]
        public void ProjectIsBalancedWhenEveryShuntIs()
        {
            Shunt shunt = NewShunt("A");
            ShuntProject project = new ShuntProject { Shunts = new List<Shunt> { NewShunt("B"), shunt } };

            // A project with no shunts is balanced.
            Assert.True(new ShuntProject().ArePrimaryCircuitsBalanced());
            Assert.True(project.ArePrimaryCircuitsBalanced());
            Assert.True(project.AreSecondaryCircuitsBalanced());

            // A primary pressure drop of 0 already makes the primary side unbalanced, and a
            // negative secondary drop does the same for the secondary side.
            shunt.PrimaryDp = "0";
            shunt.SecondaryDp = "-5";
            Assert.False(project.ArePrimaryCircuitsBalanced());
            Assert.False(project.AreSecondaryCircuitsBalanced());

            shunt.SecondaryDp = "200";
            // An empty flow string also counts as unbalanced, even with a valid pressure drop.
            shunt.SecondaryFlow = "";
            Assert.False(project.AreSecondaryCircuitsBalanced());
        }

        [Fact]
        public void CalcParametersAreValidatedAndBalanced()
        {
            CalcParameters calc = new CalcParameters
            {
                PluginVersion = "1.0.0.0", SessionID = "123", PrimaryTempSupply = "80", SecondaryTempSupply = "55",
                SecondaryTempReturn = "45", Flow = "0.45", PressureDrop = "8000"
            };

            Assert.True(calc.ValidateValues());
            Assert.True(calc.IsBalanced());
            string xml = ObjectSerializer.SerializeObject(calc);
            Assert.Contains("<mc_data", xml);
            Assert.Contains("<secondary_temp_return>45</secondary_temp_return>", xml);
            Assert.Contains("<pressure_drop>8000</pressure_drop>", xml);

            // A zero pressure drop is still a valid value but leaves the calculation unbalanced,
            // so validation and balance are separate checks.
            calc.PressureDrop = "0";
            Assert.True(calc.ValidateValues());
            Assert.False(calc.IsBalanced());

            // Validation fails for an empty or non-numeric temperature and for a null session id.
            calc.PrimaryTempSupply = "";
            Assert.False(calc.ValidateValues());
            calc.PrimaryTempSupply = "warm";
            Assert.False(calc.ValidateValues());
            calc.PrimaryTempSupply = "80";
            calc.SessionID = null;
            Assert.False(calc.ValidateValues());
        }

        [Fact]
        public void ShuntIsClonedDeeplyAndGetsNewIDs()
        {
            Shunt shunt = ObjectSerializer.DeserializeObject<ShuntProject>(ServiceXml).Shunts[0];

            // The clone shares no BOM objects or user code with the source, yet keeps the same
            // ShuntID.
            Shunt clone = shunt.Clone();
            clone.BomDatas.rows[0].row = "Changed";
            clone.UserCode = "SH9";

            Assert.Equal("Pump", shunt.BomDatas.rows[0].row);
            Assert.Equal("SH1", shunt.UserCode);
            Assert.Equal(shunt.ShuntID, clone.ShuntID);

            // Ids are ten letters or digits, and two calls are expected to differ.
            string id = Shunt.GenerateShuntID(10);
            Assert.Matches("^[A-Za-z0-9]{10}$", id);
            Assert.NotEqual(id, Shunt.GenerateShuntID(10));
        }

        [Fact]
        public void QModelParametersAndPR2WithoutMainPump()
        {
            // Spaces around keys and values are trimmed, the empty segment between the two
            // semicolons is skipped, and X= gives an empty value.
            Shunt shunt = new Shunt { QModelParams = "D=25; DS = 32;;X=", ConstructionName = "PR2" };

            Dictionary<string, string> parameters = shunt.CreateQModelParamsDictionary();
            Assert.Equal("25", parameters["D"]);
            Assert.Equal("32", parameters["DS"]);
            Assert.Equal("", parameters["X"]);
            // A shunt with no parameter string gives an empty dictionary instead of throwing.
            Assert.Empty(new Shunt().CreateQModelParamsDictionary());

            // This is true only for construction PR2 with MainPump false, which is its default
            // here.
            Assert.True(shunt.IsPR2ShuntWithoutMainPump());
            shunt.MainPump = true;
            Assert.False(shunt.IsPR2ShuntWithoutMainPump());
            Assert.False(new Shunt { ConstructionName = "PR1" }.IsPR2ShuntWithoutMainPump());
        }
    }
}
