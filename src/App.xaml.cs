using RalriNia.Controller.Utilities;
using System.Globalization;
using System.Windows;

namespace RalriNia
{
    /// <summary>
    /// Loads the settings, sets the interface language from them and opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var settings = SettingsUtility.GetSettings();
            // LocService reads the current UI culture, also on worker threads.
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo(settings.Lang);

            new MainWindow().Show();
        }
    }
}
