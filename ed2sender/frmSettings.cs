/*
 * Keeps the settings screen in step with Config.Instance, the settings object that frmMain also
 * uses. The constructor registers two images and then has Config fill the controls. The grid
 * handlers act on single rows: they add blank users, open an operator's link and pick folders.
 * Nothing reaches Config until OK, and only a copy that succeeds is saved.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ed2sender
{
    /// <summary>
    /// The settings screen: Config.SetSetttingsToForm fills it, OK copies it back through
    /// Config.SetSettingsToClass and writes settings.xml, Cancel closes it without saving.
    /// </summary>
    public partial class frmSettings : Form
    {
        public frmSettings()
        {
            InitializeComponent();
            // btnAddUser_Click fetches these two images by the keys "user" and "server".
            imageList.Images.Add("user", Properties.Resources._1316161686_001_05);
            imageList.Images.Add("server", Properties.Resources._1316161702_001_06);
            Config.Instance.SetSetttingsToForm(this);
        }

        private void chkHavaAProxy_CheckedChanged(object sender, EventArgs e)
        {
            grpProxy.Enabled = chkHavaAProxy.Checked;
        }

        private void btnAddUser_Click(object sender, EventArgs e)
        {
            int row = dataGridViewUsers.Rows.Add();
            dataGridViewUsers["userImageColumn", row].Value = imageList.Images["user"];
            // A new row's box starts unchecked with the value false rather than null.
            dataGridViewUsers["isActiveColumn", row].Value = false;
            dataGridViewUsers["serverImageColumn", row].Value = imageList.Images["server"];
        }

        private void dataGridViewUsers_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on the column header arrive with RowIndex -1 and are ignored.
            if (e.RowIndex < 0) return;
            string column = dataGridViewUsers.Columns[e.ColumnIndex].Name;
            if (column == "lkColumn")
            {
                // The link is looked up by the operator name in the same row and opened through
                // the shell.
                Process.Start(Config.Instance.edOperatorList.GetOperatorLK(dataGridViewUsers["edOperatorName", e.RowIndex].Value.ToString()));
            }
            else if (column == "inputFolderButton" || column == "outputFolderButton")
            {
                // the folder cell stands just before its "..." button
                DataGridViewCell folderCell = dataGridViewUsers[e.ColumnIndex - 1, e.RowIndex];
                // Convert.ToString turns an empty cell into an empty path instead of failing.
                using (FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = Convert.ToString(folderCell.Value) })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        folderCell.Value = dlg.SelectedPath;
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // If copying back throws, the return below keeps the dialog open and nothing is
                // saved. The user can correct the fields and press OK again, and frmMain's reload
                // afterwards drops any values that were copied only in part.
                Config.Instance.SetSettingsToClass(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Проверьте заполнение настроек: " + ex.Message, "Настройка программы", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Config.Instance.SaveSettings();
            // The save comes first, so the dialog closes only after settings.xml has been written.
            DialogResult = DialogResult.OK;
        }
    }
}
