using System;
using System.Windows.Controls;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// One course room in the Chats list: a round avatar with the title's first letter and the
    /// title. A click raises boder_click with this control as sender.
    /// </summary>
    public partial class Messages_Control : UserControl
    {
        public Course_Data course;
        public event EventHandler boder_click;

        public Messages_Control(Course_Data course)
        {
            InitializeComponent();
            this.course = course;
            Title.Text = course.title;
            Avatar_Letter.Text = string.IsNullOrEmpty(course.title) ? "" : course.title.Substring(0, 1);
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            boder_click?.Invoke(this, e);
        }
    }
}
