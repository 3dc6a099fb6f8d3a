using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Forward-only IDataReader over rows held as dictionaries (JSON records): the columns are the
    /// keys of the current row, matched ignoring case. Read() moves to the next row, also for a
    /// single-row reader. A missing column or a null value reads as DBNull.
    /// </summary>
    public sealed class DictionaryDataReader : IDataReader
    {
        private readonly IEnumerator<IDictionary<string, object>> rows;
        private IDictionary<string, object> current;
        private string[] names = Array.Empty<string>();

        public DictionaryDataReader(IEnumerable<IDictionary<string, object>> rows)
        {
            this.rows = rows.GetEnumerator();
        }

        public DictionaryDataReader(IDictionary<string, object> row) : this(new[] { row })
        {
        }

        public bool Read()
        {
            if (IsClosed || !rows.MoveNext())
            {
                current = null;
                names = Array.Empty<string>();
                return false;
            }
            current = new Dictionary<string, object>(rows.Current, StringComparer.OrdinalIgnoreCase);
            names = current.Keys.ToArray();
            return true;
        }

        public object this[string name] => current != null && current.TryGetValue(name, out object value) && value != null ? value : DBNull.Value;
        public object this[int i] => GetValue(i);
        public int FieldCount => names.Length;
        public string GetName(int i) => names[i];
        public int GetOrdinal(string name) => Array.FindIndex(names, v => string.Equals(v, name, StringComparison.OrdinalIgnoreCase));
        public object GetValue(int i) => this[names[i]];
        public bool IsDBNull(int i) => GetValue(i) == DBNull.Value;
        public Type GetFieldType(int i) => GetValue(i).GetType();
        public string GetDataTypeName(int i) => GetFieldType(i).Name;

        public int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        public bool GetBoolean(int i) => Convert.ToBoolean(GetValue(i));
        public byte GetByte(int i) => Convert.ToByte(GetValue(i));
        public char GetChar(int i) => Convert.ToChar(GetValue(i));
        public DateTime GetDateTime(int i) => Convert.ToDateTime(GetValue(i));
        public decimal GetDecimal(int i) => Convert.ToDecimal(GetValue(i));
        public double GetDouble(int i) => Convert.ToDouble(GetValue(i));
        public float GetFloat(int i) => Convert.ToSingle(GetValue(i));
        public Guid GetGuid(int i) => GetValue(i) is Guid g ? g : Guid.Parse(GetValue(i).ToString());
        public short GetInt16(int i) => Convert.ToInt16(GetValue(i));
        public int GetInt32(int i) => Convert.ToInt32(GetValue(i));
        public long GetInt64(int i) => Convert.ToInt64(GetValue(i));
        public string GetString(int i) => Convert.ToString(GetValue(i));

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => throw new NotSupportedException();
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => throw new NotSupportedException();
        public IDataReader GetData(int i) => throw new NotSupportedException();

        public int Depth => 0;
        public bool IsClosed { get; private set; }
        public int RecordsAffected => -1;
        public DataTable GetSchemaTable() => null;
        public bool NextResult() => false;

        public void Close()
        {
            IsClosed = true;
            rows.Dispose();
        }

        public void Dispose() => Close();
    }
}
