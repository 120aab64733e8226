namespace UiLibrary
{
    /// <summary>
    /// The page shown in a Frame of the main and settings windows: NavigationPage under the name
    /// the app uses, whose navigation callback takes a FrameSubPage. UnloadPage fades this page
    /// out, prepares the new page (PreInit) and hands it to func.
    /// </summary>
    public class FrameSubPage : NavigationPage
    {
        public delegate void NavigatePageFunc(FrameSubPage newPage);

        public virtual void UnloadPage(NavigatePageFunc func, FrameSubPage page)
        {
            base.UnloadPage(newPage => func?.Invoke((FrameSubPage)newPage), page);
        }
    }
}
