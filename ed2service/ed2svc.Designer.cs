using System.Security.Cryptography;
using System.ServiceProcess;
using System.Timers;

namespace ed2service
{
    public partial class ed2svc : ServiceBase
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
            this.ServiceName = "ed2sender";
        }
    }
}
