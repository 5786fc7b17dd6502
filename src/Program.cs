/*
 * Entry point that enables visual styles and GDI text rendering by default, then runs the Naytto
 * window until it closes.
 */
using System;
using System.Windows.Forms;

namespace AlgeTimyUsb.Timy2ExTime
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Naytto());
        }
    }
}
