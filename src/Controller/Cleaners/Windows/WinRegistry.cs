/*
 * Records registry values and subkeys for the analysis pass and deletes the ones still checked
 * during clearing. The entry names built here must match in both passes.
 */
using Microsoft.Win32;
using RalriNia.Controller.Services;
using RalriNia.Model;
using RalriNia.Model.Enums;
using System;
using System.Linq;
using System.Security;

namespace RalriNia.Controller.Cleaners.Windows
{
    public class WinRegistry
    {
        /// <summary>
        /// Analysis records the values and subkeys of the key as isRegistry entries; clearing
        /// removes those whose entries are still checked. The key itself stays. With a valueName
        /// only values go: that one, or every value for "".
        /// </summary>
        public void WinRegistryDelete(RegistryKey root, GarbageDirectoryService service, string subKeyPath, string valueName = null)
        {
            try
            {
                using RegistryKey key = root.OpenSubKey(subKeyPath, service.garbageResult.IsClearingMode);
                if (key == null)
                    return;

                // Given valueName null, every value and subkey is listed, and "" lists every value
                // but no subkeys. Any other name lists just that value, matched without regard to
                // case.
                var entries = key.GetValueNames()
                    .Where(x => string.IsNullOrEmpty(valueName) || string.Equals(x, valueName, StringComparison.OrdinalIgnoreCase))
                    .Select(x => (name: x, isValue: true))
                    .Concat((valueName == null ? key.GetSubKeyNames() : new string[0]).Select(x => (name: x, isValue: false)))
                    .ToList();

                foreach (var entry in entries)
                {
                    // key.Name starts with the root hive name, and clearing compares this exact
                    // string with the checked analysis entries.
                    string fullName = key.Name + "\\" + entry.name;
                    if (service.garbageResult.IsAnalizeMode)
                        service.AddItem(new GarbageFile { Name = fullName, StatisticsMode = StatisticsMode.isRegistry });
                    else if (service.garbageResult.garbageItems?.Any(x => x.StatisticsMode == StatisticsMode.isRegistry && x.Name == fullName && x.IsChecked == true) == true)
                    {
                        // Passing false means an entry that is already gone does not throw.
                        if (entry.isValue)
                            key.DeleteValue(entry.name, false);
                        else
                            key.DeleteSubKeyTree(entry.name, false);
                    }
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is SecurityException)
            {
                // Other exceptions reach the caller.
                LoggerService.LogError(ex, "Error reading registry key " + subKeyPath);
            }
        }
    }
}
