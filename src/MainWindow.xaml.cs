using RalriNia.Model;
using System.Windows;

namespace RalriNia
{
    public partial class MainWindow : Window
    {
        public GarbageGroup SelectedGarbageGroup { get; set; }

        public MainWindow()
        {
            InitializeComponent();
        }

        public void MainMenuSetEnableValue(bool isEnabled)
        {
        }
    }
}
