// Stand-in for Emoji.Wpf (not served): a plain WPF TextBlock that shows its Text with the
// system font's emoji glyphs instead of Emoji.Wpf's own colour rendering.
namespace Emoji.Wpf
{
    public class TextBlock : System.Windows.Controls.TextBlock
    {
    }
}
