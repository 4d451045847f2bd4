// Replacement for the ExcelDataReader 2.x reader interface: the members the loaders call.
using System;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        string Name { get; }
        int FieldCount { get; }
        bool Read();
        bool NextResult();
        string GetString(int i);
        int GetInt32(int i);
        double GetDouble(int i);
        float GetFloat(int i);
        bool GetBoolean(int i);
    }
}
