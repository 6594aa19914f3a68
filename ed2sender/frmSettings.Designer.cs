namespace ed2sender
{
    partial class frmSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.txtReceivePeriod = new System.Windows.Forms.TextBox();
            this.txtTimeOut = new System.Windows.Forms.TextBox();
            this.txtBackUpFolder = new System.Windows.Forms.TextBox();
            this.txtProxyAddr = new System.Windows.Forms.TextBox();
            this.txtProxyPort = new System.Windows.Forms.TextBox();
            this.txtProxyUser = new System.Windows.Forms.TextBox();
            this.txtProxyPassw = new System.Windows.Forms.TextBox();
            this.chkShowPopup = new System.Windows.Forms.CheckBox();
            this.chUseLog = new System.Windows.Forms.CheckBox();
            this.chShowEDMSG = new System.Windows.Forms.CheckBox();
            this.cbUseZip = new System.Windows.Forms.CheckBox();
            this.chkIsBackUpMessages = new System.Windows.Forms.CheckBox();
            this.chkHavaAProxy = new System.Windows.Forms.CheckBox();
            this.cbUseNTLM = new System.Windows.Forms.CheckBox();
            this.grpProxy = new System.Windows.Forms.GroupBox();
            this.dataGridViewUsers = new System.Windows.Forms.DataGridView();
            this.dataGridViewOperators = new System.Windows.Forms.DataGridView();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.Controls.Add(new System.Windows.Forms.Label { Text = "Период опроса, с", Location = new System.Drawing.Point(8, 11), AutoSize = true });
            this.txtReceivePeriod.Name = "txtReceivePeriod";
            this.txtReceivePeriod.Location = new System.Drawing.Point(140, 8);
            this.txtReceivePeriod.Size = new System.Drawing.Size(200, 20);
            this.Controls.Add(this.txtReceivePeriod);
            this.Controls.Add(new System.Windows.Forms.Label { Text = "Таймаут, мс", Location = new System.Drawing.Point(8, 37), AutoSize = true });
            this.txtTimeOut.Name = "txtTimeOut";
            this.txtTimeOut.Location = new System.Drawing.Point(140, 34);
            this.txtTimeOut.Size = new System.Drawing.Size(200, 20);
            this.Controls.Add(this.txtTimeOut);
            this.Controls.Add(new System.Windows.Forms.Label { Text = "Папка копий", Location = new System.Drawing.Point(8, 63), AutoSize = true });
            this.txtBackUpFolder.Name = "txtBackUpFolder";
            this.txtBackUpFolder.Location = new System.Drawing.Point(140, 60);
            this.txtBackUpFolder.Size = new System.Drawing.Size(200, 20);
            this.Controls.Add(this.txtBackUpFolder);
            this.chkShowPopup.Name = "chkShowPopup";
            this.chkShowPopup.Text = "Всплывающие сообщения";
            this.chkShowPopup.Location = new System.Drawing.Point(8, 86);
            this.chkShowPopup.AutoSize = true;
            this.Controls.Add(this.chkShowPopup);
            this.chUseLog.Name = "chUseLog";
            this.chUseLog.Text = "Вести журнал";
            this.chUseLog.Location = new System.Drawing.Point(8, 110);
            this.chUseLog.AutoSize = true;
            this.Controls.Add(this.chUseLog);
            this.chShowEDMSG.Name = "chShowEDMSG";
            this.chShowEDMSG.Text = "Объявления оператора";
            this.chShowEDMSG.Location = new System.Drawing.Point(8, 134);
            this.chShowEDMSG.AutoSize = true;
            this.Controls.Add(this.chShowEDMSG);
            this.cbUseZip.Name = "cbUseZip";
            this.cbUseZip.Text = "Сжимать (gzip)";
            this.cbUseZip.Location = new System.Drawing.Point(8, 158);
            this.cbUseZip.AutoSize = true;
            this.Controls.Add(this.cbUseZip);
            this.chkIsBackUpMessages.Name = "chkIsBackUpMessages";
            this.chkIsBackUpMessages.Text = "Резервные копии";
            this.chkIsBackUpMessages.Location = new System.Drawing.Point(8, 182);
            this.chkIsBackUpMessages.AutoSize = true;
            this.Controls.Add(this.chkIsBackUpMessages);
            this.chkHavaAProxy.Name = "chkHavaAProxy";
            this.chkHavaAProxy.Text = "Прокси-сервер";
            this.chkHavaAProxy.Location = new System.Drawing.Point(360, 8);
            this.chkHavaAProxy.AutoSize = true;
            this.chkHavaAProxy.CheckedChanged += new System.EventHandler(this.chkHavaAProxy_CheckedChanged);
            this.Controls.Add(this.chkHavaAProxy);
            this.grpProxy.Name = "grpProxy";
            this.grpProxy.Location = new System.Drawing.Point(360, 32);
            this.grpProxy.Size = new System.Drawing.Size(320, 160);
            this.grpProxy.Controls.Add(new System.Windows.Forms.Label { Text = "Адрес", Location = new System.Drawing.Point(8, 21), AutoSize = true });
            this.txtProxyAddr.Name = "txtProxyAddr";
            this.txtProxyAddr.Location = new System.Drawing.Point(110, 18);
            this.txtProxyAddr.Size = new System.Drawing.Size(200, 20);
            this.grpProxy.Controls.Add(this.txtProxyAddr);
            this.grpProxy.Controls.Add(new System.Windows.Forms.Label { Text = "Порт", Location = new System.Drawing.Point(8, 47), AutoSize = true });
            this.txtProxyPort.Name = "txtProxyPort";
            this.txtProxyPort.Location = new System.Drawing.Point(110, 44);
            this.txtProxyPort.Size = new System.Drawing.Size(200, 20);
            this.grpProxy.Controls.Add(this.txtProxyPort);
            this.grpProxy.Controls.Add(new System.Windows.Forms.Label { Text = "Пользователь", Location = new System.Drawing.Point(8, 73), AutoSize = true });
            this.txtProxyUser.Name = "txtProxyUser";
            this.txtProxyUser.Location = new System.Drawing.Point(110, 70);
            this.txtProxyUser.Size = new System.Drawing.Size(200, 20);
            this.grpProxy.Controls.Add(this.txtProxyUser);
            this.grpProxy.Controls.Add(new System.Windows.Forms.Label { Text = "Пароль", Location = new System.Drawing.Point(8, 99), AutoSize = true });
            this.txtProxyPassw.Name = "txtProxyPassw";
            this.txtProxyPassw.Location = new System.Drawing.Point(110, 96);
            this.txtProxyPassw.Size = new System.Drawing.Size(200, 20);
            this.grpProxy.Controls.Add(this.txtProxyPassw);
            this.txtProxyPassw.UseSystemPasswordChar = true;
            this.cbUseNTLM.Name = "cbUseNTLM";
            this.cbUseNTLM.Text = "NTLM";
            this.cbUseNTLM.Location = new System.Drawing.Point(8, 122);
            this.cbUseNTLM.AutoSize = true;
            this.grpProxy.Controls.Add(this.cbUseNTLM);
            this.Controls.Add(this.grpProxy);
            // 
            // dataGridViewUsers: the columns stand in the order in which Config.SetSetttingsToForm adds its cells
            // 
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewImageColumn { Name = "userImageColumn", HeaderText = "" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "description", HeaderText = "Описание" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "separatorColumn", HeaderText = "" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "loginColumn", HeaderText = "Логин" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "passwordColumn", HeaderText = "Пароль" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "partipiantID", HeaderText = "ParticipantID" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewCheckBoxColumn { Name = "isActiveColumn", HeaderText = "Активен" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewLinkColumn { Name = "lkColumn", HeaderText = "" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "packageCntColumn", HeaderText = "Пакетов" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "inputFolderColumn", HeaderText = "Входящие" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewButtonColumn { Name = "inputFolderButton", HeaderText = "", Text = "...", UseColumnTextForButtonValue = true });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "outputFolderColumn", HeaderText = "Исходящие" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewButtonColumn { Name = "outputFolderButton", HeaderText = "", Text = "...", UseColumnTextForButtonValue = true });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewImageColumn { Name = "serverImageColumn", HeaderText = "" });
            this.dataGridViewUsers.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "edOperatorName", HeaderText = "Оператор" });
            this.dataGridViewUsers.Name = "dataGridViewUsers";
            this.dataGridViewUsers.AllowUserToAddRows = false;
            this.dataGridViewUsers.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewUsers_CellContentClick);
            this.dataGridViewUsers.Location = new System.Drawing.Point(8, 216);
            this.dataGridViewUsers.Size = new System.Drawing.Size(760, 180);
            this.Controls.Add(this.dataGridViewUsers);
            this.dataGridViewOperators.ReadOnly = true;
            // 
            // dataGridViewOperators: the columns stand in the order in which Config.SetSetttingsToForm adds its cells
            // 
            this.dataGridViewOperators.Columns.Add(new System.Windows.Forms.DataGridViewImageColumn { Name = "operatorImageColumn", HeaderText = "" });
            this.dataGridViewOperators.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "operatorNameColumn", HeaderText = "Оператор" });
            this.dataGridViewOperators.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { Name = "operatorUrlColumn", HeaderText = "Адрес" });
            this.dataGridViewOperators.Name = "dataGridViewOperators";
            this.dataGridViewOperators.AllowUserToAddRows = false;
            this.dataGridViewOperators.Location = new System.Drawing.Point(8, 432);
            this.dataGridViewOperators.Size = new System.Drawing.Size(760, 100);
            this.Controls.Add(this.dataGridViewOperators);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Text = "Добавить";
            this.btnAddUser.Location = new System.Drawing.Point(8, 402);
            this.btnAddUser.Size = new System.Drawing.Size(100, 26);
            this.btnAddUser.Image = global::ed2sender.Properties.Resources.add_many;
            this.btnAddUser.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            this.Controls.Add(this.btnAddUser);
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnOK.Location = new System.Drawing.Point(560, 544);
            this.btnOK.Size = new System.Drawing.Size(100, 26);
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.Controls.Add(this.btnOK);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Отмена";
            this.btnCancel.Location = new System.Drawing.Point(668, 544);
            this.btnCancel.Size = new System.Drawing.Size(100, 26);
            this.Controls.Add(this.btnCancel);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // frmSettings
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(776, 580);
            this.Name = "frmSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.ImageList imageList;
        public System.Windows.Forms.TextBox txtReceivePeriod;
        public System.Windows.Forms.TextBox txtTimeOut;
        public System.Windows.Forms.TextBox txtBackUpFolder;
        public System.Windows.Forms.TextBox txtProxyAddr;
        public System.Windows.Forms.TextBox txtProxyPort;
        public System.Windows.Forms.TextBox txtProxyUser;
        public System.Windows.Forms.TextBox txtProxyPassw;
        public System.Windows.Forms.CheckBox chkShowPopup;
        public System.Windows.Forms.CheckBox chUseLog;
        public System.Windows.Forms.CheckBox chShowEDMSG;
        public System.Windows.Forms.CheckBox cbUseZip;
        public System.Windows.Forms.CheckBox chkIsBackUpMessages;
        public System.Windows.Forms.CheckBox chkHavaAProxy;
        public System.Windows.Forms.CheckBox cbUseNTLM;
        public System.Windows.Forms.GroupBox grpProxy;
        public System.Windows.Forms.DataGridView dataGridViewUsers;
        public System.Windows.Forms.DataGridView dataGridViewOperators;
        private System.Windows.Forms.Button btnAddUser;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
