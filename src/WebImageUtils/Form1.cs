/*
 * Blank window that only runs its designer-generated initialization.
 */
using System.Windows.Forms;

namespace WebImageUtils
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
