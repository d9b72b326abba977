using System;
using System.IO;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelneNia
{
    public static class Helper
    {
        /// <summary>The window that was last made current (the video player records itself).</summary>
        public static Window Current_Window;

        /// <summary>
        /// True when the platform's server (the API_URL setting) accepts a connection within
        /// three seconds.
        /// </summary>
        public static bool Check_Internet_Connection()
        {
            try
            {
                Uri Server = new Uri(Properties.Settings.Default.API_URL);
                using (TcpClient client = new TcpClient())
                {
                    return client.ConnectAsync(Server.Host, Server.Port).Wait(3000) && client.Connected;
                }
            }
            catch
            {
                return false;
            }
        }

        public static ImageSource GetImageFromResource(string relativePath)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + relativePath.TrimStart('/'), UriKind.Absolute));
        }

        /// <summary>
        /// The image saved at cache_path when it is there, else the one at url; null when neither.
        /// </summary>
        public static ImageSource Get_Image_Source(string url, string cache_path)
        {
            try
            {
                string source = File.Exists(cache_path) ? cache_path : url;
                return string.IsNullOrWhiteSpace(source) ? null : new BitmapImage(new Uri(source, UriKind.Absolute));
            }
            catch (UriFormatException)
            {
                return null;
            }
        }

        public static void Set_Current_Window_Handle(Window w)
        {
            Current_Window = w;
        }
    }
}
