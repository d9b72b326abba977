using System;
using System.IO;
using System.Net;
using System.Windows;
using Microsoft.Win32;
using WelneNia.Models;

namespace WelneNia
{
    /// <summary>
    /// Shows a web page or a PDF (a link, or a file on this computer) in WebView2. When the
    /// caller allows it, a Download button saves the document.
    /// </summary>
    public partial class Web_Link_Viewer : Window
    {
        private readonly Uri Page_Uri;
        private readonly string Download_Name;

        public Web_Link_Viewer(string title, string url, bool can_download)
        {
            InitializeComponent();
            DataContext = App.clientdetails;
            Title = title;
            Header_Text.Text = title;
            Download_Name = title;
            Download_Button.Visibility = can_download ? Visibility.Visible : Visibility.Collapsed;
            Page_Uri = To_Uri(url);
            Viewer.CreationProperties = App.Web_View_Properties;
            Viewer.Source = Page_Uri;
        }

        /// <summary>
        /// A course item's document: the header also names the course, and a download is saved
        /// under the item's title.
        /// </summary>
        public Web_Link_Viewer(string title, string url, bool can_download, Content_Item item, Course_Details_Data course)
            : this(title, url, can_download)
        {
            Header_Text.Text = course?.course_detail?.title + " - " + title;
            Download_Name = item?.title ?? title;
        }

        /// <summary>
        /// A local file path becomes a file URI; the part after the first '#' (e.g. "#toolbar=0",
        /// the PDF viewer hint) is kept as the fragment.
        /// </summary>
        private static Uri To_Uri(string url)
        {
            int hash = url.IndexOf('#');
            string path = hash < 0 ? url : url.Substring(0, hash);
            return File.Exists(path) ? new Uri(new Uri(path).AbsoluteUri + url.Substring(path.Length)) : new Uri(url);
        }

        private async void Download_Button_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                FileName = string.Join("_", Download_Name.Split(Path.GetInvalidFileNameChars())) + ".pdf",
                Filter = "PDF|*.pdf"
            };
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            try
            {
                using (WebClient client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(new Uri(Page_Uri.GetLeftPart(UriPartial.Query)), dialog.FileName);
                }
                MessageBox.Show("The file has been saved.", "Download");
            }
            catch (WebException)
            {
                MessageBox.Show("Unable to download the file.", "Download");
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Viewer.Dispose();
        }
    }
}
