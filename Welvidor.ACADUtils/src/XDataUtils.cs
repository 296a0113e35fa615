/*
 * Keeps a string on a drawing object, found by its hexadecimal handle, as the text values of an
 * xrecord two dictionaries below the object's extension dictionary. GetXrecord walks from the
 * extension dictionary to the named dictionary to the key, and gives "" at the first missing link.
 * It then joins the text values in their stored order. SetXrecord creates any missing link, cuts
 * the text into pieces of 255 characters and puts a new xrecord under the key. It does this in one
 * committed transaction, holding the document lock.
 */
using System;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Welvidor.ACADUtils
{
    /// <summary>
    /// Text kept on a drawing object: in the xrecord key of the dictionary dictionaryName in the
    /// object's extension dictionary.
    /// </summary>
    public static class XDataUtils
    {
        /// <summary>
        /// The text is stored in pieces of this many characters, the length one text value of an
        /// xrecord safely holds.
        /// </summary>
        private const int TextPieceLength = 255;

        /// <summary>
        /// Gives "" when the object has no such xrecord.
        /// </summary>
        public static string GetXrecord(string handle, string dictionaryName, string key)
        {
            Database db = ActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // A handle string that is not hexadecimal makes Convert.ToInt64 throw in
                // GetObjectId, and nothing here catches it.
                DBObject obj = tr.GetObject(GetObjectId(db, handle), OpenMode.ForRead);
                if (obj.ExtensionDictionary.IsNull)
                    return "";

                DBDictionary extDict = (DBDictionary)tr.GetObject(obj.ExtensionDictionary, OpenMode.ForRead);
                if (!extDict.Contains(dictionaryName))
                    return "";

                DBDictionary dict = (DBDictionary)tr.GetObject(extDict.GetAt(dictionaryName), OpenMode.ForRead);
                if (!dict.Contains(key))
                    return "";

                Xrecord xrec = (Xrecord)tr.GetObject(dict.GetAt(key), OpenMode.ForRead);
                if (xrec.Data == null)
                    return "";

                StringBuilder text = new StringBuilder();
                // Only DxfCode.Text values are kept, and they are appended in order, which rejoins
                // the pieces SetXrecord wrote: a 600-character text stored as 255, 255 and 90
                // characters reads back as the same 600 characters.
                foreach (TypedValue value in xrec.Data.AsArray().Where(v => v.TypeCode == (short)DxfCode.Text))
                    text.Append((string)value.Value);
                return text.ToString();
            }
        }

        /// <summary>
        /// Replaces the xrecord's text, making the extension dictionary and the dictionary when
        /// they are missing.
        /// </summary>
        public static void SetXrecord(string handle, string dictionaryName, string key, string text)
        {
            Document doc = ActiveDocument;
            Database db = doc.Database;
            // The lock covers the whole transaction because this method writes to the drawing;
            // GetXrecord only reads and takes no lock.
            using (doc.LockDocument())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(GetObjectId(db, handle), OpenMode.ForWrite);
                if (obj.ExtensionDictionary.IsNull)
                    obj.CreateExtensionDictionary();

                DBDictionary extDict = (DBDictionary)tr.GetObject(obj.ExtensionDictionary, OpenMode.ForWrite);
                DBDictionary dict;
                if (extDict.Contains(dictionaryName))
                {
                    dict = (DBDictionary)tr.GetObject(extDict.GetAt(dictionaryName), OpenMode.ForWrite);
                }
                else
                {
                    dict = new DBDictionary();
                    extDict.SetAt(dictionaryName, dict);
                    tr.AddNewlyCreatedDBObject(dict, true);
                }

                // The piece count is the length divided by 255, rounded up, with a minimum of one:
                // 0 characters give one piece holding "", 255 give one, and 256 give two (255 +
                // 1). A null text throws here, before anything is committed.
                TypedValue[] pieces = new TypedValue[Math.Max(1, (text.Length + TextPieceLength - 1) / TextPieceLength)];
                for (int i = 0; i < pieces.Length; i++)
                {
                    int start = i * TextPieceLength;
                    // The last piece takes only what remains: for 600 characters, i = 2 starts at
                    // 510 and takes Math.Min(255, 90) = 90.
                    pieces[i] = new TypedValue((int)DxfCode.Text, text.Substring(start, Math.Min(TextPieceLength, text.Length - start)));
                }

                // A new xrecord goes under the key, so pieces of an earlier, longer text are not
                // kept alongside the new ones.
                Xrecord xrec = new Xrecord { Data = new ResultBuffer(pieces) };
                dict.SetAt(key, xrec);
                tr.AddNewlyCreatedDBObject(xrec, true);
                // Without Commit, disposing the transaction aborts every change made in it.
                tr.Commit();
            }
        }

        private static Document ActiveDocument
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }

        private static ObjectId GetObjectId(Database db, string handle)
        {
            // The handle is read as base 16, so "2A" names handle 42.
            return db.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);
        }
    }
}
