/*
 * Checks ExportManager's exports against small Windows Forms grids. Grid and GridWithButtons build
 * three business rows with chosen selections. Text exports are compared with whole expected file
 * contents, and .xls files are read back through NPOI by ReadSheet. PictureServer is a loopback
 * HTTP listener on a background thread that answers every request with one PNG. This lets the
 * picture exports and SaveImage run without outside hosts, with PictureServer either as the server
 * or as the proxy named in Program.AppSettings. The proxy test sets the shared proxy host back to
 * null in a finally block, so later tests see no proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace TelegramChatBot.Model.Tests
{
    public class ExportManagerTests
    {
        /// <summary>
        /// Every expected file ends each line, the last included, with the platform's line break.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        /// <summary>
        /// A result grid of three businesses with the given rows selected.
        /// </summary>
        static DataGridView Grid(params int[] Selected)
        {
            // With AllowUserToAddRows off, Rows holds only the three added rows and no blank new
            // row.
            DataGridView dgv = new DataGridView { AllowUserToAddRows = false };
            dgv.Columns.Add("businessName", "Name");
            dgv.Columns.Add("phone", "Phone");
            // The é in Café tests encodings: ASCII output gives ?, while the default UTF-8 keeps
            // it.
            dgv.Rows.Add("Café", "1");
            dgv.Rows.Add("Bar", "2");
            dgv.Rows.Add("Deli", "3");
            // Indexes are 0 for Café, 1 for Bar and 2 for Deli; Grid() selects none.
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
            // The columns run Name, Pick, Phone, Open, yet the expected outputs still hold only
            // Name and Phone.
            dgv.Columns.Insert(1, new DataGridViewCheckBoxColumn { HeaderText = "Pick" });
            dgv.Columns.Add(new DataGridViewButtonColumn { HeaderText = "Open" });
            return dgv;
        }

        /// <summary>
        /// Assumes every row from 0 to LastRowNum exists and every cell holds text; LastRowNum is
        /// the last index, so 4 rows give Range(0, 4).
        /// </summary>
        static string[][] ReadSheet(string FileName)
        {
            using (FileStream Stream = File.OpenRead(FileName))
            {
                ISheet sheet = new HSSFWorkbook(Stream).GetSheetAt(0);
                return Enumerable.Range(0, sheet.LastRowNum + 1)
                    .Select(r => sheet.GetRow(r).Cells.Select(c => c.StringCellValue).ToArray()).ToArray();
            }
        }

        /// <summary>
        /// Answers every HTTP request on a loopback port with a small PNG picture and keeps the
        /// addresses it was asked for; as a proxy it is asked for whole URLs.
        /// </summary>
        sealed class PictureServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, read back into Port once the listener has
            /// started.
            /// </summary>
            readonly TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Filled on the server thread and read by the test; additions take its lock.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            public readonly int Port;

            public PictureServer()
            {
                Listener.Start();
                Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
                // A background thread does not keep the test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                // The picture is made once per server, and Answer puts a header before it whose
                // Content-Length is the PNG's byte count.
                MemoryStream Picture = new MemoryStream();
                new Bitmap(4, 4).Save(Picture, ImageFormat.Png);
                byte[] Answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: "
                    + Picture.Length + "\r\nConnection: close\r\n\r\n").Concat(Picture.ToArray()).ToArray();
                // Stop in Dispose makes AcceptTcpClient throw, and the empty catch ends the
                // thread.
                try
                {
                    while (true)
                    {
                        using (TcpClient Client = Listener.AcceptTcpClient())
                        using (NetworkStream Stream = Client.GetStream())
                        {
                            StreamReader Reader = new StreamReader(Stream);
                            string RequestLine = Reader.ReadLine();
                            // Drops the headers up to the blank line (or the stream's end), so the
                            // answer goes out only after the whole request is read.
                            while (!string.IsNullOrEmpty(Reader.ReadLine())) { }
                            lock (Requests)
                                Requests.Add(RequestLine.Split(' ')[1]);
                            Stream.Write(Answer, 0, Answer.Length);
                        }
                    }
                }
                catch { }
            }

            public void Dispose()
            {
                Listener.Stop();
            }
        }

        /// <summary>
        /// JPEG data starts with FF D8, so this tells whether a downloaded PNG was saved as JPEG.
        /// </summary>
        static bool IsJpeg(string FileName)
        {
            byte[] Bytes = File.ReadAllBytes(FileName);
            return Bytes[0] == 0xFF && Bytes[1] == 0xD8;
        }

        [Fact]
        public void SaveImageGoesThroughTheProxy()
        {
            using (PictureServer Proxy = new PictureServer())
            {
                // The .invalid host cannot resolve, so a saved picture shows the request went
                // through this proxy.
                Program.AppSettings.ProxyServer = "127.0.0.1";
                Program.AppSettings.ProxyPort = Proxy.Port;
                string FileName = Path.GetTempFileName();
                try
                {
                    ExportManager.SaveImage("http://pictures.invalid/cafe.png", FileName, ImageFormat.Jpeg);
                }
                finally
                {
                    Program.AppSettings.ProxyServer = null;
                }
                Assert.True(IsJpeg(FileName));
                // Exactly one request is expected, holding the full URL that a proxy receives.
                Assert.Equal(new[] { "http://pictures.invalid/cafe.png" }, Proxy.Requests);
            }
        }

        [Fact]
        public void GMAPExportsSaveThePicturesOfTheSelectedRows()
        {
            // With the flag true, each export is expected to save the pictures of the selected
            // rows under the given folder.
            Action<Settings, string, DataGridView, bool, string>[] Exports =
                { ExportManager.SaveToCSV_GMAP, ExportManager.SaveToText_GMAP, ExportManager.SaveToXLS_GMAP };
            using (PictureServer Server = new PictureServer())
            {
                foreach (Action<Settings, string, DataGridView, bool, string> Export in Exports)
                {
                    DataGridView dgv = Grid(0, 1);
                    dgv.Columns.Add("Image1", "Image 1");
                    dgv.Columns.Add("Image2", "Image 2");
                    foreach (DataGridViewRow Row in dgv.Rows)
                        Row.Cells[2].Value = "http://127.0.0.1:" + Server.Port + "/" + Row.Index + ".png";
                    // Café's second picture is empty and Bar's stays null, so each row should
                    // yield only one picture.
                    dgv.Rows[0].Cells[3].Value = "";
                    // A fresh folder per export keeps one export's pictures from passing the next
                    // one's asserts.
                    string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                    Export(new Settings(), Path.Combine(Folder, "export"), dgv, true, Folder);
                    // Each picture is expected in a folder named after the row's first cell, under
                    // the URL's file name with .jpg added.
                    Assert.True(IsJpeg(Path.Combine(Folder, "Café", "0.png.jpg")));
                    Assert.True(IsJpeg(Path.Combine(Folder, "Bar", "1.png.jpg")));
                    // Deli is not selected, so no folder is expected for it.
                    Assert.False(Directory.Exists(Path.Combine(Folder, "Deli")));
                }
            }
        }

        [Fact]
        public void SaveToCSVUsesTheDelimiterAndEncoding()
        {
            string FileName = Path.GetTempFileName();
            // CSVDelimiter 1 gives a semicolon and CSVEncoding 0 gives ASCII; only the selected
            // row 0 follows the header.
            ExportManager.SaveToCSV(new Settings { CSVDelimiter = 1, CSVEncoding = 0 }, FileName, Grid(0));
            Assert.Equal("Name;Phone" + NL + "Caf?;1" + NL, File.ReadAllText(FileName));
        }

        [Fact]
        public void SaveToTextQuotesTabSeparatedValues()
        {
            string FileName = Path.GetTempFileName();
            // Header cells are tab-separated without quotes, while each data cell is wrapped in
            // double quotes.
            ExportManager.SaveToText(new Settings(), FileName, Grid(0));
            Assert.Equal("Name\tPhone" + NL + "\"Café\"\t\"1\"" + NL, File.ReadAllText(FileName));
        }

        [Fact]
        public void TextExportsLeaveOutButtonAndCheckboxColumns()
        {
            string FileName = Path.GetTempFileName();
            // Each variant, the GMAP one with pictures off and an empty folder, rewrites the same
            // temporary file, which is read after each call.
            Action<Settings, string, DataGridView>[] CSVExports = { ExportManager.SaveToCSV, ExportManager.SaveToCSVNew,
                (s, f, d) => ExportManager.SaveToCSV_GMAP(s, f, d, false, "") };
            foreach (Action<Settings, string, DataGridView> Export in CSVExports)
            {
                Export(new Settings(), FileName, GridWithButtons(0));
                Assert.Equal("Name,Phone" + NL + "Café,1" + NL, File.ReadAllText(FileName));
            }
            Action<Settings, string, DataGridView>[] TextExports = { ExportManager.SaveToText, ExportManager.SaveToTextNew,
                (s, f, d) => ExportManager.SaveToText_GMAP(s, f, d, false, "") };
            foreach (Action<Settings, string, DataGridView> Export in TextExports)
            {
                Export(new Settings(), FileName, GridWithButtons(0));
                Assert.Equal("Name\tPhone" + NL + "\"Café\"\t\"1\"" + NL, File.ReadAllText(FileName));
            }
        }

        [Fact]
        public void GMAPExportsWriteEveryRowWhenNothingIsSelected()
        {
            string FileName = Path.GetTempFileName();
            // Grid() selects nothing and has no picture columns, and all three rows are expected.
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
            // With nothing selected SaveToXLS writes all three rows; SaveToXLSNew, given row 0
            // selected, writes only Café and leaves out Pick and Open.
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
            // Rows 1 and 2 are selected, so Café is left out; the New variants get the grid with
            // extra columns and must give the same output.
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
            // Ann was last online 3 days and 1 hour ago, expected as whole days after the status
            // class name: UserStatusOffline 3 day ago.
            TL.User ann = new TL.User { MainUsername = "ann", ID = 42, access_hash = 7, first_name = "Ann", last_name = "Lee",
                status = new TL.UserStatusOffline { was_online = DateTime.UtcNow.AddDays(-3).AddHours(-1) } };
            // Bob has no last name and no status: his name becomes Bob with a trailing space,
            // access_hash its default 0, and status NA.
            TL.User bob = new TL.User { MainUsername = "bob", ID = 43, first_name = "Bob" };
            string FileName = Path.GetTempFileName();
            // The expected rows are comma-separated although CSVDelimiter is 1, and sr.no counts
            // from 1.
            ExportManager.SaveToCSV_all(new Settings { CSVDelimiter = 1 }, FileName, new List<UserInfo> {
                new UserInfo { user = ann, groupid = "g1", groupname = "Group" },
                new UserInfo { user = bob, groupid = "g1", groupname = "Group" } });
            Assert.Equal("sr.no,username,user id,access_hash,name,groupid,group,status" + NL
                + "1,ann,42,7,Ann Lee,g1,Group,UserStatusOffline 3 day ago" + NL + "2,bob,43,0,Bob ,g1,Group,NA" + NL,
                File.ReadAllText(FileName));
        }
    }
}
