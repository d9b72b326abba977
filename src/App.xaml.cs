using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using WelneNia.Models;

namespace WelneNia
{
    /// <summary>
    /// Start-up: loads the client details shipped beside the program, builds the cache and the
    /// local database, and holds the values the windows share.
    /// </summary>
    public partial class App : Application
    {
        public static Client_details clientdetails;
        public static Cache_Management Cache_Management;
        public static LocalDatabase localDatabase;
        public static bool Staging = false;
        public static bool Offline_Application = false;
        public static string Version = "1.0.0";
        public static UIElement Offline_File_Downloader;
        public static List<Position_Data> Position_list = new List<Position_Data>();
        /// <summary>
        /// What the web page windows and views create their WebView2 with: the browser data goes
        /// under %LOCALAPPDATA%, since the program's folder (WebView2's default) may be read-only.
        /// </summary>
        public static CoreWebView2CreationProperties Web_View_Properties;

        public static string User_ID = "", User_Name = "", mobile_number = "", PurchaseDate = "", folder_id = "0";
        public static string Cat_Type = "0", IsLayoutHorizontal = "0", Downloads = "0", isPinEnable = "0", isDeleteButtonEnable = "0", isSubjectLayoutGrid = "0", in_app_pdf_download = "0";
        public static string chat_message_PDF_URL = "", chat_message_Link_URL = "", pdf_Name = "", link_Name = "";
        public static bool pdf_click, upload_check, isSubjectSkip, Attempted_Upvotes_Count, Unpvotes_Attempted;

        /// <summary>
        /// The server's clock, shifted by +5:30 as the platform's times are.
        /// </summary>
        public static DateTimeOffset Server_Time
        {
            get { return DateTimeOffset.UtcNow.AddHours(5).AddMinutes(30); }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string App_Folder = AppDomain.CurrentDomain.BaseDirectory;
            string Data_Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CacheData");
            Directory.CreateDirectory(Data_Folder);
            clientdetails = JsonConvert.DeserializeObject<Client_details>(File.ReadAllText(Path.Combine(App_Folder, "client_details.json")));
            // The S3 client reads its endpoint from the environment: uploads go to the server in use.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", clientdetails.S3_Endpoint_URL);
            Cache_Management = new Cache_Management(Data_Folder);
            localDatabase = new LocalDatabase(Path.Combine(Data_Folder, "local.db"));
            Offline_File_Downloader = new Data_not_found
            {
                img = { Source = Helper.GetImageFromResource("Images/No_Data.png"), Width = 200, Height = 200 },
                message = { Text = "Nothing has been downloaded yet.", FontSize = 20, FontWeight = FontWeights.Bold }
            };
            Web_View_Properties = new CoreWebView2CreationProperties { UserDataFolder = Path.Combine(Data_Folder, "WebView2") };
            LibVLCSharp.Shared.Core.Initialize();
            base.OnStartup(e);
        }
    }
}
