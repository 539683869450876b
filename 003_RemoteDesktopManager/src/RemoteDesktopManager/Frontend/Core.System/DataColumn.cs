/*
 * A small in-memory table model in which columns carry a name and a type, and each row is a
 * dictionary from column name to value. Rows reach their columns through the owning table, so the
 * int indexer and enumeration follow column order. Rows are created from values in that order
 * through RowCollection.Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Core
{
    public class DataColumn
    {
        public DataColumn()
            : this(string.Empty)
        {
        }

        public DataColumn(string columnName)
            : this(columnName, typeof(string))
        {
        }

        /// <summary>
        /// DataType is only stored, and nothing here checks values against it.
        /// </summary>
        public DataColumn(string columnName, Type dataType)
        {
            ColumnName = columnName;
            DataType = dataType;
        }

        public string ColumnName { get; private set; }

        public Type DataType { get; private set; }
    }

    public class DataColumnCollection : List<DataColumn>
    {
        public DataColumnCollection() : base()
        {
        }

        /// <summary>
        /// Columns default to string, and duplicate names are not rejected.
        /// </summary>
        public void Add(string columnName)
        {
            Add(columnName, typeof(string));
        }

        public void Add(string columnName, Type dataType)
        {
            base.Add(new DataColumn(columnName, dataType));
        }
    }

    public class DataRow : Dictionary<string, object>, IEnumerable
    {
        private readonly RowCollection rowCollection;

        public DataRow(RowCollection rowCollection) : base()
        {
            this.rowCollection = rowCollection;
        }

        public object this[int index]
        {
            get
            {
                // Index i looks up column i's name, then the value stored under it, and a name
                // with no entry throws KeyNotFoundException.
                var columnName = rowCollection.Columns[index].ColumnName;
                return this[columnName];
            }
        }

        /// <summary>
        /// Non-generic enumeration yields values in column order, while the generic enumerator
        /// inherited from Dictionary yields key and value pairs.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var x in rowCollection.Columns)
                yield return this[x.ColumnName];
        }
    }

    public class RowCollection : List<DataRow>
    {
        private readonly DataTable table;

        internal RowCollection(DataTable table) : base()
        {
            this.table = table;
        }

        public DataColumnCollection Columns
        {
            get
            {
                return table.Columns;
            }
        }

        /// <summary>
        /// Rows are meant to be built from values through the params overload below.
        /// </summary>
        public new void Add(DataRow item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Missing trailing values become empty strings and extra values are ignored. With columns
        /// A, B and C, Add(1) gives A=1, B="" and C="". With duplicate column names, the later
        /// value overwrites the earlier one.
        /// </summary>
        public void Add(params object[] values)
        {
            var row = new DataRow(this);
            for (var i = 0; i < table.Columns.Count; i++)
            {
                if (i >= values.Length)
                {
                    row[table.Columns[i].ColumnName] = string.Empty;
                }
                else
                {
                    row[table.Columns[i].ColumnName] = values[i];
                }
            }

            base.Add(row);
        }
    }
}
