using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace TelegramChatBot.Model
{
    /// <summary>
    /// A workbook of one sheet in the .xls format, written through NPOI. Rows and columns count
    /// from 0. Call Create first, then SetCellValue, Save and Close.
    /// </summary>
    public class ExcelDocument
    {
        HSSFWorkbook Workbook;
        ISheet Sheet;

        public void Create()
        {
            Workbook = new HSSFWorkbook();
            Sheet = Workbook.CreateSheet("Sheet1");
        }

        public void SetCellValue(int row, int column, string value)
        {
            IRow Row = Sheet.GetRow(row) ?? Sheet.CreateRow(row);
            Row.CreateCell(column).SetCellValue(value);
        }

        public void Save(string fileName)
        {
            using (FileStream Stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Workbook.Write(Stream);
            }
        }

        public void Close()
        {
            Workbook.Close();
        }
    }
}
