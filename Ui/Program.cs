using System;
using System.Windows.Forms;

namespace Ui
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            FormAdmin frmAdmin = new FormAdmin();
            // Datasource appends its password segment straight after the path, so it ends with ';'.
            frmAdmin.Path = System.IO.Path.Combine(Application.StartupPath, "PcTimer.db") + ";";
            Application.Run(frmAdmin);
        }
    }
}
