/*
 * Builds the result card once, in the constructor, from four parallel option and percent pairs,
 * one row per non-blank option. Each row is a bar filled to that option's percentage with its
 * caption laid over it. The card keeps no state afterwards, and closing is left to whoever handles
 * the close event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelneNia.Chat_displayers_xmpp
{
    /// <summary>
    /// A poll's result: each option with the share of answers it got, the correct option in green and
    /// the user's own wrong answer in red (0 = none). Close raises Close_Click.
    /// </summary>
    public partial class Poll_Result_Displayer : UserControl
    {
        public event EventHandler Close_Click;

        public Poll_Result_Displayer(string title, string question, string option_1, string option_2, string option_3, string option_4, int percent_1, int percent_2, int percent_3, int percent_4, int correct_option, int my_option)
        {
            InitializeComponent();
            Title_Text.Text = title;
            Question_Text.Text = question;
            string[] options = { option_1, option_2, option_3, option_4 };
            int[] percents = { percent_1, percent_2, percent_3, percent_4 };
            // Options and percents are matched by index, and option numbers start at 1 so they can
            // be compared with correct_option and my_option; for example, i = 2 is option 3.
            for (int i = 0; i < options.Length; i++)
            {
                int option = i + 1;
                // A blank option gets no row, but the numbering still follows its slot: if option
                // 2 is blank, the third text is still option 3.
                if (string.IsNullOrWhiteSpace(options[i]))
                {
                    continue;
                }
                // The correct option wins over the user's pick, so a right answer shows green
                // while its caption still says "(your answer)". Options that are neither correct
                // nor picked are grey.
                Brush bar = option == correct_option ? Brushes.SeaGreen : option == my_option ? Brushes.IndianRed : Brushes.DimGray;
                var row = new Grid { Margin = new Thickness(0, 4, 0, 4) };
                // ProgressBar runs from 0 to 100 by default, so the percent is the fill as it
                // stands; for example, 40 fills 40% of the bar.
                row.Children.Add(new ProgressBar { Value = percents[i], Height = 26, Foreground = bar, Background = Brushes.Black });
                // It is added to the same Grid cell after the bar, so it is drawn on top of it.
                row.Children.Add(new TextBlock
                {
                    Text = options[i] + "   " + percents[i] + "%" + (option == my_option ? "   (your answer)" : ""),
                    Foreground = Brushes.White,
                    Margin = new Thickness(6, 0, 6, 0),
                    VerticalAlignment = VerticalAlignment.Center
                });
                Options_Panel.Children.Add(row);
            }
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            Close_Click?.Invoke(this, e);
        }
    }
}
