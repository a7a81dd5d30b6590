using System;

namespace RalriNia.Controller.Utilities.Prefetch
{
    public class PrefetchParser
    {
        public DateTime? Open(string pfFilePath) => throw new NotImplementedException();
    }
}
