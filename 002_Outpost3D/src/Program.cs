using System;
using System.Windows.Forms;

namespace Outpost3D
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
