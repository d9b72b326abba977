using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WelneNia
{
    /// <summary>
    /// Shows a course image: the copy in the cache file when there is one, else the image at its
    /// URL, which is then saved to the cache file as PNG for next time.
    /// </summary>
    public partial class Image_Displayer : Window
    {
        private readonly string Cache_Png_Path;

        public Image_Displayer(string title, string image_url, string cache_png_path)
        {
            InitializeComponent();
            Title = title;
            Cache_Png_Path = cache_png_path;
            BitmapSource image = Helper.Get_Image_Source(image_url, cache_png_path) as BitmapSource;
            Picture.Source = image;
            if (image == null || File.Exists(cache_png_path))
            {
                return;
            }
            if (image.IsDownloading)
            {
                image.DownloadCompleted += (s, e) => Save_To_Cache(image);
            }
            else
            {
                Save_To_Cache(image);
            }
        }

        private void Save_To_Cache(BitmapSource image)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Cache_Png_Path));
                using (FileStream file = File.Create(Cache_Png_Path))
                {
                    encoder.Save(file);
                }
            }
            catch (IOException)
            {
                // No cache copy this time; the image is still shown.
            }
        }
    }
}
