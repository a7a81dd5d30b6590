using RalriNia.Controller.Services;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Tests change process-wide state (the user folders below, the shared settings), so they run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalriNia.Tests
{
    /// <summary>
    /// A temporary folder of the test's own. While it lives, the user folders that the cleaners
    /// read point into it: LocalApplicationData = local, ApplicationData = roaming,
    /// UserProfile = home; the error log goes to logs.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        private readonly Dictionary<string, string> savedVariables = new Dictionary<string, string>();
        private readonly string savedLogsFolder = LoggerService.LogsFolder;

        public string Root { get; } = Directory.CreateTempSubdirectory("ralrinia-").FullName;
        public string Local => Path.Combine(Root, "local");
        public string Roaming => Path.Combine(Root, "roaming");
        public string Home => Path.Combine(Root, "home");
        public string Logs => Path.Combine(Root, "logs");

        public TempFolder()
        {
            SetVariable("XDG_DATA_HOME", Local);
            SetVariable("XDG_CONFIG_HOME", Roaming);
            SetVariable("HOME", Home);
            LoggerService.LogsFolder = Logs;
        }

        private void SetVariable(string name, string value)
        {
            savedVariables[name] = Environment.GetEnvironmentVariable(name);
            Directory.CreateDirectory(value);
            Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>
        /// Creates a file of the given size under the root ('/' separates folders; a backslash is
        /// part of a name, as the cleaners join their paths) and returns its full path.
        /// </summary>
        public string CreateFile(string relativePath, int size = 10)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        public void Dispose()
        {
            foreach (var variable in savedVariables)
                Environment.SetEnvironmentVariable(variable.Key, variable.Value);
            LoggerService.LogsFolder = savedLogsFolder;
            Directory.Delete(Root, true);
        }
    }
}
