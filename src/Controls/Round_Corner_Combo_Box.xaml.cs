/*
 * User control that re-raises selection changes, received by its Main_Box handler, through its own
 * SelectionChanged event.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Controls
{
    /// <summary>
    /// Логика взаимодействия для Round_Corner_Combo_Box.xaml
    /// </summary>
    public partial class Round_Corner_Combo_Box : UserControl
    {
        public event SelectionChangedEventHandler SelectionChanged;
        public Round_Corner_Combo_Box()
        {
            InitializeComponent();
        }

        private void Main_Box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sender and arguments pass through unchanged, so subscribers see the inner sender;
            // with no subscribers nothing is raised.
            SelectionChanged?.Invoke(sender, e);
        }
    }
}
