/*
 * Holds the interface wording: fixed message strings with English defaults and, after InitFields,
 * a table of per-control texts read from a '*'-separated file. InitFields must run before
 * InitControl, InitTableColumns, InitListViewColumns or InittabControl. Those methods match table
 * rows by owner name and control name and assign the stored text. SaveControls, SaveMenuItems and
 * SaveTableColumns append rows in the same Owner*Name*Text layout, so their output can be read
 * back as the per-control part of the file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace TelegramChatBot.Model
{
    public class Languages
    {
        /// <summary>
        /// Each entry is one file line split on '*': [0] is the owner, such as a form or user
        /// control name, DataGridView, ListView, TabControl or Menu; [1] is the control or column
        /// name; [2] is the text. It stays null until InitFields runs.
        /// </summary>
        public List<string[]> FieldsData;
        public string ChatBotStatus_OFF = "OFF";
        public string ChatBotStatus_ON = "ON";
        public string Rule_type_1 = "Welcome Message";
        public string Rule_type_2 = "Rules";
        public string document_type_1 = "Photo";
        public string document_type_2 = "Document";
        public string document_type_3 = "Audio/Video";
        public string document_type_4 = "Image";
        public string document_type_5 = "PDF";
        public string document_type_6 = "Video";
        public string document_type_7 = "Text";
        public string document_type_8 = "Audio";
        public string DeleteRuleType = "Delete Rule";
        public string RuleFormName = "Configure Rules";
        public string urlalert_5 = "Please select Rule type";
        public string urlalert_6 = "Please select Rule Name";
        public string urlalert_7 = "Are you sure want to replace Existing Rule ?";
        public string urlalert_8 = "Are you sure you want to delete rule";
        public string urlalert_9 = "The file that you want to add its already available , do you want add it anyway?";
        public string urlalert_10 = "Please Enter rule message";
        public string urlalert_11 = "Please enter Rule Keyword";
        public string status_flag_1 = "Active";
        public string status_flag_2 = "Deactive";
        public string blanktxt = "Please select text";
        public string Expiredmsg = "Your Software Expired, please renew with Software";
        public string RestartMsg = "Success, Please restart software";
        public string WrongCode = "Invalid code";
        public string select_dest_group = "Select Destination Group";
        public string select_member = "Please select Members";
        public string nodatamsg = "No Data to Export";
        public string ExportSuccess = "Export Done";
        public string StoppedByUser = "Stopped by user!";
        public string Getmeberstext = "Get Members";
        public string itemlistedtext = "items listed";
        public string usernotfound = "User not found!";
        /// <summary>
        /// The number of leading file lines read into the message fields above. It must equal the
        /// number of assignments in InitFields, because per-control rows start at this index.
        /// </summary>
        int NbrStaticMessages = 35;
        public Languages() { }

        /// <summary>
        /// Flattens a menu item depth-first: first the item itself, then each dropdown child
        /// followed by its own descendants. This applies to menu items, split buttons and dropdown
        /// buttons; any other item type returns just itself.
        /// </summary>
        ToolStripItem[] GetAllChildren(ToolStripItem item)
        {
            List<ToolStripItem> ToolItems = new List<ToolStripItem>();
            ToolItems.Add(item);
            if (item is ToolStripMenuItem)
                foreach (ToolStripItem subitem in ((ToolStripMenuItem)item).DropDownItems)
                    ToolItems.AddRange(GetAllChildren(subitem));
            else if (item is ToolStripSplitButton)
                foreach (ToolStripItem subitem in ((ToolStripSplitButton)item).DropDownItems)
                    ToolItems.AddRange(GetAllChildren(subitem));
            else if (item is ToolStripDropDownButton)
                foreach (ToolStripItem subitem in ((ToolStripDropDownButton)item).DropDownItems)
                    ToolItems.AddRange(GetAllChildren(subitem));
            return ToolItems.ToArray();
        }

        /// <summary>
        /// Walks every control of the form recursively and looks each one up under the form's Name.
        /// Nested controls inside panels or tabs therefore still use the form as their owner key in
        /// the file.
        /// </summary>
        public void InitControl(Form Form, Control.ControlCollection Controls)
        {
            foreach (Control c in Controls)
            {
                SetControlText(Form.Name, c);
                InitControl(Form, c.Controls);
            }
        }
        /// <summary>
        /// Same recursion for a UserControl, using the user control's Name as the owner key.
        /// </summary>
        internal void InitControl(UserControl menuCategory, Control.ControlCollection Controls)
        {
            foreach (Control c in Controls)
            {
                SetControlText(menuCategory.Name, c);
                InitControl(menuCategory, c.Controls);
            }
        }

        /// <summary>
        /// Expects at least 35 lines, each of the first 35 written as label*text. Only the part
        /// between the first and second '*' is used, so text containing '*' is cut there. A shorter
        /// file, or a line with no '*', throws IndexOutOfRangeException. In that case the messages
        /// already read stay changed and FieldsData keeps its earlier contents.
        /// </summary>
        public void InitFields(string FileName)
        {
            string[] Lines = File.ReadAllLines(FileName);
            ChatBotStatus_OFF = Lines[0].Split('*')[1];
            ChatBotStatus_ON = Lines[1].Split('*')[1];
            Rule_type_1 = Lines[2].Split('*')[1];
            Rule_type_2 = Lines[3].Split('*')[1];
            document_type_1 = Lines[4].Split('*')[1];
            document_type_2 = Lines[5].Split('*')[1];
            document_type_3 = Lines[6].Split('*')[1];
            document_type_4 = Lines[7].Split('*')[1];
            document_type_5 = Lines[8].Split('*')[1];
            document_type_6 = Lines[9].Split('*')[1];
            document_type_7 = Lines[10].Split('*')[1];
            document_type_8 = Lines[11].Split('*')[1];
            DeleteRuleType = Lines[12].Split('*')[1];
            RuleFormName = Lines[13].Split('*')[1];
            urlalert_5 = Lines[14].Split('*')[1];
            urlalert_6 = Lines[15].Split('*')[1];
            urlalert_7 = Lines[16].Split('*')[1];
            urlalert_8 = Lines[17].Split('*')[1];
            urlalert_9 = Lines[18].Split('*')[1];
            urlalert_10 = Lines[19].Split('*')[1];
            urlalert_11 = Lines[20].Split('*')[1];
            status_flag_1 = Lines[21].Split('*')[1];
            status_flag_2 = Lines[22].Split('*')[1];
            blanktxt = Lines[23].Split('*')[1];
            Expiredmsg = Lines[24].Split('*')[1];
            RestartMsg = Lines[25].Split('*')[1];
            WrongCode = Lines[26].Split('*')[1];
            select_dest_group = Lines[27].Split('*')[1];
            select_member = Lines[28].Split('*')[1];
            nodatamsg = Lines[29].Split('*')[1];
            ExportSuccess = Lines[30].Split('*')[1];
            StoppedByUser = Lines[31].Split('*')[1];
            Getmeberstext = Lines[32].Split('*')[1];
            itemlistedtext = Lines[33].Split('*')[1];
            usernotfound = Lines[34].Split('*')[1];
            // Replaced on every call, so reloading drops the rows of an earlier file.
            FieldsData = new List<string[]>();
            for (int i = NbrStaticMessages; i < Lines.Length; i++)
            {
                FieldsData.Add(Lines[i].Split('*'));
            }
        }

        /// <summary>
        /// Rows whose owner is DataGridView set the header of the column with the matching Name.
        /// When rows are duplicated, the last one wins, and a matching row with fewer than three
        /// fields throws.
        /// </summary>
        public void InitTableColumns(DataGridView dgv)
        {
            foreach (DataGridViewColumn Col in dgv.Columns)
                for (int i = 0; i < FieldsData.Count; i++)
                    if (FieldsData[i][0] == "DataGridView" && Col.Name == FieldsData[i][1])
                        Col.HeaderText = FieldsData[i][2];

        }
        /// <summary>
        /// Columns are matched by their Tag, so every column needs a non-null Tag or the ToString
        /// call throws.
        /// </summary>
        public void InitListViewColumns(ListView lst)
        {
            foreach (ColumnHeader Col in lst.Columns)
                for (int i = 0; i < FieldsData.Count; i++)
                    if (FieldsData[i][0] == "ListView" && Col.Tag.ToString() == FieldsData[i][1])
                        Col.Text = FieldsData[i][2];

        }

        /// <summary>
        /// Tab pages are matched by Name against rows whose owner is TabControl.
        /// </summary>
        public void InittabControl(TabControl tabControl)
        {
            foreach (TabPage Page in tabControl.TabPages)
                for (int i = 0; i < FieldsData.Count; i++)
                    if (FieldsData[i][0] == "TabControl" && Page.Name == FieldsData[i][1])
                        Page.Text = FieldsData[i][2];

        }


        /// <summary>
        /// Appends one FormName*Name*Text line per control and recurses into child controls. It
        /// only appends, so the caller prepares the file. Text containing '*' or a line break would
        /// not read back as a single row.
        /// </summary>
        public void SaveControls(string ExportFileName, string FormName, Control.ControlCollection Controls)
        {
            foreach (Control c in Controls)
            {
                File.AppendAllText(ExportFileName,
                   string.Format("{0}*{1}*{2}{3}", FormName, c.Name, c.Text, System.Environment.NewLine));
                SaveControls(ExportFileName, FormName, c.Controls);
            }
        }
        /// <summary>
        /// Writes every menu item and its dropdown descendants under the owner Menu.
        /// </summary>
        public void SaveMenuItems(string ExportFileName, ToolStripItemCollection ItemsCollection)
        {
            foreach (ToolStripItem itm in ItemsCollection)
            {
                foreach (ToolStripItem Item in GetAllChildren(itm))
                    File.AppendAllText(ExportFileName,
                     string.Format("{0}*{1}*{2}{3}", "Menu", Item.Name, Item.Text, System.Environment.NewLine));
            }
        }

        /// <summary>
        /// Writes every column, button and checkbox columns included, with the owner DataGridView
        /// and the column's current header text.
        /// </summary>
        public void SaveTableColumns(string ExportFileName, DataGridView dgv)
        {

            foreach (DataGridViewColumn Col in dgv.Columns)
            {
                File.AppendAllText(ExportFileName,
                                   string.Format("{0}*{1}*{2}{3}", "DataGridView", Col.Name, Col.HeaderText, System.Environment.NewLine));
            }
        }
        /// <summary>
        /// Applies every matching row, so the last duplicate wins. A failing Text assignment is
        /// swallowed, while a matching row with no text field is also skipped by the catch.
        /// </summary>
        void SetControlText(string FormName, Control Ctrl)
        {
            for (int i = 0; i < FieldsData.Count; i++)
            {
                if (FieldsData[i][0] == FormName && FieldsData[i][1] == Ctrl.Name)
                {
                    try
                    {
                        Ctrl.Text = FieldsData[i][2];
                    }
                    catch { }
                }
            }
        }

    }

}
