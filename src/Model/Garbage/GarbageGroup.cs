using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System.Collections.Generic;
using System.Linq;

namespace RalriNia.Model
{
    /// <summary>
    /// A group of the main menu (EnumCleanerMenu) with the apps its scan found.
    /// </summary>
    public class GarbageGroup : GarbageBase
    {
        public EnumCleanerMenu Tag { get; set; }
        public List<GarbageApp> GarbageApp { get; set; } = new List<GarbageApp>();

        public override List<GarbageBase> GetChild => GarbageApp.Cast<GarbageBase>().ToList();
        public override long TotalSize => GarbageApp.Sum(x => x.TotalSize);
        public override long CountIsCheckedOrNullItems => GarbageApp.Sum(x => x.CountIsCheckedOrNullItems);
        public override long CountItems => GarbageApp.Sum(x => x.CountItems);
    }
}
