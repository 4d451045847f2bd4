// Replacement for the ExcelDataReader 2.x API (namespace Excel) that the loaders call: a thin adapter
// that hands on to the served ExcelDataReader 3.6.0 and gives 2.x's values where 3.6.0 differs.
using System;
using System.IO;
using System.Text;

namespace Excel
{
    public static class ExcelReaderFactory
    {
        static ExcelReaderFactory()
        {
            // 3.6.0 needs the code pages of BIFF workbooks (1252) registered on .NET.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new BinaryReaderAdapter(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }
    }
}
