/*
 * Holds the sort groups and options a sorting view lists, along with the group and option
 * currently selected.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace SortingComponent
{
    public class SortViewModel
    {
        public ObservableCollection<SortGroup> SortGroups { get; set; }
        public ObservableCollection<SortOption> SortOptions { get; set; }
        public SortGroup SelectedGroup;
        public SortOption SelectedOption;
    }
}
