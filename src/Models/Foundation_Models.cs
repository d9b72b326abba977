// Area 1 models: client settings, API envelope, catalogue, course and cache data.
using System.Collections.Generic;
using Amazon;
using Newtonsoft.Json;

namespace WelneNia.Models
{
    /// <summary>
    /// A settings bag read from JSON, holding theme colours, storage and Firebase settings, contact
    /// details and policy links as raw strings. The only derived member is S3_Region.
    /// </summary>
    public class Client_details
    {
        public string primarycolor { get; set; }
        public string secondarycolor { get; set; }
        public string foreground_color_1 { get; set; }
        public string complementary_color { get; set; }
        public string version { get; set; }
        public string logopath { get; set; }
        public string appid { get; set; }
        public string firebaseurl { get; set; }
        public string Firebasekey { get; set; }
        public string Bucket_Name { get; set; }
        public string Cognito_ID { get; set; }
        public string CloudFront_URL { get; set; }
        public string acesskey { get; set; }
        public string secretkey { get; set; }
        public string termsandservice { get; set; }
        public string faqs { get; set; }
        public string privacypolicy { get; set; }
        public string offlinebatch { get; set; }
        public string drmplayerurl { get; set; }
        public string primary_mobileNo { get; set; }
        public string secondary_mobileNo { get; set; }
        public string contact_email { get; set; }
        public string contact_address { get; set; }
        public string Companyname { get; set; }
        public string S3_Region_Name { get; set; }
        public string S3_Endpoint_URL { get; set; }
        /// <summary>
        /// S3_Region is computed, so Newtonsoft leaves it out of serialized JSON; only
        /// S3_Region_Name is stored.
        /// </summary>
        [JsonIgnore]
        public RegionEndpoint S3_Region
        {
            // A null, empty or whitespace name gives null instead of calling GetBySystemName, so
            // callers must handle a missing region. A name such as "ap-south-1" is looked up as
            // given.
            get { return string.IsNullOrWhiteSpace(S3_Region_Name) ? null : RegionEndpoint.GetBySystemName(S3_Region_Name); }
        }
    }

    /// <summary>
    /// The common reply envelope. data stays an untyped object so each caller converts it to the
    /// shape its endpoint returns.
    /// </summary>
    public class API_Response
    {
        public bool status { get; set; }
        public object data { get; set; }
        /// <summary>
        /// Defaults to "" so a reply without a message field leaves an empty string rather than
        /// null.
        /// </summary>
        public string message { get; set; } = "";
        public int limit { get; set; }
        public string cd_time { get; set; }
    }

    /// <summary>
    /// Prices, flags and dates arrive as strings; only sub_cat_id is numeric.
    /// </summary>
    public class Course_Data
    {
        public string id { get; set; }
        public string title { get; set; }
        public string mrp { get; set; }
        public string course_sp { get; set; }
        public string cover_image { get; set; }
        public string desc_header_image { get; set; }
        public string validity { get; set; }
        public string is_purchased { get; set; }
        public string purchase_date { get; set; }
        public string expiry_date { get; set; }
        public string txn_id { get; set; }
        public string batch_id { get; set; }
        public string type_id { get; set; }
        public string lang_id { get; set; }
        public int sub_cat_id { get; set; }
        public Course_Extra_Json extra_json { get; set; }
        /// <summary>
        /// Starts as an empty list, so a reply that omits prices still leaves a usable list.
        /// </summary>
        public List<object> prices { get; set; } = new List<object>();
    }

    public class Course_Extra_Json
    {
        public string is_new { get; set; }
    }

    public class User_Data
    {
        public string id { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }
        public string email { get; set; }
        public string profile_picture { get; set; }
    }

    public class Change_Decting_Data
    {
        public string Last_Change_Time { get; set; }
        public API_Version_Data API_Version_Data { get; set; }
    }

    /// <summary>
    /// Has no properties, so by default Newtonsoft drops whatever fields arrive under this key.
    /// </summary>
    public class API_Version_Data
    {
    }

    public class Course_Language_Subject_Type_Filters
    {
        public int Sub_Cat_ID { get; set; }
        public Course_Filter_Data Course_Filter_Data { get; set; }
    }

    public class Course_Filter_Data
    {
        public List<Course_Language> languages { get; set; }
    }

    public class Course_Language
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Paging state for one sub-category's shop listing: the next page number (starting at 1), a
    /// completed flag, one sub filter per course type, and filters per language and payment type.
    /// </summary>
    public class Shop_Course_Data_Filter
    {
        public int Sub_Cat_Id { get; set; }
        public bool Is_Loading_Completed { get; set; }
        public int Page_Number { get; set; } = 1;
        public List<Shop_Course_Data_Sub_Filter> Shop_Course_Data_Sub_Filter_List { get; set; } = new List<Shop_Course_Data_Sub_Filter>();
        public List<Shop_Course_Language_Price_Filter> Shop_Course_Language_Price_Filter_List { get; set; } = new List<Shop_Course_Language_Price_Filter>();

        public Shop_Course_Data_Filter()
        {
        }

