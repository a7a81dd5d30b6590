namespace RalriNia.Model
{
    /// <summary>
    /// The animation a page shows: the pack URI of its Lottie file and its size.
    /// </summary>
    public struct AnimationStruct
    {
        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
