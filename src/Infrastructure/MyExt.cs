using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WelneNia
{
    public static class MyExt
    {
        /// <summary>
        /// Raises the element's click at once: Click for a button, a left MouseDown otherwise.
        /// </summary>
        public static void PerformClick(this UIElement e)
        {
            if (e is ButtonBase)
            {
                e.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, e));
                return;
            }
            e.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = UIElement.MouseDownEvent, Source = e });
        }
    }
}
