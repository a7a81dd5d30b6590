using RalriNia.Model.Garbage;
using System.Collections.Generic;
using System.Linq;

namespace RalriNia.Model
{
    /// <summary>
    /// One cleaner's result inside a group: the categories it scanned.
    /// </summary>
    public class GarbageApp : GarbageBase
    {
        /// <summary>
        /// Process name without ".exe", as Process.ProcessName gives it.
        /// </summary>
        public string ProcessName { get; set; }
        public bool IsVisible { get; set; }
        public List<GarbageCategory> GarbageCategories { get; set; } = new List<GarbageCategory>();

        public override List<GarbageBase> GetChild => GarbageCategories.Cast<GarbageBase>().ToList();
        public override long TotalSize => GarbageCategories.Sum(x => x.TotalSize);
        public override long CountIsCheckedOrNullItems => GarbageCategories.Sum(x => x.CountIsCheckedOrNullItems);
        public override long CountItems => GarbageCategories.Sum(x => x.CountItems);
    }
}
