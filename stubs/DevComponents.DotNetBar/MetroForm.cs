/*
 * Stand-in for DevComponents.DotNetBar.Metro.MetroForm: a plain WinForms Form.
 */
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Metro;

public class MetroForm : Form
{
}
