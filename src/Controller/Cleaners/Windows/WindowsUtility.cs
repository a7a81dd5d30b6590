/*
 * Wraps three Windows operations: telling the shell that file associations changed, ending
 * processes by name, and colouring a window's title bar through DWM. The failures of the last two
 * are logged rather than thrown. It also exposes a shared WinRegistry for the cleaners.
 */
using RalriNia.Controller.Services;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace RalriNia.Controller.Cleaners.Windows
{
    public class WindowsUtility
    {
        private const int SHCNE_ASSOCCHANGED = 0x08000000;
        private const int SHCNF_IDLIST = 0;
        private const int DWMWA_CAPTION_COLOR = 35;

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

        public readonly WinRegistry winRegistry = new WinRegistry();

        /// <summary>
        /// Tells Explorer that associations and its caches changed.
        /// </summary>
        public void ShellChangeNotify()
        {
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Kills every process of the name (without ".exe"); true when none is left.
        /// </summary>
        public bool KillProcess(string processName)
        {
            try
            {
                // The process name is matched without ".exe"; every Process object is disposed
                // after use.
                foreach (var process in Process.GetProcessesByName(processName))
                {
                    using (process)
                    {
                        process.Kill();
                        // Waits up to 3000 ms for each process, so several processes that hang can
                        // add up.
                        process.WaitForExit(3000);
                    }
                }
                // A fresh lookup decides the result, which is also true when no process was
                // running.
                return !Process.GetProcessesByName(processName).Any();
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error closing the process " + processName);
                // Any failure, such as access being denied, ends the loop and gives false.
                return false;
            }
        }

        /// <summary>
        /// Sets the title bar colour (rgb as 0xRRGGBB); Windows without the attribute ignores it.
        /// </summary>
        public void SetWinHeaderColor(Window window, int rgb)
        {
            try
            {
                // DWM expects 0x00BBGGRR, so red and blue swap: 0x112233 becomes 0x332211.
                int colorRef = (rgb & 0xFF) << 16 | rgb & 0xFF00 | (rgb >> 16) & 0xFF;
                // The returned HRESULT is ignored, so an unsupported attribute neither throws nor
                // logs.
                DwmSetWindowAttribute(new WindowInteropHelper(window).Handle, DWMWA_CAPTION_COLOR, ref colorRef, sizeof(int));
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error setting the window header colour");
            }
        }
    }
}
