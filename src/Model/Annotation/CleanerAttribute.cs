using System;

namespace RalriNia.Model.Annotation
{
    /// <summary>
    /// Marks a class as a cleaner that the scan runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CleanerAttribute : Attribute
    {
    }
}
