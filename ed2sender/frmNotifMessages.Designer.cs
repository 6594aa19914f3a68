namespace ed2sender
{
    partial class frmNotifMessages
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
            this.txtInfoText = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // txtInfoText
            // 
            this.txtInfoText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtInfoText.Name = "txtInfoText";
            this.txtInfoText.ReadOnly = true;
            // 
            // frmNotifMessages
            // 
            this.ClientSize = new System.Drawing.Size(480, 320);
            this.Controls.Add(this.txtInfoText);
            this.Name = "frmNotifMessages";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Объявление от оператора ЭД2";
            this.ResumeLayout(false);
        }

        public System.Windows.Forms.RichTextBox txtInfoText;
    }
}
