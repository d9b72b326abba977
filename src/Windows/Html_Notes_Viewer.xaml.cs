/*
 * Shows an HTML string in a WebView2. Creation properties are set in the constructor, the WebView2
 * core is awaited on load before navigating, and the control is disposed on close.
 */
using System;
using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// Shows HTML notes (the text of a downloaded notes file) in a WebView2.
    /// </summary>
    public partial class Html_Notes_Viewer : Window
    {
        private readonly string Html_Text;

        public Html_Notes_Viewer(string title, string html_text)
        {
            InitializeComponent();
            Title = title;
            Html_Text = html_text;
            // Must be set before the core is created, which first happens in Window_Loaded.
            Web_View.CreationProperties = App.Web_View_Properties;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await Web_View.EnsureCoreWebView2Async();
            Web_View.NavigateToString(Html_Text);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Web_View.Dispose();
        }
    }
}
