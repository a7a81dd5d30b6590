using RalriNia.Model;
using RalriNia.Model.Garbage;
using System.Collections.Generic;

namespace RalriNia.Controller.Services
{
    /// <summary>
    /// Holds the GarbageDirectory that one category function fills, and the result (mode and
    /// options) it was built for.
    /// </summary>
    public class GarbageDirectoryService
    {
        public readonly GarbageResult garbageResult;
        private readonly GarbageDirectory garbageDirectory = new GarbageDirectory();

        public GarbageDirectoryService(GarbageResult garbageResult)
        {
            this.garbageResult = garbageResult;
        }

        public GarbageDirectory GetModel()
        {
            return garbageDirectory;
        }

        public void AddItem(GarbageFile item)
        {
            item.Parent = garbageDirectory;
            garbageDirectory.Items.Add(item);
        }

        public void AssignNewItems(List<GarbageFile> items)
        {
            items.ForEach(x => x.Parent = garbageDirectory);
            garbageDirectory.Items = items;
        }
    }
}
