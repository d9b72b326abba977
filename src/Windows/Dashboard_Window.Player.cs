using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// The Dashboard_Window member that Video_Player writes; the rest of the class is in the
    /// Dashboard_Window files.
    /// </summary>
    public partial class Dashboard_Window : Window
    {
        /// <summary>
        /// The player's load error ("" when the video played); the caller shows "Unable to play
        /// video" when it is set.
        /// </summary>
        public string Video_Player_Error { get; set; }
    }
}
