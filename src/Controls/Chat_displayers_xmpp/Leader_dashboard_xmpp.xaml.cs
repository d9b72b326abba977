using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WelneNia.Models.LeaderBoardModals;

namespace WelneNia.Chat_displayers_xmpp
{
    /// <summary>
    /// A poll's leaderboard: rank, name and points per entry, in the order given. Close raises close_click.
    /// </summary>
    public partial class Leader_dashboard_xmpp : UserControl
    {
        public event EventHandler close_click;

        public Leader_dashboard_xmpp(List<leadData> entries)
        {
            InitializeComponent();
            Entries.ItemsSource = entries;
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            close_click?.Invoke(this, e);
        }
    }
}
