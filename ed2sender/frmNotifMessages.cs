using System.Windows.Forms;

namespace ed2sender
{
    /// <summary>
    /// Shows the text of an operator announcement; ed2service fills txtInfoText and opens it with
    /// ShowDialog.
    /// </summary>
    public partial class frmNotifMessages : Form
    {
        public frmNotifMessages()
        {
            InitializeComponent();
        }
    }
}
