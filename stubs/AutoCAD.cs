// Stand-in for the CAD host's .NET API (Autodesk.AutoCAD.*): only the members that the plug-in
// calls. One drawing is open from the start and held in memory: its objects by handle, their
// extension dictionaries and xrecords. The editor is the host's command line: a prompt is written
// to the console and the user's answer read from it (a selection as handles separated by spaces,
// a point as x,y,z); an empty answer cancels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public enum CommandFlags
    {
        Modal = 0
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly HashSet<string> loadedMenus = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void LoadPartialMenu(string cuiFile)
        {
            if (!File.Exists(cuiFile))
                throw new FileNotFoundException("Menu file not found.", cuiFile);
            if (!loadedMenus.Add(Path.GetFullPath(cuiFile)))
                throw new InvalidOperationException("Menu group already loaded: " + cuiFile);
        }

        public static bool UnloadPartialMenu(string cuiFile) => loadedMenus.Remove(Path.GetFullPath(cuiFile));
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
        /// <summary>
        /// Never raised in this stub, where the one drawing is always current; AutoCAD raises it
        /// when another open drawing becomes current.
        /// </summary>
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
    }

    public class Document
    {
        public Document()
        {
            Database = new Database();
            Editor = new Editor(Database);
        }

        public Database Database { get; }
        public Editor Editor { get; }

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        /// <summary>
        /// Nothing in this stub raises this event, unlike AutoCAD, which raises it when a command
        /// is cancelled.
        /// </summary>
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;

        /// <summary>
        /// The drawing is held by this process alone, so the lock has nothing to keep out.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();

        // The host's own part, for the example host: the events it raises around a command.
        public void OnCommandWillStart(string globalCommandName) => CommandWillStart?.Invoke(this, new CommandEventArgs(globalCommandName));
        public void OnCommandEnded(string globalCommandName) => CommandEnded?.Invoke(this, new CommandEventArgs(globalCommandName));
        public void OnCommandFailed(string globalCommandName) => CommandFailed?.Invoke(this, new CommandEventArgs(globalCommandName));
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public bool SingleOnly { get; set; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public ObjectId[] GetObjectIds() => ids;
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class PromptPointOptions
    {
        public PromptPointOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptPointResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public Point3d Value { get; }
    }

    public class Editor
    {
        private readonly Database database;
        internal Editor(Database database) { this.database = database; }

        /// <summary>
        /// Reads handles separated by spaces; a handle that names no object in the drawing is an
        /// error, and with SingleOnly only the first is taken.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            string answer = Ask(options.MessageForAdding);
            if (string.IsNullOrWhiteSpace(answer))
                return new PromptSelectionResult(PromptStatus.Cancel, null);

            IEnumerable<string> handles = answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (options.SingleOnly)
                handles = handles.Take(1);
            try
            {
                ObjectId[] ids = handles.Select(h => database.GetObjectId(false, new Handle(Convert.ToInt64(h, 16)), 0)).ToArray();
                return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
            }
            catch (Exception)
            {
                return new PromptSelectionResult(PromptStatus.Error, null);
            }
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            string answer = Ask(options.Message);
            if (string.IsNullOrWhiteSpace(answer))
                return new PromptPointResult(PromptStatus.Cancel, new Point3d());

            string[] parts = answer.Split(',');
            double[] xyz = new double[3];
            if (parts.Length != 3 || !Enumerable.Range(0, 3).All(i => double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i])))
                return new PromptPointResult(PromptStatus.Error, new Point3d());
            return new PromptPointResult(PromptStatus.OK, new Point3d(xyz[0], xyz[1], xyz[2]));
        }

        private static string Ask(string message)
        {
            Console.Write(message + " ");
            return Console.ReadLine();
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DxfCode
    {
        Text = 1
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId
    {
        private readonly bool named;
        internal ObjectId(Handle handle) { Handle = handle; named = true; }
        public Handle Handle { get; }
        /// <summary>
        /// True for the default value, which names no object.
        /// </summary>
        public bool IsNull => !named;
    }

    public class Database
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 1;

        public Database() { TransactionManager = new TransactionManager(this); }

        public TransactionManager TransactionManager { get; }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (!objects.ContainsKey(objHandle.Value))
                throw new ArgumentException("No object with handle " + objHandle + " in the drawing.");
            return new ObjectId(objHandle);
        }

        /// <summary>
        /// The host's own part, for the example host and tests: puts an object into the drawing,
        /// as the add-in does when it draws a part, and gives it the next handle.
        /// </summary>
        public ObjectId AddObject(DBObject obj)
        {
            if (obj.Database == null)
            {
                obj.Database = this;
                obj.ObjectId = new ObjectId(new Handle(nextHandle++));
                objects.Add(obj.ObjectId.Handle.Value, obj);
            }
            return obj.ObjectId;
        }

        internal DBObject GetObject(ObjectId id)
        {
            DBObject obj;
            if (id.IsNull || !objects.TryGetValue(id.Handle.Value, out obj))
                throw new ArgumentException("The object is not in the drawing.");
            return obj;
        }
    }

    public class TransactionManager
    {
        private readonly Database database;
        internal TransactionManager(Database database) { this.database = database; }
        public Transaction StartTransaction() => new Transaction(database);
    }

    /// <summary>
    /// Changes reach the drawing in memory as they are made, so Commit has nothing left to write.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Database database;
        internal Transaction(Database database) { this.database = database; }

        /// <summary>
        /// The mode is ignored, so an object opened ForRead can be changed here; AutoCAD throws
        /// when an object opened for read is modified.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => database.GetObject(id);

        /// <summary>
        /// In AutoCAD this only hands the transaction an object that is already in the database.
        /// This stub instead adds the object to the drawing when it is in none yet. An object
        /// already there, such as one placed by SetAt, keeps its handle.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
                database.AddObject(obj);
        }

        public void Commit() { }

        /// <summary>
        /// Disposing an uncommitted transaction keeps every change in this stub, whereas AutoCAD
        /// aborts it and rolls the changes back.
        /// </summary>
        public void Dispose() { }
    }

    public class DBObject
    {
        public Database Database { get; internal set; }
        public ObjectId ObjectId { get; internal set; }
        public ObjectId ExtensionDictionary { get; private set; }

        public void CreateExtensionDictionary()
        {
            if (ExtensionDictionary.IsNull)
                ExtensionDictionary = Database.AddObject(new DBDictionary());
        }
    }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string entryName) => entries.ContainsKey(entryName);

        public ObjectId GetAt(string entryName)
        {
            ObjectId id;
            if (!entries.TryGetValue(entryName, out id))
                throw new KeyNotFoundException("No entry " + entryName + " in the dictionary.");
            return id;
        }

        /// <summary>
        /// Adds the object to the drawing when it is new there, as the host does.
        /// </summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            entries[searchKey] = Database.AddObject(newValue);
            return newValue.ObjectId;
        }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : IEnumerable<TypedValue>
    {
        private readonly List<TypedValue> values;
        public ResultBuffer(params TypedValue[] values) { this.values = values.ToList(); }
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
