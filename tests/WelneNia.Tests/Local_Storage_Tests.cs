/*
 * Checks the local storage used on exit, on sign-out and in the library: the SQLite-backed
 * LocalDatabase and the file-backed Cache_Management, each pointed at a fresh temporary folder.
 * Offline download rows are inserted directly with SQL so the test controls their user and status.
 * Those rows are then counted and deleted through LocalDatabase. The cache tests build a filled
 * Cache_Management and change it through its methods. Many of them then open a new instance on the
 * same folder to see what was written to disk and what gets thrown away.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using WelneNia;
using WelneNia.Models;
using Xunit;

namespace WelneNia.Tests
{
    /// <summary>
    /// The exit, sign-out and My Library jobs rest on LocalDatabase and Cache_Management.
    /// </summary>
    public class Local_Storage_Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own empty
        /// folder.
        /// </summary>
        private readonly string Folder = Directory.CreateTempSubdirectory("welnenia_").FullName;

        public void Dispose()
        {
            // Pooled SQLite connections can keep the database file open, and clearing the pools
            // first lets the folder be deleted.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Writes straight into Offline_Video and bypasses LocalDatabase. In each use a
        /// LocalDatabase on the same file is created first, and that is expected to create the
        /// table.
        /// </summary>
        private void Add_Offline_Video(string db, string user_id, string status, string file_path)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db))
            {
                connection.Open();
                var command = new SQLiteCommand("INSERT INTO Offline_Video (user_id, status, file_path) VALUES (@u, @s, @f)", connection);
                command.Parameters.AddWithValue("@u", user_id);
                command.Parameters.AddWithValue("@s", status);
                command.Parameters.AddWithValue("@f", file_path);
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Exit_Removes_Only_The_Users_Unfinished_Downloads()
        {
            string db = Path.Combine(Folder, "local.db");
            var database = new LocalDatabase(db);
            string partial = Path.Combine(Folder, "partial.mp4");
            File.WriteAllText(partial, "x");
            Add_Offline_Video(db, "7", "Processing", partial);
            Add_Offline_Video(db, "7", "Completed", Path.Combine(Folder, "done.mp4"));
            // User 8 has a Processing row too, and it must survive the deletion of user 7's rows.
            Add_Offline_Video(db, "8", "Processing", null);

            Assert.Equal(1, database.Get_Offline_Video_Count_By_Underprocessing_User_ID("7", "Processing"));
            // Expected to remove user 7's Processing rows together with their files on disk, while
            // leaving the other statuses and the other users alone.
            database.Delete_OfflineIncomlete_Video_File("7", "Processing");

            Assert.Equal(0, database.Get_Offline_Video_Count_By_Underprocessing_User_ID("7", "Processing"));
            Assert.Equal(1, database.Get_Offline_Video_Count_By_Underprocessing_User_ID("7", "Completed"));
            Assert.Equal(1, database.Get_Offline_Video_Count_By_Underprocessing_User_ID("8", "Processing"));
            Assert.False(File.Exists(partial));
        }

        [Fact]
        public void Library_Rows_Are_Kept_Per_User_And_Survive_A_Restart()
        {
            string db = Path.Combine(Folder, "local.db");
            // The row is inserted through one instance and looked up through a second instance on
            // the same file, which shows it is stored on disk and not only in memory. A lookup
            // must match both the user id and the course id.
            new LocalDatabase(db).Insert_Course_Data("7", "101", "1900000000", "1700000000", "365", "1", "It's a course");

            var reopened = new LocalDatabase(db);
            Assert.True(reopened.IfLibraryDataExist("7", "101"));
            Assert.False(reopened.IfLibraryDataExist("8", "101"));
            Assert.False(reopened.IfLibraryDataExist("7", "102"));
        }

        /// <summary>
        /// Builds a cache for user 7 with two unpurchased shop courses, library courses 101 and
        /// 103, and one cached layer for course 101. The tests below reshape this starting state.
        /// </summary>
        private static Cache_Management Filled_Cache(string folder)
        {
            var cache = new Cache_Management(folder);
            cache.User_Profile = new User_Data { id = "7" };
            cache.Shop_Data.Add(new Course_Data { id = "101", is_purchased = "0" });
            cache.Shop_Data.Add(new Course_Data { id = "102", is_purchased = "0" });
            cache.My_Library_Data = new List<Course_Data> { new Course_Data { id = "101" }, new Course_Data { id = "103" } };
            cache.Cache_Layer_Data_List.Add(new Cache_Layer_Data { Course_ID = 101 });
            return cache;
        }

        [Fact]
        public void Removing_A_Course_Drops_It_From_Library_And_Marks_It_Not_Purchased()
        {
            var cache = Filled_Cache(Folder);
            cache.Shop_Data[0].is_purchased = "1";
            var details = new Course_Detail { id = "101", is_purchased = "1" };
            // Adds two detail entries for course 101: this one stands alone, and the next one sits
            // inside parent course 107. Only the standalone entry is expected to be reset to not
            // purchased.
            cache.Course_Details_Cache_List.Add(new Course_Details_Cache { Course_ID = 101, Course_Details_Data = new Course_Details_Data { course_detail = details } });
            var in_combo = new Course_Detail { id = "101", is_purchased = "1" };
            cache.Course_Details_Cache_List.Add(new Course_Details_Cache { Course_ID = 101, Parent_Course_ID = 107, Course_Details_Data = new Course_Details_Data { course_detail = in_combo } });
            // The course should leave the library but stay in the shop, with is_purchased set back
            // to 0.
            cache.Delete_Course("101");
            Assert.Equal(new[] { "103" }, cache.My_Library_Data.ConvertAll(c => c.id));
            Assert.Equal(new[] { "101", "102" }, cache.Shop_Data.ConvertAll(c => c.id));
            Assert.Equal("0", cache.Shop_Data.Find(c => c.id == "101").is_purchased);
            Assert.Equal("0", details.is_purchased);
            Assert.Equal("1", in_combo.is_purchased);
        }

        [Fact]
        public void Clear_Cache_Forgets_Fetched_Data_But_Keeps_The_User()
        {
            var cache = Filled_Cache(Folder);
            // The signed-in user must outlive the clear, while all fetched data is dropped.
            cache.Clear_Cache();
            Assert.Null(cache.My_Library_Data);
            Assert.Empty(cache.Shop_Data);
            Assert.Empty(cache.Cache_Layer_Data_List);
            Assert.Equal("7", cache.User_Profile.id);
        }

        [Fact]
        public void Saved_Cache_Is_Read_Back_Until_Cleared_From_Disk()
        {
            var cache = Filled_Cache(Folder);
            var topic = new Course_Master_Data { layer = "3" };
            topic.list.Add(new Shop_Course_Content { id = "5018" });
            // This second layer entry carries a typed Layer_Data. Reading it back as
            // Course_Master_Data checks that the saved form keeps the concrete type and not only
            // the fields.
            cache.Cache_Layer_Data_List.Add(new Cache_Layer_Data { Course_ID = 101, Page_Number = 2, Layer_Data = topic });
            cache.Save_Data_To_Local();
            // A new instance on the same folder loads whatever Save_Data_To_Local wrote.
            var reread = new Cache_Management(Folder);
            Assert.Equal(2, reread.Shop_Data.Count);
            Assert.Equal(2, reread.My_Library_Data.Count);
            var layer_data = Assert.IsType<Course_Master_Data>(reread.Cache_Layer_Data_List[1].Layer_Data);
            Assert.Equal("5018", Assert.Single(layer_data.list).id);

            // Unlike Clear_Cache, this call is expected to remove the saved data as well, so a
            // fresh instance starts with an empty shop.
            reread.ClearCacheData();
            Assert.Empty(new Cache_Management(Folder).Shop_Data);
        }

        [Fact]
        public void Saved_Cache_Is_Dropped_When_The_Server_Changed_Since()
        {
            var cache = Filled_Cache(Folder);
            // Last_Change_Time is saved along with the data. A reader whose value differs, 100
            // against 200 here, is expected to drop the loaded library and shop.
            cache.Change_Decting_Data = new Change_Decting_Data { Last_Change_Time = "100" };
            cache.Save_Data_To_Local();
            var same = new Cache_Management(Folder);
            // Change_Decting_Data is set after construction, so the comparison with the saved time
            // has to happen when it is set or later, not in the constructor.
            same.Change_Decting_Data = new Change_Decting_Data { Last_Change_Time = "100" };
            Assert.Equal(2, same.My_Library_Data.Count);
            var changed = new Cache_Management(Folder);
            changed.Change_Decting_Data = new Change_Decting_Data { Last_Change_Time = "200" };
            Assert.Null(changed.My_Library_Data);
            Assert.Empty(changed.Shop_Data);
        }

        [Fact]
        public void Purchase_Marks_The_Shop_Course_And_Reloads_The_Library()
        {
            var cache = Filled_Cache(Folder);
            // Buying course 102 should change only that shop entry and null My_Library_Data, which
            // leaves the library to be loaded again.
            cache.Course_Purchased("102");
            Assert.Equal("1", cache.Shop_Data.Find(c => c.id == "102").is_purchased);
            Assert.Equal("0", cache.Shop_Data.Find(c => c.id == "101").is_purchased);
            Assert.Null(cache.My_Library_Data);
        }
    }
}
