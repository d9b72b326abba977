/*
 * Code-behind for a WPF user control whose constructor just builds the layout declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WpfAnimatedGif;

namespace WelneNia.Controls
{
    /// <summary>
    /// Interaction logic for BitRateContorl.xaml
    /// </summary>
    public partial class BitRateContorl : UserControl
    {
        public BitRateContorl()
        {
            // Named elements from the markup exist only after this call.
            InitializeComponent();
        }
    }
}
