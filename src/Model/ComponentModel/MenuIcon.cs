namespace RalriNia.Model.ComponentModel
{
    /// <summary>
    /// An icon by its resource name, shown at Width x Height.
    /// </summary>
    public class MenuIcon
    {
        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
