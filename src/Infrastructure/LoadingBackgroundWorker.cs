/*
 * Shows a small modal-style "Please wait..." window and runs caller-supplied work off the UI
 * thread while it is open. Work starts only when the window is loaded, so callers subscribe DoWork
 * and RunWorkerComplete first and then call Show or ShowDialog. The stored border object becomes
 * the worker's argument, the result comes back through RunWorkerComplete, and the window closes
 * itself right after that handler returns.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WelneNia
{
    /// <summary>
    /// A small busy window: when shown it runs DoWork on a BackgroundWorker (sender = this
    /// window, argument = border), raises RunWorkerComplete with the result and closes itself.
    /// </summary>
    public class LoadingBackgroundWorker : Window
    {
        /// <summary>
        /// Passed to RunWorkerAsync as the argument, so DoWork handlers read it from e.Argument; a
        /// value assigned before the window loads is the one they receive.
        /// </summary>
        public object border;
        public event DoWorkEventHandler DoWork;
        public event RunWorkerCompletedEventHandler RunWorkerComplete;

        public LoadingBackgroundWorker(object border = null, Window owner = null)
        {
            this.border = border;
            // WPF throws when Owner is set to a window that has not been shown yet, so an owner
            // that is not loaded is ignored and the window is centered on the screen instead.
            if (owner != null && owner.IsLoaded)
            {
                Owner = owner;
            }
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            Content = new StackPanel
            {
                Margin = new Thickness(20),
                Children =
                {
                    new TextBlock { Text = "Please wait...", Margin = new Thickness(0, 0, 0, 10) },
                    new ProgressBar { IsIndeterminate = true, Width = 200, Height = 8 }
                }
            };
            // Constructing the window runs nothing; the work begins only once Show or ShowDialog
            // loads it.
            Loaded += LoadingBackgroundWorker_Loaded;
        }

        private void LoadingBackgroundWorker_Loaded(object sender, RoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            // Runs on a thread-pool thread with this window as sender, so handlers must not touch
            // UI elements directly; a value put in args.Result reaches RunWorkerComplete.
            worker.DoWork += (s, args) => DoWork?.Invoke(this, args);
            // Raised back on the UI thread; an exception thrown in DoWork arrives here as
            // args.Error. The handler runs before Close, and if it throws, Close is not reached.
            worker.RunWorkerCompleted += (s, args) =>
            {
                RunWorkerComplete?.Invoke(this, args);
                Close();
            };
            worker.RunWorkerAsync(border);
        }
    }
}
