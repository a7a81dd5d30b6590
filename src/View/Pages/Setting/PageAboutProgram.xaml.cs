using RalriNia.Controller.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using NLog;

namespace RalriNia.View.Pages.Setting
{
    public partial class PageAboutProgram : Page
    {
        public PageAboutProgram()
        {
            InitializeComponent();
        }

        private void btnSendMailToSupport_Click(object sender, RoutedEventArgs e)
        {
            string strEmail = "support@vendor.example";
            string mailToAddress = $"mailto:{strEmail}";

            try
            {
                // UseShellExecute is needed so Windows opens the mailto address with the default
                // mail handler.
                Process.Start(new ProcessStartInfo
                {
                    FileName = mailToAddress,
                    UseShellExecute = true,
                });
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Failed to open mail application");
            }
        }

        private void btnCreateArchiveErrLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Flush and shutdown NLog loggers to release any file locks
                LogManager.Flush();
                // Shutting down closes the log files so they can be read into the archive; the
                // next LoggerService entry configures NLog again.
                LogManager.Shutdown();

                string logsFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");

                // Check if the logs folder exists
                if (!Directory.Exists(logsFolderPath))
                {
                    // Logged after the shutdown: LoggerService configures NLog again for it.
                    LoggerService.LogError("The logs folder does not exist. " + logsFolderPath);
                    return;
                }

                // Get the Desktop directory
                string desktopDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string zipFilePath = Path.Combine(desktopDirectory, "Bug_Reports.zip");

                // Set up the save file dialog
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    FileName = "Bug_Reports.zip",
                    InitialDirectory = desktopDirectory,
                    Filter = "ZIP Files (*.zip)|*.zip"
                };

                // Show the save file dialog
                if (saveFileDialog.ShowDialog() == true)
                {
                    string userSelectedPath = saveFileDialog.FileName;

                    // Delete the file if it already exists at the selected path
                    if (File.Exists(userSelectedPath))
                    {
                        // CreateFromDirectory throws if the target file exists, so an overwrite
                        // chosen in the dialog needs this delete first.
                        File.Delete(userSelectedPath);
                    }

                    // Create zip archive from the logs folder at the user-selected path
                    ZipFile.CreateFromDirectory(logsFolderPath, userSelectedPath);
                }
            }
            catch (Exception ex)
            {
                // Logged after the shutdown as well, so NLog is configured again for it.
                LoggerService.LogError(ex, "Failed to save error report");
            }
            finally
            {
                // Re-initialize NLog after finishing to allow logging again
                LogManager.ReconfigExistingLoggers();
            }
        }
    }
}
