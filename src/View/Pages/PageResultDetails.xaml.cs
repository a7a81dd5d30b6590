using RalriNia.Model;
using System.Collections.Generic;
using System.Windows.Controls;

namespace RalriNia.View.Pages
{
    public partial class PageResultDetails : Page
    {
        public bool PageIsLoaded { get; private set; }

        public PageResultDetails(List<GarbageGroup> garbageGroups, bool IsSmartScan)
        {
            InitializeComponent();
        }
    }
}
