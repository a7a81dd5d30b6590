using RalriNia.Model.Enums;

namespace SortingComponent
{
    /// <summary>
    /// The direction of the sort.
    /// </summary>
    public class SortOption
    {
        public string Title { get; set; }
        public SortOrder SortOrder { get; set; }
    }
}
