// Stand-in for SqlCeParameterCollection of Microsoft SQL Server Compact (System.Data.SqlServerCe), which is
// not served. Holds System.Data.SQLite parameters ("@name" in the SQL text).
using System.Collections;
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The parameters of a <see cref="SqlCeCommand"/>.
    /// </summary>
    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly SQLiteParameterCollection _inner;

        internal SqlCeParameterCollection(SQLiteParameterCollection inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// Adds a parameter; its type is taken from the value. A null value must be given as DBNull.Value.
        /// </summary>
        public SQLiteParameter AddWithValue(string parameterName, object value)
        {
            // This returns System.Data.SQLite's parameter type, where SQL CE's AddWithValue
            // returns a SqlCeParameter. Code that stores the result in a SqlCeParameter variable
            // does not build against this stub.
            return _inner.AddWithValue(parameterName, value);
        }

        public override int Count => _inner.Count;

        public override object SyncRoot => _inner.SyncRoot;

        public override bool IsFixedSize => _inner.IsFixedSize;

        public override bool IsReadOnly => _inner.IsReadOnly;

        public override bool IsSynchronized => _inner.IsSynchronized;

        public override int Add(object value) => _inner.Add(value);

        public override void AddRange(Array values) => _inner.AddRange(values);

        public override void Clear() => _inner.Clear();

        public override bool Contains(object value) => _inner.Contains(value);

        public override bool Contains(string value) => _inner.Contains(value);

        public override void CopyTo(Array array, int index) => _inner.CopyTo(array, index);

        public override IEnumerator GetEnumerator() => _inner.GetEnumerator();

        public override int IndexOf(object value) => _inner.IndexOf(value);

        public override int IndexOf(string parameterName) => _inner.IndexOf(parameterName);

        public override void Insert(int index, object value) => _inner.Insert(index, value);

        public override void Remove(object value) => _inner.Remove(value);

        public override void RemoveAt(int index) => _inner.RemoveAt(index);

        public override void RemoveAt(string parameterName) => _inner.RemoveAt(parameterName);

        protected override DbParameter GetParameter(int index) => _inner[index];

        protected override DbParameter GetParameter(string parameterName) => _inner[parameterName];

        /// <summary>
        /// Setting a parameter casts the value to SQLiteParameter, so any other DbParameter type
        /// throws InvalidCastException here.
        /// </summary>
        protected override void SetParameter(int index, DbParameter value) => _inner[index] = (SQLiteParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) => _inner[parameterName] = (SQLiteParameter)value;
    }
}
