/*
 * Small WPF helpers: help topic numbers for windows, a scope that shows the wait cursor, Win32
 * calls that strip the title bar icon, the progress contract for long operations, and the exit
 * codes of the update tool.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using Evdania.Kostra.AlvoRio.Common;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Die Hilfe-Themen der Fenster
    /// </summary>
    public static class HelpContext
    {
        /// <summary>
        /// The aliases keep window code tied to the shared HelpIds values.
        /// </summary>
        public const int WndSRI = HelpIds.SRIDialog;
        public const int WndMehrfachexport = HelpIds.MassenexportDialog;
        public const int Windows_ModellRegen = HelpIds.ModellregenDialog;
    }

    /// <summary>
    /// Zeigt die Sanduhr, bis das Objekt freigegeben wird.
    /// </summary>
    public sealed class WaitCursorHelper : IDisposable
    {
        private readonly Cursor _previous;

        public WaitCursorHelper()
        {
            // Saving the previous override lets nested helpers restore correctly, provided they
            // are disposed in reverse order of creation.
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previous;
        }
    }

    public static class IconHelper
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x0001, SWP_NOMOVE = 0x0002, SWP_NOZORDER = 0x0004, SWP_FRAMECHANGED = 0x0020;
        private const int WM_SETICON = 0x0080;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Entfernt das Symbol aus der Titelleiste des Fensters.
        /// </summary>
        public static void RemoveIcon(Window window)
        {
            // The handle is IntPtr.Zero until the native window exists, so call this once the
            // window has been created.
            var hwnd = new WindowInteropHelper(window).Handle;
            // Adding the modal dialog frame style to the extended style is what makes the window
            // drop its caption icon.
            SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_DLGMODALFRAME);
            // wParam 1 addresses the big icon and 0 the small one. A zero lParam clears each.
            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
            SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
            // SWP_FRAMECHANGED forces the frame to be redrawn with the new style, while the other
            // flags keep position, size and Z order.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }
    }

    /// <summary>
    /// Fortschritt einer langen Verarbeitung, im Fenster und in der Taskleiste
    /// </summary>
    public interface IProgressViewModel
    {
        bool ProgressIsInDeterminate { get; set; }
        int ProgressIntPercent { get; set; }
        double ProgressDouble { get; }
        string ProgressString { get; set; }
        TaskbarItemProgressState TaskbarProgressState { get; set; }
    }

    /// <summary>
    /// Rückgabewerte des Update-Werkzeugs (evdania Hub)
    /// </summary>
    public enum EvdaniaHub_SearchUpdateCliExitCodes
    {
        /// <summary>
        /// Negative values mean the tool could not give a result, zero means success, and positive
        /// values report the search outcome.
        /// </summary>
        HasntWaitingForResult = -3,
        NotInstalled = -2,
        UnknownError = -1,
        Success = 0,
        UpdateSearchFailed = 1,
        ServiceUpdateAvailable = 2,
        FunctionalUpdateAvailable = 3,
        ServiceAndFunctionalUpdatesAvailable = 4
    }
}
