using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace TelegramChatBot.Model.Tests
{
    public class ExportManagerTests
    {
        static readonly string NL = Environment.NewLine;

        /// <summary>
        /// A result grid of three businesses with the given rows selected.
        /// </summary>
        static DataGridView Grid(params int[] Selected)
        {
            DataGridView dgv = new DataGridView { AllowUserToAddRows = false };
            dgv.Columns.Add("businessName", "Name");
            dgv.Columns.Add("phone", "Phone");
            dgv.Rows.Add("Café", "1");
            dgv.Rows.Add("Bar", "2");
            dgv.Rows.Add("Deli", "3");
            foreach (int i in Selected)
                dgv.Rows[i].Selected = true;
            return dgv;
        }

        /// <summary>
        /// The same grid with a checkbox and a button column around the phone column.
        /// </summary>
        static DataGridView GridWithButtons(params int[] Selected)
        {
            DataGridView dgv = Grid(Selected);
            dgv.Columns.Insert(1, new DataGridViewCheckBoxColumn { HeaderText = "Pick" });
            dgv.Columns.Add(new DataGridViewButtonColumn { HeaderText = "Open" });
            return dgv;
        }

        static string[][] ReadSheet(string FileName)
        {
            using (FileStream Stream = File.OpenRead(FileName))
            {
                ISheet sheet = new HSSFWorkbook(Stream).GetSheetAt(0);
                return Enumerable.Range(0, sheet.LastRowNum + 1)
                    .Select(r => sheet.GetRow(r).Cells.Select(c => c.StringCellValue).ToArray()).ToArray();
            }
        }

        [Fact]
        public void SaveToCSVUsesTheDelimiterAndEncoding()
        {
            string FileName = Path.GetTempFileName();
            ExportManager.SaveToCSV(new Settings { CSVDelimiter = 1, CSVEncoding = 0 }, FileName, Grid(0));
            Assert.Equal("Name;Phone" + NL + "Caf?;1" + NL, File.ReadAllText(FileName));
        }

        [Fact]
        public void SaveToTextQuotesTabSeparatedValues()
        {
            string FileName = Path.GetTempFileName();
            ExportManager.SaveToText(new Settings(), FileName, Grid(0));
            Assert.Equal("Name\tPhone" + NL + "\"Café\"\t\"1\"" + NL, File.ReadAllText(FileName));
        }

        [Fact]
        public void NewExportsLeaveOutButtonAndCheckboxColumns()
        {
            string FileName = Path.GetTempFileName();
            ExportManager.SaveToCSVNew(new Settings(), FileName, GridWithButtons(0));
            Assert.Equal("Name,Phone" + NL + "Café,1" + NL, File.ReadAllText(FileName));
            ExportManager.SaveToTextNew(new Settings(), FileName, GridWithButtons(0));
            Assert.Equal("Name\tPhone" + NL + "\"Café\"\t\"1\"" + NL, File.ReadAllText(FileName));
        }

        [Fact]
        public void GMAPExportsWriteEveryRowWhenNothingIsSelected()
        {
            string FileName = Path.GetTempFileName();
            ExportManager.SaveToCSV_GMAP(new Settings(), FileName, Grid(), true, Path.GetTempPath());
            Assert.Equal("Name,Phone" + NL + "Café,1" + NL + "Bar,2" + NL + "Deli,3" + NL, File.ReadAllText(FileName));
            ExportManager.SaveToText_GMAP(new Settings(), FileName, Grid(), true, Path.GetTempPath());
            Assert.Equal("Name\tPhone" + NL + "\"Café\"\t\"1\"" + NL + "\"Bar\"\t\"2\"" + NL + "\"Deli\"\t\"3\"" + NL,
                File.ReadAllText(FileName));
        }

        [Fact]
        public void SpreadsheetsReadBackWithTheirCells()
        {
            string FileName = Path.GetTempFileName();
            ExportManager.SaveToXLS(new Settings(), FileName, Grid());
            Assert.Equal(new[] { new[] { "Name", "Phone" }, new[] { "Café", "1" }, new[] { "Bar", "2" }, new[] { "Deli", "3" } },
                ReadSheet(FileName));
            ExportManager.SaveToXLSNew(new Settings(), FileName, GridWithButtons(0));
            Assert.Equal(new[] { new[] { "Name", "Phone" }, new[] { "Café", "1" } }, ReadSheet(FileName));
        }

        [Fact]
        public void ExportsOfTheSelectionWriteTheSelectedRows()
        {
            string FileName = Path.GetTempFileName();
            ExportManager.SaveToCSV(new Settings(), FileName, Grid(1, 2));
            Assert.Equal("Name,Phone" + NL + "Bar,2" + NL + "Deli,3" + NL, File.ReadAllText(FileName));
            ExportManager.SaveToCSVNew(new Settings(), FileName, GridWithButtons(1, 2));
            Assert.Equal("Name,Phone" + NL + "Bar,2" + NL + "Deli,3" + NL, File.ReadAllText(FileName));
            ExportManager.SaveToText(new Settings(), FileName, Grid(1, 2));
            Assert.Equal("Name\tPhone" + NL + "\"Bar\"\t\"2\"" + NL + "\"Deli\"\t\"3\"" + NL, File.ReadAllText(FileName));
            ExportManager.SaveToTextNew(new Settings(), FileName, GridWithButtons(1, 2));
            Assert.Equal("Name\tPhone" + NL + "\"Bar\"\t\"2\"" + NL + "\"Deli\"\t\"3\"" + NL, File.ReadAllText(FileName));
            string[][] Selection = { new[] { "Name", "Phone" }, new[] { "Bar", "2" }, new[] { "Deli", "3" } };
            ExportManager.SaveToXLS(new Settings(), FileName, Grid(1, 2));
            Assert.Equal(Selection, ReadSheet(FileName));
            ExportManager.SaveToXLSNew(new Settings(), FileName, GridWithButtons(1, 2));
            Assert.Equal(Selection, ReadSheet(FileName));
        }

        [Fact]
        public void SaveToCSV_allWritesEachUserWithItsStatus()
        {
            TL.User ann = new TL.User { MainUsername = "ann", ID = 42, access_hash = 7, first_name = "Ann", last_name = "Lee",
                status = new TL.UserStatusOffline { was_online = DateTime.UtcNow.AddDays(-3).AddHours(-1) } };
            TL.User bob = new TL.User { MainUsername = "bob", ID = 43, first_name = "Bob" };
            string FileName = Path.GetTempFileName();
            ExportManager.SaveToCSV_all(new Settings { CSVDelimiter = 1 }, FileName, new List<UserInfo> {
                new UserInfo { user = ann, groupid = "g1", groupname = "Group" },
                new UserInfo { user = bob, groupid = "g1", groupname = "Group" } });
            Assert.Equal("sr.no,username,user id,access_hash,name,groupid,group,status" + NL
                + "1,ann,42,7,Ann Lee,g1,Group,UserStatusOffline 3 day ago" + NL + "2,bob,43,0,Bob ,g1,Group,NA" + NL,
                File.ReadAllText(FileName));
        }
    }
}
