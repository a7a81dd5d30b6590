using RalriNia.Controller.Services;
using RalriNia.Model.Garbage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalriNia.Model
{
    /// <summary>
    /// A category of a cleaner. funcClearing runs in both passes: analysis fills GarbageDirectory,
    /// clearing works on the items it recorded. Its children are the items of GarbageDirectory.
    /// </summary>
    public class GarbageCategory : GarbageBase
    {
        public Func<GarbageResult, Task<GarbageDirectoryService>> funcClearing { get; set; }
        public GarbageDirectory GarbageDirectory { get; set; }

        private List<GarbageFile> Items => GarbageDirectory?.Items ?? new List<GarbageFile>();

        public override List<GarbageBase> GetChild => Items.Cast<GarbageBase>().ToList();
        public override long TotalSize => Items.Sum(x => x.TotalSize);
        public override long CountIsCheckedOrNullItems => Items.Sum(x => x.CountIsCheckedOrNullItems);
        public override long CountItems => Items.Sum(x => x.CountItems);
    }
}
