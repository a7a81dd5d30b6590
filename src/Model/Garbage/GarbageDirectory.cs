using RalriNia.Model.Garbage;
using System.Collections.Generic;
using System.Linq;

namespace RalriNia.Model
{
    /// <summary>
    /// A folder. With Items it adds up what they hold; without (a Recycle Bin folder, a folder at
    /// the depth limit) it stands as one item of its own Size.
    /// </summary>
    public class GarbageDirectory : GarbageFile
    {
        public List<GarbageFile> Items { get; set; } = new List<GarbageFile>();

        public override List<GarbageBase> GetChild => Items.Cast<GarbageBase>().ToList();
        public override long TotalSize => Items.Count == 0 ? base.TotalSize : Items.Sum(x => x.TotalSize);
        public override long CountIsCheckedOrNullItems => Items.Count == 0 ? base.CountIsCheckedOrNullItems : Items.Sum(x => x.CountIsCheckedOrNullItems);
        public override long CountItems => Items.Count == 0 ? 1 : Items.Sum(x => x.CountItems);
    }
}
