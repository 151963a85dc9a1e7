/*
 * Starts the built exe under mono as its own process, then watches the primary screen for the menu
 * buttons' colour. It polls every 500 ms for up to 40 rounds, about 20 seconds, and stops early
 * once 1000 sampled pixels match or the process has exited. It then closes the window through
 * wmctrl and expects the game to exit within ten seconds with code 0.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

namespace Outpost3D.Tests
{
    public class StartTests
    {
        /// <summary>The buttons' background in the shipped "button" style, RGBA(0.1, 0.3, 0.15, 1).</summary>
        private static readonly Color ButtonColor = Color.FromArgb(26, 76, 38);

        [Fact]
        public void TheProgramStartsDrawsTheMainMenuAndEndsWhenItsWindowIsClosed()
        {
            // As the README starts it: mono on the exe, beside which the game data lies.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outpost3D.exe");
            // The exe path is quoted so that a base directory containing spaces reaches mono as a
            // single argument.
            using (Process game = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
            {
                int buttonPixels = 0;
                for (int i = 0; i < 40 && buttonPixels < 1000 && !game.HasExited; i++)
                {
                    Thread.Sleep(500);
                    buttonPixels = CountOnScreen(ButtonColor);
                }
                // Both outcomes of the loop are checked separately, so a crash and a menu that
                // never drew fail with different asserts.
                Assert.False(game.HasExited);
                Assert.True(buttonPixels >= 1000);
                // The window manager's close box, as wmctrl works it.
                Process.Start("wmctrl", "-c \"Outpost 3D\"").WaitForExit();
                Assert.True(game.WaitForExit(10000));
                Assert.Equal(0, game.ExitCode);
            }
        }

        private static int CountOnScreen(Color color)
        {
            Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            using (Bitmap shot = new Bitmap(screen.Width, screen.Height))
            {
                using (Graphics g = Graphics.FromImage(shot))
                    g.CopyFromScreen(0, 0, 0, 0, shot.Size);
                int count = 0;
                // Only every second column and row is sampled, a quarter of the screen, so 1000
                // hits stands for about 4000 matching pixels.
                for (int x = 0; x < shot.Width; x += 2)
                    for (int y = 0; y < shot.Height; y += 2)
                        if (shot.GetPixel(x, y).ToArgb() == color.ToArgb())
                            count++;
                return count;
            }
        }
    }
}
