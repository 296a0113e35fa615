/*
 * Defines three result codes for a selection of objects: OK 0, Cancelled 1, Error 2.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace Welvidor.ACADUtils
{
    public enum SelectObjectsRetVal
    { 
        OK = 0,
        Cancelled = 1,
        Error = 2
    }
}
