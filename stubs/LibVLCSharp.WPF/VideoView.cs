// Renderer stand-in for LibVLCSharp.WPF (not served): VideoView holds the LibVLCSharp
// MediaPlayer and shows its own content (the overlay controls) on its Background; it does not
// draw the player's video frames.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LibVLCSharp.WPF
{
    public class VideoView : ContentControl
    {
        public LibVLCSharp.Shared.MediaPlayer MediaPlayer { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }
    }
}