        /// <summary>
        /// Adds one sub filter per id, in order and not yet completed. For example (5, [1, 2])
        /// gives Sub_Cat_Id 5 with entries for types 1 and 2. Duplicate ids give duplicate entries,
        /// a null list throws in the foreach, and the language/price list stays empty.
        /// </summary>
        public Shop_Course_Data_Filter(int sub_cat_id, List<int> course_type_ids)
        {
            Sub_Cat_Id = sub_cat_id;
            foreach (var course_type in course_type_ids)
            {
                Shop_Course_Data_Sub_Filter_List.Add(new Shop_Course_Data_Sub_Filter { Course_Type = course_type });
            }
        }
    }

    public class Shop_Course_Data_Sub_Filter
    {
        public int Course_Type { get; set; }
        public bool Is_Loading_Completed { get; set; }
    }

    /// <summary>
    /// Paging state for one combination of course type, language and payment type; Page_Number
    /// starts at 1.
    /// </summary>
    public class Shop_Course_Language_Price_Filter
    {
        public int Course_Type { get; set; }
        public int Language_ID { get; set; }
        public int Payment_Type { get; set; }
        public int Page_Number { get; set; } = 1;
        public bool Is_Loading_Completed { get; set; }

        public Shop_Course_Language_Price_Filter()
        {
        }

        public Shop_Course_Language_Price_Filter(int course_type, int language_id, int payment_type)
        {
            Course_Type = course_type;
            Language_ID = language_id;
            Payment_Type = payment_type;
        }
    }

    /// <summary>
    /// The master data reply: master categories, all categories, course types and the feature
    /// settings.
    /// </summary>
    public class Master_Hit_Content_Data
    {
        public List<MasterCat> master_cat { get; set; }
        public List<AllCat> all_cat { get; set; }
        public List<CourseTypeMaster> course_type_master { get; set; }
        public Master_Settings settings { get; set; }
    }

    public class MasterCat
    {
        public string id { get; set; }
        public string name { get; set; }
        public string app_hide { get; set; }

        /// <summary>
        /// Returning name makes lists and combo boxes that show items by their ToString display the
        /// category name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    public class AllCat
    {
        public string id { get; set; }
        public string name { get; set; }
        public string master_type { get; set; }
        public string master_id { get; set; }
        public string parent_id { get; set; }
        public string app_hide { get; set; }

        public override string ToString()
        {
            return name;
        }
    }

    public class CourseTypeMaster
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cat_type { get; set; }
        public string master_category_id { get; set; }
        public string view_type { get; set; }
        public string course_id { get; set; }
    }

    /// <summary>
    /// Each switch in Bottom and Left_Menu is kept as the raw string from the JSON; nothing here
    /// turns them into booleans.
    /// </summary>
    public class Master_Settings
    {
        public Bottom bottom { get; set; }
        public Left_Menu left_menu { get; set; }
    }

    public class Bottom
    {
        public string poll_management { get; set; }
        public string filter { get; set; }
        public string layout_type { get; set; }
        public string downloads { get; set; }
        public string create_test { get; set; }
        public string batch_course { get; set; }
        public string live_test { get; set; }
        public string is_free_course { get; set; }
        public string is_paid_course { get; set; }
    }

    public class Left_Menu
    {
        public string chat_pin_unpin { get; set; }
        public string course_delete { get; set; }
        public string gridview_subject { get; set; }
        public string in_app_downloads { get; set; }
        public string coursetransfer { get; set; }
        public string purchasehistory { get; set; }
        public string coupon { get; set; }
        public string book_store { get; set; }
        public string book_store_link { get; set; }
    }

    /// <summary>
    /// One cached drill-down layer: the course, subject and topic it belongs to, the API to call
    /// back, the paging position, and the layer's payload as an untyped object.
    /// </summary>
    public class Cache_Layer_Data
    {
        public int Course_ID { get; set; }
        public int Subject_ID { get; set; }
        public int Topic_ID { get; set; }
        public int Current_Layer { get; set; }
        public string Revert_API { get; set; }
        public int Tile_ID { get; set; }
        public string Tile_Type { get; set; }
        public int Page_Number { get; set; }
        public bool Is_Loadning_Completed { get; set; }
        public object Layer_Data { get; set; }
    }

    /// <summary>
    /// Cached details for one course, keyed by Course_ID together with its parent course id.
    /// </summary>
    public class Course_Details_Cache
    {
        public int Course_ID { get; set; }
        public int Parent_Course_ID { get; set; }
        public Course_Details_Data Course_Details_Data { get; set; }
    }

    public class Course_Details_Data
    {
        public Course_Detail course_detail { get; set; }
        public List<Tile> tiles { get; set; }
    }

    /// <summary>
    /// Book_Details_Viewer reads title, desc_header_image and mrp from here. A blank, non-numeric,
    /// zero or negative mrp makes it offer "add to library" instead of "buy".
    /// </summary>
    public class Course_Detail
    {
        public string id { get; set; }
        public string title { get; set; }
        public string is_purchased { get; set; }
        public string mrp { get; set; }
        public string content_type { get; set; }
        public string desc_header_image { get; set; }
    }

    public class Tile
    {
        public string id { get; set; }
        public string type { get; set; }
        public string tile_name { get; set; }
        public string revert_api { get; set; }
    }

    public class Position_Data
    {
        public string Position { get; set; }
    }
}
