/*
 * Code-behind for a WPF user control; constructing it just loads its XAML markup, with no added
 * logic.
 */
using WelneNia.Properties;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.Windows;
using Microsoft.Win32;

namespace WelneNia.Controls
{
    public partial class PDF_UserControl_XMMP : UserControl
    {
        public PDF_UserControl_XMMP()
        {
            InitializeComponent();
        }
    }
}
