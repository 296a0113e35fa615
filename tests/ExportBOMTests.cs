/*
 * Exercises the bill-of-materials export end to end. A shunt is serialized into an object's
 * extension record, that object's handle is typed at the host's pick prompt, and the rows that
 * come back are checked. Refused and cancelled picks are covered too.
 */
using System.Collections.Generic;
using Galbenix.BusinessLogic;
using Galbenix.Utils;
using Welvidor.ACADUtils;
using Xunit;

namespace Galbenix.Tests
{
    public class ExportBOMTests
    {
        [Fact]
        public void BillOfMaterialsOfAPickedShuntUnit()
        {
            string unit = HostConsole.AddObject();
            Shunt shunt = ObjectSerializer.DeserializeObject<ShuntProject>(ShuntProjectTests.ServiceXml).Shunts[0];
            XDataUtils.SetXrecord(unit, "Galbenix", "data", ObjectSerializer.SerializeObject(shunt));
            List<ExportBOM.BOM_Item> rows = null;

            HostConsole.Answer(unit + "\n", () => rows = new ExportBOM().GetBomData());

            // Part rows come first with their counts. Then come two blank rows, a Technical Data
            // heading, a blank row and one row per tech_data entry, none of which has an amount.
            Assert.Equal(new[] { "Pump", "Control valve", "", "", "Technical Data", "", "Flow 0.45 l/s", "Kvs 4.0" }, rows.ConvertAll(r => r.Title));
            Assert.Equal(new[] { "1", "2", "", "", "", "", "", "" }, rows.ConvertAll(r => r.Amount));
        }

        [Fact]
        public void ObjectWithoutShuntDataIsRefused()
        {
            string other = HostConsole.AddObject();

            Welvidor.Utils.ApplicationException e = null;
            HostConsole.Answer(other + "\n", () => e = Assert.Throws<Welvidor.Utils.ApplicationException>(() => new ExportBOM().GetBomData()));

            Assert.Equal("Selected object is not Galbenix shunt unit.", e.Message);
        }

        [Fact]
        public void CancelledPickGivesNoRows()
        {
            List<ExportBOM.BOM_Item> rows = null;

            // A bare newline ends the pick with no object, and the result is an empty list rather
            // than null or an exception.
            HostConsole.Answer("\n", () => rows = new ExportBOM().GetBomData());

            Assert.Empty(rows);
        }
    }
}
