/*
 * Starts the main form unless the named mutex already exists, in which case it shows a warning and
 * exits.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace ed2sender
{
    static class Program
    {
        private static Mutex mutex = null;
        
        [STAThread]
        static void Main()
        {
            if (isApplicationLoad())
            {
                MessageBox.Show("Приложение ed2sender уже запущено!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(new frmMain());
        }

        private static bool isApplicationLoad()
        {
            bool createdNew;
            // createdNew is false when a mutex with this name already exists, which marks a second
            // running instance.
            mutex = new Mutex(false, "ARM AGENT", out createdNew); 
            return !createdNew;
        }
    }
}
