/*
 * Holds settings as plain properties: which cleaner menu groups join smart scan, the language
 * string and the autorun flag.
 */
using RalriNia.Model.Enums;
using System.Collections.Generic;

namespace RalriNia.Model.Setting
{
    public class ProgramSettings
    {
        /// <summary>
        /// true => is selected to group
        /// </summary>
        public Dictionary<EnumCleanerMenu, bool> GroupForSmartScan { get; set; }

        public string Lang { get; set; }
        public bool IsAutoRun { get; set; }
    }
}
