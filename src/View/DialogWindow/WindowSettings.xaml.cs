/*
 * Hosts the settings pages in a frame, switched by three menu radio buttons whose DataContext
 * carries a MainMenuItem. One ProgramSettings object is read at construction, handed to the
 * General and Scan pages, and saved when the window closes. On load the title bar colour is set,
 * and the General button's Click is raised by hand so that the first page appears.
 */
using RalriNia.Controller.Cleaners.Windows;
using RalriNia.Controller.Services;
using RalriNia.Controller.Utilities;
using RalriNia.View.Pages.Setting;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Setting;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RalriNia.View.DialogWindow
{
    /// <summary>
    /// Логика взаимодействия для WindowSettings.xaml
    /// </summary>
    public partial class WindowSettings : Window
    {
        private ProgramSettings programSettings;

        public WindowSettings()
        {
            InitializeComponent();
            FillMenuDataContent();
            programSettings = SettingsUtility.GetSettings();

            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            new WindowsUtility().SetWinHeaderColor(this, 0x242424);
            // Setting IsChecked alone raises Checked, not Click, so without this line
            // btnMainMenuItem_Click would never run and the frame would stay empty.
            btnGeneral.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            btnGeneral.IsChecked = true;
        }

        private void Window_Closing(object? sender, CancelEventArgs e)
        {
            // Runs on any kind of close, so the instance the pages received is always written
            // back.
            SettingsUtility.SaveSettings(programSettings);
        }

        private void FillMenuDataContent() 
        {
            // Name is the key that btnMainMenuItem_Click switches on; TitleName and the icons are
            // only for display.
            btnGeneral.DataContext = new MainMenuItem() { Name = "General", TitleName = LocService.GetString("WinSettingMainPageName"), Icon = new MenuIcon() { Name = "WinSettingGear", Width = 20, Height = 20 }, HoverIcon = new MenuIcon() { Name = "HoverWinSettingGear", Width = 20, Height = 20 } };
            btnScan.DataContext = new MainMenuItem() { Name = "Scan", TitleName = LocService.GetString("WinSettingMainPageScan"), Icon = new MenuIcon() { Name = "WinSettingMagnifyingGlass", Width = 18, Height = 18 }, HoverIcon = new MenuIcon() { Name = "HoverWinSettingMagnifyingGlass", Width = 18, Height = 18 } };
            btnAboutProgram.DataContext = new MainMenuItem() { Name = "AboutProgram", TitleName = LocService.GetString("WinSettingMainPageAbout"), Icon = new MenuIcon() { Name = "WinSettingInfo", Width = 20, Height = 20 }, HoverIcon = new MenuIcon() { Name = "HoverWinSettingInfo", Width = 20, Height = 20 } };
        }

        private void btnMainMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.DataContext is MainMenuItem item)
                {
                    // The case labels must match the Names set in FillMenuDataContent, and a name
                    // with no match leaves the frame as it is. Each click builds a new page
                    // instance.
                    switch (item.Name)
                    {
                        case "General":
                            MainFrameContent.Navigate(new PageGeneral(programSettings)); break;
                        case "Scan":
                            MainFrameContent.Navigate(new PageScan(programSettings)); break;
                        case "AboutProgram":
                            MainFrameContent.Navigate(new PageAboutProgram()); break;
                    }
                }
            }
        }
    }
}
