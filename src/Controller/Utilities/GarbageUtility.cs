using RalriNia.Model;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System.Collections.Generic;
using System.Linq;

namespace RalriNia.Controller.Utilities
{
    /// <summary>
    /// Keeps the check boxes of the scan-result tree consistent.
    /// </summary>
    public class GarbageUtility
    {
        /// <summary>
        /// Sets the node and its whole subtree.
        /// </summary>
        public void ChangeChildStatus(GarbageBase item, bool isChecked)
        {
            item.IsChecked = isChecked;
            foreach (var child in item.GetChild ?? new List<GarbageBase>())
                ChangeChildStatus(child, isChecked);
        }

        /// <summary>
        /// Walks up the Parent chain: a parent is checked when all its children are, unchecked when
        /// none is, and partly checked (null) otherwise.
        /// </summary>
        public void ChangeParentStatus(GarbageBase item)
        {
            for (var parent = item.Parent; parent != null; parent = parent.Parent)
            {
                var children = parent.GetChild ?? new List<GarbageBase>();
                if (children.All(x => x.IsChecked == true))
                    parent.IsChecked = true;
                else if (children.All(x => x.IsChecked == false))
                    parent.IsChecked = false;
                else
                    parent.IsChecked = null;
            }
        }

        /// <summary>
        /// Everything is checked, except that after a smart scan the Downloads folder, the user's
        /// own files, starts unchecked.
        /// </summary>
        public void SetItemsToRecommendedValues(List<GarbageGroup> garbageGroups, bool isSmartScan)
        {
            foreach (var garbageGroup in garbageGroups)
                ChangeChildStatus(garbageGroup, !(isSmartScan && garbageGroup.Tag == EnumCleanerMenu.Downloads));
        }

        /// <summary>
        /// Discards the scan results.
        /// </summary>
        public void ForceGarbageClear(List<GarbageGroup> garbageGroups)
        {
            garbageGroups.ForEach(x => x.GarbageApp.Clear());
            garbageGroups.Clear();
        }
    }
}
