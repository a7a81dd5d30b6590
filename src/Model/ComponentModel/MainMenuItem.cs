using RalriNia.Model.Garbage;

namespace RalriNia.Model.ComponentModel
{
    /// <summary>
    /// A menu entry: GarbageBase already holds its Name, TitleName, Icon and HoverIcon.
    /// </summary>
    public class MainMenuItem : GarbageBase
    {
    }
}
