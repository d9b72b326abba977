namespace WelneNia
{
    /// <summary>
    /// The PDF viewer of app "655": the document in the web viewer with the PDF toolbar hidden
    /// and no download.
    /// </summary>
    public class NewPdf_Viwer : Web_Link_Viewer
    {
        public NewPdf_Viwer(string title, string url)
            : base(title, url + "#toolbar=0", false)
        {
        }
    }
}
