/*
 * Runs a new Main through the Windows Forms message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace PrerequisiteCheck
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Main());
        }
    }
}
