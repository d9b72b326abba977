/*
 * A selectable navigation label. Setting Is_Selected switches its background, text colour and
 * weight in one go. Which item is selected is not tracked here: the caller sets and clears the
 * flag on each item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelneNia.Controls
{
    /// <summary>
    /// An entry of the Dashboard's left navigation: a label, highlighted while Is_Selected.
    /// Clicks arrive as the inherited MouseDown.
    /// </summary>
    public partial class Left_Menu_Item : UserControl
    {
        /// <summary>
        /// Static, so every menu item shares these same three brush instances.
        /// </summary>
        private static readonly Brush Selected_Background = new SolidColorBrush(Color.FromRgb(0xE3, 0xF2, 0xFD));
        private static readonly Brush Selected_Foreground = new SolidColorBrush(Color.FromRgb(0x15, 0x65, 0xC0));
        private static readonly Brush Normal_Foreground = new SolidColorBrush(Color.FromRgb(0x55, 0x55, 0x55));

        public Left_Menu_Item()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return Label_Text.Text; }
            set { Label_Text.Text = value; }
        }

        public bool Is_Selected
        {
            get;
            set
            {
                // field is the property's own backing store. The colours are applied only on set,
                // so a new item keeps its XAML look until Is_Selected is first assigned.
                field = value;
                // Transparent rather than null keeps the empty part of Body hit-testable, so a
                // click anywhere on the row still raises MouseDown.
                Body.Background = value ? Selected_Background : Brushes.Transparent;
                Label_Text.Foreground = value ? Selected_Foreground : Normal_Foreground;
                Label_Text.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
            }
        }
    }
}
