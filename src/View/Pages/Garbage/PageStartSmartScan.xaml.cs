/*
 * Start page for the smart scan: it shows the group's description. On Start it opens the scan page
 * for that group and disables the main window's menu, which PageFinish later re-enables.
 */
using RalriNia.Controller.Cleaners.Windows;
using RalriNia.Model;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.Pages.Garbage
{
    /// <summary>
    /// Логика взаимодействия для PageStartSmartScan.xaml
    /// Страница сканирования полного ПК
    /// </summary>
    public partial class PageStartSmartScan : Page
    {
        private GarbageGroup selectedGarbageGroup;

        public PageStartSmartScan(GarbageGroup selectedGarbageGroup)
        {
            InitializeComponent();
            this.selectedGarbageGroup = selectedGarbageGroup;
            tbGroupDescription.Text = selectedGarbageGroup.Description;
        }

        // Обработчик нажатия кнопки "Начать"
        private void btnStartSmartScan_Click(object sender, RoutedEventArgs e)
        {
            // When the page is not hosted by a navigation frame, the click does nothing.
            if (NavigationService != null)
            {
                NavigationService.Navigate(new PageScaning(selectedGarbageGroup));
                ((MainWindow)Window.GetWindow(this)).MainMenuSetEnableValue(false);
            }
        }
    }
}
