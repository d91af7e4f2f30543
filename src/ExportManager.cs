/*
 * Writes the rows of a grid, or a list of collected users, to a new file as delimited text or a
 * spreadsheet. Settings choose the delimiter and the text encoding. Each text export clears the
 * target file, appends a header line built from the column headers, and then appends one line per
 * row, built by BuildCSVLine or BuildTxtLine. The _GMAP variants export every row when nothing is
 * selected. They can also pass picture links on to SaveImageInLocalFolder and SaveImage, which
 * download through the proxy configured in Program.AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WTelegram;
using TL;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TelegramChatBot.Model
{
    public static class ExportManager
    {
        static string[] Columns;
        static string[] Columns_GMAP;
        /// <summary>
        /// Indexed by Settings.CSVDelimiter: 0 gives a comma and 1 a semicolon. Any other value
        /// throws IndexOutOfRangeException wherever this array is indexed.
        /// </summary>
        static string[] CSVDelimiters = { ",", ";" };
        /// <summary>
        /// Joins the cells of one row with the configured delimiter, leaving out button and
        /// checkbox columns, and ends the line with a newline. A null cell value becomes an empty
        /// field, because Convert.ToString returns an empty string for null. An out-of-range row
        /// index is swallowed by the catch, so that field is empty too.
        /// </summary>
        public static string BuildCSVLine(Settings AppSettings, DataGridView dgv, int RowIndex)
        {
            string Line = "";
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                string Val = "";
                try
                {
                    Val = Convert.ToString(dgv.Rows[RowIndex].Cells[i].Value);
                }
                catch { }
                // Example: cells Ann and 12 with CSVDelimiter 0 build "Ann,12," here, and the trim
                // below turns that into "Ann,12" plus a newline.
                Line += string.Format("{0}{1}", Val, CSVDelimiters[AppSettings.CSVDelimiter]);
            }

            if (Line.Length > 0)
            {
                // Removes the one-character delimiter left after the last field, strips newlines
                // inside cell text so the row stays on one line, and adds the line ending. With no
                // exportable columns the result stays empty.
                Line = Line.Substring(0, Line.Length - 1).Replace(System.Environment.NewLine, "") + System.Environment.NewLine;
            }
            return Line;
        }
        /// <summary>
        /// Walks the row like BuildCSVLine, but wraps each value in double quotes and always
        /// separates fields with tabs, ignoring the delimiter setting.
        /// </summary>
        public static string BuildTxtLine(Settings AppSettings, DataGridView dgv, int RowIndex)
        {
            string Line = "";
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                string Val = "";
                try
                {
                    Val = Convert.ToString(dgv.Rows[RowIndex].Cells[i].Value);
                }
                catch { }
                // Example: cells Ann and 12 build "Ann"<tab>"12"<tab>, and the trim below drops
                // the final tab.
                Line += string.Format("\"{0}\"{1}", Val, "\t");
            }

            if (Line.Length > 0)
            {
                Line = Line.Substring(0, Line.Length - 1).Replace(System.Environment.NewLine, "") + System.Environment.NewLine;
            }
            return Line;
        }
        /// <summary>
        /// The header holds the header text of every column that BuildCSVLine writes, leaving out
        /// button and checkbox columns, and there is one data line for each selected row, written
        /// by its grid index, starting from the last entry of SelectedRows. Nothing is written past
        /// the header when no row is selected.
        /// </summary>
        public static void SaveToCSV(Settings AppSettings, string FileName, DataGridView dgv)
        {
            // CSVEncoding 0 selects ASCII, 1 UTF-7 and 2 UTF-8. Any other value keeps the UTF-8
            // default.
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (AppSettings.CSVEncoding == 0) enc = System.Text.Encoding.ASCII;
            if (AppSettings.CSVEncoding == 1) enc = System.Text.Encoding.UTF7;
            if (AppSettings.CSVEncoding == 2) enc = System.Text.Encoding.UTF8;
            // Writing an empty string creates the file or truncates an existing one, so the
            // appends below start from an empty file.
            System.IO.File.WriteAllText(FileName, string.Empty, enc);
            string retVal = "";

            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                retVal += string.Format("{0}{1}", dgv.Columns[i].HeaderText, CSVDelimiters[AppSettings.CSVDelimiter]);
            }

            if (retVal.Length > 0)
            {
                // Drops the delimiter that follows the last header.
                retVal = retVal.Substring(0, retVal.Length - 1) + System.Environment.NewLine;
            }
            System.IO.File.AppendAllText(FileName, retVal, enc);
            for (int i = 0; i < dgv.SelectedRows.Count; i++)
            {
                string Line = BuildCSVLine(AppSettings, dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index);
                System.IO.File.AppendAllText(FileName, Line, enc);
            }

        }
        /// <summary>
        /// Works like SaveToCSV, but with no selection every grid row is exported. With a
        /// selection, the selected rows are written by their grid index, starting from the last
        /// entry of SelectedRows. The saveImage and imagefoldername arguments drive the picture
        /// step inside the selection loop.
        /// </summary>
        public static void SaveToCSV_GMAP(Settings AppSettings, string FileName, DataGridView dgv, bool saveImage, string imagefoldername)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (AppSettings.CSVEncoding == 0) enc = System.Text.Encoding.ASCII;
            if (AppSettings.CSVEncoding == 1) enc = System.Text.Encoding.UTF7;
            if (AppSettings.CSVEncoding == 2) enc = System.Text.Encoding.UTF8;
            System.IO.File.WriteAllText(FileName, string.Empty, enc);
            string retVal = "";

            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                retVal += string.Format("{0}{1}", dgv.Columns[i].HeaderText, CSVDelimiters[AppSettings.CSVDelimiter]);
            }

            if (retVal.Length > 0)
            {
                retVal = retVal.Substring(0, retVal.Length - 1) + System.Environment.NewLine;
            }
            System.IO.File.AppendAllText(FileName, retVal, enc);
            // Nothing selected: every row is exported in grid order, and no pictures are
            // downloaded.
            if (dgv.SelectedRows.Count <= 0)
            {
                for (int i = 0; i < (dgv.Rows.Count); i++)
                {
                    string Line = BuildCSVLine(AppSettings, dgv, i);
                    System.IO.File.AppendAllText(FileName, Line, enc);
                }
            }
            else
            {
                for (int i = 0; i < (dgv.SelectedRows.Count); i++)
                {
                    // Counts down through SelectedRows. Example: with 3 selected rows, i = 0
                    // writes SelectedRows[2] and i = 2 writes SelectedRows[0]. Each entry's Index
                    // locates its row in the grid.
                    string Line = BuildCSVLine(AppSettings, dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index);
                    System.IO.File.AppendAllText(FileName, Line, enc);
                    if (saveImage)
                    {
                        SaveRowImages(dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index, imagefoldername);
                    }
                }
            }
        }
        /// <summary>
        /// Tab-separated counterpart of SaveToCSV. The header joins the column headers with tabs,
        /// leaving out button and checkbox columns as BuildTxtLine does, and the data lines come
        /// from BuildTxtLine with each value in double quotes. Encoding follows CSVEncoding, while
        /// CSVDelimiter is not used.
        /// </summary>
        public static void SaveToText(Settings AppSettings, string FileName, DataGridView dgv)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (AppSettings.CSVEncoding == 0) enc = System.Text.Encoding.ASCII;
            if (AppSettings.CSVEncoding == 1) enc = System.Text.Encoding.UTF7;
            if (AppSettings.CSVEncoding == 2) enc = System.Text.Encoding.UTF8;
            System.IO.File.WriteAllText(FileName, string.Empty, enc);
            string retVal = "";

            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                retVal += string.Format("{0}{1}", dgv.Columns[i].HeaderText, "\t");
            }

            if (retVal.Length > 0)
            {
                retVal = retVal.Substring(0, retVal.Length - 1) + System.Environment.NewLine;
            }
            System.IO.File.AppendAllText(FileName, retVal, enc);
            for (int i = 0; i < dgv.SelectedRows.Count; i++)
            {
                System.IO.File.AppendAllText(FileName, BuildTxtLine(AppSettings, dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index), enc);
            }
        }
        /// <summary>
        /// Tab-separated counterpart of SaveToCSV_GMAP, with the same choice between all rows and
        /// selected rows and the same countdown through SelectedRows.
        /// </summary>
        public static void SaveToText_GMAP(Settings AppSettings, string FileName, DataGridView dgv, bool saveImage, string imagefoldername)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (AppSettings.CSVEncoding == 0) enc = System.Text.Encoding.ASCII;
            if (AppSettings.CSVEncoding == 1) enc = System.Text.Encoding.UTF7;
            if (AppSettings.CSVEncoding == 2) enc = System.Text.Encoding.UTF8;
            System.IO.File.WriteAllText(FileName, string.Empty, enc);
            string retVal = "";

            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                retVal += string.Format("{0}{1}", dgv.Columns[i].HeaderText, "\t");
            }

            if (retVal.Length > 0)
            {
                retVal = retVal.Substring(0, retVal.Length - 1) + System.Environment.NewLine;
            }
            System.IO.File.AppendAllText(FileName, retVal, enc);
            // Nothing selected: every row is exported through BuildTxtLine in grid order.
            if (dgv.SelectedRows.Count <= 0)
            {
                for (int i = 0; i < (dgv.Rows.Count); i++)
                {
                    System.IO.File.AppendAllText(FileName, BuildTxtLine(AppSettings, dgv, i), enc);
                }
            }
            else
            {
                for (int i = 0; i < (dgv.SelectedRows.Count); i++)
                {
                    string Line = BuildTxtLine(AppSettings, dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index);
                    System.IO.File.AppendAllText(FileName, Line, enc);
                    if (saveImage)
                    {
                        SaveRowImages(dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index, imagefoldername);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a spreadsheet through ExcelDocument. Row 0 holds the headers, and data row i
        /// lands in sheet row i + 1 at column t, where t counts the cells already written in that
        /// row. Button and checkbox columns are included, unlike in the text exports. Every
        /// spreadsheet export keeps the call order Create, SetCellValue, Save, Close.
        /// </summary>
        public static void SaveToXLS(Settings AppSettings, string FileName, DataGridView dgv)
        {
            ExcelDocument doc = new ExcelDocument();
            doc.Create();
            int t = 0;
            for (int i = 0; i < (dgv.Columns.Count); i++)
            {
                doc.SetCellValue(0, t, dgv.Columns[i].HeaderText); t++;
            }
            if (dgv.SelectedRows.Count <= 0)
            {
                for (int i = 0; i < (dgv.Rows.Count); i++)
                {
                    t = 0;
                    for (int j = 0; j < dgv.Columns.Count; j++)
                    {
                        string sval = "";
                        try
                        {
                            // A null cell value makes ToString throw, and the empty catch turns
                            // that into an empty cell.
                            sval = dgv.Rows[i].Cells[j].Value.ToString();
                        }
                        catch { }
                        doc.SetCellValue(i + 1, t, sval); t++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < (dgv.SelectedRows.Count); i++)
                {
                    t = 0;
                    for (int j = 0; j < dgv.Columns.Count; j++)
                    {
                        string sval = "";
                        try
                        {
                            // Convert.ToString returns an empty string for null, so no exception
                            // is needed to produce an empty cell here.
                            sval = System.Convert.ToString(dgv.Rows[dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index].Cells[j].Value);
                        }
                        catch { }
                        doc.SetCellValue(i + 1, t, sval); t++;
                    }
                }
            }
            doc.Save(FileName);
            doc.Close();
        }
        /// <summary>
        /// Spreadsheet export in which each selected row can also trigger the download of its
        /// pictures, through SaveRowImages.
        /// </summary>
        public static void SaveToXLS_GMAP(Settings AppSettings, string FileName, DataGridView dgv, bool saveImage, string imagefoldername)
        {
            ExcelDocument doc = new ExcelDocument();
            doc.Create();
            int t = 0;
            for (int i = 0; i < (dgv.Columns.Count); i++)
            {
                doc.SetCellValue(0, t, dgv.Columns[i].HeaderText); t++;
            }
            // Nothing selected: all rows are written, and no pictures are downloaded.
            if (dgv.SelectedRows.Count <= 0)
            {
                for (int i = 0; i < (dgv.Rows.Count); i++)
                {
                    t = 0;
                    for (int j = 0; j < dgv.Columns.Count; j++)
                    {
                        string sval = "";
                        try
                        {
                            sval = dgv.Rows[i].Cells[j].Value.ToString();
                        }
                        catch { }
                        doc.SetCellValue(i + 1, t, sval); t++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < (dgv.SelectedRows.Count); i++)
                {
                    t = 0;

                    for (int j = 0; j < dgv.Columns.Count; j++)
                    {
                        string sval = "";
                        try
                        {
                            sval = dgv.Rows[dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index].Cells[j].Value.ToString();
                        }
                        catch { }
                        doc.SetCellValue(i + 1, t, sval); t++;
                    }
                    if (saveImage)
                    {
                        SaveRowImages(dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index, imagefoldername);
                    }
                }
            }

            doc.Save(FileName);
            doc.Close();
        }
        /// <summary>
        /// Skips button and checkbox columns in both the header and the data so the two line up,
        /// and t advances only for written columns. When nothing is selected, only the header row
        /// is saved.
        /// </summary>
        public static void SaveToXLSNew(Settings AppSettings, string FileName, DataGridView dgv)
        {
            ExcelDocument doc = new ExcelDocument();
            doc.Create();
            int t = 0;
            for (int i = 0; i < (dgv.Columns.Count); i++)
            {

                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                doc.SetCellValue(0, t, dgv.Columns[i].HeaderText); t++;
            }
            if (dgv.SelectedRows.Count > 0)
            {
                for (int i = 0; i < (dgv.SelectedRows.Count); i++)
                {
                    t = 0;
                    for (int j = 0; j < dgv.Columns.Count; j++)
                    {
                        if (dgv.Columns[j] is DataGridViewButtonColumn == true) continue;
                        if (dgv.Columns[j] is DataGridViewCheckBoxColumn == true) continue;
                        string sval = "";
                        try
                        {
                            sval = System.Convert.ToString(dgv.Rows[dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index].Cells[j].Value);
                        }
                        catch { }
                        doc.SetCellValue(i + 1, t, sval); t++;
                    }
                }
            }
            doc.Save(FileName);
            doc.Close();
        }
        /// <summary>
        /// The header leaves out checkbox and button columns, which matches the columns
        /// BuildTxtLine writes for each row.
        /// </summary>
        public static void SaveToTextNew(Settings AppSettings, string FileName, DataGridView dgv)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (AppSettings.CSVEncoding == 0) enc = System.Text.Encoding.ASCII;
            if (AppSettings.CSVEncoding == 1) enc = System.Text.Encoding.UTF7;
            if (AppSettings.CSVEncoding == 2) enc = System.Text.Encoding.UTF8;
            System.IO.File.WriteAllText(FileName, string.Empty, enc);
            string retVal = "";

            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                retVal += string.Format("{0}{1}", dgv.Columns[i].HeaderText, "\t");
            }

            if (retVal.Length > 0)
            {
                retVal = retVal.Substring(0, retVal.Length - 1) + System.Environment.NewLine;
            }
            System.IO.File.AppendAllText(FileName, retVal, enc);
            for (int i = 0; i < dgv.SelectedRows.Count; i++)
            {
                System.IO.File.AppendAllText(FileName, BuildTxtLine(AppSettings, dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index), enc);
            }
        }
        /// <summary>
        /// The header leaves out checkbox and button columns, which matches the fields BuildCSVLine
        /// writes for each row.
        /// </summary>
        public static void SaveToCSVNew(Settings AppSettings, string FileName, DataGridView dgv)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (AppSettings.CSVEncoding == 0) enc = System.Text.Encoding.ASCII;
            if (AppSettings.CSVEncoding == 1) enc = System.Text.Encoding.UTF7;
            if (AppSettings.CSVEncoding == 2) enc = System.Text.Encoding.UTF8;
            System.IO.File.WriteAllText(FileName, string.Empty, enc);
            string retVal = "";

            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if (dgv.Columns[i] is DataGridViewCheckBoxColumn == true) continue;
                if (dgv.Columns[i] is DataGridViewButtonColumn == true) continue;
                retVal += string.Format("{0}{1}", dgv.Columns[i].HeaderText, CSVDelimiters[AppSettings.CSVDelimiter]);
            }

            if (retVal.Length > 0)
            {
                retVal = retVal.Substring(0, retVal.Length - 1) + System.Environment.NewLine;
            }
            System.IO.File.AppendAllText(FileName, retVal, enc);
            for (int i = 0; i < (dgv.SelectedRows.Count); i++)
            {
                string Line = BuildCSVLine(AppSettings, dgv, dgv.SelectedRows[dgv.SelectedRows.Count - 1 - i].Index);
                System.IO.File.AppendAllText(FileName, Line, enc);
            }
        }
        /// <summary>
        /// Writes one line per collected user under a fixed header. The values come from each
        /// entry's user object plus its group id and group name, and sr.no counts from 1. Fields
        /// are always joined with commas, whatever CSVDelimiter says.
        /// </summary>
        public static void SaveToCSV_all(Settings AppSettings, string FileName, List<UserInfo> alluser)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (AppSettings.CSVEncoding == 0) enc = System.Text.Encoding.ASCII;
            if (AppSettings.CSVEncoding == 1) enc = System.Text.Encoding.UTF7;
            if (AppSettings.CSVEncoding == 2) enc = System.Text.Encoding.UTF8;
            System.IO.File.WriteAllText(FileName, string.Empty, enc);
            string retVal = "sr.no,username,user id,access_hash,name,groupid,group,status";

            if (retVal.Length > 0)
            {
                retVal = retVal + System.Environment.NewLine;
            }
            System.IO.File.AppendAllText(FileName, retVal, enc);
            for (int i = 0; i < alluser.Count; i++)
            {
                string sr1 = Convert.ToString(i + 1);
                string bname = alluser[i].user.MainUsername;
                string bid = Convert.ToString(alluser[i].user.ID);
                string bacc = Convert.ToString(alluser[i].user.access_hash);
                string nam = alluser[i].user.first_name + ' ' + alluser[i].user.last_name;
                string grpid = alluser[i].groupid;
                string grpname = alluser[i].groupname;
                // Status is NA when it converts to an empty string, which Convert.ToString does
                // for null. Otherwise it is the status text with "TL." removed, followed by the
                // whole days of LastSeenAgo. Example: status text TL.UserStatusOffline with 3 days
                // gives "UserStatusOffline 3 day ago".
                string status = Convert.ToString(alluser[i].user.status) == "" ? "NA" : Convert.ToString(alluser[i].user.status).Replace("TL.", "") + ' ' + alluser[i].user.LastSeenAgo.Days.ToString() + " day ago";
                string listval = sr1 + ',' + bname + ',' + bid + ',' + bacc + ',' + nam + ',' + grpid + ',' + grpname + ',' + status;
                if (listval.Length > 0)
                {
                    // The commas make listval non-empty every time. Embedded newlines are removed
                    // so each user stays on one line.
                    listval = listval.Replace(System.Environment.NewLine, "") + System.Environment.NewLine;
                }
                System.IO.File.AppendAllText(FileName, listval, enc);
            }
        }
        /// <summary>
        /// The picture step of the _GMAP exports for one grid row. businessname is reset for every
        /// row and set when the businessName column is reached. It therefore names the folder only
        /// for image columns to the right of businessName; image columns to its left save into
        /// imagefoldername followed by a bare slash.
        /// </summary>
        static void SaveRowImages(DataGridView dgv, int RowIndex, string imagefoldername)
        {
            string businessname = "";
            for (int j = 0; j < dgv.Columns.Count; j++)
            {
                try
                {
                    // If the value is null, ToString throws. That skips the name capture and the
                    // download.
                    string sval = dgv.Rows[RowIndex].Cells[j].Value.ToString();
                    if (dgv.Columns[j].Name == "businessName")
                    {
                        businessname = sval;
                    }
                    if (dgv.Columns[j].Name == "Image1" || dgv.Columns[j].Name == "Image2" || dgv.Columns[j].Name == "Image3"
                        || dgv.Columns[j].Name == "Image4" || dgv.Columns[j].Name == "Image5" || dgv.Columns[j].Name == "Image6"
                        || dgv.Columns[j].Name == "Image7" || dgv.Columns[j].Name == "Image8" || dgv.Columns[j].Name == "Image9"
                        || dgv.Columns[j].Name == "Image10")
                    {
                        // Example: imagefoldername C:\pics and business name Cafe give
                        // C:\pics/Cafe, and Windows path APIs accept the mixed
                        // separators.
                        string foldername = imagefoldername + "/" + businessname;
                        if (!Directory.Exists(foldername))
                        {
                            Directory.CreateDirectory(foldername);
                        }

                        // Any failure in the download is swallowed by the catch below,
                        // including a value that is not an absolute URI, such as an empty cell.
                        SaveImageInLocalFolder(sval, foldername);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Saves the picture at URL val into imagefoldername. The file is named after the last path
        /// segment of the URL plus .jpg and re-encoded as JPEG, so photo.png becomes photo.png.jpg.
        /// </summary>
        public static void SaveImageInLocalFolder(string val, string imagefoldername)
        {
            // The Uri constructor sits outside the try, so a value that is not an absolute URI
            // throws UriFormatException to the caller. Failures inside the try, such as download
            // or decode errors, are ignored.
            Uri uri = new Uri(val);
            try
            {
                string file = Path.GetFileName(uri.LocalPath);
                SaveImage(val, imagefoldername + "/" + file + ".jpg", ImageFormat.Jpeg);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Downloads imageUrl with WebClient, decodes it as a Bitmap and saves it to filename in
        /// the given format. When ProxyServer is set, the request goes through a proxy built as
        /// "server:port" from Program.AppSettings. That proxy has BypassOnLocal false, so local
        /// addresses use it too, and login credentials are attached when ProxyAuthentification is
        /// on.
        /// </summary>
        public static void SaveImage(string imageUrl, string filename, ImageFormat format)
        {
            WebClient client = new WebClient();
            if (Program.AppSettings.ProxyServer != null)
            {
                var proxyObject = new WebProxy(string.Format("{0}:{1}", Program.AppSettings.ProxyServer, Program.AppSettings.ProxyPort), false);
                if (Program.AppSettings.ProxyAuthentification)
                {
                    proxyObject.Credentials = new NetworkCredential(Program.AppSettings.ProxyAuthLogin, Program.AppSettings.ProxyAuthPassword);
                }
                client.Proxy = proxyObject;
            }
            Stream stream = client.OpenRead(imageUrl);
            try
            {
                // The Bitmap constructor throws ArgumentException when the stream is not a readable
                // image, so the save below is never reached.
                using (Bitmap bitmap = new Bitmap(stream))
                {
                    if (bitmap != null)
                    {
                        bitmap.Save(filename, format);
                    }
                }

                stream.Flush();
            }
            finally
            {
                stream.Close();
                client.Dispose();
            }
        }
    }
}
