using System;
using System.Windows;
using Microsoft.Web.WebView2.Wpf;

namespace WelneNia
{
    /// <summary>
    /// Shows one of the platform's web pages in a window's WebView2. The page reports back with
    /// window.chrome.webview.postMessage("signal"), a plain string: "close" closes the window;
    /// any other signal goes to the window, which answers whether to close too. The signals are
    /// "test_submitted" (Create_Test_Window) and "payment_success" (Payment_Window). The page
    /// stops when the window closes.
    /// </summary>
    internal static class Web_Page_Host
    {
        public const string Close_Signal = "close";

        public static void Open(Window window, WebView2 view, string url, Func<string, bool> on_signal)
        {
            view.WebMessageReceived += (s, e) =>
            {
                string signal;
                try
                {
                    signal = e.TryGetWebMessageAsString();
                }
                catch (ArgumentException)
                {
                    return; // not a string: not a signal
                }
                if (signal == Close_Signal || on_signal(signal))
                {
                    window.Dispatcher.BeginInvoke(new Action(window.Close));
                }
            };
            window.Closed += (s, e) => view.Dispose();
            view.CreationProperties = App.Web_View_Properties;
            view.Source = new Uri(url);
        }
    }
}
