/*
 * Provides the program's own dialog through static Show overloads. Each overload ends in the
 * three-argument Show, which builds a Custom_Message_Box on the UI thread, shows it modally and
 * returns the answer that the clicked button recorded. The window builds its buttons from the
 * requested MessageBoxButton value.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelneNia
{
    /// <summary>
    /// None is the answer when the window is closed without pressing a button, for example through
    /// the title bar.
    /// </summary>
    public enum DialogResult { None, OK, Cancel, Yes, No }

    /// <summary>
    /// The program's message box: shows Custom_Message_Box on the UI thread, from any thread,
    /// and waits for the answer.
    /// </summary>
    public static class MessageBox
    {
        public static DialogResult Show(string text)
        {
            return Show(text, "", MessageBoxButton.OK);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButton.OK);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButton buttons)
        {
            // Dispatcher.Invoke runs the lambda on the UI thread and blocks the calling thread
            // until the dialog closes; a call made on the UI thread runs it directly.
            // Application.Current must exist.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                Custom_Message_Box box = new Custom_Message_Box(text, caption, buttons);
                // ShowDialog returns only after Close, which a button click calls after setting
                // Result.
                box.ShowDialog();
                return box.Result;
            });
        }
    }

    public class Custom_Message_Box : Window
    {
        /// <summary>
        /// Stays None unless a button sets it.
        /// </summary>
        public DialogResult Result = WelneNia.DialogResult.None;

        public Custom_Message_Box(string text, string caption, MessageBoxButton buttons)
        {
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The window has no Owner, so Topmost keeps it above other windows while it is
            // centered on the screen.
            Topmost = true;
            StackPanel Button_Row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            // Mapping: OK gives OK; OKCancel gives OK and Cancel; YesNo gives Yes and No;
            // YesNoCancel gives Yes, No and Cancel, left to right.
            if (buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel)
            {
                Add_Button(Button_Row, "Yes", WelneNia.DialogResult.Yes);
                Add_Button(Button_Row, "No", WelneNia.DialogResult.No);
            }
            else
            {
                Add_Button(Button_Row, "OK", WelneNia.DialogResult.OK);
            }
            // Cancel is appended last, after OK or after Yes and No.
            if (buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel)
            {
                Add_Button(Button_Row, "Cancel", WelneNia.DialogResult.Cancel);
            }
            StackPanel Body = new StackPanel { Margin = new Thickness(20) };
            Body.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 15) });
            Body.Children.Add(Button_Row);
            Content = Body;
        }

        private void Add_Button(StackPanel Button_Row, string text, DialogResult answer)
        {
            Button button = new Button { Content = text, MinWidth = 75, Margin = new Thickness(5, 0, 0, 0) };
            // Records the button's answer before closing, so Show returns it once ShowDialog ends.
            button.Click += (s, e) => { Result = answer; Close(); };
            Button_Row.Children.Add(button);
        }
    }
}
