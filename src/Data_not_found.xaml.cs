/*
 * A WPF user control whose code-behind only builds the visual tree declared in its XAML.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelneNia
{
    /// <summary>
    /// Interaction logic for Data_not_found.xaml
    /// </summary>
    public partial class Data_not_found : UserControl
    {
        public Data_not_found()
        {
            // Loads the paired XAML, so named elements are null until this call returns.
            InitializeComponent();
        }
    }
}
