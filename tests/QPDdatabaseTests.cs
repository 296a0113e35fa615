/*
 * Checks the QPD export. A shunt project is written to an XML database in the local data folder,
 * named after the session number, and its records are read back by type and key and checked field
 * by field. Also covers the failure for a shunt missing a model parameter and the clean-up of the
 * local data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galbenix.BusinessLogic;
using Galbenix.Utils;
using Xunit;

namespace Galbenix.Tests
{
    public class QPDdatabaseTests
    {
        /// <summary>
        /// Single fails if a field id is absent or appears twice, so each assertion also checks
        /// that the field is unique.
        /// </summary>
        private static XElement Field(XElement record, int id)
        {
            return record.Elements("field").Single(f => (int)f.Attribute("id") == id);
        }

        private static XElement Record(XDocument db, uint type, string key)
        {
            return db.Root.Elements("record").Single(r => (uint)r.Attribute("type") == type && (string)r.Attribute("key") == key);
        }

        [Fact]
        public void ShuntsAreWrittenIntoOneDatabase()
        {
            string session = AppConstants.GetRandomSessionNumber();
            ShuntProject project = ObjectSerializer.DeserializeObject<ShuntProject>(ShuntProjectTests.ServiceXml);
            // The clone starts from the second shunt. Changing its product id gives it its own
            // record key, and its control valve system and configuration are set to reach the last
            // case of the sub-type rule.
            Shunt third = project.Shunts[1].Clone();
            third.ProductID = "PR2-40";
            third.ValveConfiguration = "7";
            third.ControlValveSystem = null;
            project.Shunts.Add(third);

            Assert.True(new QPDdatabase(session).CreateQPD(project));

            XDocument db = XDocument.Load(AppConstants.GetApplicationLocalDataFilePath(session + ".qpd"));
            XElement first = Record(db, 5591880u, "PR2-25-4.0");
            Assert.Equal("2", Field(first, 1150).Value);
            Assert.Equal("QM-PR2-25", Field(first, 1525).Value);
            Assert.Equal("D=25;DS=32", Field(first, 1507).Value);
            Assert.Equal("PR2-25-4.0", Field(first, 1505).Value);
            Assert.Equal("Galbenix", Field(first, 1503).Value);
            Assert.Equal("SE", Field(first, 1512).Value);
            Assert.Equal("http://dimensioning.example/PR2-25", Field(first, 8529).Value);
            Assert.Equal("Shunt unit PR2", Field(first, 9552).Value);
            Assert.Equal("Shuntgrupp PR2", Field(first, 9551).Value);

            // Connection items are read in file order, so the expected arrays also pin the order.
            // The DN values are 25, 25, 32, 32, the same numbers as D and DS in the first shunt's
            // model parameters.
            var connections = Field(first, 1695).Elements("item")
                .Select(i => new { Conn = (int)i.Attribute("connId"), Dn = (float)i.Attribute("dn"), Function = (int)i.Attribute("functionId"), Sub = (int)i.Attribute("subItemId") })
                .ToList();
            Assert.Equal(new[] { 321, 351, 322, 352 }, connections.Select(c => c.Conn));
            Assert.Equal(new[] { 25f, 25f, 32f, 32f }, connections.Select(c => c.Dn));
            Assert.Equal(new[] { 10, 11, 20, 21 }, connections.Select(c => c.Function));
            Assert.Equal(new[] { 101, 101, 201, 201 }, connections.Select(c => c.Sub));

            // Sub-type codes: the control valve system, then 0 for configuration "0", 2 for "1", nothing else otherwise.
            Assert.Equal("3 0", Field(first, 1153).Value);
            // The second shunt has no control valve system, which yields 0, and its configuration
            // "1" adds 2.
            Assert.Equal("0 2", Field(Record(db, 5591880u, "PR2-32-6.3"), 1153).Value);
            Assert.Equal("0", Field(Record(db, 5591880u, "PR2-40"), 1153).Value);

            XElement attachment = Record(db, 4476241u, "QM-PR2-25");
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Convert.FromBase64String(attachment.Element("field").Value));
            // There are four records in all: three shunt records and a single attachment, so only
            // the shunt carrying model data gets one.
            Assert.Equal(4, db.Root.Elements("record").Count());
        }

        [Fact]
        public void ShuntWithoutDiameterFails()
        {
            // D is left out of the model parameters, and CreateQPD then throws a plain Exception
            // instead of returning false.
            Shunt shunt = new Shunt { ProductID = "P1", QModelParams = "DS=32", ValveConfiguration = "0", ControlValveSystem = "1" };

            Exception e = Assert.Throws<Exception>(() => new QPDdatabase(AppConstants.GetRandomSessionNumber()).CreateQPD(shunt));

            Assert.Equal("Cannot generate QPD database.", e.Message);
        }

        [Fact]
        public void RemoveOldFilesEmptiesTheLocalDataFolder()
        {
            string file = AppConstants.GetApplicationLocalDataFilePath("old-session.xml");
            File.WriteAllText(file, "<mc_data/>");

            // Every file in the folder is removed, not just old sessions, so this test also
            // deletes what other tests wrote there.
            AppConstants.RemoveOldFiles();

            Assert.False(File.Exists(file));
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(file)));
        }
    }
}
