/*
 * Runs the backup window on an STA thread until it is closed.
 */
using System;
using System.Windows.Forms;

namespace MultilinkBackup
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new frmMultilinkBackup());
        }
    }
}
