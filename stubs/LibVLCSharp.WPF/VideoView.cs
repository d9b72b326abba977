// Renderer stand-in for LibVLCSharp.WPF (not served): VideoView gives the LibVLCSharp MediaPlayer
// set on it video callbacks, so VLC decodes each frame as RV32 at the size it reports; the frame
// is copied into a WriteableBitmap on the UI thread and drawn, stretched uniformly on the
// Background, beneath the view's content (the overlay controls).
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LibVLCSharp.WPF
{
    public class VideoView : ContentControl
    {
        private LibVLCSharp.Shared.MediaPlayer Media_Player;
        // VLC decodes into Buffer; each shown frame is copied to Pixels, which the UI thread
        // writes into Frame. Frame_Lock guards Pixels, its size and Frame_Pending.
        private readonly object Frame_Lock = new object();
        private IntPtr Buffer;
        private byte[] Pixels;
        private int Frame_Width, Frame_Height;
        private bool Frame_Pending;
        private WriteableBitmap Frame;

        public LibVLCSharp.Shared.MediaPlayer MediaPlayer
        {
            get { return Media_Player; }
            set
            {
                // The callbacks go to VLC before it plays; setting the same player again keeps them.
                if (value == Media_Player)
                {
                    return;
                }
                Media_Player = value;
                Media_Player.SetVideoFormatCallbacks(Video_Format, Video_Cleanup);
                Media_Player.SetVideoCallbacks(Video_Lock, null, Video_Display);
            }
        }

        private uint Video_Format(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, ref uint pitches, ref uint lines)
        {
            Marshal.Copy(Encoding.ASCII.GetBytes("RV32"), 0, chroma, 4);
            pitches = width * 4;
            lines = height;
            lock (Frame_Lock)
            {
                Frame_Width = (int)width;
                Frame_Height = (int)height;
                Pixels = new byte[pitches * lines];
                Buffer = Marshal.AllocHGlobal(Pixels.Length);
            }
            return 1;
        }

        private void Video_Cleanup(ref IntPtr opaque)
        {
            lock (Frame_Lock)
            {
                Marshal.FreeHGlobal(Buffer);
                Buffer = IntPtr.Zero;
            }
        }

        private IntPtr Video_Lock(IntPtr opaque, IntPtr planes)
        {
            Marshal.WriteIntPtr(planes, Buffer);
            return IntPtr.Zero;
        }

        private void Video_Display(IntPtr opaque, IntPtr picture)
        {
            lock (Frame_Lock)
            {
                Marshal.Copy(Buffer, Pixels, 0, Pixels.Length);
                if (Frame_Pending)
                {
                    return;
                }
                Frame_Pending = true;
            }
            Dispatcher.BeginInvoke(new Action(Show_Frame));
        }

        private void Show_Frame()
        {
            lock (Frame_Lock)
            {
                Frame_Pending = false;
                if (Frame == null || Frame.PixelWidth != Frame_Width || Frame.PixelHeight != Frame_Height)
                {
                    Frame = new WriteableBitmap(Frame_Width, Frame_Height, 96, 96, PixelFormats.Bgr32, null);
                    InvalidateVisual();
                }
                Frame.WritePixels(new Int32Rect(0, 0, Frame_Width, Frame_Height), Pixels, Frame_Width * 4, 0);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
            if (Frame != null)
            {
                double scale = Math.Min(RenderSize.Width / Frame.PixelWidth, RenderSize.Height / Frame.PixelHeight);
                Size size = new Size(Frame.PixelWidth * scale, Frame.PixelHeight * scale);
                drawingContext.DrawImage(Frame, new Rect(new Point((RenderSize.Width - size.Width) / 2, (RenderSize.Height - size.Height) / 2), size));
            }
        }
    }
}
