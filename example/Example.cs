/*
 * Does the calling program's part: a form with a grid of businesses, two of them selected, is
 * exported to CSV, text and .xls, and its wording is written to a language file, read back and
 * applied. Usage: Example.exe OUTPUT_FOLDER
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelegramChatBot.Model;

namespace TelegramChatBot.Example
{
    static class Example
    {
        static void Main(string[] args)
        {
            string Folder = Directory.CreateDirectory(args[0]).FullName;
            Form form = new Form { Name = "MainForm" };
            Label title = new Label { Name = "titleLabel", Text = "Listed businesses" };
            DataGridView dgv = new DataGridView { Name = "businessGrid", AllowUserToAddRows = false };
            dgv.Columns.Add("businessName", "Name");
            dgv.Columns.Add("phone", "Phone");
            dgv.Rows.Add("Cafe", "555-0101");
            dgv.Rows.Add("Bar", "555-0102");
            dgv.Rows.Add("Deli", "555-0103");
            dgv.Rows[1].Selected = true;
            dgv.Rows[2].Selected = true;
            form.Controls.Add(title);
            form.Controls.Add(dgv);

            string[] Exports = { Path.Combine(Folder, "businesses.csv"), Path.Combine(Folder, "businesses.txt"), Path.Combine(Folder, "businesses.xls") };
            ExportManager.SaveToCSV(Program.AppSettings, Exports[0], dgv);
            ExportManager.SaveToText(Program.AppSettings, Exports[1], dgv);
            ExportManager.SaveToXLS(Program.AppSettings, Exports[2], dgv);

            // The 35 message lines hold the current wording, in the order InitFields reads it.
            Languages lang = new Languages();
            string LanguageFile = Path.Combine(Folder, "English.txt");
            File.WriteAllLines(LanguageFile, lang.GetType().GetFields().Where(f => f.FieldType == typeof(string))
                .Select(f => f.Name + "*" + f.GetValue(lang)));
            lang.SaveControls(LanguageFile, form.Name, form.Controls);
            lang.SaveTableColumns(LanguageFile, dgv);

            // Blank the wording, then load it back from the file.
            title.Text = "";
            dgv.Columns[0].HeaderText = "";
            lang.InitFields(LanguageFile);
            lang.InitControl(form, form.Controls);
            lang.InitTableColumns(dgv);

            foreach (string FileName in Exports.Concat(new[] { LanguageFile }))
                Console.WriteLine("Wrote {0} ({1} bytes)", FileName, new FileInfo(FileName).Length);
            Console.Write(File.ReadAllText(Exports[0]));
            Console.WriteLine("Read back 35 messages and {0} control and column rows", lang.FieldsData.Count);
            Console.WriteLine("titleLabel says \"{0}\"; the grid's columns say \"{1}\" and \"{2}\"", title.Text, dgv.Columns[0].HeaderText, dgv.Columns[1].HeaderText);
        }
    }
}
