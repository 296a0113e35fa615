/*
 * Tests the drawing helpers: parsing and rebuilding a space-separated handles string, and picking
 * objects by typing their handles at the host's command line. Also covers storing text in an
 * object's extension records and the error raised when the automation object is created without
 * its server.
 */
using System;
using Welvidor.ACADUtils;
using Xunit;

namespace Galbenix.Tests
{
    public class WelvidorACADUtilsTests
    {
        [Fact]
        public void HandlesStringIsParsedAndGivenBack()
        {
            // Runs of spaces and leading or trailing blanks are dropped, so three handles come
            // out, and they are joined back with single spaces.
            AcadHandlesList list = new AcadHandlesList(" 1A  2B 3C ");

            Assert.Equal(3, list.Count);
            Assert.Equal(new[] { "1A", "2B", "3C" }, list.GetHandlesList());
            Assert.Equal("1A 2B 3C", list.GetAcadHandlesString());
            Assert.Equal(0, new AcadHandlesList("").Count);
        }

        [Fact]
        public void SelectionAnsweredOnTheConsoleGivesTheHandles()
        {
            string first = HostConsole.AddObject();
            string second = HostConsole.AddObject();
            SelectObjectsRetVal result = SelectObjectsRetVal.Error;
            AcadHandlesList selected = null;

            // The prompt text is written to the console, which Answer captures and returns.
            string prompt = HostConsole.Answer(first + " " + second + "\n", () => selected = ACADUtils.SelectObjects("Select pipes:", out result, false));

            Assert.Contains("Select pipes:", prompt);
            Assert.Equal(SelectObjectsRetVal.OK, result);
            Assert.Equal(new[] { first, second }, selected.GetHandlesList());

            // With the last argument true, only the first typed handle is returned.
            HostConsole.Answer(first + " " + second + "\n", () => selected = ACADUtils.SelectObjects("Select one:", out result, true));
            Assert.Equal(new[] { first }, selected.GetHandlesList());
        }

        [Fact]
        public void SelectionCancelledOrOfUnknownObjectGivesNoHandles()
        {
            SelectObjectsRetVal result = SelectObjectsRetVal.OK;
            AcadHandlesList selected = null;

            // A bare newline cancels the pick, and the list is still created, just empty.
            HostConsole.Answer("\n", () => selected = ACADUtils.SelectObjects("Select:", out result, true));
            Assert.Equal(SelectObjectsRetVal.Cancelled, result);
            Assert.Equal(0, selected.Count);

            // A handle that is not in the drawing gives Error and no handles.
            HostConsole.Answer("FFFFFF\n", () => selected = ACADUtils.SelectObjects("Select:", out result, true));
            Assert.Equal(SelectObjectsRetVal.Error, result);
            Assert.Equal(0, selected.Count);
        }

        [Fact]
        public void XrecordIsWrittenAndReadBack()
        {
            string handle = HostConsole.AddObject();
            string longText = new string('x', 600) + "<end/>";

            Assert.Equal("", XDataUtils.GetXrecord(handle, "Galbenix", "data"));

            XDataUtils.SetXrecord(handle, "Galbenix", "data", "first");
            // The second write replaces the first, and text of over 600 characters comes back
            // whole.
            XDataUtils.SetXrecord(handle, "Galbenix", "data", longText);
            XDataUtils.SetXrecord(handle, "Galbenix", "other", "second");

            Assert.Equal(longText, XDataUtils.GetXrecord(handle, "Galbenix", "data"));
            Assert.Equal("second", XDataUtils.GetXrecord(handle, "Galbenix", "other"));
            // Records are kept apart by both name arguments, so an unknown name or an object never
            // written to gives an empty string.
            Assert.Equal("", XDataUtils.GetXrecord(handle, "Other", "data"));
            Assert.Equal("", XDataUtils.GetXrecord(HostConsole.AddObject(), "Galbenix", "data"));
        }

        [Fact]
        public void MagiCOMWithoutTheAutomationServerThrows()
        {
            Welvidor.Utils.ApplicationException e = Assert.Throws<Welvidor.Utils.ApplicationException>(() => new MagiCOM());

            Assert.Equal("MagiCAD is not loaded", e.Message);
        }
    }
}
