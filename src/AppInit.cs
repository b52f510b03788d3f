using System;
using System.Windows.Forms;

namespace BelriZo
{
    /// <summary>
    /// The program's start: runs the main window.
    /// </summary>
    public static class AppInit
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
