// Area 7 models: folder items shown by the course details viewer.
namespace WelneNia.Models
{
    public class FolderResult
    {
        public string id { get; set; }
        public string title { get; set; }
    }
}
