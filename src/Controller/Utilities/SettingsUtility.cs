using RalriNia.Model.Setting;
using System;

namespace RalriNia.Controller.Utilities
{
    public static class SettingsUtility
    {
        public static ProgramSettings GetSettings() => throw new NotImplementedException();
        public static void SaveSettings() => throw new NotImplementedException();
        public static void SaveSettings(ProgramSettings settings) => throw new NotImplementedException();
    }
}
