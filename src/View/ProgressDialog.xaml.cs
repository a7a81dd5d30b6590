/*
 * Runs a caller-supplied task behind a window: once the content first renders, the task is
 * awaited, and the window closes itself whether the task completes or throws, while the cancel
 * button signals the caller's token source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View
{
    /// <summary>
    /// Interaction logic for progressdialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window
    {
        /// <summary>
        /// Both must be assigned before the window renders; an exception from the task is swallowed
        /// and makes StartTask return false.
        /// </summary>
        public Task<bool> _task;
        public CancellationTokenSource CancellationTokenSource;

        public ProgressDialog()
        {
            InitializeComponent();
            ContentRendered += Window_ContentRendered;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            StartTask();
        }
        private void CancelButton_Click(Object sender, RoutedEventArgs e)
        {
            this.CancellationTokenSource.Cancel();
        }
        private async Task<bool> StartTask()
        {
            try
            {
                return await _task;
            }
            catch (Exception)
            {
                ;
            }
            finally
            {
                this.Close();
            }
            return false;
        }
    }
}
