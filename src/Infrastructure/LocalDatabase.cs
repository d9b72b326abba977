/*
 * Stores the user's offline videos and library courses in two SQLite tables. The constructor
 * creates the tables, and every method opens a fresh connection through Open and disposes it
 * before returning. Each statement binds its values through Command from name and value pairs. No
 * transactions are used, so multi-step methods can stop partway when a step throws.
 */
using System.Data.SQLite;
using System.IO;

namespace WelneNia
{
    /// <summary>
    /// The user's offline videos and library courses, kept in a SQLite file.
    /// </summary>
    public class LocalDatabase
    {
        /// <summary>
        /// "Data Source=" followed by the path given to the constructor; each Open builds a new
        /// connection from it.
        /// </summary>
        private readonly string Connection_String;

        public LocalDatabase(string db_path)
        {
            Connection_String = "Data Source=" + db_path;
            // Rows are keyed only by the generated id, so the same user_id and video_id can appear
            // in more than one row.
            Execute("CREATE TABLE IF NOT EXISTS Offline_Video (id INTEGER PRIMARY KEY AUTOINCREMENT, user_id TEXT, video_id TEXT, title TEXT, file_path TEXT, status TEXT)");
            // The composite key allows one row per user and course pair, which Insert_Course_Data
            // relies on to replace rather than add. Dates and flags are stored as the text they
            // are given.
            Execute("CREATE TABLE IF NOT EXISTS Library (user_id TEXT, course_id TEXT, expiry_date TEXT, purchase_date TEXT, validity TEXT, is_purchased TEXT, title TEXT, PRIMARY KEY (user_id, course_id))");
        }

        public int Get_Offline_Video_Count_By_Underprocessing_User_ID(string user_id, string status)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = Command(connection, "SELECT COUNT(*) FROM Offline_Video WHERE user_id = @user_id AND status = @status", "@user_id", user_id, "@status", status))
            {
                // COUNT(*) comes back as a 64-bit value and is narrowed to int; it is 0 when no
                // rows match.
                return System.Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Deletes the user's videos in that status: their files on disk and their rows.
        /// </summary>
        public void Delete_OfflineIncomlete_Video_File(string user_id, string status)
        {
            using (SQLiteConnection connection = Open())
            {
                // Files are removed first, while the paths can still be read; the reader is
                // disposed before the DELETE below runs. If File.Delete throws, for example on a
                // file that is in use, the method stops and every row stays in the table.
                using (SQLiteCommand command = Command(connection, "SELECT file_path FROM Offline_Video WHERE user_id = @user_id AND status = @status", "@user_id", user_id, "@status", status))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A NULL or empty path, or a file that is already gone, is skipped, but
                        // its row is still deleted below.
                        string file_path = reader.IsDBNull(0) ? null : reader.GetString(0);
                        if (!string.IsNullOrEmpty(file_path) && File.Exists(file_path))
                        {
                            File.Delete(file_path);
                        }
                    }
                }
                // Uses the same filter as the select, so every row read above is removed,
                // including those whose files did not exist.
                using (SQLiteCommand command = Command(connection, "DELETE FROM Offline_Video WHERE user_id = @user_id AND status = @status", "@user_id", user_id, "@status", status))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public bool IfLibraryDataExist(string user_id, string course_id)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = Command(connection, "SELECT COUNT(*) FROM Library WHERE user_id = @user_id AND course_id = @course_id", "@user_id", user_id, "@course_id", course_id))
            {
                // True for any match; the primary key limits the count to 0 or 1.
                return System.Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        public void Insert_Course_Data(string user_id, string course_id, string expiry_date, string purchase_date, string validity, string is_purchased, string title)
        {
            // INSERT OR REPLACE overwrites the whole row when the pair already exists. A null
            // argument is stored as NULL through Command.
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = Command(connection, "INSERT OR REPLACE INTO Library (user_id, course_id, expiry_date, purchase_date, validity, is_purchased, title) VALUES (@user_id, @course_id, @expiry_date, @purchase_date, @validity, @is_purchased, @title)",
                "@user_id", user_id, "@course_id", course_id, "@expiry_date", expiry_date, "@purchase_date", purchase_date, "@validity", validity, "@is_purchased", is_purchased, "@title", title))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a statement without parameters; only the constructor uses it.
        /// </summary>
        private void Execute(string sql)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = Command(connection, sql))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it, as every method here
        /// does with using.
        /// </summary>
        private SQLiteConnection Open()
        {
            SQLiteConnection connection = new SQLiteConnection(Connection_String);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A command on the connection with its values given as name, value pairs.
        /// </summary>
        private static SQLiteCommand Command(SQLiteConnection connection, string sql, params object[] name_values)
        {
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            // name_values alternates a name and a value, so it must have an even length; an odd
            // length makes name_values[i + 1] throw. For example, ("@a", "x", "@b", null) binds @a
            // to "x" and @b to SQL NULL, and an empty array binds nothing.
            for (int i = 0; i < name_values.Length; i += 2)
            {
                // A null value is replaced by DBNull.Value so that the parameter binds as SQL
                // NULL.
                command.Parameters.AddWithValue((string)name_values[i], name_values[i + 1] ?? System.DBNull.Value);
            }
            return command;
        }
    }
}
