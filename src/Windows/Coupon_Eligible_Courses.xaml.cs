/*
 * Builds one Item_Box per eligible course in the constructor and tags each box with its course
 * object. A click reads that tag back, so the course reaches listeners through Resource_Data. A
 * null list produces an empty window. The scroll handler only signals that the bottom was reached;
 * it adds no boxes itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneNia.Controls;
using WelneNia.Models;

namespace WelneNia
{
    /// <summary>
    /// The courses a coupon applies to, as shop course boxes. A click sets Resource_Data to that
    /// course and raises Resource_Click (sender = this window); reaching the bottom raises
    /// Load_More_Data.
    /// </summary>
    public partial class Coupon_Eligible_Courses : Window
    {
        public event EventHandler Resource_Click;
        public event EventHandler Load_More_Data;

        public object Resource_Data { get; private set; }

        public Coupon_Eligible_Courses(List<Available_Courses> courses)
        {
            InitializeComponent();
            foreach (Available_Courses course in courses ?? new List<Available_Courses>())
            {
                // The overlay path is built from the course id whether or not the file exists, for
                // example id "42" gives "...\CacheData\42.png" under the local application data
                // folder.
                string Overlay = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\" + course.id + ".png";
                Item_Box box = new Item_Box(course.title, "0", Price(course.mrp), Price(course.course_sp), course.cover_image, Overlay, false, "", false)
                {
                    Margin = new Thickness(5),
                    Tag = course
                };
                box.MouseDown += Course_MouseDown;
                Course_Holder.Children.Add(box);
            }
        }

        /// <summary>
        /// Uses invariant culture with NumberStyles.Any, so "1,499.00" becomes 1499 on any machine;
        /// null, blank or unparsable text becomes 0.
        /// </summary>
        private static double Price(string text)
        {
            double price;
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out price) ? price : 0;
        }

        private void Course_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Resource_Data = (sender as FrameworkElement).Tag;
            Resource_Click?.Invoke(this, e);
        }

        private void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The ScrollableHeight check skips content that fits without scrolling. Every scroll
            // change at the bottom fires the event again, so listeners may receive repeats.
            if (Scroller.ScrollableHeight > 0 && Scroller.VerticalOffset >= Scroller.ScrollableHeight)
            {
                Load_More_Data?.Invoke(this, e);
            }
        }
    }
}
