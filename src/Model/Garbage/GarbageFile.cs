using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;

namespace RalriNia.Model
{
    /// <summary>
    /// A found item, named by its full path. Entries that are not files (a JSON key, a registry
    /// entry) carry another StatisticsMode, so that clearing never deletes them as files.
    /// </summary>
    public class GarbageFile : GarbageBase
    {
        public long Size { get; set; }
        public StatisticsMode StatisticsMode { get; set; } = StatisticsMode.isFile;

        public override long TotalSize => IsCheckedOrNull() ? Size : 0;
        public override long CountIsCheckedOrNullItems => IsCheckedOrNull() ? 1 : 0;
        public override long CountItems => 1;
    }
}
