// Stand-in for the H27 load-calculation file access's table model (Belnedex.AlmFileAccess.Dao*): tables of typed fields and rows held in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Belnedex.AlmFileAccess
{
    /// <summary>Types of the database fields.</summary>
    public enum DaoDataTypes
    {
        Boolean,
        Byte,
        Short,
        Integer,
        Single,
        Double,
        Char,
        Text,
    }

    /// <summary>A database: its tables by name.</summary>
    public class DaoDatabase
    {
        public Dictionary<string, DaoTable> Tables { get; } = new Dictionary<string, DaoTable>();
    }

    /// <summary>A table: its fields and rows.</summary>
    public class DaoTable
    {
        public DaoFieldCollection Fields { get; } = new DaoFieldCollection();

        public List<DaoRow> Rows { get; } = new List<DaoRow>();
    }

    /// <summary>A field of a table.</summary>
    public class DaoField
    {
        public DaoField(string name, DaoDataTypes dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }

        public DaoDataTypes DataType { get; }
    }

    /// <summary>The fields of a table by name.</summary>
    public class DaoFieldCollection : KeyedCollection<string, DaoField>
    {
        protected override string GetKeyForItem(DaoField item) => item.Name;
    }

    /// <summary>A row: values by field name.</summary>
    public class DaoRow
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetValue(DaoField field, object value)
        {
            values[field.Name] = value;
        }

        /// <summary>The value, or null when the row has none.</summary>
        public object GetValue(string fieldName)
        {
            return values.TryGetValue(fieldName, out object value) ? value : null;
        }

        public string GetValueString(string fieldName) => Convert.ToString(GetValue(fieldName), CultureInfo.InvariantCulture);

        public int GetValueInteger(string fieldName) => Convert.ToInt32(GetValue(fieldName) ?? 0, CultureInfo.InvariantCulture);

        public bool GetValueBoolean(string fieldName) => Convert.ToBoolean(GetValue(fieldName) ?? false, CultureInfo.InvariantCulture);

        public byte GetValueByte(string fieldName) => Convert.ToByte(GetValue(fieldName) ?? 0, CultureInfo.InvariantCulture);

        public float GetValueSingle(string fieldName) => Convert.ToSingle(GetValue(fieldName) ?? 0, CultureInfo.InvariantCulture);

        public double GetValueDouble(string fieldName) => Convert.ToDouble(GetValue(fieldName) ?? 0, CultureInfo.InvariantCulture);
    }
}
