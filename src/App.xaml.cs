using System.Windows;

namespace RalriNia
{
    public partial class App : Application
    {
    }
}
