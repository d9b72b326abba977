using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelneNia.Controls;
using WelneNia.Models;

namespace WelneNia.Partial_View
{
    /// <summary>
    /// The course page: header picture, title, buy or add-to-library button, and a content area
    /// filled by whichever list the Dashboard sets (contents, FAQ, combo courses, folder,
    /// overview, PDFs). Each item is a Grid tagged with the item's id whose first child is a
    /// Shop_Resource_Viewer tagged with the item; clicking it raises the event for its kind with
    /// the Grid as sender (a PDF of a PDF list opens in a viewer instead).
    /// </summary>
    public partial class Book_Details_Viewer : UserControl
    {
        public event EventHandler Resource_Click;
        public event EventHandler folder_Click;
        public event EventHandler folder_Resource_Click;
        public event EventHandler Combo_Click;
        public event EventHandler Purchase_Course_Click;
        public event EventHandler Add_To_Library_Click;
        public event EventHandler pdfResourceClick;
        public event EventHandler Load_More_Data;

        private readonly string local_image_path;
        private readonly string desc_header_image;
        private bool is_purchased;
        private bool is_in_library;

        public Course_Details_Data Course_Details { get; set; }
        public Tile Loaded_With_Tile { get; set; }
        /// <summary>1 = content of a tile, 2 = a drill-down layer.</summary>
        public int Page_Loaded_Type { get; set; }

        public Course_Master_Data Course_Master_Data
        {
            get;
            set { field = value; Show_Rows(value.list.Select(Content_Row)); }
        }

        public List<Course_FAQ_Data> Course_FAQ
        {
            get;
            set
            {
                field = value;
                Show_Rows(value.Select(faq => Text_Row(new Expander { Header = faq.question, Content = new TextBlock { Text = faq.description, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(20, 5, 5, 5) } })));
            }
        }

        public List<Course_Data> Combo_Course_List
        {
            get;
            set { field = value; Show_Rows(value.Select(course => Item_Row(course.id, new Shop_Resource_Viewer(course, course.title, "Course", course.cover_image)))); }
        }

        /// <summary>Folders first, then the files of the folder.</summary>
        public Folder_data Folder_Data_Details
        {
            get;
            set
            {
                field = value;
                Show_Rows((value.folders ?? new List<FolderResult>()).Select(folder => Item_Row(folder.id, new Shop_Resource_Viewer(folder, folder.title, "Folder", null)))
                    .Concat((value.files ?? new List<FileResult>()).Select(Content_Row)));
            }
        }

        public Course_Overview_Data Course_OverView
        {
            get;
            set { field = value; Show_Rows(new[] { Text_Row(new TextBlock { Text = value.description, TextWrapping = TextWrapping.Wrap }) }); }
        }

        /// <summary>
        /// Each PDF opens here in a viewer: the Dashboard shows the list on a copy of its second
        /// viewer, which it wires for pdfResourceClick only.
        /// </summary>
        public List<NewPdfData> pdfListData
        {
            get;
            set { field = value; Show_Rows(value.Select(pdf => Item_Row(pdf.id, new Shop_Resource_Viewer(pdf, pdf.title, "PDF", pdf.thumbnail_url)))); }
        }

        /// <summary>
        /// is_purchased hides the buy button, is_in_library the add button (the Dashboard passes
        /// the same flag for both). desc_header_image is the header picture; without it the one
        /// in the course details is used, and a picture saved at local_image_path wins over both.
        /// </summary>
        public Book_Details_Viewer(Course_Details_Data course_details, string local_image_path, bool is_purchased, bool is_in_library, string desc_header_image = null)
        {
            InitializeComponent();
            Course_Details = course_details;
            this.local_image_path = local_image_path;
            this.desc_header_image = desc_header_image;
            this.is_purchased = is_purchased;
            this.is_in_library = is_in_library;
            Course_Title.Text = course_details.course_detail.title;
            Book_Image.Source = Helper.Get_Image_Source(desc_header_image ?? course_details.course_detail.desc_header_image, local_image_path);
            Show_Buttons();
        }

