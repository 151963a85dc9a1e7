using System;
using System.Windows.Forms;

namespace Outpost3D
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Form1's Load runs the whole game loop, so Show returns once the game has ended.
            new Form1().Show();
        }
    }
}
