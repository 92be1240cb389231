/*
 * Restores and saves the main window's size, position and state through the application settings.
 * It checks saved coordinates against the current monitors and clamps the size to the virtual
 * screen. It also releases the license before ending the process. Restore and save catch any
 * exception and log it, so a bad setting never stops startup or shutdown.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Windows;
using Application = System.Windows.Application;
using Math = System.Math;
using MessageBox = System.Windows.MessageBox;

namespace Evdania.Kostra.AlvoRio.Common
{
    public class WindowHelper
    {
        public static void RestoreMainWindow(MainWindow wnd, double MinWidth, double MinHeigth)
        {
            try
            {
                // Nothing is restored if the saved top-left corner lies on no current monitor, so
                // the window keeps its default placement.
                if (IsCoordinateValid(Properties.Settings.Default.MainWndPosX, Properties.Settings.Default.MainWndPosY))
                {
                    // Saved sizes below the given minimums are raised, for example a saved width
                    // of 300 with MinWidth 800 gives 800.
                    wnd.Width = Math.Max(Properties.Settings.Default.MainWndSizeX, MinWidth);
                    wnd.Height = Math.Max(Properties.Settings.Default.MainWndSizeY, MinHeigth);
                    wnd.Left = Properties.Settings.Default.MainWndPosX;
                    wnd.Top = Properties.Settings.Default.MainWndPosY;
                    // A saved minimized state is restored as Normal, so the window never starts
                    // hidden in the taskbar.
                    wnd.WindowState = (Properties.Settings.Default.MainWindState == (int)WindowState.Minimized)
                        ? WindowState.Normal
                        : (WindowState)Properties.Settings.Default.MainWindState;
                    SizeToFit(wnd);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static void ExitApplication(int ExitCode = 0)
        {
            // The license is released first because Environment.Exit ends the process at once.
            global::AlvoRio.Data.LizenzManager.Instance.QuitLicence();
            Environment.Exit(ExitCode);
        }

        public static void SaveMainWindow(MainWindow wnd)
        {
            try
            {
                Properties.Settings.Default.MainWindState = (int)wnd.WindowState;
                // Sizes and positions are truncated to whole pixels, for example 812.6 is stored
                // as 812.
                Properties.Settings.Default.MainWndSizeX = (int)wnd.Width;
                Properties.Settings.Default.MainWndSizeY = (int)wnd.Height;
                Properties.Settings.Default.MainWndPosX = (int)wnd.Left;
                Properties.Settings.Default.MainWndPosY = (int)wnd.Top;
                Properties.Settings.Default.MainWindState = (int)wnd.WindowState;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static void SizeToFit(MainWindow wnd)
        {
            // Height and width are each clamped to the whole virtual screen, across all monitors.
            if (wnd.Height > SystemParameters.VirtualScreenHeight)
            {
                wnd.Height = SystemParameters.VirtualScreenHeight;
            }
            if (wnd.Width > SystemParameters.VirtualScreenWidth)
            {
                wnd.Width = SystemParameters.VirtualScreenWidth;
            }
        }

        /// <summary>
        /// Finds the monitor whose horizontal span contains x, then checks y against that monitor's
        /// top and bottom.
        /// </summary>
        protected static bool IsCoordinateValid(int x, int y)
        {
            // Negative x counts as 0, so a saved left of -8 is tested as 0.
            x = Math.Max(x, 0);
            int iDiffLR = Int32.MaxValue;
            int iDiffRL = Int32.MinValue;
            Screen tScreen = null;
            foreach (Screen s in Screen.AllScreens)
            {
                if (s.Bounds.Left < iDiffLR) iDiffLR = s.Bounds.Left;
                if (s.Bounds.Right > iDiffRL) iDiffRL = s.Bounds.Right;
                // A monitor matches when Left <= x < Right; with monitors at 0 to 1920 and 1920 to
                // 3840, x = 1920 matches only the second.
                if (s.Bounds.Left <= x)
                {
                    if (s.Bounds.Right > x)
                        tScreen = s;
                }
            }
            if (tScreen == null || x < iDiffLR || x > iDiffRL) return false;
            // Both edges are inclusive here, so y equal to Bottom still passes.
            if (y < tScreen.Bounds.Top || y > tScreen.Bounds.Bottom)
                return false;

            return true;
        }
    }
}