        /// <summary>
        /// A new viewer with the same course, header size and event subscribers, and no content.
        /// </summary>
        public Book_Details_Viewer Clone()
        {
            var clone = new Book_Details_Viewer(Course_Details, local_image_path, is_purchased, is_in_library, desc_header_image);
            clone.Book_Image.Margin = Book_Image.Margin;
            clone.Book_Image.Height = Book_Image.Height;
            clone.Book_Image.Width = Book_Image.Width;
            clone.Book_Image.MinWidth = Book_Image.MinWidth;
            clone.Book_Image.MaxHeight = Book_Image.MaxHeight;
            clone.Resource_Click = Resource_Click;
            clone.folder_Click = folder_Click;
            clone.folder_Resource_Click = folder_Resource_Click;
            clone.Combo_Click = Combo_Click;
            clone.Purchase_Course_Click = Purchase_Course_Click;
            clone.Add_To_Library_Click = Add_To_Library_Click;
            clone.pdfResourceClick = pdfResourceClick;
            clone.Load_More_Data = Load_More_Data;
            return clone;
        }

        public void Change_Book_Purchase_Status()
        {
            is_purchased = true;
            is_in_library = true;
            Show_Buttons();
        }

        /// <summary>A blank, non-numeric or non-positive mrp is a free course: add, not buy.</summary>
        private void Show_Buttons()
        {
            bool free = !double.TryParse(Course_Details.course_detail.mrp, out double mrp) || mrp <= 0;
            Purchase_Button.Visibility = !is_purchased && !free ? Visibility.Visible : Visibility.Collapsed;
            Add_To_Library_Button.Visibility = !is_in_library && free ? Visibility.Visible : Visibility.Collapsed;
            Purchased_Text.Visibility = is_purchased ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Show_Rows(IEnumerable<Grid> rows)
        {
            Content_Holder.Children.Clear();
            foreach (Grid row in rows)
            {
                Content_Holder.Children.Add(row);
            }
        }

        /// <summary>
        /// The row's Tag is the id string itself: the Dashboard finds a video's row by reference.
        /// </summary>
        private Grid Item_Row(string id, Shop_Resource_Viewer viewer)
        {
            Grid row = new Grid { Tag = id, Background = Brushes.Transparent, Cursor = Cursors.Hand, Margin = new Thickness(0, 0, 0, 6) };
            row.Children.Add(viewer);
            row.MouseLeftButtonUp += Item_Row_Click;
            return row;
        }

        /// <summary>
        /// Course videos carry a button that asks for their PDFs; App.pdf_click makes the Dashboard
        /// show them on its PDF page.
        /// </summary>
        private Grid Content_Row(Content_Item item)
        {
            Grid row = Item_Row(item.id, new Shop_Resource_Viewer(item));
            if (item is Shop_Course_Content && (item.file_type == "3" || item.file_type == "10"))
            {
                Button pdf_button = new Button { Content = "PDFs", Tag = item, Padding = new Thickness(10, 3, 10, 3), Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                pdf_button.Click += (sender, e) =>
                {
                    App.pdf_click = true;
                    pdfResourceClick?.Invoke(sender, e);
                };
                row.Children.Add(pdf_button);
            }
            return row;
        }

        private static Grid Text_Row(UIElement content)
        {
            Grid row = new Grid { Margin = new Thickness(0, 0, 0, 6) };
            row.Children.Add(content);
            return row;
        }

        private void Item_Row_Click(object sender, MouseButtonEventArgs e)
        {
            object item = ((sender as Grid).Children[0] as Shop_Resource_Viewer).Tag;
            if (item is NewPdfData pdf)
            {
                new Web_Link_Viewer(pdf.title, pdf.file_url + "#toolbar=0", false) { Owner = Window.GetWindow(this), Topmost = true }.ShowDialog();
                return;
            }
            EventHandler handler = item is FolderResult ? folder_Click : item is FileResult ? folder_Resource_Click : item is Course_Data ? Combo_Click : Resource_Click;
            handler?.Invoke(sender, e);
        }

        private void Purchase_Button_Click(object sender, RoutedEventArgs e)
        {
            Purchase_Course_Click?.Invoke(this, e);
        }

        private void Add_To_Library_Button_Click(object sender, RoutedEventArgs e)
        {
            Add_To_Library_Click?.Invoke(this, e);
        }

        private void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (Resource_List_Viewer.Reached_End(e))
            {
                Load_More_Data?.Invoke(this, e);
            }
        }
    }
}
