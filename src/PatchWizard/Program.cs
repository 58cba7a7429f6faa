using System;
using System.Windows.Forms;

namespace PatchWizard
{
    static class Program
    {
        /// <summary>
        /// Three arguments (key, version, name) roll that item back; none start the update.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(args.Length > 0 ? new MainForm(args) : new MainForm());
        }
    }
}
