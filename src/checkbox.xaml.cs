using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// Lógica de interacción para checkbox.xaml
    /// </summary>
    public partial class checkbox : Window
    {
        public checkbox()
        {
            // Loads the layout from checkbox.xaml; without it the Grid never appears.
            InitializeComponent();
        }
    }
}
