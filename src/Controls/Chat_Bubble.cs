using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// What every chat bubble shares: the sender's name above and the time below the body its XAML
    /// gives, the pin mark, and the "⋮" menu whose Pin/UnPin item raises PinClick (sender = the bubble).
    /// Own messages take the app's primary colour (bound from the chat view's Client_details).
    /// </summary>
    public class Chat_Bubble : UserControl
    {
        public MessageDisplayerInfo msgInfo;
        /// <summary>"1" when the menu asked to pin the message, "0" to unpin it.</summary>
        public string pin_value;
        public UIElement menu_button;
        public UIElement pin_picture;
        public MenuItem pin_it = new MenuItem { Header = "Pin" };
        public event EventHandler PinClick;

        /// <summary>Call after InitializeComponent: puts the XAML's content inside the bubble.</summary>
        protected void Set_Up(string UserName, string date, bool Self_Message, MessageDisplayerInfo msgInfo)
        {
            this.msgInfo = msgInfo;
            Tag = msgInfo;
            var body = (UIElement)Content;
            Content = null;

            var menu = new TextBlock { Text = "⋮", Foreground = Brushes.White, Padding = new Thickness(6, 0, 2, 0), Cursor = Cursors.Hand, Visibility = Visibility.Collapsed };
            menu.ContextMenu = new ContextMenu { Items = { pin_it } };
            menu.MouseLeftButtonDown += (s, e) =>
            {
                menu.ContextMenu.PlacementTarget = menu;
                menu.ContextMenu.IsOpen = true;
            };
            pin_it.Click += Pin_It_Click;
            menu_button = menu;
            pin_picture = new TextBlock { Text = "📌", Visibility = Visibility.Collapsed };

            var header = new DockPanel();
            DockPanel.SetDock(menu, Dock.Right);
            DockPanel.SetDock(pin_picture, Dock.Right);
            header.Children.Add(menu);
            header.Children.Add(pin_picture);
            header.Children.Add(new TextBlock { Text = UserName, FontWeight = FontWeights.Bold, Foreground = Brushes.White });

            var bubble = new Border
            {
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(8, 4, 8, 4),
                MaxWidth = 280,
                Background = new SolidColorBrush(Color.FromRgb(51, 51, 51)),
                Child = new StackPanel
                {
                    Children =
                    {
                        header,
                        body,
                        new TextBlock { Text = date, FontSize = 10, Foreground = Brushes.LightGray, HorizontalAlignment = HorizontalAlignment.Right }
                    }
                }
            };
            if (Self_Message)
            {
                bubble.SetBinding(Border.BackgroundProperty, new Binding("primarycolor"));
            }
            Content = bubble;
        }

        private void Pin_It_Click(object sender, RoutedEventArgs e)
        {
            bool pinning = (string)pin_it.Header != "UnPin";
            pin_value = pinning ? "1" : "0";
            pin_it.Header = pinning ? "UnPin" : "Pin";
            pin_picture.Visibility = pinning ? Visibility.Visible : Visibility.Collapsed;
            PinClick?.Invoke(this, e);
        }
    }
}
