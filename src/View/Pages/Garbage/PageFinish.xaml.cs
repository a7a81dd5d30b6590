/*
 * Shows the total size passed in and, if any group still holds items, a hint that links back to
 * the results page. The hyperlink returns to the same PageResultDetails instance. The back button
 * clears the groups, returns to the start page for the main window's selected group, and
 * re-enables the main menu.
 */
using RalriNia.Controller.Cleaners.Windows;
using RalriNia.Controller.Utilities;
using RalriNia.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.Pages.Garbage
{
    /// <summary>
    /// Логика взаимодействия для PageFinish.xaml
    /// </summary>
    public partial class PageFinish : Page
    {
        private List<GarbageGroup> garbageGroups;
        private long TotalSize;

        private PageResultDetails page;

        // Конструктор страницы
        public PageFinish(List<GarbageGroup> garbageGroups, PageResultDetails page, long totalSize)
        {
            this.garbageGroups = garbageGroups;
            this.page = page;
            this.TotalSize = totalSize;
            InitializeComponent();

            tbTotalSize.Text = new FileUtility().FormatFileSize(TotalSize);
            // Hidden keeps the hint's layout space. For example, groups holding 0 and 2 items sum
            // to 2, so the hint shows.
            tbNextToUnClearItems.Visibility = garbageGroups.Sum(x => x.CountItems) > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        // Обработчик нажатия кнопки "Перейти к результатам"
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            NavigationService?.Navigate(page);
        }

        // Обработчик нажатия кнопки "Назад"
        private void btnBackToStart_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = (MainWindow)Window.GetWindow(this);
            if (NavigationService != null)
            {
                new GarbageUtility().ForceGarbageClear(garbageGroups);

                // SmartScan has its own start page; every other tag goes to PageStart.
                if (window.SelectedGarbageGroup.Tag is Model.Enums.EnumCleanerMenu.SmartScan)
                {
                    NavigationService.Navigate(new PageStartSmartScan(window.SelectedGarbageGroup));
                }
                else
                {
                    NavigationService.Navigate(new PageStart(window.SelectedGarbageGroup));
                }

                // Undoes the menu lock that PageStartSmartScan applies when a scan starts.
                window.MainMenuSetEnableValue(true);
            }
        }
    }
}
