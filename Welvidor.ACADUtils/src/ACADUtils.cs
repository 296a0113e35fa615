using System;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;

namespace Welvidor.ACADUtils
{
    public static class ACADUtils
    {
        /// <summary>
        /// Asks the host's editor for objects; the handles come back only with OK, and any failure
        /// other than a cancel is an Error with an empty list.
        /// </summary>
        public static AcadHandlesList SelectObjects(string message, out SelectObjectsRetVal result, bool singleOnly)
        {
            string handles = "";
            try
            {
                Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                PromptSelectionResult selection = editor.GetSelection(new PromptSelectionOptions { MessageForAdding = message, SingleOnly = singleOnly });

                switch (selection.Status)
                {
                    case PromptStatus.OK:
                        result = SelectObjectsRetVal.OK;
                        handles = string.Join(" ", selection.Value.GetObjectIds().Select(id => id.Handle.ToString()));
                        break;
                    case PromptStatus.Cancel:
                        result = SelectObjectsRetVal.Cancelled;
                        break;
                    default:
                        result = SelectObjectsRetVal.Error;
                        break;
                }
            }
            catch (Exception)
            {
                result = SelectObjectsRetVal.Error;
            }

            return new AcadHandlesList(handles);
        }
    }
}
