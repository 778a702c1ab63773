namespace BelleLix.ViewModels
{
    /// <summary>
    /// What the About window shows; set before it is shown.
    /// </summary>
    public class AboutViewModel
    {
        public string Version { get; set; }
        public string PublishDate { get; set; }
        public string HomePageUrl { get; set; }
    }
}
