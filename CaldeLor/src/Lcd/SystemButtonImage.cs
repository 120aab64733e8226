namespace CaldeLor
{
    /// <summary>
    /// The pictures of a tool button (pack paths), bound by its template.
    /// </summary>
    public class SystemButtonImage
    {
        public string ImgNormal { get; set; }
        public string ImgHover { get; set; }
    }
}
