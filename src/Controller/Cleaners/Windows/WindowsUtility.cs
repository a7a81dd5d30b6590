using System;
using System.Windows;

namespace RalriNia.Controller.Cleaners.Windows
{
    public class WindowsUtility
    {
        public readonly WinRegistry winRegistry = new WinRegistry();

        public void ShellChangeNotify() => throw new NotImplementedException();
        public bool KillProcess(string processName) => throw new NotImplementedException();
        public void SetWinHeaderColor(Window window, int rgb) => throw new NotImplementedException();
    }
}
