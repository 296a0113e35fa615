// Stand-in for the Qbase product-database file API of the add-in's SDK: Qbase.CQbaseFile and the
// struct Magiqpd.CqpdPipeConnectionInfo. It keeps each record, with its typed fields, arrays and
// attachment, in the database file as plain XML. The definition file is not read.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Magiqpd
{
    public struct CqpdPipeConnectionInfo
    {
        public int connId;
        public float dn;
        public int functionId;
        public int subItemId;
    }
}

namespace Qbase
{
    public class CQbaseFile
    {
        private string databaseFile;
        private XDocument database;
        private XElement record;

        /// <summary>
        /// Reads the records already in the database file; a missing file is made only when create
        /// is true.
        /// </summary>
        public bool openDatabase(string definitionFile, string databaseFile, bool create)
        {
            if (File.Exists(databaseFile))
                database = XDocument.Load(databaseFile);
            else if (create)
                database = new XDocument(new XElement("qbase"));
            else
                return false;

            this.databaseFile = databaseFile;
            record = null;
            return true;
        }

        public bool createRec(uint type, string key)
        {
            if (database == null)
                return false;

            record = new XElement("record", new XAttribute("type", type), new XAttribute("key", key ?? ""));
            return true;
        }

        public bool setShort(short field, short value) => SetField(field, "short", value.ToString(CultureInfo.InvariantCulture));

        public bool setStr(short field, string value) => SetField(field, "str", value ?? "");

        public bool setShortArray(short field, short[] values) => SetField(field, "shorts", string.Join(" ", values));

        /// <summary>
        /// Each element is written as an item whose attributes are the struct's public fields.
        /// </summary>
        public bool setStructArray(short field, Array values)
        {
            return SetField(field, "structs", values.Cast<object>().Select(item =>
                new XElement("item", item.GetType().GetFields().Select(f =>
                    new XAttribute(f.Name, Convert.ToString(f.GetValue(item), CultureInfo.InvariantCulture))))));
        }

        public bool setAttachment(Stream data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                data.CopyTo(ms);
                return SetField(0, "attachment", Convert.ToBase64String(ms.ToArray()));
            }
        }

        /// <summary>
        /// Writes the record to the file, in place of a saved record with the same type and key.
        /// </summary>
        public bool saveRec()
        {
            if (record == null)
                return false;

            database.Root.Elements("record")
                .Where(r => (string)r.Attribute("type") == (string)record.Attribute("type") && (string)r.Attribute("key") == (string)record.Attribute("key"))
                .Remove();
            database.Root.Add(record);
            database.Save(databaseFile);
            record = null;
            return true;
        }

        public bool closeDatabase()
        {
            bool wasOpen = database != null;
            database = null;
            record = null;
            return wasOpen;
        }

        private bool SetField(short field, string kind, object content)
        {
            if (record == null)
                return false;

            record.Elements("field").Where(f => (short)f.Attribute("id") == field).Remove();
            record.Add(new XElement("field", new XAttribute("id", field), new XAttribute("kind", kind), content));
            return true;
        }
    }
}
