using System;
using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Chat_folder
{
    /// <summary>
    /// The attach menu of a chat room (the template of its context menu): "Image" and "PDF",
    /// each raising its event with this menu as sender.
    /// </summary>
    public partial class Attached_Menu : UserControl
    {
        public event EventHandler Image_upload_Click;
        public event EventHandler Pdf_upload_Click;

        public Attached_Menu()
        {
            InitializeComponent();
        }

        private void Image_Button_Click(object sender, RoutedEventArgs e)
        {
            Image_upload_Click?.Invoke(this, e);
        }

        private void Pdf_Button_Click(object sender, RoutedEventArgs e)
        {
            Pdf_upload_Click?.Invoke(this, e);
        }
    }
}
