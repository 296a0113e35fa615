/*
 * Splits a string of handles on spaces into a list and joins it back with single spaces, so extra
 * spaces are dropped: "  A1  B2 " gives Count 2 and "A1 B2".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.ACADUtils
{
    /// <summary>
    /// Drawing handles in the add-in's part-list form: handles separated by spaces.
    /// </summary>
    public class AcadHandlesList
    {
        private readonly List<string> handles;

        public AcadHandlesList(string handlesString)
        {
            // A null string gives an empty list. GetHandlesList returns this same list, so changes
            // a caller makes to it show in Count.
            handles = (handlesString ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public int Count
        {
            get { return handles.Count; }
        }

        public List<string> GetHandlesList()
        {
            return handles;
        }

        public string GetAcadHandlesString()
        {
            return string.Join(" ", handles);
        }
    }
}
