/*
 * Checks Languages against files of 35 message lines, read by position into its string fields,
 * followed by rows of a container or kind, a name and a text joined by *. The rows are kept in
 * FieldsData and applied by InitControl, InitTableColumns, InitListViewColumns and InittabControl.
 * LanguageFile writes such a file with numbered messages. The Save methods add their rows after
 * the lines already in the file, so the round-trip test writes the 35 messages first.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Windows Forms controls are made on one thread at a time, as in the program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelegramChatBot.Model.Tests
{
    public class LanguagesTests
    {
        /// <summary>
        /// A language file of the given number of message lines followed by the given rows.
        /// </summary>
        static string LanguageFile(int Messages, params string[] Rows)
        {
            string FileName = Path.GetTempFileName();
            // Message i holds Text i; the fields are filled in file order, not by the name before
            // the *.
            File.WriteAllLines(FileName, Enumerable.Range(0, Messages).Select(i => "Message" + i + "*Text" + i).Concat(Rows));
            return FileName;
        }

        [Fact]
        public void InitFieldsIsAppliedToControlsColumnsAndTabs()
        {
            Languages lang = new Languages();
            // Each row starts with a form or user control name, or a kind such as DataGridView,
            // ListView or TabControl.
            lang.InitFields(LanguageFile(35, "MainForm*label1*Hallo", "MainForm*button1*Los", "Category*label1*Innen",
                "DataGridView*phone*Telefon", "ListView*phone*Nummer", "TabControl*tabPage1*Seite"));
            // The first and last of the 35 fields show the messages are read by position.
            Assert.Equal("Text0", lang.ChatBotStatus_OFF);
            Assert.Equal("Text34", lang.usernotfound);

            Form form = new Form { Name = "MainForm" };
            Panel panel = new Panel { Name = "panel1" };
            Button button = new Button { Name = "button1", Text = "Go" };
            Label label = new Label { Name = "label1", Text = "Hello" };
            // button1 sits inside panel1, so InitControl must reach nested controls to give Los.
            panel.Controls.Add(button);
            form.Controls.Add(panel);
            form.Controls.Add(label);
            lang.InitControl(form, form.Controls);
            Assert.Equal("Los", button.Text);
            Assert.Equal("Hallo", label.Text);

            UserControl category = new UserControl { Name = "Category" };
            Label inner = new Label { Name = "label1", Text = "Inside" };
            category.Controls.Add(inner);
            // The same name label1 under Category gets Innen, so rows are matched by their
            // container's name as well as the control's.
            lang.InitControl(category, category.Controls);
            Assert.Equal("Innen", inner.Text);

            DataGridView dgv = new DataGridView();
            dgv.Columns.Add("phone", "Phone");
            lang.InitTableColumns(dgv);
            Assert.Equal("Telefon", dgv.Columns[0].HeaderText);
            ListView lst = new ListView();
            // ListView columns are matched through their Tag.
            lst.Columns.Add(new ColumnHeader { Text = "Phone", Tag = "phone" });
            lang.InitListViewColumns(lst);
            Assert.Equal("Nummer", lst.Columns[0].Text);
            TabControl tabs = new TabControl();
            tabs.TabPages.Add(new TabPage { Name = "tabPage1", Text = "Page" });
            lang.InittabControl(tabs);
            Assert.Equal("Seite", tabs.TabPages[0].Text);
        }

        [Fact]
        public void SavedControlsMenuItemsAndColumnsReadBack()
        {
            Form form = new Form { Name = "MainForm" };
            Panel panel = new Panel { Name = "panel1" };
            panel.Controls.Add(new Label { Name = "label1", Text = "Hello" });
            form.Controls.Add(panel);
            ToolStripMenuItem file = new ToolStripMenuItem("File") { Name = "fileMenu" };
            ToolStripMenuItem export = new ToolStripMenuItem("Export") { Name = "exportMenu" };
            export.DropDownItems.Add(new ToolStripMenuItem("CSV") { Name = "csvMenu" });
            file.DropDownItems.Add(export);
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(file);
            DataGridView dgv = new DataGridView();
            dgv.Columns.Add("phone", "Phone");

            string FileName = LanguageFile(35);
            Languages lang = new Languages();
            lang.SaveControls(FileName, form.Name, form.Controls);
            lang.SaveMenuItems(FileName, menu.Items);
            lang.SaveTableColumns(FileName, dgv);
            lang.InitFields(FileName);
            // Containers such as panel1 are saved with empty text, menu items depth first under
            // Menu, then the DataGridView row.
            Assert.Equal(new[] { "MainForm*panel1*", "MainForm*label1*Hello", "Menu*fileMenu*File", "Menu*exportMenu*Export",
                "Menu*csvMenu*CSV", "DataGridView*phone*Phone" }, lang.FieldsData.Select(f => string.Join("*", f)));
        }

        [Fact]
        public void ShortFilesAndRowsFail()
        {
            Languages lang = new Languages();
            // One line short: InitFields throws after filling the 34 fields it reached, and
            // FieldsData stays null.
            Assert.Throws<IndexOutOfRangeException>(() => lang.InitFields(LanguageFile(34)));
            Assert.Equal("Text33", lang.itemlistedtext);
            Assert.Null(lang.FieldsData);

            // A row without its text leaves the control as it is, but stops the column headers.
            lang.InitFields(LanguageFile(35, "MainForm*label1", "DataGridView*phone"));
            Form form = new Form { Name = "MainForm" };
            Label label = new Label { Name = "label1", Text = "Hello" };
            form.Controls.Add(label);
            lang.InitControl(form, form.Controls);
            Assert.Equal("Hello", label.Text);
            DataGridView dgv = new DataGridView();
            dgv.Columns.Add("phone", "Phone");
            Assert.Throws<IndexOutOfRangeException>(() => lang.InitTableColumns(dgv));
        }
    }
}
