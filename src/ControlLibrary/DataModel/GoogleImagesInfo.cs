/*
 * Holds one image result as ParseHtml in Helper fills it, with every field, even Height, Width and
 * Size, kept as raw text.
 */
namespace ControlLibrary.DataModel
{
    public class GoogleImagesInfo
    {
        public string Url { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string Title { get; set; }
        public string Size { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
