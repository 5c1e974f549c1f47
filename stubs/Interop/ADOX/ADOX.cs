// Stand-in for the COM interop assembly ADOX (Microsoft ADO Extensions for DDL and Security), the members
// DatabaseMgr calls to create the Access file desk.mdb and its tables. Creating the file needs the Jet OLE DB
// provider, a Windows component; here Create fails the way ADOX fails when the provider is not installed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ADOX
{
    public enum DataTypeEnum
    {
        adInteger = 3,
        adBoolean = 11,
        adVarWChar = 202,
        adLongVarWChar = 203,
    }

    public enum KeyTypeEnum
    {
        adKeyPrimary = 1,
    }

    public class Catalog
    {
        internal const int adErrProviderNotFound = unchecked((int)0x800A0E7A);
        internal const int adErrInvalidConnection = unchecked((int)0x800A0E7D);

        public Catalog()
        {
            Tables = new Tables(this);
        }

        public object ActiveConnection { get; set; }

        public Tables Tables { get; }

        public object Create(string ConnectString)
        {
            throw new COMException("Provider cannot be found. It may not be properly installed.", adErrProviderNotFound);
        }
    }

    public class Tables
    {
        private Catalog mCatalog;
        private List<Table> mTables = new List<Table>();

        internal Tables(Catalog catalog)
        {
            mCatalog = catalog;
        }

        public void Append(object Item)
        {
            if (mCatalog.ActiveConnection == null)
            {
                throw new COMException("The connection cannot be used to perform this operation.", Catalog.adErrInvalidConnection);
            }
            mTables.Add((Table)Item);
        }

        public IEnumerator GetEnumerator()
        {
            return mTables.GetEnumerator();
        }
    }

    public class Table
    {
        public string Name { get; set; }

        public Columns Columns { get; } = new Columns();

        public Keys Keys { get; } = new Keys();
    }

    public class Column
    {
        public string Name { get; set; }

        public DataTypeEnum Type { get; set; } = DataTypeEnum.adVarWChar;

        public int DefinedSize { get; set; }
    }

    public class Columns
    {
        private List<Column> mColumns = new List<Column>();

        // Item is a Column or a column name
        public void Append(object Item, DataTypeEnum Type = DataTypeEnum.adVarWChar, int DefinedSize = 0)
        {
            Column col = Item as Column ?? new Column { Name = (string)Item };
            col.Type = Type;
            col.DefinedSize = DefinedSize;
            mColumns.Add(col);
        }
    }

    internal class Key
    {
        public string Name { get; set; }

        public KeyTypeEnum Type { get; set; }

        public object Column { get; set; }
    }

    public class Keys
    {
        private List<Key> mKeys = new List<Key>();

        public void Append(object Item, KeyTypeEnum Type = KeyTypeEnum.adKeyPrimary, object Column = null, string RelatedTable = "", string RelatedColumn = "")
        {
            mKeys.Add(new Key { Name = (string)Item, Type = Type, Column = Column });
        }
    }
}
