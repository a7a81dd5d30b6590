using System.Resources;

namespace RalriNia.Controller.Services
{
    /// <summary>
    /// The interface strings (Localization/Strings*.resx) in the current UI culture, which the
    /// program sets from the settings' language at start.
    /// </summary>
    public static class LocService
    {
        /// <summary>
        /// The strings: Russian as the neutral language, English in the "en" satellite assembly.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("RalriNia.Localization.Strings", typeof(LocService).Assembly);

        /// <summary>
        /// The string of the key in the current UI culture; the key itself when no string has it.
        /// </summary>
        public static string GetString(string key)
        {
            return ResourceManager.GetString(key) ?? key;
        }
    }
}
