/*
 * The entry point enables visual styles and runs the echo form on an STA thread until the form
 * closes.
 */
using System;
using System.Windows.Forms;

namespace DicomEcho
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new DicomEcho());
        }
    }
}
