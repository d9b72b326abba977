/*
 * Builds a wrap of shop item boxes from a course list, one box per distinct id, and shows a plain
 * "No Data Found." text when the list is empty. Each box carries its course in Tag, and a click on
 * any box is raised as Book_Click with that box as sender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WelneNia.Partial_View
{
    /// <summary>
    /// Interaction logic for Book_List_Viewer.xaml
    /// </summary>
    public partial class Book_List_Viewer : UserControl
    {
          public Book_List_Viewer(List<Models.Course_Data> Course_List, bool From_Library)
        {
            InitializeComponent();
            // Cleared before filling, so the holder holds only the boxes built here.
            Item_Holder.Children.Clear();

            // GroupBy keeps the first course of each id in list order, so ids 5, 5, 7 give two
            // boxes, for 5 and 7.
            foreach (var item in Course_List.GroupBy(x=>x.id).Select(group => group.FirstOrDefault()).ToList())
            {
                // Cached image path LocalApplicationData\CacheData\<id>.png; whether the file
                // exists is not checked here.
                var Overlay = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\" + item.id + ".png";

                // double.Parse uses the invariant culture (prices come as "499.50") and throws on a
                // null or non-numeric mrp or course_sp. is_purchased is passed both as the raw
                // string and as a "1" flag.
                var i = new Controls.Item_Box(item.title,item.is_purchased, double.Parse(item.mrp, CultureInfo.InvariantCulture), double.Parse(item.course_sp, CultureInfo.InvariantCulture), item.cover_image, Overlay, item.is_purchased == "1", item.validity,item.extra_json.is_new=="1");
                i.Margin = new Thickness(5);
                // Tag holds the Course_Data so a Book_Click handler can read the course back from
                // the sender box.
                i.Tag = item;
                i.MouseDown += Book_Item_MouseDown;
                Item_Holder.Children.Add(i);
            }

            // Counts the input list, not the distinct boxes, so the text shows only when no course
            // was passed at all.
            if (Course_List.Count <= 0)
            {
                TextBlock message = new TextBlock();
                message.Text = "No Data Found.";
                message.FontSize = 20;
                message.FontWeight = FontWeights.Bold;
                message.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                message.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                Message_Holder.Children.Add(message);
            }
        }
        #region Event_Handler
        public new event EventHandler Book_Click;

        private void Book_Item_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Book_Click?.Invoke(sender, e);
        }
        #endregion
    }
}
