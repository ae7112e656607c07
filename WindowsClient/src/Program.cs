/*
 * Runs MainForm on an STA thread, as Windows Forms needs.
 */
using System;
using System.Windows.Forms;

namespace WindowsClient
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
