/*
 * Brings the current process's main window to the front through Win32 calls: it is made topmost,
 * shown and focused, then topmost is cleared so it stays in front without staying above other
 * windows for good.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Obtato.Seikyu.Presentation {
    public class WindowSetupManager : IWindowSetupManager {
        public void Setup() {
            // MainWindowHandle is IntPtr.Zero when the process has no main window.
            Process prc = Process.GetCurrentProcess();
            // Set window to topmost.
            // see http://msdn2.microsoft.com/ja-jp/library/ms633545.aspx
            NativeMethods.SetWindowPos(prc.MainWindowHandle,
                new IntPtr(NativeMethods.HWND_TOPMOST), 0, 0, 0, 0,
                NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOMOVE);
            NativeMethods.ShowWindow(prc.MainWindowHandle, NativeMethods.SW_SHOW);
            NativeMethods.SetForegroundWindow(prc.MainWindowHandle);
            // Clear TopMost flag.
            // see http://msdn2.microsoft.com/ja-jp/library/ms633545.aspx
            NativeMethods.SetWindowPos(prc.MainWindowHandle,
                new IntPtr(NativeMethods.HWND_NOTOPMOST), 0, 0, 0, 0,
                NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOMOVE);
        }
    }

    /// <summary>
    /// P/Invoke declarations and the Win32 constants they take; SWP_NOSIZE | SWP_NOMOVE makes
    /// SetWindowPos change only the z-order, which is why position and size can be passed as zero.
    /// </summary>
    internal class NativeMethods {
        internal const int SW_SHOW = 5;
        /// <summary>
        /// The insert-after handles are passed as IntPtr wrapping these negative values.
        /// </summary>
        internal const int HWND_NOTOPMOST = -2;
        internal const int HWND_TOPMOST = -1;
        internal const uint SWP_NOSIZE = 0x0001;
        internal const uint SWP_NOMOVE = 0x0002;

        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        internal static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        internal static extern uint GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        internal static extern uint SetWindowLong(IntPtr hWnd, int nIndex, WindowStyleFlag dwNewLong);
    }

    /// <summary>
    /// ウィンドウのスタイル (GWL_STYLE)
    /// </summary>
    [Flags]
    internal enum WindowStyleFlag : uint {
        /// <summary>最小化ボタン (WS_MINIMIZEBOX)</summary>
        MinimizeBox = 0x00020000,
    }
}
