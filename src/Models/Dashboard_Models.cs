// Area 8 models: the rows of the purchase history page.
namespace WelneNia.Models
{
    public class Purchase_History_Data
    {
        public string title { get; set; }
        public string amount { get; set; }
        public string txn_id { get; set; }
        public string purchase_date { get; set; }
    }
}
