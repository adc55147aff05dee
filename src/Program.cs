using System;
using System.Windows.Forms;

namespace BravaZo
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new frmProductionMain());
        }
    }
}
