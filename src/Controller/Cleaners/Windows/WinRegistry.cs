using Microsoft.Win32;
using RalriNia.Controller.Services;
using System;

namespace RalriNia.Controller.Cleaners.Windows
{
    public class WinRegistry
    {
        public void WinRegistryDelete(RegistryKey root, GarbageDirectoryService service, string subKeyPath, string valueName = null) => throw new NotImplementedException();
    }
}
