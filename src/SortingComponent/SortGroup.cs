using RalriNia.Model.Enums;

namespace SortingComponent
{
    /// <summary>
    /// What the list is sorted by.
    /// </summary>
    public class SortGroup
    {
        public string Title { get; set; }
        public SortField SortField { get; set; }
    }
}
