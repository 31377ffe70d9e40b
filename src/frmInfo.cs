/*
 * A fixed-size info dialog whose label, once the layout is built, shows the product name and
 * version.
 */
using System.Windows.Forms;

namespace SiteLinkChecker {
    public partial class frmInfo : Form {
        public frmInfo() {
            InitializeComponent();
            lblProduct.Text = $"{Application.ProductName} {Application.ProductVersion}";
        }
    }
}
