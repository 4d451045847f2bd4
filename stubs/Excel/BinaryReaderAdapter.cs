// Replacement for the ExcelDataReader 2.x binary reader: wraps a 3.6.0 reader and converts cell
// values as 2.x did (blank cells give MinValue / false / null, numbers and text are parsed,
// invariant culture), plus: a column past the end reads as blank, a number reads as a boolean
// (non-zero is true), and date cells come back as the number they hold.
using System;
using System.Globalization;

namespace Excel
{
    internal class BinaryReaderAdapter : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader inner;

        public BinaryReaderAdapter(ExcelDataReader.IExcelDataReader inner)
        {
            this.inner = inner;
        }

        public string Name { get { return inner.Name; } }
        public int FieldCount { get { return inner.FieldCount; } }
        public bool Read() { return inner.Read(); }
        public bool NextResult() { return inner.NextResult(); }
        public void Dispose() { inner.Dispose(); }

        private object Value(int i)
        {
            if (i < 0 || i >= inner.FieldCount) return null;
            object v = inner.GetValue(i);
            if (v is DateTime) return ((DateTime)v).ToOADate();
            if (v is TimeSpan) return ((TimeSpan)v).TotalDays;
            return v;
        }

        public string GetString(int i)
        {
            object v = Value(i);
            return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public int GetInt32(int i)
        {
            object v = Value(i);
            if (v == null) return int.MinValue;
            if (v is string) return int.Parse((string)v, CultureInfo.InvariantCulture);
            double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (d != Math.Floor(d)) throw new FormatException("Not a whole number: " + d.ToString(CultureInfo.InvariantCulture));
            return Convert.ToInt32(d);
        }

        public double GetDouble(int i)
        {
            object v = Value(i);
            if (v == null) return double.MinValue;
            if (v is string) return double.Parse((string)v, CultureInfo.InvariantCulture);
            return Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }

        public float GetFloat(int i)
        {
            object v = Value(i);
            if (v == null) return float.MinValue;
            if (v is string) return float.Parse((string)v, CultureInfo.InvariantCulture);
            return Convert.ToSingle(v, CultureInfo.InvariantCulture);
        }

        public bool GetBoolean(int i)
        {
            object v = Value(i);
            if (v == null) return false;
            if (v is bool) return (bool)v;
            if (v is string) return bool.Parse((string)v);
            return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
        }
    }
}
