using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WelneNia.Models;

namespace WelneNia
{
    /// <summary>
    /// The data the dashboard has already fetched, kept in memory and saved to a JSON file in the
    /// cache folder so the next start can reuse it.
    /// </summary>
    public class Cache_Management
    {
        public User_Data User_Profile { get; set; }
        /// <summary>
        /// The server's last change time, set at start-up: when it differs from the one the cache
        /// was kept with, the fetched lists are out of date and are forgotten.
        /// </summary>
        public Change_Decting_Data Change_Decting_Data
        {
            get;
            set
            {
                if (field != null && value != null && field.Last_Change_Time != value.Last_Change_Time)
                {
                    Clear_Cache();
                }
                field = value;
            }
        }
        public List<Course_Language_Subject_Type_Filters> Course_Language_Subject_Type_Filters_List { get; set; } = new List<Course_Language_Subject_Type_Filters>();
        public List<Shop_Course_Data_Filter> Shop_Course_Data_Filters_List { get; set; } = new List<Shop_Course_Data_Filter>();
        public List<Course_Data> Shop_Data { get; set; } = new List<Course_Data>();
        public List<Course_Data> My_Library_Data { get; set; }
        public Master_Hit_Content_Data Master_Hit_Content_Data { get; set; }
        public List<Cache_Layer_Data> Cache_Layer_Data_List { get; set; } = new List<Cache_Layer_Data>();
        public List<Course_Details_Cache> Course_Details_Cache_List { get; set; } = new List<Course_Details_Cache>();

        private string Cache_File;

        // Cache_Layer_Data.Layer_Data is declared object: the saved file names its type, so it is
        // read back as the Course_Master_Data or List<Course_Data> it was saved as.
        private static readonly JsonSerializerSettings Cache_File_Settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace, TypeNameHandling = TypeNameHandling.Auto };

        /// <summary>
        /// Reads the cache saved in Cache_Folder, if there is one.
        /// </summary>
        public Cache_Management(string Cache_Folder)
        {
            Cache_File = Path.Combine(Cache_Folder, "cache_data.json");
            if (File.Exists(Cache_File))
            {
                JsonConvert.PopulateObject(File.ReadAllText(Cache_File), this, Cache_File_Settings);
            }
        }

        /// <summary>
        /// Forgets every fetched list; the user profile and the change data stay.
        /// </summary>
        public void Clear_Cache()
        {
            Course_Language_Subject_Type_Filters_List.Clear();
            Shop_Course_Data_Filters_List.Clear();
            Shop_Data.Clear();
            My_Library_Data = null;
            Master_Hit_Content_Data = null;
            Cache_Layer_Data_List.Clear();
            Course_Details_Cache_List.Clear();
        }

        public void Save_Data_To_Local()
        {
            if (Cache_File != null)
            {
                File.WriteAllText(Cache_File, JsonConvert.SerializeObject(this, Cache_File_Settings));
            }
        }

        /// <summary>
        /// Removes the saved cache file; what is in memory stays.
        /// </summary>
        public void ClearCacheData()
        {
            if (Cache_File != null && File.Exists(Cache_File))
            {
                File.Delete(Cache_File);
            }
        }

        /// <summary>
        /// Drops the course from the library list and marks it not purchased in the shop and in its
        /// own cached details (not those under a combo), so the shop offers it again.
        /// </summary>
        public void Delete_Course(string course_id)
        {
            My_Library_Data?.RemoveAll(c => c.id == course_id);
            Mark_Purchased(course_id, "0");
        }

        /// <summary>
        /// Marks the course purchased wherever it is cached, and drops the library list so the
        /// next visit fetches it with the new course.
        /// </summary>
        public void Course_Purchased(string course_id)
        {
            Mark_Purchased(course_id, "1");
            My_Library_Data = null;
        }

        /// <summary>
        /// Sets is_purchased of the course in the shop's list and in its cached details. Marking
        /// it "0" leaves the details cached under a combo (Parent_Course_ID not 0), which the user
        /// still owns.
        /// </summary>
        private void Mark_Purchased(string course_id, string is_purchased)
        {
            foreach (Course_Data course in Shop_Data.Where(c => c.id == course_id))
            {
                course.is_purchased = is_purchased;
            }
            foreach (Course_Details_Cache details in Course_Details_Cache_List.Where(c => c.Course_Details_Data?.course_detail?.id == course_id && (is_purchased != "0" || c.Parent_Course_ID == 0)))
            {
                details.Course_Details_Data.course_detail.is_purchased = is_purchased;
            }
        }
    }
}
