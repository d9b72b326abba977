/*
 * Renders courses as boxes in Item_Holder in one of two modes. Library mode builds
 * My_Course_Item_Box with purchase and expiry dates, extend-validity and remove events. Shop mode
 * builds Item_Box sized by App.Cat_Type and App.IsLayoutHorizontal. After each fill,
 * Check_Empty_Data_And_Show_Message adds or removes the placeholder. Reaching the bottom of
 * Scroller raises Load_More_Data, and the host can then call Add_Books to append courses whose ids
 * are not yet shown, or Refresh_Books to replace them all. Box events are raised again from this
 * control with the box as sender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WelneNia.Partial_View
{
    /// <summary>
    /// Interaction logic for Book_Package_List_Viewer.xaml
    /// </summary>
    public partial class Book_Package_List_Viewer : UserControl
    {
        /// <summary>
        /// Adds the image-and-text placeholder over the scroller when no boxes exist, and removes
        /// an earlier one. The constructor, Add_Books and Refresh_Books call it.
        /// </summary>
        private void Check_Empty_Data_And_Show_Message()
        {
            // Removes every Grid child of Message_Holder, which includes any earlier placeholder,
            // so a refill never stacks two placeholders.
            Message_Holder.Children.OfType<Grid>().ToList().ForEach(Message_Holder.Children.Remove);
            // check _() are there any children in item holder
            if(Item_Holder.Children.Count<=0)
            {
                Grid No_Data_Holder = new Grid();
                No_Data_Holder.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                No_Data_Holder.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                // The first row is 200 high to fit the 200x200 image, and the second is 50 high
                // for the text.
                No_Data_Holder.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
                No_Data_Holder.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                Image No_Data_Mage = new Image { Width = 200, Height = 200,
                    Source = Helper.GetImageFromResource("Images/No_Data.png")
                };
                // HighQuality scaling keeps the resource image smooth when it is drawn at 200x200.
                RenderOptions.SetBitmapScalingMode(No_Data_Mage, BitmapScalingMode.HighQuality);
                No_Data_Mage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                No_Data_Mage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                TextBlock No_Data_Message = new TextBlock();
                No_Data_Message.Text = "No Data Found.";
                No_Data_Message.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#222222")) ;
                No_Data_Message.FontSize = 20;
                No_Data_Message.FontWeight = FontWeights.Bold;
                No_Data_Message.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                No_Data_Message.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                No_Data_Holder.Children.Add(No_Data_Mage);
                No_Data_Holder.Children.Add(No_Data_Message);
                Grid.SetRow(No_Data_Mage, 0);
                Grid.SetRow(No_Data_Message, 1);
                Message_Holder.Children.Add(No_Data_Holder);
            }
        }
        /// <summary>
        /// From_Library picks library or shop boxes. Is_Batch_Course is used only by library boxes.
        /// </summary>
        public Book_Package_List_Viewer(List<Models.Course_Data> Book_List, bool From_Library, bool Is_Batch_Course)
        {
            InitializeComponent();
            // Cleared first so only the boxes built from Book_List remain before the empty check
            // runs.
            Item_Holder.Children.Clear();
            if (From_Library)
            {
                Add_My_Course_To_Holder(Book_List, Is_Batch_Course);
            }
            else
            {
                Add_Shop_Courses_To_Holder(Book_List);
            }
            Check_Empty_Data_And_Show_Message();
        }

        private void Add_My_Course_To_Holder(List<Models.Course_Data> Book_List, bool Is_Batch_Course)
        {
            foreach (var item in Book_List)
            {
                // True when mrp is blank or not above zero: "" or "0" give true, "499" or "499.50"
                // give false. This flag also decides the delete button.
                var Validity = String.IsNullOrWhiteSpace(item.mrp) ? true : (double.Parse(item.mrp, CultureInfo.InvariantCulture) > 0 ? false : true);
                // Same cache path scheme as the shop boxes:
                // LocalApplicationData\CacheData\<id>.png.
                var Overlay = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\" + item.id + ".png";
                // Horizontal library boxes are fixed at 290x370 with a 220 body row and use
                // cover_image. Otherwise the box keeps its own size and uses desc_header_image,
                // which is the reverse of the image choice in shop mode.
                if (App.IsLayoutHorizontal == "1")
                {
                    // long.Parse throws on a null or non-integer purchase_date or expiry_date. The
                    // sixth argument is true when the course has at least one price entry.
                    var i = new Controls.My_Course_Item_Box(item.title, long.Parse(item.purchase_date), long.Parse(item.expiry_date), item.cover_image, Overlay, (item.prices.Count > 0), Is_Batch_Course, Validity);
                    i.Margin = new Thickness(5);
                    i.Height = 370;
                    i.Width = 290;
                    i.MinWidth = 0;
                    i.MaxHeight = 370;
                    i.Body_GroundHeight.Height = new GridLength(220);
                    i.Tag = item;
                    i.MouseDown += Book_Item_MouseDown;
                    i.Extend_Validity_Click += Book_Item_Extend_Validity_Click;
                    i.Remove_This_Course_From_Library += Book_Item_Remove_This_Course_From_Library;

                    // The delete button is visible only when isDeleteButtonEnable is "1" and
                    // Validity is true. "0" hides it, and any other value leaves the box's own
                    // default visibility.
                    if (App.isDeleteButtonEnable == "1")
                    {
                        if (Validity)
                        {
                            i.Delete_Button.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            i.Delete_Button.Visibility = Visibility.Hidden;
                        }
                    }
                    if (App.isDeleteButtonEnable == "0")
                    {
                        i.Delete_Button.Visibility = Visibility.Hidden;
                    }
                    Item_Holder.Children.Add(i);
                }
                else
                {
                    // Same wiring as the horizontal branch, without the fixed size or the body row
                    // height.
                    var i = new Controls.My_Course_Item_Box(item.title, long.Parse(item.purchase_date), long.Parse(item.expiry_date), item.desc_header_image, Overlay, (item.prices.Count > 0), Is_Batch_Course, Validity);
                    i.Margin = new Thickness(5);
                    i.Tag = item;
                    i.MouseDown += Book_Item_MouseDown;
                    i.Extend_Validity_Click += Book_Item_Extend_Validity_Click;
                    i.Remove_This_Course_From_Library += Book_Item_Remove_This_Course_From_Library;

                    if (App.isDeleteButtonEnable == "1")
                    {
                        if (Validity)
                        {
                            i.Delete_Button.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            i.Delete_Button.Visibility = Visibility.Hidden;
                        }
                    }
                    if (App.isDeleteButtonEnable == "0")
                    {
                        i.Delete_Button.Visibility = Visibility.Hidden;
                    }
                    Item_Holder.Children.Add(i);
                }

            }
        }

        /// <summary>
        /// Adds a box for every course given, with no duplicate check here; Add_Books filters out
        /// ids already shown before calling this.
        /// </summary>
        private void Add_Shop_Courses_To_Holder(List<Models.Course_Data> Book_List)
        {
            foreach (var item in Book_List)
            {
                var Overlay = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\" + item.id + ".png";

                // Cat_Type "1" wins over IsLayoutHorizontal, and both give the same fixed 290x400
                // box. Prices are parsed as invariant-culture doubles, as in Book_List_Viewer, so a
                // fractional mrp or course_sp such as "499.50" is accepted.
                if (App.Cat_Type == "1")
                {
                    // The seventh argument is false here, where Book_List_Viewer passes
                    // is_purchased == "1".
                    var Item_box = new Controls.Item_Box(item.title, item.is_purchased, double.Parse(item.mrp, CultureInfo.InvariantCulture), double.Parse(item.course_sp, CultureInfo.InvariantCulture), item.desc_header_image, Overlay, false, item.validity, item.extra_json.is_new == "1");
                    Item_box.Margin = new Thickness(5);
                    Item_box.Height = 400;
                    Item_box.Width = 290;
                    Item_box.MinWidth = 0;
                    Item_box.MaxHeight = 400;
                    // The body row takes 240 of the 400 height, and the text part gets the rest.
                    Item_box.Body_GroundHeight.Height = new GridLength(240);
                    Item_box.Body_Ground.MaxWidth = 290;
                    Item_box.Tag = item;
                    Item_box.MouseDown += Book_Item_MouseDown;
                    Item_Holder.Children.Add(Item_box);
                }
                else if (App.IsLayoutHorizontal == "1")
                {
                    var Item_box = new Controls.Item_Box(item.title, item.is_purchased, double.Parse(item.mrp, CultureInfo.InvariantCulture), double.Parse(item.course_sp, CultureInfo.InvariantCulture), item.desc_header_image, Overlay, false, item.validity, item.extra_json.is_new == "1");
                    Item_box.Margin = new Thickness(5);
                    Item_box.Height = 400;
                    Item_box.Width = 290;
                    Item_box.MinWidth = 0;
                    Item_box.MaxHeight = 400;
                    Item_box.Body_GroundHeight.Height = new GridLength(240);
                    Item_box.Body_Ground.MaxWidth = 290;
                    Item_box.Tag = item;
                    Item_box.MouseDown += Book_Item_MouseDown;
                    Item_Holder.Children.Add(Item_box);
                }
                else
                {
                    // The default layout uses cover_image and leaves size to the box, with only
                    // the 5 margin set.
                    var Item_box = new Controls.Item_Box(item.title, item.is_purchased, double.Parse(item.mrp, CultureInfo.InvariantCulture), double.Parse(item.course_sp, CultureInfo.InvariantCulture), item.cover_image, Overlay, false, item.validity, item.extra_json.is_new == "1");
                    Item_box.Margin = new Thickness(5);
                    Item_box.Tag = item;
                    Item_box.MouseDown += Book_Item_MouseDown;
                    Item_Holder.Children.Add(Item_box);
                }


            }
        }

        #region Event_Handler
        public new event EventHandler Extend_Validity_Click;
        private void Book_Item_Extend_Validity_Click(object sender, EventArgs e)
        {
            // Forwards null instead of the box's EventArgs, so handlers get only the sender box.
            Extend_Validity_Click?.Invoke(sender, null);
        }

        public new event EventHandler Book_Click;

        private void Book_Item_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Book_Click?.Invoke(sender, e);
        }

        public event EventHandler Load_More_Data;
        /// <summary>
        /// Fires Load_More_Data when the view sits at the bottom. For example, ScrollableHeight
        /// 1200 and VerticalOffset 1200 fire it. When ScrollableHeight is 0, because all content
        /// fits, nothing fires. It fires on every ScrollChanged while at the bottom, so handlers
        /// can be called more than once.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            double currentVerticalOffset = Scroller.VerticalOffset;
            double maxVerticalOffset = Scroller.ScrollableHeight;
            if (maxVerticalOffset != 0)
            {
                if (maxVerticalOffset < 0 ||
                    currentVerticalOffset == maxVerticalOffset)
                {
                    Load_More_Data?.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// Changes the caller's list. For each shown box, the first course with the same id is
        /// removed, so with boxes 1 and 2 shown and a list of 2 and 3, only 3 is added. Remove with
        /// null returns false when no id matches. Each child is read as Item_Box, the shop box
        /// type.
        /// </summary>
        internal void Add_Books(List<Models.Course_Data> book_List)
        {
            foreach (var item in Item_Holder.Children)
            {
                Models.Course_Data book = (item as Controls.Item_Box).Tag as Models.Course_Data;
                book_List.Remove(book_List.Where(x => x.id == book.id).FirstOrDefault());
            }
            Add_Shop_Courses_To_Holder(book_List);
            Check_Empty_Data_And_Show_Message();
        }
        /// <summary>
        /// Drops all current boxes and rebuilds from the new list, then rechecks the placeholder.
        /// </summary>
        internal void Refresh_Books(List<Models.Course_Data> book_List)
        {
            Item_Holder.Children.Clear();
            Add_Shop_Courses_To_Holder(book_List);
            Check_Empty_Data_And_Show_Message();
        }

        /// <summary>
        /// Raised with the box as sender when a library box asks to remove its course.
        /// </summary>
        public event EventHandler Remove_Course_From_Library;
        private void Book_Item_Remove_This_Course_From_Library(object sender, EventArgs e)
        {
            Remove_Course_From_Library?.Invoke(sender, e);
        }
        #endregion
    }
}
