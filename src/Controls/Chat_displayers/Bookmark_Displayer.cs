using System;
using System.Windows;

namespace WelneNia.Chat_displayers
{
    /// <summary>
    /// One of the user's bookmarks: an index entry with a delete button that raises Delete_Bookmark
    /// (sender = the displayer; its Tag holds the Bookmark).
    /// </summary>
    public class Bookmark_Displayer : Index_Displayer
    {
        public event EventHandler Delete_Bookmark;

        public Bookmark_Displayer(string time, string info) : base(time, info)
        {
            Delete_Button.Visibility = Visibility.Visible;
            Delete_Button.Click += (s, e) => Delete_Bookmark?.Invoke(this, e);
        }
    }
}
