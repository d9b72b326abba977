using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// The shop filter shown in the filter context menu: a language (with "All", id "-1") and a
    /// price choice. Apply raises Apply_Filter_Clicked and closes the menu.
    /// </summary>
    public partial class Shop_Filters : UserControl
    {
        public event EventHandler Apply_Filter_Clicked;

        private static readonly Course_Language All_Languages = new Course_Language { id = "-1", name = "All" };
        private bool registered;

        public Shop_Filters()
        {
            InitializeComponent();
            Reset_Filter_Selection(new List<Course_Language>());
        }

        /// <summary>
        /// The applied choices. They are plain values, not read from the controls, because the
        /// shop's worker thread reads them (Get_Course_List_With_Filters).
        /// </summary>
        public Course_Language Selected_Language { get; private set; } = All_Languages;

        /// <summary>-1 any price, 0 free, 1 paid.</summary>
        public int Course_Type { get; private set; } = -1;

        /// <summary>
        /// Selects "All" language and any price; with a list, the language choices are replaced
        /// by it first.
        /// </summary>
        public void Reset_Filter_Selection(List<Course_Language> languages = null)
        {
            if (languages != null)
            {
                Language_List.ItemsSource = new[] { All_Languages }.Concat(languages).ToList();
            }
            Language_List.SelectedIndex = 0;
            Any_Price.IsChecked = true;
            Selected_Language = All_Languages;
            Course_Type = -1;
        }

        /// <summary>False on the first call after creation or Unregister, true afterwards.</summary>
        public bool Is_Registered()
        {
            bool was_registered = registered;
            registered = true;
            return was_registered;
        }

        /// <summary>Drops the handler and selects "All" language and any price again.</summary>
        public void Unregister()
        {
            registered = false;
            Apply_Filter_Clicked = null;
            Reset_Filter_Selection();
        }

        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            Selected_Language = Language_List.SelectedItem as Course_Language ?? All_Languages;
            Course_Type = Free_Price.IsChecked == true ? 0 : Paid_Price.IsChecked == true ? 1 : -1;
            if (TemplatedParent is ContextMenu menu)
            {
                menu.IsOpen = false;
            }
            Apply_Filter_Clicked?.Invoke(this, e);
        }
    }
}
